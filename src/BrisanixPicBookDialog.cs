/*
 * Equipment detail panel for the picture book. It fills name, tier, cost and icon from
 * EquipmentInfo, shows only the element sprite matching the item's attribute, and fills three stat
 * rows. Stats come from BrisanixGameCalc for equipLv, or for max_lv when no level is given. Row
 * contents depend on the large category: weapons show atk, critical_rate and attr_value, and
 * shields show def, evasion_rate and attr_value. Other armour uses two rows and blanks the third,
 * and accessories take names and values from the master's parameter info. equipment_type then
 * picks the sword or shield element icon and decides whether the level line appears.
 */
using System.Collections.Generic;

/// <summary>
/// 武具図鑑中、横から詳細ダイアログ 
/// </summary>
public class BrisanixPicBookDialog : TALDAREN.DialogManager.DialogBase
{
    /// <summary>
    /// The loop below turns on the sprite whose key equals the item's attr and turns the other four
    /// off, so an attr not in this table leaves all five hidden.
    /// </summary>
    private readonly Dictionary<CommonDefine.EquipAttribute, string> elementTable = new Dictionary<CommonDefine.EquipAttribute, string>()
    {
        { CommonDefine.EquipAttribute.Fire, "InfoItemFireSprite" },
        { CommonDefine.EquipAttribute.Water, "InfoItemWaterSprite" },
        { CommonDefine.EquipAttribute.Forest, "InfoItemForestSprite" },
        { CommonDefine.EquipAttribute.Light, "InfoItemLightSprite" },
        { CommonDefine.EquipAttribute.Dark, "InfoItemDarkSprite" },
    };

    public BrisanixPicBookDialog(UIAtlasCache atlasCache, EquipmentInfo desc, int? equipLv = null)
        : base("PicBookDialogContainer", new string[] { "OKButton", "CloseSprite" })
    {
        TALDAREN.NGUIBridge.ChangeLabelInChildren(dialogGameObject, "InfoTitleLabel", desc.master.localizeName);
        var infoContainer = TALDAREN.Utility.FindChild(dialogGameObject, "InfoSprite");

        BattleMenuUtility.SetEquipButtonSprite(infoContainer, desc.equipmentID, atlasCache);

        foreach (var kvp in elementTable)
        {
            var element = TALDAREN.Utility.GetComponentDeep<UISprite>(infoContainer, kvp.Value);
            element.gameObject.SetActive(desc.master.attr == (int)kvp.Key);
        }

        // Tier serves both as the index into Rarity.names, which picks the localization key, and
        // as the format argument.
        TALDAREN.NGUIBridge.ChangeLabelInChildren(dialogGameObject, "InfoTierLabel", TALDAREN.LocalizeManager.Get(Rarity.names[desc.master.tier], desc.master.tier));
        // Concatenating with string.Empty turns the cost number into text.
        TALDAREN.NGUIBridge.ChangeLabelInChildren(dialogGameObject, "CostValueLabel", (string.Empty + desc.master.equipment_cost));

        //EquipmentUpgradeInfoContainer
        var weaponAtkLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(dialogGameObject, "InfoWeaponAtkLabel");
        var weaponCrtLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(dialogGameObject, "InfoWeaponCrtLabel");
        var weaponEvaLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(dialogGameObject, "InfoWeaponEvaLabel");
        var weaponAtkValueLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(dialogGameObject, "InfoWeaponAtkValueLabel");
        var weaponCrtValueLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(dialogGameObject, "InfoWeaponCrtValueLabel");
        var weaponEvaValueLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(dialogGameObject, "InfoWeaponEvaValueLabel");

        UILabel[] labels = { weaponAtkLabel, weaponCrtLabel, weaponEvaLabel };
        UILabel[] valueLabels = { weaponAtkValueLabel, weaponCrtValueLabel, weaponEvaValueLabel };

        // With no equipLv and max_lv 50, stats are computed for level 50 and the level line below
        // shows 50 against 50.
        int lvIndex = (equipLv != null) ? ((int)equipLv) : desc.master.max_lv;
        var param = BrisanixGameCalc.CalcEquipmentLvParam(lvIndex, desc.master.id);

        switch (desc.master.largeCategory)
        {
            case BrisanixEquipmentLargeCategory.Weapon:// 0:
                weaponAtkLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_009");
                weaponCrtLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_011");
                weaponEvaLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_017");
                weaponAtkValueLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_010", param.atk);
                // The rate is shown as a percent with two decimals: 0.125 becomes "12.50".
                weaponCrtValueLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_012", (param.critical_rate * 100f).ToString("0.00"));
                weaponEvaValueLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_018", param.attr_value);
                break;

            case BrisanixEquipmentLargeCategory.Armor:// 1:
                // Shields get an extra evasion row; other armour shows def and attr_value only and
                // blanks the third caption and value.
                if (desc.master.armor_type == (int)BrisanixEquipmentArmorCategory.Shield /*4*/) // 盾
                {
                    weaponAtkLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_013");
                    weaponCrtLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_015");
                    weaponEvaLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_019");
                    weaponAtkValueLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_010", param.def);
                    weaponCrtValueLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_016", (param.evasion_rate * 100f).ToString("0.00"));
                    weaponEvaValueLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_018", param.attr_value);
                }
                else // 盾じゃない
                {
                    weaponAtkLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_013");
                    weaponCrtLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_019");
                    weaponEvaLabel.text = string.Empty;
                    weaponAtkValueLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_010", param.def);
                    weaponCrtValueLabel.text = TALDAREN.LocalizeManager.Get("Forging_005_018", param.attr_value);
                    weaponEvaValueLabel.text = string.Empty;
                }
                break;

            case BrisanixEquipmentLargeCategory.Accessory:// 2:
                // Each parameter fills one row in order; rows past the parameter count keep
                // whatever text they already had.
                var accessoryParams = desc.master.GetAccessoryBaseParameterInfo();
                for (int i = 0; i < accessoryParams.Length; i++)
                {
                    labels[i].text = accessoryParams[i].localizeName;
                    valueLabels[i].text = accessoryParams[i].parameterText;
                }
                break;
        }

        var swordEleGameObject = TALDAREN.Utility.FindChild(dialogGameObject, "SwordIconSprite_ele");
        var shieldEleGameObject = TALDAREN.Utility.FindChild(dialogGameObject, "ShieldIconSprite_ele");

        // Weapons show the sword element icon, accessories neither, and every other type the
        // shield icon.
        switch (desc.master.equipment_type)
        {
            /* 武器 */
            case (int)BrisanixEquipmentCategoryType.WEAPON:
                swordEleGameObject.SetActive(true);
                shieldEleGameObject.SetActive(false);
                break;
            /* 飾り */
            case (int)BrisanixEquipmentCategoryType.ACCESSORY:
                swordEleGameObject.SetActive(false);
                shieldEleGameObject.SetActive(false);
                break;
            /* 武器, 飾り以外 */
            default:
                swordEleGameObject.SetActive(false);
                shieldEleGameObject.SetActive(true);
                break;
        }

        // Accessories get an empty level line; the others show the level used for the stats
        // against max_lv.
        var evelLabelText = desc.master.equipment_type != (int)BrisanixEquipmentCategoryType.ACCESSORY ? TALDAREN.LocalizeManager.Get("Equip_Lv_003", new System.Collections.ArrayList { lvIndex, desc.master.max_lv }) : string.Empty;
        TALDAREN.NGUIBridge.ChangeLabel(dialogGameObject, "EquipItemLvLabel", evelLabelText);
    }

    public override string layer
    {
        get
        {
            return "Fade";
        }
    }
}
