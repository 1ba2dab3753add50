/*
 * Lists the materials whose master tier is at least noticeTier in slots EquipButton0 upward, with
 * their levels. It fills at most ICON_MAX slots and hides every unused slot.
 */
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// 強化の素材に高レアリティ (noticeTier 以上) の装備が含まれる時の確認ダイアログ。該当する装備を並べ、"OKButton" で強化を続ける。
/// </summary>
public class ForgingEnhanceDialogContainer : DialogManager.DialogBase
{
	/// <summary>並べられる装備の数</summary>
	private const int ICON_MAX = 10;

	public ForgingEnhanceDialogContainer(List<LogicPlayerData.TmpBrisanixEquipments.Equipment> materials, UIAtlasCache atlasCache, int noticeTier)
		: base("ForgingEnhanceDialogContainer", new[] { "OKButton", "CancelButton" })
	{
		if (dialogGameObject == null)
		{
			return;
		}
		int shown = 0;
		foreach (var equipment in materials)
		{
			// Materials past the tenth qualifying one are skipped rather than shown. For example,
			// 3 qualifying materials fill EquipButton0 to 2.
			if (equipment.master.tier < noticeTier || shown >= ICON_MAX)
			{
				continue;
			}
			BattleMenuUtility.SetEquipButtonSprite(dialogGameObject, "EquipButton" + shown, equipment.master_id, atlasCache);
			BattleMenuUtility.SetEquipLvLabel(dialogGameObject, "EquipLvLabel" + shown, (BrisanixEquipmentCategoryType)equipment.master.equipment_type, equipment.lv, equipment.master.max_lv, false);
			shown++;
		}
		// Hides the unused slots; with 3 materials shown, EquipButton3 to 9 are hidden.
		for (int i = shown; i < ICON_MAX; i++)
		{
			NGUIBridge.ChangeActive(dialogGameObject, "EquipButton" + i, false);
		}
	}
}
