/*
 * Defines the equipment grid's item button and the manager that owns all of these buttons.
 * EquipButtonManager sends clicks and long presses to the parent MyPageDeckController. Its
 * UpdateValueLabel finds the item equipped in the active category, computes that item's level
 * stats once, and passes them to every button. Each EquipButton compares its own sort values
 * against that base and shows one of four number labels, plus badges for equipped state,
 * attribute, favorite and new. A button's child objects are looked up in Setup, so Setup must run
 * before any display call.
 */
using UnityEngine;
using TALDAREN;
using Brisanix;

using CommonResponse = TALDAREN.Network.CommonResponse;
using EquipmentSortType = MyPageDeckController.EquipmentSortType;

public partial class MyPageDeckController
{
    /// <summary>
    /// One item in the equipment grid. It holds the ids, sort values and badge or label children.
    /// Setup must run before the other members are used.
    /// </summary>
    public class EquipButton : TALDAREN.ExUIButton
    {
        public BrisanixEquipmentCategoryType equipmentCategoryType;
        public ulong uniqueID;
        public int equipID;

        /// <summary>
        /// Sized by the count of EquipAttribute names and indexed by the enum's int value. Setup
        /// fills only FIRE through DARK, so any other entry stays null, and the badge loop skips
        /// null entries.
        /// </summary>
        public UnityEngine.GameObject[] aAttrBadge = new GameObject[System.Enum.GetNames(typeof(CommonDefine.EquipAttribute)).Length];

        /// <summary>
        /// Values index aNumberLabel, so reordering them moves labels to other slots. ChangeLabel
        /// visits only Plus through Cost.
        /// </summary>
        public enum LabelType
        {
            Plus,
            Minus,
            Equal,
            Cost,
            Num
        }
        public UnityEngine.GameObject[] aNumberLabel = new GameObject[System.Enum.GetNames(typeof(LabelType)).Length];

        public override bool isEnabled
        {
            get
            {
                return base.isEnabled;
            }

            set
            {
                base.isEnabled = value;
            }
        }

        /// <summary>
        /// Per-item values that UpdateValueLabel compares against the equipped item; they are
        /// assigned in Setup.
        /// </summary>
        public MyPageDeckController.EquipmentSortValue sortValue { get; set; }

        /// <summary>
        /// Sort type to show when the current sort has no case of its own. While this is null, such
        /// sorts change no label.
        /// </summary>
        public EquipmentSortType? defaultItemValueType { get; set; }

        /// <summary>
        /// These badge children are assigned only in Setup, and each one is null when the prefab
        /// lacks the named child.
        /// </summary>
        public GameObject equipBadge { get; protected set; }

        public GameObject atkAttrBadge { get; protected set; }

        public GameObject defAttrBadge { get; protected set; }

        public GameObject favoriteBadge { get; protected set; }

        public GameObject costIcon { get; protected set; }

        public GameObject newMark { get; protected set; }

        /// <summary>
        /// このボタンが使われる前に呼び出される必要がある。
        /// </summary>
        public void Setup(BrisanixEquipmentCategoryType equipmentCategoryType, ulong uniqueID, int equipID, MyPageDeckController.EquipmentSortValue sortValue)
        {
            this.equipmentCategoryType = equipmentCategoryType;
            this.uniqueID = uniqueID;
            this.equipID = equipID;
            this.sortValue = sortValue;

            // Each lookup uses an exact child name under this button, and a missing child leaves
            // its field null. SetEquipBadge, SetFavoriteBadge, SetNewMark and the IsEnabled
            // methods then do nothing or report false.
            this.equipBadge = FindGameObject("EquipItemEquipSprite");
            this.aAttrBadge[(int)CommonDefine.EquipAttribute.FIRE] = FindGameObject("EquipItemFireSprite");
            this.aAttrBadge[(int)CommonDefine.EquipAttribute.WATER] = FindGameObject("EquipItemWaterSprite");
            this.aAttrBadge[(int)CommonDefine.EquipAttribute.FOREST] = FindGameObject("EquipItemForestSprite");
            this.aAttrBadge[(int)CommonDefine.EquipAttribute.LIGHT] = FindGameObject("EquipItemLightSprite");
            this.aAttrBadge[(int)CommonDefine.EquipAttribute.DARK] = FindGameObject("EquipItemDarkSprite");
            // SetAttributeBadge uses these two without a null check, so the button prefab must
            // contain both children; the same holds for costIcon in UpdateValueLabel.
            this.atkAttrBadge = FindGameObject("SwordIconSprite_ele");
            this.defAttrBadge = FindGameObject("ShieldIconSprite_ele");
            this.aNumberLabel[(int)LabelType.Plus] = FindGameObject("EquipItemPlusLabel");
            this.aNumberLabel[(int)LabelType.Minus] = FindGameObject("EquipItemMinusLabel");
            this.aNumberLabel[(int)LabelType.Equal] = FindGameObject("EquipItemEqualLabel");
            this.aNumberLabel[(int)LabelType.Cost] = FindGameObject("EquipItemCostLabel");
            this.favoriteBadge = FindGameObject("EquipItemFavoriteSprite");
            this.costIcon = FindGameObject("EquipItemCostSprite");
            // Looked up with Transform.FindChild, so the name must include the brackets exactly.
            this.newMark = FindGameObject("[NewMarkLabel]"); // NGUITools.FindChildを通さないから、前後に[]記号が必要

            // Every child starts hidden. The caller turns badges on afterwards.
            gameObject.ChangeChildrenActive(false);
        }

        /// <summary>
        /// Returns null instead of failing when no child has that name.
        /// </summary>
        protected GameObject FindGameObject(string name)
        {
            GameObject result = null;
            // base.transform is written out because the local variable named transform hides the
            // property.
            Transform transform = base.transform.FindChild(name);
            if (transform != null)
            {
                result = transform.gameObject;
            }
            return result;
        }

        /// <summary>
        /// 装備アイテムバッジ表示
        /// </summary>
        public virtual void SetEquipBadge(bool b)
        {
            if (this.equipBadge != null)
            {
                this.equipBadge.SetActive(b);
            }
        }

        /// <summary>
        /// 属性バッジ表示
        /// </summary>
        public virtual void SetAttributeBadge(int attrNo, BrisanixEquipmentCategoryType categoryType)
        {
            // Index 0 is skipped. An attrNo of 0 hides every attribute badge.
            for (int i = (int)CommonDefine.EquipAttribute.DARK; i > 0; i--)
            {
                GameObject theAttributeBadge = this.aAttrBadge[i];
                if (theAttributeBadge == null) { continue; }

                // Only the badge whose index equals attrNo is shown; for example, attrNo equal to
                // (int)WATER shows only the water badge, and a value outside 1 to DARK shows none.
                theAttributeBadge.SetActive(i == attrNo);
            }
            // Weapons show the sword-side icon, accessories and SPOOF show neither icon, and every
            // other category shows the shield-side icon.
            switch (categoryType)
            {
                case BrisanixEquipmentCategoryType.WEAPON:
                    this.atkAttrBadge.SetActive(true);
                    this.defAttrBadge.SetActive(false);
                    break;
                case BrisanixEquipmentCategoryType.ACCESSORY:
                case BrisanixEquipmentCategoryType.SPOOF:
                    this.atkAttrBadge.SetActive(false);
                    this.defAttrBadge.SetActive(false);
                    break;
                default:
                    this.atkAttrBadge.SetActive(false);
                    this.defAttrBadge.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// お気に入りバッジ表示
        /// </summary>
        public void SetFavoriteBadge(bool b)
        {
            if (this.favoriteBadge != null)
            {
                this.favoriteBadge.SetActive(b);
            }
        }

        /// <summary>
        /// NEWマーク表示
        /// </summary>
        public void SetNewMark(bool b)
        {
            if (this.newMark != null)
            {
                this.newMark.SetActive(b);
            }
        }

        /// <summary>
        /// Reads activeSelf, the badge's own flag, so this stays true even while a parent object is
        /// hidden.
        /// </summary>
        public bool IsEnabledEquipBadge()
        {
            return (this.equipBadge != null) ? this.equipBadge.activeSelf : false;
        }

        public bool IsEnabledNewBadge()
        {
            return (this.newMark != null) ? this.newMark.activeSelf : false;
        }

        /// <summary>
        /// Shows the value for sortType relative to baseLvParam, the item equipped in this slot.
        /// Sort types with no value of their own fall back to defaultItemValueType.
        /// </summary>
        public void UpdateValueLabel(EquipmentLvParam? baseLvParam, MyPageDeckController.EquipmentSortType sortType)
        {
            // Set on every call, including the recursive default call, so the icon matches
            // whichever sort type is finally shown.
            this.costIcon.SetActive(sortType == EquipmentSortType.EquipCost);

            switch (sortType)
            {
                // The level goes on the Equal label, so it appears as plain text with no arrow.
                case EquipmentSortType.EquipLV:
                    this.ChangeLabel(LabelType.Equal, BattleMenuUtility.GetEquipLvLocalizedText(
                        equipmentCategoryType, this.sortValue.equipLv, this.sortValue.maxEquipLv, false));
                    break;
                case EquipmentSortType.Atk:
                    // With no equipped item the base is 0, so the raw stat shows as an increase.
                    int? atk = baseLvParam.HasValue ? baseLvParam.Value.atk : 0;
                    UpdateValueLabel(atk, sortValue.atk);
                    break;
                case EquipmentSortType.Def:
                    int? def = baseLvParam.HasValue ? baseLvParam.Value.def : 0;
                    UpdateValueLabel(def, sortValue.def);
                    break;
                case EquipmentSortType.Rarelity:
                    this.ChangeLabel(LabelType.Equal, LocalizeManager.Get("AboutUser_005_002", LocalizeManager.Get(MyPageDeckController.GetTierNameLabel(this.sortValue.tier))));
                    break;
                case EquipmentSortType.EquipCost:
                    this.ChangeLabel(LabelType.Cost, LocalizeManager.Get("AboutUser_003_028", this.sortValue.equipment_cost));
                    break;
                // A null base puts the raw bonus count on the Equal label with no arrow; a count
                // of 0 gives an empty label.
                case EquipmentSortType.HasBonus:
                    int? nullValue = null;
                    UpdateValueLabel(nullValue, sortValue.bonus_param_count);
                    break;
                // A null base with an item value of 0 gives a difference of 0, so the Equal label
                // is shown empty and the other labels are hidden.
                case EquipmentSortType.None:
                    UpdateValueLabel(null, 0);
                    break;
                default:
                    // With no default type set, no label is changed, and the labels keep whatever
                    // an earlier call showed.
                    if (this.defaultItemValueType.HasValue)
                    {
                        // This guard stops endless recursion when the default type reaches this
                        // branch too.
                        if (this.defaultItemValueType.Value != sortType)
                        {
                            UpdateValueLabel(baseLvParam, this.defaultItemValueType.Value);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Chooses the ↑/↓/= label from the difference. Example: base 50, item 62 shows "↑12". A
        /// difference of 0 shows an empty label. With a null base, the raw value goes on the Equal
        /// label.
        /// </summary>
        private void UpdateValueLabel(int? baseValue, int itemValue)
        {
            // HasValue is tested first because comparisons with a null int? are always false,
            // which would otherwise fall through to Minus.
            var labelType = !baseValue.HasValue ? LabelType.Equal
                : (itemValue > baseValue) ? LabelType.Plus
                : (itemValue == baseValue) ? LabelType.Equal
                : LabelType.Minus;
            var prefix = GetNumberPrefix(labelType);
            // A null base counts as 0 here, so num is then the raw item value.
            var num = (itemValue - (baseValue.HasValue ? baseValue.Value : 0));
            // prefix + num writes the int as text, so a negative difference keeps its own minus
            // sign after the arrow: base 40 and item 35 give "↓-5".
            this.ChangeLabel(labelType, (num == 0) ? string.Empty : prefix + num);
        }

        /// <summary>
        /// Shows only the label for labelType and hides the others.
        /// </summary>
        private void ChangeLabel(LabelType labelType, string value)
        {
            // Walks from Cost down to Plus. The chosen label gets the text and is shown, and every
            // other slot is hidden; for Minus, slot 1 is shown and slots 0, 2 and 3 are hidden.
            for (int i = (int)LabelType.Cost; i >= 0; i--)
            {
                GameObject theNumberLabel = this.aNumberLabel[i];
                if (theNumberLabel == null) { continue; }

                if ((int)labelType == i)
                {
                    theNumberLabel.ChangeLabel(value);
                    theNumberLabel.SetActive(true);
                }
                else
                {
                    theNumberLabel.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Equal, Cost and Num get no prefix.
        /// </summary>
        public static string GetNumberPrefix(LabelType type)
        {
            if (type == LabelType.Plus)
            {
                return "↑";
            }
            else if (type == LabelType.Minus)
            {
                return "↓";
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// EquipButtonのボタン管理クラス
    /// </summary>
    public class EquipButtonManager : TALDAREN.TaldarenButtonManager
    {
        /// <summary>
        /// Must be set before any click or UpdateValueLabel call, because all of them go through
        /// it.
        /// </summary>
        public MyPageDeckController parent;

        /// <summary>
        /// The category the grid currently shows; while it is null, UpdateValueLabel does nothing.
        /// </summary>
        public BrisanixEquipmentCategoryType? equipmentCategoryType;
        /// <summary>
        /// Returns null when no button has that uniqueID.
        /// </summary>
        public EquipButton Find(ulong uniqueID)
        {
            // A linear scan that casts every button to EquipButton, so each button registered here
            // must be one. When ids repeat, the first match is returned.
            EquipButton targetButton = null;
            foreach (ButtonDesc desc in this.aButtonDesc)
            {
                if (((EquipButton)desc.exButton).uniqueID == uniqueID)
                {
                    targetButton = ((EquipButton)desc.exButton);
                    break;
                }
            }
            return targetButton;
        }
        /// <summary>
        /// Casts the pressed button to EquipButton before forwarding it, which also requires that
        /// only EquipButtons are registered.
        /// </summary>
        public override void OnClick(UIButton uiButton)
        {
            parent.ClickItem((EquipButton)uiButton);
        }
        public override void OnStartLongPress(UIButton uiButton)
        {
            parent.StartLongPressItem((EquipButton)uiButton);
        }
        public int GetButtonNum()
        {
            return this.aButtonDesc.Count;
        }

        /// <summary>
        /// Refreshes every button's value label against the item equipped in the active category,
        /// and moves the equipped badge to it.
        /// </summary>
        public void UpdateValueLabel()
        {
            if (equipmentCategoryType.HasValue)
            {
                // Gets the unique id equipped in this category on the current deck. When no
                // equipment matches it, baseLvParam stays null, and Atk or Def then show each
                // item's raw stat as an increase.
                var uniqueID = MyPageDeckController.GetDeckUniqueIDByCategoryType(
                    parent.currentDeck, (BrisanixEquipmentCategoryType)equipmentCategoryType);
                var inst = parent.brisanixPlayerData.brisanixEquipments.GetEquipment(uniqueID);
                EquipmentLvParam? baseLvParam = null;
                if (inst != null)
                {
                    // Computed once from the equipped item's level and master id, then shared by
                    // every button.
                    baseLvParam = BrisanixGameCalc.CalcEquipmentLvParam(inst.lv, inst.master_id);
                }
                foreach (ButtonDesc desc in this.aButtonDesc)
                {
                    EquipButton targetButton = ((EquipButton)desc.exButton);
                    targetButton.UpdateValueLabel(baseLvParam, parent.equipmentSortInfos.GetCurrent((BrisanixEquipmentCategoryType)equipmentCategoryType).type);
                    // Only the button whose uniqueID equals the equipped id keeps the equipped
                    // badge; the badges on all other buttons are cleared.
                    targetButton.SetEquipBadge(targetButton.uniqueID == uniqueID);
                }
            }
        }
    }


}
