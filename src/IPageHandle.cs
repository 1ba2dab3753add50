/// <summary>
/// A page that is open on screen, as the system manager keeps it for the back key.
/// </summary>
public interface IPageHandle
{
	void Undo();
}
