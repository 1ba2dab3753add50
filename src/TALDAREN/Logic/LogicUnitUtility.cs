/*
 * Answers counting questions across every unit in LogicDataBase, such as how many of a type exist
 * and the highest level reached. LogicUnitInfo relies on the latter for BrisanixStone
 * requirements.
 */
using UnityEngine;
using Worker;

namespace TALDAREN.Logic
{
	public class LogicUnitUtility : Singleton<LogicUnitUtility>
	{
        /// <summary>
		/// 所持数を取得
		/// </summary>
		public int GetTotalBuiltNum(int type)
        {
            var allUnits = LogicDataBase.instance.GetAllUnit();

			// Counts every unit of the type, whatever its status or level.
			var units = allUnits.FindAll((unit) => {
				return unit.unitType == type;
			} );

			return units.Count;
		}

		/// <summary>
		/// 最大レベルを取得
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public int GetMaxLevel(int type)
		{
			var allUnits = LogicDataBase.instance.GetAllUnit();

			// Because the search starts at 0, having no such units, or only units at level 0 or
			// below, reports 0.
			int maxLv = 0;
			foreach (var unit in allUnits)
			{
				if (unit.unitType == type)
				{
					if (unit.level > maxLv)
						maxLv = unit.level;
				}
			}

			return maxLv;
		}

		/// <summary>
		/// 指定された建物の建設数の上限を返す
		/// </summary>
		/// <param name="type">建物ID</param>
		/// <returns>上限、マスターが存在しない場合 -2</returns>
		public int GetBuildingMaxNum(int type)
		{
			if (WorkerMasterData.instance.buildingMaster.ContainsKey(type))
			{
				var master = WorkerMasterData.instance.buildingMaster[type];

				//建物数マスターは   常に本丸LV依存のため、本丸LV取得
				int ownTownhallLv = GetMaxLevel((int)BrisanixUnitTypes.BrisanixStone);
	
				return master.GetBuildingMaxNum(ownTownhallLv);
			}

			// A type missing from buildingMaster returns -2 without a stone level lookup.
			return -2;
		}
	}
}
