/*
 * Confirmation page for a chosen enemy, identified by the name string it receives, built on the
 * common confirm prefab with Level and Motion buttons added. The move action matches the defensive
 * confirm page: spawn the player, push it 5 units along z and open the character move page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Collections.Generic;

public class DebugBattlePageEnemyConfirmTop : DebugBattlePageConfirmBase
{
	string m_SelectEnemyInitialName = string.Empty;

	public DebugBattlePageEnemyConfirmTop(string initial) : base("DebugBattlePageConfirmCommon.prefab")
	{
		m_SelectEnemyInitialName = initial;

		// 拡張ボタンの定義.
		var buttons = new Dictionary<string, UnityAction>()
		{
			{ "Level" , OnClickLevelButton},
			{ "Motion", OnClickMotionButton},
		};
		foreach (var pair in buttons) {
			var btn = behaviour.AddButton(pair.Key);
			btn.onClick.AddListener(pair.Value);
		}

		// パネル幅の調整.
		if (null == behaviour.panelRect) {
			return;
		}
		behaviour.panelRect.sizeDelta = new Vector3(300f, behaviour.panelRect.sizeDelta.y);
	}

	public override string GetName()
	{
		return "モンスター確認(Lv設定、モーション確認ができます).";
	}

	protected override void OnClickMoveButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}

		DebugBattleCheckOperator.instance.InstantiatePlayer();

		if (null != DebugBattleCheckOperator.instance.targetCharacter) {
			DebugBattleCheckOperator.instance.targetCharacter.transform.localPosition += new Vector3(0f, 0f, 5f);
		}

		DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageCharacterMove>();
	}
	private void OnClickLevelButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}

		var initial = m_SelectEnemyInitialName;
		// The level page needs an enemy in the scene, so one is spawned at level 1 and placed
		// first when none exists.
		if (null == DebugBattleCheckOperator.instance.targetCharacter) {
			// ターゲットが生成されていない場合は生成.
			if (!DebugBattleCheckOperator.instance.InstantiateEnemy(initial, 1)) {
				return;
			}
			DebugBattleCheckOperator.instance.SetEnemyGeneratePosition(initial);
		}

		foreach (var info in MonsterDataHelper.GetAllMonsterInfo()) {
			// Master entries are matched by prefab name; an initial of "Abc" matches the prefab
			// "Mst_Abc".
			if ("Mst_" + initial != info.prefab) {
				continue;
			}
			var gui = DebugBattleCheckOperator.instance.gui;
			gui.AddPage(() => { return new DebugBattlePageEnemyLvSelect(info.monsterID, initial); });
			// Only the first match opens a page; with no match the button does nothing beyond any
			// spawn above.
			return;
		}
	}
	private void OnClickMotionButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}

		// The motion page gets the name string rather than a monster ID.
		DebugBattleCheckOperator.instance.gui.AddPage(() => { return new DebugBattlePageMotionSelect(m_SelectEnemyInitialName); });
	}
}
