/*
 * Describes one researchable entry by its research type and id, and looks up what the screen needs
 * on demand. Each property switches on researchType and reads monster data, spell info, or the
 * player's equipment-cost data and static info. Nothing is cached, so values follow the current
 * master and player state. Types without a case fall back to an empty string, a null atlas, a
 * blank Cost, -1 or 0.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

using GameServer.Protocol;

using Worker;

public class EnhancerItem
{
	public UserEnhancersResearch.ResearchType researchType;
	/// <summary>
	/// For monsters and spells this is the monster or spell id; BrisanixEnhancerManager.CreateItems
	/// gives the equipment-cost entry 1.
	/// </summary>
	public int id = 0;

	// ローカライズされた名前を返す
	public string localizeName
	{
		get
		{
			var name = string.Empty;
			switch(researchType)
			{
				case UserEnhancersResearch.ResearchType.Monster:
					name = MonsterDataHelper.GetMonsterInfo(id).localizeName;
					break;
				case UserEnhancersResearch.ResearchType.Spell:
					name = LogicDataBase.instance.GetSpellInfo(id).localizeName;
					break;
				case UserEnhancersResearch.ResearchType.EquipmentCost:
					name = BrisanixEquipmentCostInfo.localizeName;
					break;
			}
			return name;
		}
	}

	public string spriteName
	{
		get
		{
			var name = string.Empty;
			switch(researchType)
			{
				case UserEnhancersResearch.ResearchType.Monster:
					var monster = MonsterDataHelper.GetMonsterInfo(id);
					name = monster.spriteName;
					break;
				case UserEnhancersResearch.ResearchType.Spell:
					var spell = LogicDataBase.instance.GetSpellInfo(id);
					name = spell.sprite_name;
					break;
				case UserEnhancersResearch.ResearchType.EquipmentCost:
					name = BrisanixEquipmentCostInfo.spriteName;
					break;
			}

			return name;
		}
	}

	public UIAtlas atlas
	{
		get
		{
			UIAtlas atlas = null;
			switch(researchType)
			{
				case UserEnhancersResearch.ResearchType.Monster:
					var monster = MonsterDataHelper.GetMonsterInfo(id);
					atlas = monster.atlas;
					break;
				case UserEnhancersResearch.ResearchType.Spell:
					var spell = LogicDataBase.instance.GetSpellInfo(id);
					atlas = spell.atlas;
					break;
				case UserEnhancersResearch.ResearchType.EquipmentCost:
					atlas = BrisanixEquipmentCostInfo.atlas;
					break;
			}

			return atlas;
		}
	}

	public Cost cost
	{
		get
		{
			var cost = new Cost();
			switch(researchType)
			{
				case UserEnhancersResearch.ResearchType.Monster:
					var monster = MonsterDataHelper.GetMonsterInfo(id);
					cost.value = monster.research_cost;
					cost.type = (ResourceType)monster.research_cost_type;
					break;
				case UserEnhancersResearch.ResearchType.Spell:
					var spell = LogicDataBase.instance.GetSpellInfo(id);
					cost.value = spell.research_cost;
					cost.type = (ResourceType)spell.research_cost_type;
					break;
				case UserEnhancersResearch.ResearchType.EquipmentCost:
					var player = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
					EquipmentCostLvs equipmentCostLv;
					// 次のがあったらそれを元に料金を送信
					if (WorkerMasterData.instance.equipmentCostLvsMaster.ContainsKey(player.equipmentCostLv + 1))
					{
						equipmentCostLv = WorkerMasterData.instance.equipmentCostLvsMaster[player.equipmentCostLv + 1];
					}
					// 次がないなら現在の料金を送信
					// サーバー側でさらに上限チェックをしているが送ってないとそもそも既存チェックが機能しない
					else
					{
						equipmentCostLv = WorkerMasterData.instance.equipmentCostLvsMaster[player.equipmentCostLv];	
					}

					cost.value = equipmentCostLv.research_cost;
					cost.type = (ResourceType)equipmentCostLv.research_cost_type;
					break;
			}
			return cost;
		}
	}

	public int element
	{
		get
		{
			// -1 stands for no element, because spells and the equipment-cost entry have no attr.
			var attr = -1;
			if (researchType == UserEnhancersResearch.ResearchType.Monster)
			{
				var monster = MonsterDataHelper.GetMonsterInfo(id);
				attr = monster.attr;
			}
			return attr;
		}
	}

	/// <summary>
	/// 次レベル強化時間を取得
	/// </summary>
	public int nextLevelResearchTime
	{
		get
		{
			var researchTime = 0;
			switch(researchType)
			{
				case UserEnhancersResearch.ResearchType.Monster:
					// Reads the time from nextLevelInfo, so it is the time for the coming level
					// and not the current one.
					researchTime = MonsterDataHelper.GetMonsterInfo(id).nextLevelInfo.research_time;
					break;
				case UserEnhancersResearch.ResearchType.Spell:
					researchTime = LogicDataBase.instance.GetSpellInfo(id).nextLevelInfo.research_time;
					break;
				case UserEnhancersResearch.ResearchType.EquipmentCost:
					researchTime = ((BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData()).equipmentCostNextLevelInfo.research_time;
					break;
			}
			return researchTime;
		}
	}
}
