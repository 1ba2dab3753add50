/*
 * Level-up summary reporting Fade as its layer. Each stat row is a localized format filled with a
 * two-item ArrayList of the before and after values, before first, taken from two UserLevelMaster
 * rows. The orb line is filled with orbPlus. The skill point row is shown only when skillPointPlus
 * is not "0"; otherwise SkillContainer is hidden.
 */
using TALDAREN;
using UnityEngine;
using System.Collections;

/// <summary>
/// レベルアップダイアログ
/// </summary>
public class BrisanixLevelUpDialog : DialogManager.DialogBase
{

    public BrisanixLevelUpDialog(UserLevelMaster beforeLevel, UserLevelMaster AfterLevel, string orbPlus, string skillPointPlus) : base("LevelUpDialogContainer", new string[] { "OKButton" })
    {
        //タイトル
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", LocalizeManager.Get("LvUp_Dialog_001_001"));
        //レベル
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "LevelLabel",
           LocalizeManager.Get("LvUp_Dialog_001_002", new ArrayList { beforeLevel.lv, AfterLevel.lv }));
        //オーブ
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OrbLabel",
           LocalizeManager.Get("LvUp_Dialog_001_003", orbPlus));

        // This is a string comparison, so a value such as "00" or an empty string still shows the
        // skill row.
        if (skillPointPlus != "0")
        {
            //スキルポイント
            NGUIBridge.ChangeLabelInChildren(dialogGameObject, "SkillLabel",
                LocalizeManager.Get("LvUp_Dialog_001_004", skillPointPlus));
        }
        else
        {//表示しない
            NGUIBridge.ChangeActive(dialogGameObject, "SkillContainer", false);
        }


        //hp
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "HpLabel",
           LocalizeManager.Get("LvUp_Dialog_001_005", new ArrayList { beforeLevel.max_hp, AfterLevel.max_hp }));

        //atk
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "AtkLabel",
           LocalizeManager.Get("LvUp_Dialog_001_006", new ArrayList { beforeLevel.atk, AfterLevel.atk }));
        //mp
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MpLabel",
           LocalizeManager.Get("LvUp_Dialog_001_007", new ArrayList { beforeLevel.max_mp, AfterLevel.max_mp }));
        //def
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "DefpLabel",
           LocalizeManager.Get("LvUp_Dialog_001_008", new ArrayList { beforeLevel.def, AfterLevel.def }));

    }

    public override string layer
    {
        get
        {
            return "Fade";
        }
    }
}
