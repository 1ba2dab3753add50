/*
 * Confirmation dialog at priority 1000 whose close button, and with it Undo, is on unless the
 * caller turns it off.
 */
using UnityEngine;

public class BrisanixRetryDialog : BrisanixConfirmDialog
{
    public BrisanixRetryDialog(string title, string message, string buttonLabel, bool canCloseButton = true)
        : base(title, message, buttonLabel, canCloseButton)
    {
    }

    public override int priority
    {
        get
        {
            return 1000;
        }
    }
}
