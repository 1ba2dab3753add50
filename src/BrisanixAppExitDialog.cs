using TALDAREN;

/// <summary>
/// Asks whether to quit the game: "OKButton" quits, "CancelButton" stays.
/// </summary>
public class BrisanixAppExitDialog : BrisanixYesNoDialogS
{
	public BrisanixAppExitDialog()
		: base(LocalizeManager.Get("AppExit_001_001"), LocalizeManager.Get("AppExit_001_002"))
	{
	}

	public override int priority
	{
		get
		{
			return (int)Priority.High;
		}
	}
}
