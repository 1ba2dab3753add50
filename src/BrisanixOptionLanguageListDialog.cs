/*
 * Builds the language picker from the language master. Entries are sorted by disp_order, and each
 * gets a prefab-cloned button named by its localization_key and labelled with the localized
 * option_text_key. The names go to SetButton with CloseButton first. Showing the close button at
 * the end also enables Undo through the shared flag.
 */
using System;
using System.Collections.Generic;
using TALDAREN;
using UnityEngine;

public class BrisanixOptionLanguageListDialog : DialogManager.DialogBase
{
    private bool m_IsCloseButtonVisible;

    public BrisanixOptionLanguageListDialog()
        : base("OptionLanguageListDialogContainer", null)
    {
        int cntButton = 0;

        var UIScroll_Base = Utility.GetComponentDeep<UIScrollView>(dialogGameObject, "Scroll View");
        var UIGrid_Base = Utility.GetComponentDeep<UIGrid>(dialogGameObject, "Grid");

        // One slot for CloseButton plus one per languageMasterLkey entry; the loop below fills one
        // slot per languageMaster entry.
        string[] buttonNames = new string[Worker.WorkerMasterData.instance.languageMasterLkey.Count + 1];
        var buttonPrefab = Resources.Load("Prefabs/Dialog/OptionLanguageListbutton") as GameObject;

        buttonNames[cntButton++] = "CloseButton";

        var sortedLanguageList = new List<LanguageMaster>(Worker.WorkerMasterData.instance.languageMaster.Values);
        // Subtraction comparer: disp_order 3 against 5 gives -2, so the 3 entry comes first.
        sortedLanguageList.Sort((a, b) => (int)(a.disp_order - b.disp_order));
        
        foreach (var e in sortedLanguageList)
        {
            buttonNames[cntButton++] = e.localization_key;

            var buttonObj = GameObject.Instantiate(buttonPrefab) as GameObject;
            buttonObj.name = buttonNames[cntButton - 1];
            var label = buttonObj.GetComponentInChildren<UILabel>();
            label.text = LocalizeManager.Get(e.option_text_key);
            NGUIBridge.ChangeParent(UIGrid_Base.gameObject, buttonObj);
        }

        UIScroll_Base.ResetPositionPlus(UIGrid_Base, "BGDragContainer");
        SetButton(buttonNames);
        this.useCloseButton = true;
    }

    public bool useCloseButton
    {
        set
        {
            GameObject closeButton = Utility.FindChild( dialogGameObject, "CloseButton" );
            closeButton.SetActive(value);
            this.m_IsCloseButtonVisible = value;
        }
    }

    public override void Undo()
    {
        if (!this.m_IsCloseButtonVisible) { return; }
        base.Undo();
    }
}
