/*
 * Writes the gem count into GemNumLabel when the dialog object exists, and registers the close and
 * OK buttons.
 */
using TALDAREN;

/// <summary>
/// 装備を分解して得たジェムの数を知らせるダイアログ
/// </summary>
public class BrisanixForge_GemDialog : DialogManager.DialogBase
{
	public BrisanixForge_GemDialog(int gem) :
		base("BrisanixForge_GemDialogContainer", new string[] { "CloseButton", "OKButton" })
	{
		if (dialogGameObject != null)
		{
			NGUIBridge.ChangeLabel(dialogGameObject, "GemNumLabel", gem.ToString());
		}
	}
}
