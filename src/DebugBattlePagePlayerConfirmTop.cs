/*
 * Builds the player's confirm page: besides the Move button from the confirm base, it adds Weapon
 * and Motion buttons, and each one pushes its own page onto the battle check menu through the
 * operator's GUI. A click does nothing while the operator or its GUI is missing.
 */
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Confirm page of the player made from the top page: weapon and motion buttons besides Move.
/// </summary>
public class DebugBattlePagePlayerConfirmTop : DebugBattlePageConfirmBase
{
	public DebugBattlePagePlayerConfirmTop() : base("DebugBattlePageConfirmCommon.prefab")
	{
		// Each entry becomes one button, labelled by its key, that calls its handler when clicked.
		var buttons = new Dictionary<string, UnityAction>()
		{
			{ "Weapon", OnClickWeaponButton },
			{ "Motion", OnClickMotionButton },
		};
		foreach (var pair in buttons) {
			var btn = behaviour.AddButton(pair.Key);
			btn.onClick.AddListener(pair.Value);
		}
	}

	public override string GetName()
	{
		return "プレイヤー確認(武器設定、モーション確認ができます).";
	}

	private void OnClickWeaponButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}
		DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePagePlayerWeaponTypeSelect>();
	}

	private void OnClickMotionButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}
		DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageMotionWeaponSelect>();
	}
}
