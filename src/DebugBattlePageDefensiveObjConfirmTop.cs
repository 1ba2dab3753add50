/*
 * Confirmation page for a chosen defensive unit type, built on the common confirm prefab with
 * Level and Resource buttons added. Both buttons push a settings page created from the stored unit
 * type, while the move action spawns the player, pushes it forward and opens the character move
 * page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using TALDAREN.Network;

public class DebugBattlePageDefensiveObjConfirmTop : DebugBattlePageConfirmBase
{
	BrisanixUnitTypes m_BrisanixUnitType = BrisanixUnitTypes.AcidCannon;

	public DebugBattlePageDefensiveObjConfirmTop(BrisanixUnitTypes type) : base("DebugBattlePageConfirmCommon.prefab")
	{
		// Replaces the AcidCannon default, so every page this one opens gets the caller's type.
		m_BrisanixUnitType = type;

		// 拡張ボタンの定義.
		var buttons = new Dictionary<string, UnityAction>()
		{
			{ "Level"   , OnClickLevelSettingButton},
			{ "Resource", OnClickResourceSettingButton},
		};
		foreach (var pair in buttons) {
			var btn = behaviour.AddButton(pair.Key);
			btn.onClick.AddListener(pair.Value);
		}

		// パネル幅の調整.
		if (null == behaviour.panelRect) {
			// Only the width change is skipped here; the buttons are already added.
			return;
		}
		behaviour.panelRect.sizeDelta = new Vector3(300f, behaviour.panelRect.sizeDelta.y);
	}

	public override string GetName()
	{
		return "防衛施設確認画面(Lv設定、リソース保持量設定、攻撃(Move)ができます).";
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
			// Moves the player 5 units along local z before the move page lifts it a further 0.05
			// on y.
			DebugBattleCheckOperator.instance.targetCharacter.transform.localPosition += new Vector3(0f, 0f, 5f);
		}

		DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageCharacterMove>();
	}

	private void OnClickLevelSettingButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}
		// Passes a factory rather than a page; the lambda captures this page's unit type.
		DebugBattleCheckOperator.instance.gui.AddPage(() => { return new DebugBattlePageDefensiveObjLvSelect(m_BrisanixUnitType); });
	}

	private void OnClickResourceSettingButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}
		DebugBattleCheckOperator.instance.gui.AddPage(() => { return new DebugBattlePageDefensiveObjResource(m_BrisanixUnitType); });
	}

}
