using TALDAREN;

/// <summary>
/// The privacy policy agreement: "ButtonSprite1" reads the policy, "ButtonSprite2" opens its web
/// page, "OkButtonSprite" agrees.
/// </summary>
public class BrisanixAgreeDialog : DialogManager.DialogBase
{
	public BrisanixAgreeDialog()
		: base("Common/BrisanixAgreeDialogContainer", new[] {
				"ButtonSprite1",
				"ButtonSprite2",
				"OkButtonSprite"
			})
	{
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", LocalizeManager.Get("PrivacyPolicy_001_001"));
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", LocalizeManager.Get("PrivacyPolicy_001_002"));
	}

	public override string layer
	{
		get
		{
			return "Fade";
		}
	}

	/// <summary>
	/// The agreement must be answered: the back key does not close it.
	/// </summary>
	public override void Undo()
	{
	}
}
