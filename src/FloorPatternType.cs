/// <summary>
/// Floor patterns (FloorItem.id) that the code treats apart: the boss floor, facing either way.
/// </summary>
public enum FloorPatternType
{
	Boss = 1,
	BossReverse = 2
}
