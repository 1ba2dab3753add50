/*
 * Answers spell-making questions for one selected magic lab, currentUnit, which OnInfoClicked or
 * OnLaunchButtonClicked must set first. Other members read it with no null check, except
 * CanCreateSpell. Capacity figures come from the building master's level_info for the lab's unit
 * type.
 */
using System;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

/// <summary>
/// 魔法工房の管理。選ばれた工房 (currentUnit) について、呪文を作れるか・費用・枠の解放レベルを答え、ページを開く。
/// </summary>
public class BrisanixMagicLabManager : SingletonMonoBehaviour<BrisanixMagicLabManager>
{
	/// <summary>呪文を作れるかどうかの判定結果</summary>
	public enum CreateCheckResult
	{
		OK,
		/// <summary>工房のレベルが呪文の必要レベルに足りない</summary>
		NotEnoughMagicLabLevel,
		/// <summary>同じ呪文がすでに作られている (作成中か完成済み)</summary>
		AlreadyCreated,
		/// <summary>枠がいっぱい</summary>
		NotEnoughCapacity,
	}

	/// <summary>いま操作している工房</summary>
	public LogicUSpellFactories currentUnit { get; private set; }

	/// <summary>最大レベルでの枠の数</summary>
	public int maxCapacity
	{
		get
		{
			var levels = WorkerMasterData.instance.buildingMaster[currentUnit.unitType].level_info;
			// The last entry of level_info is the highest level.
			return Convert.ToInt32(levels[levels.Length - 1].property.capacity);
		}
	}

	/// <summary>index 番目 (0 始まり) の枠が使えるようになる工房のレベル。どのレベルでも使えない時は最大レベル + 1。</summary>
	public int GetCapacityUnlockLv(int index)
	{
		// With capacities [1,1,2,3] for levels 1 to 4: index 0 unlocks at level 1, index 1 at
		// level 3, and index 3 never, giving 5.
		var levels = WorkerMasterData.instance.buildingMaster[currentUnit.unitType].level_info;
		for (int i = 0; i < levels.Length; i++)
		{
			if (Convert.ToInt32(levels[i].property.capacity) > index)
			{
				return i + 1;
			}
		}
		return levels.Length + 1;
	}

	public CreateCheckResult CheckCreateSpell(int spellID)
	{
		BrisanixLogicSpellInfo spellInfo = LogicDataBase.instance.GetSpellInfo(spellID);
		// The checks run in order: lab level, then the same spell already refining or stocked,
		// then free capacity. The first failure is returned.
		if (currentUnit.level < spellInfo.building_lv)
		{
			return CreateCheckResult.NotEnoughMagicLabLevel;
		}
		List<LogicUnit.SpellDesc> refinings = currentUnit.GetRefiningSpells();
		List<LogicUnit.SpellDesc> stocked = currentUnit.GetStockedSpells();
		if (refinings.Exists(desc => desc.spell_id == spellID) || stocked.Exists(desc => desc.spell_id == spellID))
		{
			return CreateCheckResult.AlreadyCreated;
		}
		if (!currentUnit.HasCapacity())
		{
			return CreateCheckResult.NotEnoughCapacity;
		}
		return CreateCheckResult.OK;
	}

	/// <summary>呪文の精製費用を払えるか</summary>
	public bool HasCreateSpellCost(int spellID)
	{
		BrisanixLogicSpellInfo spellInfo = LogicDataBase.instance.GetSpellInfo(spellID);
		// Uses the spell's current-level refine cost, the same Cost the lab page pays.
		return Singleton<LogicResource>.instance.HasResource(new Cost(spellInfo.refine_cost_type, spellInfo.refine_cost));
	}

	public bool CanCreateSpell(int spellID)
	{
		// The null check comes first, so with no lab selected this returns false instead of
		// throwing.
		return currentUnit != null && CheckCreateSpell(spellID) == CreateCheckResult.OK && HasCreateSpellCost(spellID);
	}

	/// <summary>呪文が完成した時のクエスト進捗</summary>
	public void CallQuest05(int spellID)
	{
		BrisanixQuestManager questManager = SingletonMonoBehaviour<BrisanixQuestManager>.instance;
		if (null != questManager)
		{
			questManager.CheckClearQuest(questManager.GetCompleteID_QuestType005(spellID));
		}
	}

	/// <summary>施設情報を開く前に、対象の工房を選ぶ</summary>
	public void OnInfoClicked(int unitID)
	{
		// The explicit cast throws if the unit is not a LogicUSpellFactories.
		currentUnit = (LogicUSpellFactories)LogicDataBase.instance.GetUnitObject(unitID);
	}

	/// <summary>工房のページを開く</summary>
	public void OnLaunchButtonClicked(int unitID)
	{
		currentUnit = (LogicUSpellFactories)LogicDataBase.instance.GetUnitObject(unitID);
		BrisanixMagicLab_PageController.instance.Open();
	}
}
