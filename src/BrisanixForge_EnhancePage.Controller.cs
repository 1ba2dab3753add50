/*
 * Sorts the forge enhance page's equipment buttons by a chosen key and direction. SetSortType and
 * SetSortOrder store the choice in the shared EquipmentComparer and sort the equipment held by the
 * page's cacheButtons. Each button's gridSortID is set to its item's position in the result, and
 * the page's custom grid orders buttons by that field. Last, the view callback runs so the sort
 * label, the up and down markers and the scroll position follow the new choice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

public partial class BrisanixForge_EnhancePage : PageControllerBase<BrisanixForge_EnhancePage> {
    public class Controller {
        public ForgingMaterialSort currentFilter = ForgingMaterialSort.Weapon;
        public SortType currentSortType;
        public CommonDefine.SortOrder currentSortOrder = CommonDefine.SortOrder.DescendingOrder;

        /// <summary>
        /// Set by the page to its view's Update; RefreshView is its only caller here and passes
        /// null for the list.
        /// </summary>
        public System.Action<Controller, List<EquipmentInfo>> viewUpdateAction;

        private EquipmentComparer c = new EquipmentComparer();

        /// <summary>
        /// The comparer's sortOrder is set before the re-sort because Compare reads it. SetSortType
        /// is then reused with the current key to recompute the positions.
        /// </summary>
        public void SetSortOrder(CommonDefine.SortOrder sortOrder) {
            currentSortOrder = sortOrder;
            c.sortOrder = sortOrder;
            // ソート先は同じなのでタイプ変更で良い
            SetSortType(currentSortType);
        }

        public void SetSortType(SortType sortType) {
            currentSortType = sortType;
            c.sortType = sortType;

            // Needs the page instance and its buttons to exist; with no buttons both lists stay
            // empty and only the view refreshes.
            var buttonList = new List<ForgeEnhanceButton>(BrisanixForge_EnhancePage.instance.cacheButtons.Values);
            var equipmentList = new List<LogicPlayerData.TmpBrisanixEquipments.Equipment>();

            for (int i = 0; i < buttonList.Count; i++) equipmentList.Add(buttonList[i].equipment);
            equipmentList.Sort(c);

            for (int i = 0; i < equipmentList.Count; i++) {
                // Every id is found again because equipmentList was built from these same buttons;
                // for example, the third item after sorting gets gridSortID 2.
                BrisanixForge_EnhancePage.instance.cacheButtons[equipmentList[i].id].gridSortID = i;
            }

            RefreshView();
        }

        private void RefreshView() {
            if (viewUpdateAction != null) {
                viewUpdateAction(this, null);
            }
        }

        /// <summary>装備リストの任意ソートの為のComparer</summary>
        public class EquipmentComparer : System.Collections.Generic.IComparer<LogicPlayerData.TmpBrisanixEquipments.Equipment> {

            public SortType sortType;
            public CommonDefine.SortOrder sortOrder = CommonDefine.SortOrder.DescendingOrder;

            // ソート方法
            public int Compare(LogicPlayerData.TmpBrisanixEquipments.Equipment x, LogicPlayerData.TmpBrisanixEquipments.Equipment y) {
                int result = 0;
                switch (sortType) {
                    case SortType.Kind: {
                        // Kind with AscendingOrder: an x of material_type 2 against a y of 5 gives
                        // 3, which places x after y; tier breaks ties.
                        result = y.master.material_type - x.master.material_type;
                        if (result == 0) result = y.master.tier - x.master.tier;
                        break;
                    }
                    case SortType.Tier: {
                        result = y.master.tier - x.master.tier;
                        if (result == 0) result = y.master.material_type - x.master.material_type;
                        break;
                    }
                    case SortType.Lv: {
                        // Level subtracts y from x, the opposite operand order to the other keys'
                        // y minus x.
                        result = x.lv - y.lv;
                        if (result == 0) result = y.master.material_type - x.master.material_type;
                        break;
                    }
                    case SortType.Attr: {
                        // An attr of 0 is ranked as 99, so such equipment sorts as if it had the
                        // highest attribute number.
                        var xPriority = (x.master.attr == 0) ? 99 : x.master.attr;
                        var yPriority = (y.master.attr == 0) ? 99 : y.master.attr;
                        result = yPriority - xPriority;
                        // When the attributes are equal, the material type comparison decides.
                        if (result == 0) result = y.master.material_type - x.master.material_type;
                        break;
                    }
                    case SortType.Time: {
                        result = x.id.CompareTo(y.id);
                        if (result == 0) result = y.master.material_type - x.master.material_type;
                        break;
                    }
                    // PartExp and any other key without a case land here and compare master ids
                    // only.
                    default:
                        result = y.master.id - x.master.id;
                        break;
                }

                // 同等ステータスなら装備IDの値で
                if (result == 0) {
                    // Master id is the last tie-break, so two copies of the same master still
                    // compare equal.
                    result = y.master.id - x.master.id;
                }

                // ソート順が降順ならフラグ反転
                result = (sortOrder == CommonDefine.SortOrder.AscendingOrder) ? result : -result;

                return result;
            }
        }
    }
}
