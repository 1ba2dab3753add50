/*
 * Fills the result dialog with the equipment's icon and name, the level passed in as before, and
 * the equipment's current lv as after. It does nothing if the dialog object is missing.
 */
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// 強化結果のダイアログ。強化した装備と、強化前から強化後へのレベルを出す。
/// </summary>
public class ForgingEnhanceCreatedEquipmentDialog : DialogManager.DialogBase
{
	public ForgingEnhanceCreatedEquipmentDialog(LogicPlayerData.TmpBrisanixEquipments.Equipment equipment, int beforeLv, UIAtlasCache atlasCache)
		: base("ForgingEnhanceCreatedEquipmentDialog", new[] { "OKButton" })
	{
		if (dialogGameObject == null)
		{
			return;
		}
		BattleMenuUtility.SetEquipButtonSprite(dialogGameObject, "EquipButton", equipment.master_id, atlasCache);
		NGUIBridge.ChangeLabel(dialogGameObject, "EquipNameLabel", equipment.master.localizeName);
		NGUIBridge.ChangeLabel(dialogGameObject, "BeforeLvLabel", beforeLv.ToString());
		NGUIBridge.ChangeLabel(dialogGameObject, "AfterLvLabel", equipment.lv.ToString());
	}
}
