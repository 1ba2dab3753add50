using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// The shop screen driven by BrisanixShopManager's states: the category list, the item lineup
/// the manager chose (the pixie shop has its own lineup container), the back button, the orb count
/// and the pixie shop event mark.
/// </summary>
public class BrisanixShopController : PageControllerBase<BrisanixShopController>
{
	public UIAtlasCache atlasCache = new UIAtlasCache("Atlas/");
	public UIButton backButton { get; private set; }

	private GameObject categoryContainer;
	private GameObject itemContainer;
	private UIGrid categoryGrid;
	private UIGrid itemGrid;
	private UILabel orbLabel;
	private List<GameObject> categoryButtons = new List<GameObject>();
	private List<BrisanixShop_ItemButtonBase> itemButtons = new List<BrisanixShop_ItemButtonBase>();

	private void Awake()
	{
		if (pageContainer == null)
		{
			pageContainer = gameObject;
		}
	}

	public override void Open()
	{
		base.Open();
		RefreshCommonContainerReference();
		RefreshOrb();
	}

	/// <summary>
	/// Looks the containers up again; the pixie shop shows its lineup in its own container.
	/// </summary>
	public void RefreshCommonContainerReference()
	{
		if (pageContainer == null)
		{
			return;
		}
		bool isPixieShop = BrisanixShopManager.instance.isPixieShopOpened;
		categoryContainer = Utility.FindChild(pageContainer, "CategoryContainer");
		itemContainer = Utility.FindChild(pageContainer, isPixieShop ? "PixieShopItemContainer" : "ItemContainer");
		categoryGrid = Utility.GetComponentDeep<UIGrid>(pageContainer, "CategoryGrid");
		itemGrid = Utility.GetComponentDeep<UIGrid>(pageContainer, isPixieShop ? "PixieShopItemGrid" : "ItemGrid");
		backButton = Utility.GetComponentDeep<UIButton>(pageContainer, "BackButton");
		orbLabel = Utility.GetComponentDeep<UILabel>(pageContainer, "OrbLabel");
	}

	/// <summary>
	/// Shows the part of the shop for the manager's state: the categories, or the lineup with the
	/// back button leading to them (not in the pixie shop, which has no categories).
	/// </summary>
	public void OpenSubContainer()
	{
		bool isItem = BrisanixShopManager.instance.currentState == BrisanixShopManager.ShopState.SelectItem;
		if (categoryContainer != null)
		{
			categoryContainer.SetActive(!isItem);
		}
		if (itemContainer != null)
		{
			itemContainer.SetActive(isItem);
		}
		if (backButton != null)
		{
			backButton.enabled = isItem && !BrisanixShopManager.instance.isPixieShopOpened;
		}
		if (isItem)
		{
			RefreshItemButtons(true);
		}
		else
		{
			RefreshCategoryButtons();
		}
	}

	public void ChangeLineup()
	{
		RefreshCommonContainerReference();
		OpenSubContainer();
	}

	/// <summary>
	/// Rebuilding makes the buttons again from the manager's lineup; otherwise each one redraws.
	/// </summary>
	public void RefreshItemButtons(bool isRebuilding)
	{
		if (isRebuilding)
		{
			ClearItemButtons();
			ShopItemInfo[] lineup = BrisanixShopManager.instance.currentLineupList;
			if (lineup != null && itemGrid != null)
			{
				System.Array.Sort(lineup, (a, b) => a.disp_order - b.disp_order);
				foreach (ShopItemInfo item in lineup)
				{
					BrisanixShop_ItemButtonBase button = BrisanixShopManager.instance.isPixieShopLineup ?
						BrisanixShop_ItemButtonBase.Create<BrisanixShop_PixieShopItemButton>(item, itemGrid) :
						BrisanixShop_ItemButtonBase.Create<BrisanixShop_ItemButton>(item, itemGrid);
					if (button != null)
					{
						itemButtons.Add(button);
					}
				}
			}
		}
		else
		{
			foreach (BrisanixShop_ItemButtonBase button in itemButtons)
			{
				button.RefreshView();
			}
		}
		if (itemGrid != null)
		{
			itemGrid.Reposition();
		}
	}

	public void RefreshOrb()
	{
		var player = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
		if (orbLabel != null && player != null)
		{
			orbLabel.text = player.orb_num.ToString();
		}
	}

	public void SetPixieShopEventUI(bool isActive)
	{
		if (pageContainer != null)
		{
			NGUIBridge.ChangeActive(pageContainer, "PixieShopEventContainer", isActive);
		}
	}

	public override void ClickButton(UIButton uiButton)
	{
		switch (uiButton.name)
		{
		case "CloseButton":
			BrisanixShopManager.instance.Close();
			break;
		case "BackButton":
			BrisanixShopManager.instance.UndoSeqeunce();
			break;
		}
	}

	public override void Undo()
	{
		BrisanixShopManager.instance.UndoSeqeunce();
	}

	protected override void CloseCommon()
	{
		ClearItemButtons();
		base.CloseCommon();
	}

	private void RefreshCategoryButtons()
	{
		if (categoryGrid == null)
		{
			return;
		}
		if (categoryButtons.Count == 0)
		{
			var categories = new List<ShopCategoryInfo>(LogicDataBase.instance.GetShopCategoryTabel().Values);
			categories.Sort((a, b) => a.disp_order - b.disp_order);
			foreach (ShopCategoryInfo category in categories)
			{
				if (!category.shop_display)
				{
					continue;
				}
				GameObject go = BrisanixShop_CategoryButton.Create(category.id, categoryGrid.gameObject);
				if (go != null)
				{
					categoryButtons.Add(go);
				}
			}
		}
		else
		{
			foreach (GameObject go in categoryButtons)
			{
				go.GetComponent<BrisanixShop_CategoryButton>().RefreshBadge();
			}
		}
		categoryGrid.Reposition();
	}

	private void ClearItemButtons()
	{
		foreach (BrisanixShop_ItemButtonBase button in itemButtons)
		{
			if (button != null)
			{
				Destroy(button.gameObject);
			}
		}
		itemButtons.Clear();
	}
}
