using TALDAREN;

/// <summary>
/// The credits of the game, in a dialog of their own that the close button shuts.
/// </summary>
public class BrisanixCreditDialog : DialogManager.DialogBase
{
	public BrisanixCreditDialog()
		: base("BrisanixCreditDialogContainer", "CloseButton")
	{
	}
}
