/*
 * Extends the base container helper with a message label, an equipment caption that starts hidden,
 * and a grid of slot icons. AddItemIcon clones one icon prefab into the grid for each of the
 * manager's maxCapacity slots and gives each slot a locked, empty, placeholder-text or sprite
 * look. It never clears the grid first, so ClearItemIcon must run before a second AddItemIcon, or
 * the icons pile up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

public class DefenceInfoDialogContainerHelper : DefenceDialogContainerHelperBase
{
	public class ItemIconDesc
	{
		public UIAtlas atlas;
		public string spriteName;
		public ItemIconDesc(UIAtlas atlas, string spriteName)
		{
			this.atlas = atlas;
			this.spriteName = spriteName;
		}
	}
	private UILabel compMessageLabel;
	protected UILabel compEquipmentMagicDrugsLabel;
	private UIGrid compGrid;
	private GameObject prefab;
	public DefenceInfoDialogContainerHelper(GameObject go, string headerText, string message) : base(go, headerText)
	{
		this.compGrid = Utility.GetComponentDeep<UIGrid>(go, "Grid");
		// The icon prefab is loaded once here and cloned per slot in AddItemIcon.
		this.prefab = (Resources.Load("Prefabs/Dialog/DefenceInfoIcon") as GameObject);
		this.compMessageLabel = Utility.GetComponentDeep<UILabel>(go, "MessageLabel");
		this.compMessageLabel.text = message;
		this.compEquipmentMagicDrugsLabel = Utility.GetComponentDeep<UILabel>(go, "EquipmentMagicDrugsLabel");
		this.compEquipmentMagicDrugsLabel.gameObject.SetActive(false);
	}
	public void AddItemIcon(DefenceInfoDialogContainerHelper.ItemIconDesc[] descs, int capacity, string emptyText)
	{
		if (descs == null)
		{
			return;
		}
		if (null == this.compGrid)
		{
			return;
		}
		if (null == BrisanixMagicLabManager.instance)
		{
			return;
		}
		// The slot count is the manager's maxCapacity, not descs.Length or capacity.
		for (int i = 0; i < BrisanixMagicLabManager.instance.maxCapacity; i++)
		{
			GameObject parent = UnityEngine.Object.Instantiate<GameObject>(this.prefab);
			NGUIBridge.ChangeParent(this.compGrid.gameObject, parent);
			this.compGrid.Reposition();
			UILabel iconLabel = Utility.GetComponentDeep<UILabel>(parent, "IconLabel");
			UISprite iconSprite = Utility.GetComponentDeep<UISprite>(parent, "IconSprite");
			UISprite disableSprite = Utility.GetComponentDeep<UISprite>(parent, "DisableSprite");
			// A slot is locked only when descs has no entry for it and the unit's level is below
			// its unlock level; a slot that has a desc is never shown as locked.
			if (descs.Length <= i && BrisanixMagicLabManager.instance.currentUnit.level < BrisanixMagicLabManager.instance.GetCapacityUnlockLv(i))
			{
				disableSprite.gameObject.SetActive(true);
				iconSprite.gameObject.SetActive(false);
				iconLabel.text = LocalizeManager.Get("Defenses_UpGrade_003_009", BrisanixMagicLabManager.instance.GetCapacityUnlockLv(i));
			}
			else
			{
				disableSprite.gameObject.SetActive(false);
				iconSprite.gameObject.SetActive(true);
				iconLabel.text = string.Empty;
				// A slot past descs is left empty with no label. A slot inside descs but at or
				// beyond capacity keeps its sprite active, with the prefab's sprite, and an empty
				// label.
				if (descs.Length <= i)
				{
					iconSprite.gameObject.SetActive(false);
				}
				else if (capacity > i)
				{
					if (!(null == iconLabel) && !(null == iconSprite))
					{
						parent.SetActive(true);
						// A null desc or one with an empty sprite name shows emptyText instead of
						// an icon.
						if (!this.IsAvailableItemIconDesc(descs, i))
						{
							iconLabel.text = emptyText;
							iconLabel.cachedGameObject.SetActive(true);
							iconSprite.cachedGameObject.SetActive(false);
						}
						else
						{
							DefenceInfoDialogContainerHelper.ItemIconDesc itemIconDesc = descs[i];
							// A null atlas keeps the prefab's atlas, and only the sprite name
							// changes.
							if (null != itemIconDesc.atlas)
							{
								iconSprite.atlas = itemIconDesc.atlas;
							}
							iconSprite.spriteName = itemIconDesc.spriteName;
							iconLabel.cachedGameObject.SetActive(false);
							iconSprite.cachedGameObject.SetActive(true);
						}
					}
				}
			}
		}
	}
	public void ClearItemIcon()
	{
		if (null == this.compGrid)
		{
			return;
		}
		List<Transform> childList = this.compGrid.GetChildList();
		foreach (Transform current in childList)
		{
			current.gameObject.SetActive(false);
			// Each child is hidden and removed from the grid before DestroyImmediate, so
			// Reposition below lays out an empty grid.
			this.compGrid.RemoveChild(current);
			UnityEngine.Object.DestroyImmediate(current.gameObject);
		}
		this.compGrid.transform.DetachChildren();
		this.compGrid.Reposition();
	}
	public void SetMagicLaboLabel()
	{
		if (null == this.compEquipmentMagicDrugsLabel)
		{
			return;
		}
		// This only shows the caption; the constructor hides it, so it stays hidden unless this is
		// called.
		this.compEquipmentMagicDrugsLabel.gameObject.SetActive(true);
	}
	private bool IsAvailableItemIconDesc(DefenceInfoDialogContainerHelper.ItemIconDesc[] descs, int idx)
	{
		if (descs == null)
		{
			return false;
		}
		if (descs.Length <= idx)
		{
			return false;
		}
		DefenceInfoDialogContainerHelper.ItemIconDesc itemIconDesc = descs[idx];
		return itemIconDesc != null && !string.IsNullOrEmpty(itemIconDesc.spriteName);
	}
}
