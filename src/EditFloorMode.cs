/// <summary>
/// 床編集の種類: EditFloorProcess runs the task of the mode (TaskTabel); None when no task runs.
/// </summary>
public enum EditFloorMode
{
	None,
	Build,		// 床の新設
	Edit,		// 床の配置編集
	Replace,	// 床の置き換え
	Skin,		// 床スキン
	Tutorial,	// チュートリアル
}
