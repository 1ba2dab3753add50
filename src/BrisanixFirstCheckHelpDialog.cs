//機種変ダイアログで出るヘルプ
public class BrisanixFirstCheckHelpDialog : TALDAREN.DialogManager.DialogBase
{
    /// <summary>
    /// Title and help text come from localization keys. After the text is set, the scroll view, if
    /// one is found, is reset so its content starts at the initial position.
    /// </summary>
    public BrisanixFirstCheckHelpDialog()
        : base("FirstCheckHelpDialogContainer", new string[] { "ButtonSprite" })
    {
        var titleLabel = TALDAREN.LocalizeManager.Get("Transfer_002_001");
        var helpLabel = TALDAREN.LocalizeManager.GetSplitOS("Transfer_002_002");

        TALDAREN.NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", titleLabel);
        TALDAREN.NGUIBridge.ChangeLabelInChildren(dialogGameObject, "HelpLabel", helpLabel);

        var uisv = TALDAREN.Utility.FindComponentAll<UIScrollView>(dialogGameObject);

        if (uisv != null)
        {
            uisv.ResetPosition();
        }
    }
}
