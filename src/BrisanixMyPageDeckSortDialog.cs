/*
 * Builds the sort dialog at runtime: one button per sort type is cloned from a prefab into the
 * grid, named by its index and labelled from textTable. SortCloseButton goes first in the list
 * passed to SetButton, so a button named "i" stands for sortTypes[i].
 */
using System.Collections.Generic;

public class BrisanixMyPageDeckSortDialog : TALDAREN.DialogManager.DialogBase
{
    public BrisanixMyPageDeckSortDialog(MyPageDeckController.EquipmentSortType[] sortTypes, Dictionary<MyPageDeckController.EquipmentSortType, string> textTable)
        : base("MypageDeckEquipFilterSortDialog", null)
    {
        TALDAREN.NGUIBridge.ChangeLabel(dialogGameObject, "SortTitleLabel", TALDAREN.LocalizeManager.Get("AboutUser_004_001"));

        var sv = TALDAREN.Utility.GetComponentDeep<UIScrollView>(dialogGameObject, "+10_SortButtonlScroll View");
        var grid = TALDAREN.Utility.GetComponentDeep<UIGrid>(sv.gameObject, "Grid");

        var obj = UnityEngine.Resources.Load("Prefabs/UI/MyPageDeck/MypageDeckEquipFilterSortButton") as UnityEngine.GameObject;
        var buttonNames = new string[sortTypes.Length + 1];

        buttonNames[0] = "SortCloseButton";
        for (var i = 0; i < sortTypes.Length; i++)
        {
            var ev = NGUITools.AddChild(grid.gameObject, obj);
            ev.name = i.ToString();
            // Each entry of sortTypes needs a key in textTable, or the dictionary lookup throws.
            TALDAREN.NGUIBridge.ChangeLabel(ev, "SortButtonLabel", textTable[sortTypes[i]]);
            buttonNames[i + 1] = ev.name;
        }
        sv.ResetPositionPlus(grid);

        SetButton(buttonNames);
    }
}
