using TALDAREN;

/// <summary>
/// Small message dialog with the one button "OKButton"; a null label falls back to the localized OK.
/// </summary>
public class BrisanixOkButtonOnlyDialogS : DialogManager.DialogBase
{
	public BrisanixOkButtonOnlyDialogS(string title, string message, string okButtonLabel = null)
		: base("Common/BrisanixOkButtonOnlyDialogSContainer", new[] {
				"OKButton"
			})
	{
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", title);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", message);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButton", okButtonLabel == null ? LocalizeManager.Get("Button_Txt_001") : okButtonLabel);
	}

	public override string layer
	{
		get
		{
			return "Fade";
		}
	}
}
