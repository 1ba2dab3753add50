/// <summary>
/// Two-button dialog whose prefab supplies all content; code only names the clickable children.
/// </summary>
public class BrisanixGameCenterSelectDialog : TALDAREN.DialogManager.DialogBase
{
    public BrisanixGameCenterSelectDialog()
        : base("FirstCheckiOSGameCenterDialogSContainer", new string[] {
            "Button1Sprite",
            "Button2Sprite"
        })
    {
        //nop
    }
}
