/*
 * Uses the base prefab-and-buttons constructor, which leaves the close-button flag false, so it
 * sets the flag to true itself to keep Undo enabled.
 */
using UnityEngine;

public class BrisanixConfirmDialog_SystemLow : BrisanixConfirmDialog
{
    public BrisanixConfirmDialog_SystemLow()
        : base("BrisanixConfirmDialogContainer", new string[] { "OKButton", "CloseButton" })
    {
        this.m_IsCloseButtonVisible = true;
    }

    /// <summary>
    /// Same priority as BrisanixRetryDialog, below BrisanixRebootDialog at 1500.
    /// </summary>
    public override int priority
    {
        get
        {
            return 1000;
        }
    }
}
