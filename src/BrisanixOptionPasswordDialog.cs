/*
 * Shows a password in PasswordLabel; CloseButton is the only registered button.
 */
using TALDAREN;
using UnityEngine;

public class BrisanixOptionPasswordDialog : DialogManager.DialogBase
{
    public BrisanixOptionPasswordDialog(string password, string time)
        : base("OptionPasswordDialogContainer", new string[] { "CloseButton" })
    {
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "PasswordLabel", password);
    }
}
