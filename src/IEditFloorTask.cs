/// <summary>
/// A floor editing task run by EditFloorProcess: started once, updated each frame until isDone, then
/// nextProcess names the mode to change to (None to end).
/// </summary>
public interface IEditFloorTask
{
	bool isDone { get; set; }
	EditFloorMode nextProcess { get; set; }
	void Start();
	void Update();
}
