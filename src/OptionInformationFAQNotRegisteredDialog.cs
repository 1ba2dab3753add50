/*
 * Reuses the FAQ entry prefab for a topic with no entry. It sets only the title, hides both the Q
 * and A head and body labels, and shows the NotRegistered label in their place. Buttons match
 * OptionInformationFAQDialog.
 */
using TALDAREN;
using UnityEngine;

/// <summary>
/// 「FAQ」画面でのFAQ未登録時のダイアログ
/// </summary>
public class OptionInformationFAQNotRegisteredDialog : DialogManager.DialogBase
{
    public OptionInformationFAQNotRegisteredDialog(string title) : base("OptionInformationFAQDialogContainer", new string[] { "ReturnButton", "CloseButton" })
    {
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", title);
        NGUIBridge.ChangeActive(dialogGameObject, "MessageLabel Head Q", false);
        NGUIBridge.ChangeActive(dialogGameObject, "MessageLabel Head A", false);
        NGUIBridge.ChangeActive(dialogGameObject, "MessageLabel Body Q", false);
        NGUIBridge.ChangeActive(dialogGameObject, "MessageLabel Body A", false);
        NGUIBridge.ChangeActive(dialogGameObject, "MessageLabel NotRegistered", true);
    }
}
