/*
 * Fills the material info dialog from a forging material description and a training time: icon,
 * name with tier, description, owned/required count, cost and time.
 */
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// 鍛冶素材の情報ダイアログ。名前・説明・所持数・制作の費用と時間を出し、"ForgingMaterialStartButton" で制作する。
/// </summary>
public class BrisanixForge_MaterialInfoDialog : DialogManager.DialogBase
{
	public BrisanixForge_MaterialInfoDialog(ForgingMaterialDesc desc, long trainingTime) :
		base("BrisanixForge_MaterialInfoDialogContainer", new string[] { "CloseButton", "ForgingMaterialStartButton" })
	{
		// Without the dialog object only the buttons are registered.
		if (dialogGameObject == null)
		{
			return;
		}
		NGUIBridge.ChangeSprite(dialogGameObject, "ForgingMaterialIconSprite", desc.sprite_name);
		NGUIBridge.ChangeLabel(dialogGameObject, "TitleLabel", desc.localizeNameAndTier);
		NGUIBridge.ChangeLabel(dialogGameObject, "MessageLabel", desc.localizeDescription);
		NGUIBridge.ChangeLabel(dialogGameObject, "NumLabel", desc.num + "/" + desc.training_required_num);
		NGUIBridge.ChangeLabel(dialogGameObject, "CostLabel", desc.training_cost.ToString());
		NGUIBridge.ChangeLabel(dialogGameObject, "TimeLabel", Clock.instance.ConvertShieldFormatText(trainingTime));
		bool canPay = Singleton<LogicResource>.instance.HasResource(new Cost(desc.training_cost_type, desc.training_cost));
		// The start button shows only when the material is forgeable and the player holds at least
		// the training cost in that cost's resource type.
		NGUIBridge.ChangeActive(dialogGameObject, "ForgingMaterialStartButton", desc.isForgable && canPay);
	}
}
