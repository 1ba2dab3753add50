using System.Collections.Generic;
using TALDAREN.Logic;

/// <summary>
/// The player's monsters (level and research state of each monster of the master), kept in the
/// logic database; a monster not yet registered starts at level 1.
/// </summary>
public static class MonsterDataHelper
{
	/// <summary>Returns null for an id the monster master does not hold.</summary>
	public static BrisanixLogicMonsterInfo GetMonsterInfo(int monsterID)
	{
		var table = LogicDataBase.instance.GetMonsterInfoTabel();
		BrisanixLogicMonsterInfo info;
		if (!table.TryGetValue(monsterID.ToString(), out info))
		{
			MonsterMaster master;
			if (!Worker.WorkerMasterData.instance.monsterMaster.TryGetValue(monsterID, out master))
			{
				return null;
			}
			info = new BrisanixLogicMonsterInfo(master);
			table[monsterID.ToString()] = info;
		}
		return info;
	}

	public static List<BrisanixLogicMonsterInfo> GetAllMonsterInfo()
	{
		var list = new List<BrisanixLogicMonsterInfo>();
		foreach (int monsterID in Worker.WorkerMasterData.instance.monsterMaster.Keys)
		{
			list.Add(GetMonsterInfo(monsterID));
		}
		return list;
	}

	/// <summary>The monsters of one kind (MonsterMaster.enemy_category).</summary>
	public static List<BrisanixLogicMonsterInfo> FindAll(CommonDefine.EnemyCategory category)
	{
		return GetAllMonsterInfo().FindAll(info => info.master.enemy_category == (uint)category);
	}
}
