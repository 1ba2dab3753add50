/// <summary>
/// A character model the player turns with a drag: the body, or the head alone.
/// </summary>
public interface IRotatableModel
{
	void RotateY(float y);
	void HeadRotateY(float y);
}
