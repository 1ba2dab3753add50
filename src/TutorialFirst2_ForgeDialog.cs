using TALDAREN;

/// <summary>
/// The first tutorial's picture dialog about the forge, closed with "OKButton".
/// </summary>
public class TutorialFirst2_ForgeDialog : DialogManager.DialogBase
{
	public TutorialFirst2_ForgeDialog()
		: base("TutorialFirst2_ForgeDialogContainer", new string[] { "OKButton" })
	{
	}
}
