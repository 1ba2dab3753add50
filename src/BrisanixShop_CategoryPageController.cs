/*
 * Root of the shop category page. On every Open it finds the scroll view and grid under the page
 * container. The first Open creates one button per category, ordered by disp_order, in a
 * horizontal grid split into two rows. Later Opens only refresh each button's badge. Either way,
 * the grid is repositioned and the scroll view reset afterwards.
 */
using UnityEngine;
using TALDAREN;

// カテゴリーページプレハブのルートスクリプト。
public class BrisanixShop_CategoryPageController : PageControllerBase<BrisanixShop_CategoryPageController>
{
    private bool isCategoriesInitialized;

	private BrisanixShop_CategoryButton[] compCategoryButtons;
	private GameObject gridObj;
	private UIGrid compCategoryGrid;
	private UIScrollView compCategoryScrollView;

    private void Awake()
	{
		pageContainer = this.gameObject;
	}

	private void Start()
	{
        basePageController = BrisanixShop_BasePageController.instance;
    }

	public override void Open()
	{
		base.Open();
        compCategoryScrollView = Utility.GetComponentDeep<UIScrollView>(pageContainer, "[+110_CategoryScrollView]");
		gridObj = Utility.FindChild(pageContainer, "[Grid]");
		compCategoryGrid = gridObj.GetComponent<UIGrid>();

        // Buttons are built once; the flag keeps repeated Opens from adding duplicates.
        if (!isCategoriesInitialized)
        {
            var categories = TALDAREN.Singleton<LogicShop>.instance.GetAllCategoryInfo();

        	// Example: 7 categories give maxPerLine = ceil(3.5) = 4, so rows of 4 and 3.
        	compCategoryGrid.arrangement = UIGrid.Arrangement.Horizontal;
            // 2段になる予定
            compCategoryGrid.maxPerLine = Mathf.CeilToInt(categories.Length / 2f);
        	compCategoryButtons = new BrisanixShop_CategoryButton[categories.Length];

            // disp_order が時々設定されていないため、並び替えて参照を保てるようにする
            System.Array.Sort(categories, (a, b) => 
                {
                    // Subtraction yields ascending disp_order.
                    return a.disp_order - b.disp_order;
                });

            for (int i = 0; i < categories.Length; i++)
            {
            	// Categories with id 0 get no button, so their array entry stays null.
            	if (categories[i].id == 0) 
					continue;

            	GameObject go = BrisanixShop_CategoryButton.Create(categories[i].id, gridObj);
            	// Button indices follow the sorted category order.
            	compCategoryButtons[i] = go.GetComponent<BrisanixShop_CategoryButton>();
            }

            isCategoriesInitialized = true;
        }
        else
        {
            for (int i = 0; i < compCategoryButtons.Length; i++)
            {
                // Skips the null entries left for id-0 categories.
                if (compCategoryButtons[i] == null)
                    continue;

                compCategoryButtons[i].RefreshBadge();
            }
        }

        compCategoryGrid.Reposition();
        compCategoryScrollView.ResetPosition();
    }

    public override void Undo()
	{
        BrisanixShopManager.instance.UndoSeqeunce();
	}

	protected override void CloseCommon()
	{
	}
}
