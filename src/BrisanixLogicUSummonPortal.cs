using System.Collections.Generic;
using TALDAREN.Logic;

/// <summary>
/// A summoning portal: makes and keeps the monsters that defend the floors (the monster camp of
/// the base).
/// </summary>
public class BrisanixLogicUSummonPortal : LogicUMonsterCamp
{
	/// <summary>伝説のモンスターが精錬中かストックにいるか</summary>
	public bool ExistsLegendaryMonster()
	{
		List<LogicUnit.MonsterDesc> monsters = new List<LogicUnit.MonsterDesc>(GetRefiningMonsters());
		monsters.AddRange(GetStockedMonsters());
		return monsters.Exists(m => MonsterDataHelper.GetMonsterInfo(m.monster_id).legend);
	}
}
