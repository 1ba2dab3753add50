/// <summary>
/// Confirmation dialog at priority 1500 whose close button, and with it Undo, is off unless the
/// caller enables it.
/// </summary>
public class BrisanixRebootDialog : BrisanixConfirmDialog
{
    public BrisanixRebootDialog(string title, string message, string buttonLabel, bool canCloseButton = false)
        : base(title, message, buttonLabel, canCloseButton)
    {
    }

    public override int priority
    {
        get
        {
            return 1500;
        }
    }
}
