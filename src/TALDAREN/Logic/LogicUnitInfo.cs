/*
 * Derives a building's display and gameplay values from its BuildingMaster entry, chosen by
 * unitType, and from the public level field that LogicUnit copies in before each read.
 * Level-dependent getters use nowLevelInfo for the current level, nextLevelInfo for the level an
 * upgrade reaches, and GetLevelInfo(0) for build, removal and collection values; all three clamp
 * their index into level_info. Refund and sale values apply ratios from the shared constants. The
 * BrisanixStone checks scan every unit through LogicUnitUtility to find the highest stone level.
 */
using System;

using UnityEngine;
using Worker;

namespace TALDAREN.Logic
{
	public class LogicUnitInfo
	{
		/// <summary>
		/// Stays 0 until a caller sets it; LogicUnit.unitInfoCache overwrites it on every access.
		/// </summary>
		public int level = 0;

		public LogicUnitInfo()
		{
		}

		public LogicUnitInfo(BuildingMaster master)
		{
			unitType = master.building_id;
		}

		public int unitType
		{
			get;
			set;
		}

		public BuildingMaster master
		{
			// Nothing is cached here; each getter re-reads the master dictionary.
			get { return Worker.WorkerMasterData.instance.buildingMaster[unitType]; }
		}

		public virtual int maxLv
		{
			get
			{
				return master.level_info.Length;
			}
		}

		/// <summary>
		/// MaxLvかどうか
		/// </summary>
		public virtual bool isMaxLv
		{
			get
			{
				if (level >= maxLv)
					return true;

				return false;
			}
		}

		public BuildingLevelInfo GetLevelInfo(int l)
		{
			// Clamped into range: with 5 entries, 7 reads index 4 and -2 reads index 0.
			int lv = l >= maxLv ? maxLv - 1 : l;
			if (lv < 0) lv = 0;
			return master.level_info[lv];
		}

		public BuildingLevelInfo nowLevelInfo
		{
			get
			{
				// Same level-to-index rule as LogicUnit.nowLevelInfo: level 3 reads entry 2, and
				// levels 0 and below read entry 0.
				int lv = level >= maxLv ? maxLv - 1 : level - 1;
				if (lv < 0) lv = 0;
				return master.level_info[lv];
			}
		}

		public BuildingLevelInfo nextLevelInfo
		{
			get
			{
				// Level N reads entry N, the one an upgrade from N reaches; at or past the cap it
				// stays on the last entry.
				int lv = level >= maxLv ? maxLv - 1 : level;
				if (lv < 0) lv = 0;
				return master.level_info[lv];
			}
		}

		/// <summary>
		/// マスターに登録されている生の名前
		/// </summary>
		public string name
		{
			get
			{
				return master.name;
			}
		}

		/// <summary>
		/// ローカライズ済みのユニット名
		/// </summary>
		public string localizeName
		{
			get
			{
				return LocalizeManager.Get(name);
			}
		}

		/// <summary>
		/// テクスチャ
		/// </summary>
		public UIAtlas atlas
		{
			get
			{
				// Loads the atlas prefab from the asset cache on each call and returns null when
				// the asset is missing.
				GameObject go = AssetsManager.instance.LoadResourceFromCache<GameObject>("Atlas/" + master.atlas);

				if (go != null)
					return go.GetComponent<UIAtlas>();

				return null;
			}
		}

		/// <summary>
		/// 画像名
		/// </summary>
		public string spriteName
		{
			get
			{
				return master.sprite_name;
			}
		}

		/// <summary>
		/// 種類
		/// </summary>
		public int buildingType
		{
			get
			{
				return master.building_type_id;
			}
		}
		/// <summary>
		/// サイズ(X)
		/// </summary>
		public int sizeX
		{
			get
			{
				return master.size_x;
			}
		}

		/// <summary>
		/// サイズ(Z)
		/// </summary>
		public int sizeZ
		{
			get
			{
				return master.size_z;
			}
		}

		/// <summary>
		/// 説明
		/// </summary>
		public string description
		{
			get
			{
				return master.description;
			}
		}

		/// <summary>
		/// 建設上限数
		/// </summary>
		public int[] buildingMaxNums
		{
			get
			{
				return master.building_maxnum;
			}
		}

		/// <summary>
		/// 不動産であるかどうか
		/// </summary>
		public bool movable
		{
			get
			{
				// True only when the master stores exactly 1.
				return master.movable == 1 ? true : false;
			}
		}

		/// <summary>
		/// 鍛造することでタイル代を貯めるスピード
		/// </summary>
		public int forgeRate
		{
			get
			{
				return (int)nowLevelInfo.forge_rate;
			}
		}

		/// <summary>
		/// アップグレードするために必要なオブリメ石のレベル(0なら制限なし)
		/// </summary>
		public uint upgradeTriggerLv
		{
			get
			{
				// The next level's requirement. A value of 0 passes every check, since the stone
				// level found by GetMaxLevel is never below 0.
				return nextLevelInfo.townhall_lv;
			}
		}

		/// <summary>
		/// アップグレードするために必要なオブリメ石のレベル(0なら制限なし)
		/// </summary>
		public uint buildTriggerLv
		{
			get
			{
				return nowLevelInfo.townhall_lv;
			}
		}
		/// <summary>
		/// 建設にかかる時間(秒)
		/// </summary>
		public int buildingTime
		{
			get
			{
				// Build duration always comes from entry 0, whatever the level.
				var info = GetLevelInfo(0);
				return info.creation_time;
			}
		}

		/// <summary>
		/// アップグレードにかかる時間(秒)
		/// </summary>
		public int upgradeTime
		{
			get
			{
				return nextLevelInfo.creation_time;
			}
		}

		public Cost buildingCost
		{
			get
			{
				var info = GetLevelInfo(0);
				// Each Cost getter builds a new Cost, so callers may change its value without
				// touching master data.
				return new Cost(info.creation_cost_type, info.creation_cost);
			}
		}

		public Cost upgradeCost
		{
			get
			{
				return new Cost(nextLevelInfo.creation_cost_type , nextLevelInfo.creation_cost);
			}
		}
		public Cost removeCost
		{
			get
			{
				var info = GetLevelInfo(0);
				return new Cost((int)info.remove_cost_type, (int)info.remove_cost);
			}
		}

		public int removeTime
		{
			get
			{
				var info = GetLevelInfo(0);
				return (int)info.remove_time;
			}
		}

		public Cost boostCost
		{
			get
			{
				return new Cost(ResourceType.Gem , nowLevelInfo.boost_cost);
			}
		}

		public int resourceCapacity
		{
			get
			{
				return (int)nowLevelInfo.capacity;
			}
		}

		public Cost rearmCost
		{
			get
			{
				return new Cost((int)nowLevelInfo.reuse_cost_type , (int)nowLevelInfo.reuse_cost);
			}
		}

		public int boostTime
		{
			get
			{
				return (int)nowLevelInfo.boost_time;
			}
		}

		public ResourceType collectType
		{
			get
			{
				var info = GetLevelInfo(0);
				return (ResourceType)info.resource_type;
			}
		}

		public int productRate
		{
			get
			{
				return (int)nowLevelInfo.production_rate;
			}
		}

		public int floorCost
		{
			get
			{
				return master.floor_cost;
			}
		}

		/// <summary>
		/// 攻撃範囲(広めにとった攻撃範囲)
		/// マウス操作とかのために、広めにとった攻撃範囲
		/// </summary>
		public float effectMaxRange
		{
			get
			{
				switch (buildingType)
				{
					// Monster camps use the search range and traps the radius; every other type
					// uses the farthest attack distance.
					case (int)BuildingTypes.MonsterCamps: return searchRange;
					case (int)BuildingTypes.Traps: return radius;
					default: return maxAtkRange;
				}
			}
		}
		public float effectMinRange
		{
			get
			{
				switch (buildingType)
				{
					default: return minAtkRange;
				}
			}
		}

		/// <summary>
		/// 神殿のモンスター回復範囲
		/// </summary>
		public float radius
		{
			get
			{
				return nowLevelInfo.radius;
			}
		}

		/// <summary>
		/// 兵士格納数
		/// </summary>
		public int monsterCapacity
		{
			get
			{
				return (int)nowLevelInfo.capacity;
			}
		}

		/// <summary>
		/// 起動範囲
		/// </summary>
		public float searchRange
		{
			get
			{
				return nowLevelInfo.search_range;
			}
		}

		/// <summary>
		/// ギルド格納数
		/// </summary>
		public int guildCapacity
		{
			get
			{
				return (int)nowLevelInfo.capacity;
			}
		}

		/// <summary>
		/// 召喚コスト
		/// </summary>
		public int guildSummonEquipmentCost
		{
			get
			{
				return (int)nowLevelInfo.summon_equipment_cost;
			}
		}

		/// <summary>
		/// 攻撃一番遠い距離
		/// </summary>
		public float maxAtkRange
		{
			get
			{
				return nowLevelInfo.max_atk_range;
			}
		}
		/// <summary>
		/// 攻撃一番近い距離
		/// </summary>
		public float minAtkRange
		{
			get
			{
				return nowLevelInfo.min_atk_range;
			}
		}

		/// <summary>
		/// レジェンダリ格納数
		/// </summary>
		public int legendaryCapacity
		{
			get
			{
				return (int)nowLevelInfo.legendary_capacity;
			}
		}

		/// <summary>
		/// 建設キャンセル払い戻し
		/// </summary>
		public Cost cancelPayback
		{
			get
			{
				Cost cost = new Cost(nextLevelInfo.creation_cost_type , nextLevelInfo.creation_cost);
				// Scaled, then truncated toward zero: a creation cost of 1000 with a ratio of 0.75
				// refunds 750, and 999 gives 749.
				cost.value = (long)(cost.value * Worker.WorkerMasterData.instance.constants.building_cancel_return_ratio);
				return cost;
			}
		}

		/// <summary>
		/// 解体キャンセル払い戻し
		/// </summary>
		public Cost removeCancelPayback
		{
			get
			{
				Cost cost = removeCost;
				// The same truncation is applied to level entry 0's remove cost.
				cost.value = (long)(removeCost.value * Worker.WorkerMasterData.instance.constants.building_cancel_return_ratio);
				return cost;
			}
		}

		/// <summary>
		/// 臨時利益で売却
		/// </summary>
		public Cost sellPayback
		{
			get
			{
				Cost cost = new Cost(nowLevelInfo.creation_cost_type , nowLevelInfo.creation_cost);
				// The sale value uses the current level's creation cost and the sell ratio, not
				// the next level's cost.
				cost.value = (long)(cost.value * Worker.WorkerMasterData.instance.constants.building_sell_return_ratio);
				return cost;
			}
		}

  		public virtual void Initialize(BuildingMaster master)
		{
			// Only stores the building id; every other value is read lazily from the master.
			unitType = master.building_id;
		}

		public int GetBuildingMaxNum(int townhallLv)
		{
			// townhallLv is 1-based. With 3 entries, level 3 reads index 2, while level 0, level 4
			// or a null array return -1.
			if (buildingMaxNums != null && buildingMaxNums.Length >= townhallLv && townhallLv > 0)
			    return buildingMaxNums[townhallLv - 1];

			return -1;
		}

		/// <summary>
		/// このユニットがアップグレードに必要とする本丸の高さを持っているかどうか
		/// </summary>
		/// <param name="lv"></param>
		/// <returns></returns>
		public virtual bool HaveNeedTownhallLvForUpgrade(int lv)
		{
			// The stone itself never waits on its own level.
			if (unitType == (int)BrisanixUnitTypes.BrisanixStone) return true;

			int townhallLv = Singleton<LogicUnitUtility>.instance.GetMaxLevel((int)BrisanixUnitTypes.BrisanixStone);
			// The highest level of any BrisanixStone is compared to the next level's townhall_lv;
			// a stone at level 3 against a requirement of 4 fails.
			if (townhallLv >= upgradeTriggerLv)
				return true;

			return false;
		}

		/// <summary>
		/// このユニットが建設に必要とする本丸の高さを持っているかどうか
		/// </summary>
		/// <returns></returns>
		public virtual bool HasBrisanixStoneLvForBuild()
		{
			if (unitType == (int)BrisanixUnitTypes.BrisanixStone) return true;

			int townhallLv = Singleton<LogicUnitUtility>.instance.GetMaxLevel((int)BrisanixUnitTypes.BrisanixStone);
			// Same comparison, made against the current entry's townhall_lv.
			if (townhallLv >= buildTriggerLv)
				return true;

			return false;
		}
	}
}
