/*
 * FAQ entry dialog: writes the title and the question and answer bodies into labels, with
 * ReturnButton and CloseButton registered. Its prefab is shared with the not-registered variant.
 */
using TALDAREN;
using UnityEngine;

/// <summary>
/// 「FAQ」画面でのFAQ、ダイアログ
/// </summary>
public class OptionInformationFAQDialog : DialogManager.DialogBase
{
    public OptionInformationFAQDialog(string title, string question, string answer) : base("OptionInformationFAQDialogContainer", new string[] { "ReturnButton", "CloseButton" })
    {
        //タイトル
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", title);
        //本文
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel Body Q", question);
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel Body A", answer);
    }
}
