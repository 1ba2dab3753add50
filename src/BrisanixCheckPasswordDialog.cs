using TALDAREN;

/// <summary>
/// Asks for the take-over password of an earlier account: ButtonSprite sends what was typed,
/// CloseButton gives up.
/// </summary>
public class BrisanixCheckPasswordDialog : DialogManager.DialogBase
{
	private UIInput compInput;

	public BrisanixCheckPasswordDialog() : base("CheckPasswordDialogContainer", new string[] { "CloseButton", "ButtonSprite" })
	{
		if (dialogGameObject != null)
		{
			compInput = Utility.GetComponentDeep<UIInput>(dialogGameObject, "PasswordInput");
		}
	}

	/// <summary>
	/// The typed password, trimmed; empty when nothing was typed.
	/// </summary>
	public string GetText()
	{
		if (compInput == null || compInput.value == null)
		{
			return string.Empty;
		}
		return compInput.value.Trim();
	}
}
