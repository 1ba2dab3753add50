using TALDAREN;

/// <summary>
/// Dialog with a title and a long scrolling text, closed with "OKButton" (or "CloseButton" when
/// useCloseButton is set).
/// </summary>
public class BrisanixScrollDialog : DialogManager.DialogBase
{
	public BrisanixScrollDialog(string title, string message, bool useCloseButton)
		: base("Common/BrisanixScrollDialogContainer", new[] {
				"OKButton",
				"CloseButton"
			})
	{
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", title);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", message);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButton", LocalizeManager.Get("Button_Txt_001"));
		NGUIBridge.ChangeActive(dialogGameObject, "CloseButton", useCloseButton);
	}
}
