/*
 * Builds the sort dialog's buttons at construction time. The returned button name is either the
 * close button or a sort button's index in sortTypes as text. If the dialog object failed to load,
 * only the close button is registered.
 */
using System.Collections.Generic;
using TALDAREN;
using UnityEngine;

/// <summary>
/// 装備強化の並び替えダイアログ。並び替えの種類ごとにボタンを作り、ボタン名を並びの番号にする
/// (押されたボタン名が "0", "1"... なら sortTypes のその番号、"SortCloseButton" なら変更なし)。
/// </summary>
public class EquipmentEnhanceSortDialog : DialogManager.DialogBase
{
	public EquipmentEnhanceSortDialog(BrisanixForge_EnhancePage.SortType[] sortTypes, Dictionary<BrisanixForge_EnhancePage.SortType, string> textTable)
		: base("EquipmentEnhanceSortDialog", null)
	{
		// The close button comes first so it is registered even when no sort buttons are made.
		var names = new List<string> { "SortCloseButton" };
		if (dialogGameObject != null)
		{
			NGUIBridge.ChangeLabel(dialogGameObject, "SortTitleLabel", LocalizeManager.Get("AboutUser_004_001"));
			var grid = Utility.GetComponentDeep<UIGrid>(dialogGameObject, "Grid");
			var buttonPrefab = Resources.Load("Prefabs/UI/MyPageDeck/MypageDeckEquipFilterSortButton") as GameObject;
			for (var i = 0; i < sortTypes.Length; i++)
			{
				var button = NGUITools.AddChild(grid.gameObject, buttonPrefab);
				button.name = i.ToString();
				// The dictionary indexer throws if textTable has no entry for one of the sort
				// types.
				NGUIBridge.ChangeLabel(button, "SortButtonLabel", LocalizeManager.Get(textTable[sortTypes[i]]));
				names.Add(button.name);
			}
			// Asks the grid to lay out the newly added buttons on its next update.
			grid.repositionNow = true;
		}
		SetButton(names.ToArray());
	}
}
