/// <summary>
/// First-check dialog with five clickable children; Undo is overridden to do nothing, so backing
/// out never dismisses it.
/// </summary>
public class BrisanixFirstCheckDialog : TALDAREN.DialogManager.DialogBase
{
    public BrisanixFirstCheckDialog()
        : base("FirstCheckDialogSContainer", new string[] {
            "OKButton",
            "CloseButton",
            "Button1Sprite",
            "Button2Sprite",
            "InfoSprite"
        })
    {
        //nop
    }

    public override void Undo()
    {
        //nop
    }
}
