//機種変ダイアログ上で、アドバイスをクリックした際に出る、「セットアップしますか?」のダイアログ
public class BrisanixFirstCheckWarningDialog : TALDAREN.DialogManager.DialogBase
{
    /// <summary>
    /// Registers two buttons; nothing else is set in code, so the prefab supplies all text.
    /// </summary>
    public BrisanixFirstCheckWarningDialog()
        : base("FirstCheckDataChangeDialogContainer", new string[] {
            "ButtonGoSprite",
            "ButtonCanselSprite"
        })
    {
        //nop
    }
}
