/*
 * Drives the enhancer research screen for one selected unit. OnLaunchButtonClicked stores the unit
 * and opens the page. Enhance, QuickFinish, CanResearch and the time and state getters all read
 * currentUnit, so that call must come first or they hit a null unit. CreateItems rebuilds the
 * entry list: one equipment-cost entry, then enemy monsters, then spells, each group sorted by
 * display order. Server requests run as coroutines that report success through callbacks, and a
 * successful quick finish also plays a sound and fires the quest hook for its research type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TALDAREN;
using TALDAREN.Logic;

using GameServer.Protocol;

public class BrisanixEnhancerManager : SingletonMonoBehaviour<BrisanixEnhancerManager>
{
	public int currentUnitID = 0;
	public LogicULabo currentUnit;
	public List<EnhancerItem> items = new List<EnhancerItem>();

	public bool isTutorialFinished
	{
		get {
			// Player data is read on each access and nothing is cached, so the result follows the
			// latest clear state of individual tutorial 4.
			var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			return player.IsClearedIndividualTurorial(4);
		}
	}

	public void OnLaunchButtonClicked(int unitID)
	{
		currentUnitID = unitID;
		currentUnit = (LogicULabo)LogicDataBase.instance.GetUnitObject(unitID);
		BrisanixEnhancer_PageController.instance.Open();
	}

	public void OnResearchFinished()
	{
		BrisanixEnhancer_PageController.instance.RefreshView(false);
	}

	public void CreateItems()
	{
		// A new list replaces the old one instead of clearing it, so earlier references keep their
		// previous entries.
		items = new List<EnhancerItem>();

		// 装備コスト
		var item = new EnhancerItem();
		item.researchType = UserEnhancersResearch.ResearchType.EquipmentCost;
		item.id = 1;
		items.Add(item);

		// モンスター
		List<BrisanixLogicMonsterInfo> monsters = MonsterDataHelper.FindAll(CommonDefine.EnemyCategory.Enemy);
		// Sorts ascending by disp_order through subtraction: orders 3 and 1 give 2, so the entry
		// with order 1 comes first.
		monsters.Sort((a, b) => a.disp_order - b.disp_order);
		foreach (BrisanixLogicMonsterInfo monster in monsters)
		{
			item = new EnhancerItem();
			item.researchType = UserEnhancersResearch.ResearchType.Monster;
			item.id = monster.monsterID;
			items.Add(item);
		}

		// スペル
		List<BrisanixLogicSpellInfo> spells = LogicDataBase.instance.getAllSpellInfo();
		spells.Sort((a, b) => a.disp_order - b.disp_order);
		foreach (BrisanixLogicSpellInfo spell in spells)
		{
			// 召喚師のスペルは除く
			if (spell.maxLv == 1) continue;
			item = new EnhancerItem();
			item.researchType = UserEnhancersResearch.ResearchType.Spell;
			item.id = spell.spell_id;
			items.Add(item);
		}
	}

	/// <summary>
	/// 強化開始
	/// </summary>
	public void Enhance(EnhancerItem item, System.Action<bool> callback)
	{
		// The request coroutine runs on this manager, and the caller's callback gets the server's
		// success flag unchanged.
		StartCoroutine(
			BrisanixCommandManager.instance.UserEnhancersResearch(
				currentUnit,
				(int)item.researchType,
				item.id,
				delegate(bool isSuccess)
				{
					callback(isSuccess);
				}
			)
		);
	}

	/// <summary>
	/// 即時完了
	/// </summary>
	public IEnumerator QuickFinish(System.Action<bool> callback)
	{
		// Set true only when the cost process returns OK. Any other result calls callback(false)
		// and stops before the server is asked.
		var isDone = false;
		// 必要コストの計算と払い
		yield return StartCoroutine(
			BrisanixResourceCostProcess.Create().Exec(currentUnit.GetQuickFinishCost(Clock.instance.GetTime()), 
				result => { if(result == BrisanixResourceCostProcess.Result.OK) isDone = true; }
			)
		);
		if (!isDone)
		{
			callback(false);
			yield break;
		}
		
		// サーバーに即時完了を要求
		StartCoroutine(
			BrisanixCommandManager.instance.UserEnhancersFinish(currentUnit,
				(isSuccess, researchType, researchID) =>
				{
					// Sound and quest are triggered only when isSuccess is true.
					if (isSuccess)
					{
						BrisanixSoundManager.se.Play(Brisanix.SE.ID_202);
						CallEnhanceFinishedQuest((UserEnhancersResearch.ResearchType)researchType, researchID);
					}
					// Runs on both outcomes, after the sound and quest on success. The enclosing
					// coroutine does not wait for this request, so the result arrives only through
					// the callback.
					callback(isSuccess);
				}
			)
		);
	}

	// 強化対象のアイテムのインデックスを返す
	public int GetUpgradingItemID()
	{
		// Reads researchId straight from currentUnit.
		return currentUnit.researchId;
	}

	/// <summary>
	/// 指定したユニットが製造中なら、残り時間を返す
	/// </summary>
	/// <returns></returns>
	public long GetResearchLeftTime()
	{
		return currentUnit.GetResearchLeftTime();
	}

	// 強化できるかのチェック
	public ResearchState CanResearch(int id, int type)
	{
		var state = new ResearchState();

		// Casts the raw int to ResearchType. A value that matches no case returns the fresh
		// ResearchState, whose defaults are canResearch false and NotEnoughEnhancerLv.
		switch ((UserEnhancersResearch.ResearchType)type)
		{
			case UserEnhancersResearch.ResearchType.Monster:
				state = BrisanixMonsterManager.instance.CanResearch(currentUnit.level, id);
				break;
			case UserEnhancersResearch.ResearchType.Spell:
				state = BrisanixSpellManager.instance.CanResearch(currentUnit.level, id);
				break;
			case UserEnhancersResearch.ResearchType.EquipmentCost:
				var player = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
				state = player.CanResearch(currentUnit.level);
				break;
		}

		return state;
	}

	public bool isEnhancerWorking()
	{
		return currentUnit.isWorking();
	}

	public EnhancerItem GetResearchDesc()
	{
		return currentUnit.currentReseachDesc;
	}

	/// <summary>
	/// 強化アイテムの種類ごとのクエスト呼び出し
	/// </summary>
	public void CallEnhanceFinishedQuest(UserEnhancersResearch.ResearchType researchType, int researchId)
	{
		// A research type with no case here triggers no quest.
		switch(researchType)
		{
			case UserEnhancersResearch.ResearchType.Monster:
				BrisanixMonsterManager.instance.CallQuest04(researchId);
				break;
			case UserEnhancersResearch.ResearchType.Spell:
				BrisanixSpellManager.instance.CallQuest06(researchId);
				break;
			case UserEnhancersResearch.ResearchType.EquipmentCost:
				var player = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
				player.CallQuest07();
				break;
		}
	}
}
