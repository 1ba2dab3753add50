/*
 * Builds the filter dialog's buttons at runtime, one for each filter in the forge or picture-book
 * list. Each button is named after its filter and labelled from column 1 or 0 of the label table.
 * The names are registered with the close button so that clicks arrive under those names.
 */
using System.Collections.Generic;
using TALDAREN;
using UnityEngine;

/// <summary>
/// 鍛冶素材の絞り込みダイアログ。絞り込みごとにボタンを作り、ボタン名を ForgingMaterialSort の名前にする
/// (鍛冶では BrisanixForge_ForgingMaterialPage.ForgeFilter、図鑑では PicBookFilter)。
/// </summary>
public class BrisanixForge_ForgingMaterialSortDialog : DialogManager.DialogBase
{
	public BrisanixForge_ForgingMaterialSortDialog(bool isPicBook) :
		base("BrisanixForge_ForgingMaterialSortDialog", null)
	{
		var names = new List<string> { "SortCloseButton" };
		if (dialogGameObject != null)
		{
			var filters = isPicBook ? BrisanixForge_ForgingMaterialPage.PicBookFilter : BrisanixForge_ForgingMaterialPage.ForgeFilter;
			var grid = Utility.GetComponentDeep<UIGrid>(dialogGameObject, "Grid");
			var buttonPrefab = Resources.Load("Prefabs/UI/MyPageDeck/MypageDeckEquipFilterSortButton") as GameObject;
			foreach (var filter in filters)
			{
				var button = NGUITools.AddChild(grid.gameObject, buttonPrefab);
				button.name = filter.ToString();
				NGUIBridge.ChangeLabel(button, "SortButtonLabel", LocalizeManager.Get(BrisanixForge_ForgingMaterialPage.FilterLabelTable[filter][isPicBook ? 1 : 0]));
				names.Add(button.name);
			}
			grid.repositionNow = true;
		}
		// This line also runs without the dialog object, registering only the close button.
		SetButton(names.ToArray());
	}
}
