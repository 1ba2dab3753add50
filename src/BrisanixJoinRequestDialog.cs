/*
 * Guild join request dialog. All text comes from localization except the guild name and icon,
 * which are taken from the given GuildInfo. OK and Cancel get the Button_Txt_001 and
 * Button_Txt_002 texts.
 */
using TALDAREN;
using UnityEngine;

/// <summary>
/// ギルド申請
/// </summary>
public class BrisanixJoinRequestDialog : DialogManager.DialogBase
{
    public BrisanixJoinRequestDialog(BrisanixGuildManager.GuildInfo info) :
        base("BrisanixJoinRequestDialogContainer", new string[] { "OKButton", "CancelButton", "CloseButton" })
    {
        var label = LocalizeManager.Get("Dialog_JoinRequest_Title");
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", label);

        label = LocalizeManager.Get("Dialog_JoinRequest_Message");
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", label);
        //ここの発言はbtnラベルとしてつかう
        label = LocalizeManager.Get("Button_Txt_001");
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButton", label);

        label = LocalizeManager.Get("Button_Txt_002");
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "CancelButton", label);

        label = info.guildName;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "GuildNameLabel", label);
        // guildSymbolID indexes symbolSpriteNames directly, so it has to lie within that array.
        NGUIBridge.ChangeSprite(dialogGameObject, "GuildIconSprite", BrisanixGuildManager.symbolSpriteNames[info.guildSymbolID]);
    }
}
