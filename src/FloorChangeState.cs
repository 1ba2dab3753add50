/// <summary>
/// Whether the selected floor can be replaced (EditFloorProcess.CanReplaceFloor), and why not.
/// </summary>
public enum FloorChangeState
{
	OK,
	Error_Unknown,
	Error_CantChangeFloor,		// 置き換えできない床
	Error_DustOnFloor,			// 床の上に物がある
	Error_FloorsConnection,		// 床がつながらない
}
