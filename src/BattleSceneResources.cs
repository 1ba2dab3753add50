/*
 * Tracks each facility, keyed by unit ID, during a battle: the damage it took, its HP, whether it
 * broke, the resources it holds and how much has been taken, and how many of its monsters were
 * killed. AddDamage turns cumulative damage into the loot gained by each hit. GetRewards gathers
 * only the facilities that were affected. Lookups of unknown IDs return null, an empty array or an
 * empty ResourceData instead of failing.
 */
using System;
using System.Collections.Generic;
using TALDAREN.Network.CommonResponse;
using TALDAREN.Network.CommonResponse.SubDescription;

/// <summary>
/// バトル中に相手の施設から奪った資源・倒したモンスター・得た経験値を数える
/// </summary>
[Serializable]
public class BattleSceneResources
{
	/// <summary>
	/// 施設が持っているモンスター
	/// </summary>
	[Serializable]
	public class BattleResourceMonster
	{
		public int monster_id;
		public int lv;
		public int num;
		public int killed;
	}

	/// <summary>
	/// 施設から召喚されるギルドメンバー
	/// </summary>
	[Serializable]
	public class BattleResourceGuildEnemy
	{
		public string name;
		public Equipments equipments;
		public Figure figure;
		public Status status;
		public int killed;
	}

	/// <summary>
	/// 施設ひとつ分
	/// </summary>
	[Serializable]
	public class ResourceElement
	{
		public int accumlativeDamage;
		public int maxHp;
		public int hp;
		public bool broken;
		// 施設が持っている資源 (なければ null)
		public ResourceData resouce;
		public BattleResourceMonster[] monsters;
		public BattleResourceGuildEnemy guildEnemy;
		// ここまでに奪った資源
		public ResourceData deprived = new ResourceData();
	}

	public Dictionary<int, ResourceElement> resources = new Dictionary<int, ResourceElement>();
	public int playerExp;

	public void SetResoruces(int unitID, ResourceElement resource)
	{
		resources[unitID] = resource;
	}

	public ResourceData GetResource(int unitID)
	{
		ResourceElement element;
		return resources.TryGetValue(unitID, out element) ? element.resouce : null;
	}

	public BattleResourceMonster[] GetMonsters(int unitID)
	{
		ResourceElement element;
		if (resources.TryGetValue(unitID, out element) && element.monsters != null)
		{
			return element.monsters;
		}
		// A fresh empty array lets callers loop without a null check.
		return new BattleResourceMonster[0];
	}

	public BattleResourceGuildEnemy GetGuildMembers(int unitID)
	{
		ResourceElement element;
		return resources.TryGetValue(unitID, out element) ? element.guildEnemy : null;
	}

	/// <summary>
	/// 補正後の耐久力を書き込む (リザルト表示用)
	/// </summary>
	public void WriteResourceElementHP(int unitID, int maxHp)
	{
		ResourceElement element;
		if (resources.TryGetValue(unitID, out element))
		{
			element.maxHp = maxHp;
			// hp is reset to the new maximum, so damage already recorded in hp is discarded while
			// accumlativeDamage is kept.
			element.hp = maxHp;
		}
	}

	/// <summary>
	/// 施設へのダメージを記録し、それで新たに奪えた資源を返す.
	/// 奪える量は 持っている資源 × 累積ダメージ / 最大耐久力
	/// </summary>
	public ResourceData AddDamage(int unitID, int damage)
	{
		ResourceData got = new ResourceData();
		ResourceElement element;
		if (!resources.TryGetValue(unitID, out element))
		{
			return got;
		}
		element.accumlativeDamage += damage;
		// hp stops at 0, but accumlativeDamage keeps growing past maxHp.
		element.hp = Math.Max(0, element.hp - damage);
		if (element.resouce == null || element.maxHp <= 0)
		{
			return got;
		}
		// The rate is capped at 1 and recomputed from the total damage, and the amount already
		// taken is subtracted, so each call returns only the new share. Example: gold 1000 and
		// maxHp 200; a hit of 50 gives 0.25, which is 250 gold; a further 80 gives 0.65, which is
		// 650 - 250 = 400 gold. Because truncation applies to the total, rounding losses do not
		// pile up across hits.
		float rate = Math.Min(element.accumlativeDamage, element.maxHp) / (float)element.maxHp;
		got.gold = (int)(element.resouce.gold * rate) - element.deprived.gold;
		got.mana = (int)(element.resouce.mana * rate) - element.deprived.mana;
		got.darkmana = (int)(element.resouce.darkmana * rate) - element.deprived.darkmana;
		element.deprived.gold += got.gold;
		element.deprived.mana += got.mana;
		element.deprived.darkmana += got.darkmana;
		return got;
	}

	/// <summary>
	/// 施設が壊れた (罠が発動した) ことを記録する
	/// </summary>
	public void UnitDestroy(int unitID, bool broken)
	{
		ResourceElement element;
		if (resources.TryGetValue(unitID, out element))
		{
			element.broken = broken;
			if (broken)
			{
				element.hp = 0;
			}
		}
	}

	/// <summary>
	/// 施設 ownerUnitID のモンスターが一体倒された
	/// </summary>
	public void KilledMonster(int ownerUnitID, int monsterID)
	{
		ResourceElement element;
		if (!resources.TryGetValue(ownerUnitID, out element) || element.monsters == null)
		{
			return;
		}
		foreach (BattleResourceMonster monster in element.monsters)
		{
			// Each call counts one kill, on the first entry with this ID that is not yet full;
			// kills beyond num are ignored.
			if (monster.monster_id == monsterID && monster.killed < monster.num)
			{
				monster.killed++;
				return;
			}
		}
	}

	/// <summary>
	/// 結果送信用: 被害のあった施設ごとの奪った資源・壊したか・倒したモンスター
	/// </summary>
	public List<DEPRIVE_UNIT> GetRewards()
	{
		List<DEPRIVE_UNIT> rewards = new List<DEPRIVE_UNIT>();
		foreach (KeyValuePair<int, ResourceElement> pair in resources)
		{
			ResourceElement element = pair.Value;
			List<DepriveMonster> monsters = new List<DepriveMonster>();
			if (element.monsters != null)
			{
				foreach (BattleResourceMonster monster in element.monsters)
				{
					if (monster.killed > 0)
					{
						monsters.Add(new DepriveMonster() { monster_id = monster.monster_id, num = monster.killed });
					}
				}
			}
			// Facilities with no damage, no break and no kills are left out of the result.
			if (element.accumlativeDamage <= 0 && !element.broken && monsters.Count == 0)
			{
				continue;
			}
			DEPRIVE_UNIT unit = new DEPRIVE_UNIT();
			unit.unit_id = pair.Key;
			unit.is_destroyed = element.broken;
			unit.gold = element.deprived.gold;
			unit.mana = element.deprived.mana;
			unit.darkmana = element.deprived.darkmana;
			unit.monsters = monsters;
			rewards.Add(unit);
		}
		return rewards;
	}
}
