/// <summary>
/// Pairs a monster ID with a count; arrays of these are passed to RemoveStockedMonsters.
/// </summary>
public class RemoveMonsterInfo
{
    public int monster_id;
    public int num;
}
