using TALDAREN;

/// <summary>
/// Small question dialog: OK ("OKButton") or cancel ("CancelButton", "CloseButton"). A null label
/// falls back to the localized OK and cancel texts.
/// </summary>
public class BrisanixYesNoDialogS : DialogManager.DialogBase
{
	public BrisanixYesNoDialogS(string title, string message, string yesButtonLabel = null, string noButtonLabel = null)
		: base("Common/BrisanixYesNoDialogSContainer", new[] {
				"OKButton",
				"CancelButton",
				"CloseButton"
			})
	{
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", title);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", message);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButton", yesButtonLabel == null ? LocalizeManager.Get("Button_Txt_001") : yesButtonLabel);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "CancelButton", noButtonLabel == null ? LocalizeManager.Get("Button_Txt_002") : noButtonLabel);
	}

	public override string layer
	{
		get
		{
			return "Fade";
		}
	}
}
