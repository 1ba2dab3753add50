/// <summary>
/// One monster that a raid unit of the map editor can summon, with its level and count.
/// </summary>
public class DevelopEditMapMonsterDesc
{
	public int monster_id;
	public int lv = 1;
	public int num = 1;
	public bool isSummonable;
}
