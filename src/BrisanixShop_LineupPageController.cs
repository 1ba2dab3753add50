/*
 * Root of the shop lineup page. Open finds the item scroll view and grid, sorts the shop's lineup
 * by disp_order, creates one item button per entry under the grid, then repositions the grid and
 * resets scrolling. CloseCommon destroys the grid's children so the next Open can rebuild the
 * list. Undo delegates to the shop manager, and Start links this page to the category page as its
 * predecessor.
 */
using UnityEngine;
using System.Collections.Generic;

using TALDAREN;

// ラインナップページプレハブのルートスクリプト
public class BrisanixShop_LineupPageController : PageControllerBase<BrisanixShop_LineupPageController>
{
	private GameObject gridObj;
	private GameObject categoryBackButton;

	private UIGrid grid;
	private UIScrollView scrollview;


    private void Awake()
	{
		pageContainer = this.gameObject;
	}

	private void Start()
	{
        basePageController = BrisanixShop_BasePageController.instance;
		beforePageController = BrisanixShop_CategoryPageController.instance;
	}

	public override void Open()
	{
		base.Open();

		// スクロールビュと一ページの中のグリッドの取得
        scrollview = Utility.GetComponentDeep<UIScrollView>(pageContainer, "+120_ItemScrollView");

		gridObj = Utility.FindChild(pageContainer, "ItemGrid");
		grid = gridObj.GetComponent<UIGrid>();

		ShopItemInfo[] targetItems = Singleton<LogicShop>.instance.lineupList;
        // Subtraction yields ascending disp_order.
        System.Array.Sort(targetItems, (a, b) => { return a.disp_order - b.disp_order; });   //念のため整列

        List<GameObject> gos = new List<GameObject>();	// 遅延セットアップ先

		for (int i = 0; i < targetItems.Length; i++)
		{
			GameObject go = BrisanixShop_ItemButton.Create(targetItems[i].id, gridObj);
            // Items for which Create returns null are left out.
            if (go != null)
                gos.Add(go);
		}

        // GUI リポジション
        grid.Reposition();
        scrollview.ResetPosition();

	}

    public override void  Undo ()
	{
        BrisanixShopManager.instance.UndoSeqeunce();
	}

	protected override void CloseCommon()
	{
        // Destroys every item button created by Open.
        if (gridObj != null)
        {
            foreach (Transform child in gridObj.transform) 
            {
                GameObject.Destroy(child.gameObject);
            }
        }
	}
}
