using TALDAREN;

/// <summary>
/// 鍛冶で出来た装備を受け取れない (バッグがいっぱい) ことを知らせるダイアログ。
/// "ArrangeButton" で装備の整理へ、"ExpansionButton" でバッグの拡張へ。
/// </summary>
public class BrisanixForge_GetErrorDialog : DialogManager.DialogBase
{
	public BrisanixForge_GetErrorDialog() :
		base("BrisanixForge_GetErrorDialogContainer", new string[] { "CloseButton", "ArrangeButton", "ExpansionButton" })
	{
	}
}
