/*
 * Runs a forging screen with two tabs: a scrolling list of forging materials the player can pick
 * and forge, and a picture book of equipment shown 15 icons per page. Open re-initialises the view
 * and then builds one tab. The material tab creates its buttons once and later only refreshes
 * them. The book tab runs a coroutine that creates its fixed icons once; PicBookController then
 * filters, sorts and pages the equipment data and pushes each page to PageView.UpdatePicBookPage
 * through viewUpdateAction. Dialogs report the pressed button's name, which is mapped back to a
 * filter or sort choice, and buttons reach this page through its singleton instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;


public class BrisanixForge_ForgingMaterialPage : PageControllerBase<BrisanixForge_ForgingMaterialPage>
{
	/// <summary>
	/// Keeps the book tab's filter, sort and page state for the page's lifetime, so leaving and
	/// reopening the tab keeps the last choices.
	/// </summary>
	private PicBookController picBookCtr = new PicBookController();
	/// <summary>
	/// Searched by atlas name in ForgeEquipButton.SetIcon and passed to the equipment detail
	/// dialog.
	/// </summary>
	protected UIAtlasCache atlasCache = new UIAtlasCache("Atlas/Equipments/");
	/// <summary>
	/// Set only at the end of the first book-tab coroutine run; afterwards the coroutine refreshes
	/// the existing icons instead of creating more.
	/// </summary>
	public bool isPicBookPageInitialized = false;
	/// <summary>
	/// Used both as the number of icons created and as the page size in PicBookController's page
	/// arithmetic.
	/// </summary>
	public const int PicBookIconNum = 15; //本の図鑑はスクロールしない
	/// <summary>
	/// The book sort dialog returns an index into this array as text, which ClickButton parses
	/// back, so the order here defines that index mapping.
	/// </summary>
	private MyPageDeckController.EquipmentSortType[] picBookSort = {
		MyPageDeckController.EquipmentSortType.Kind,
	    MyPageDeckController.EquipmentSortType.Rarelity,
	    MyPageDeckController.EquipmentSortType.EquipCost
	};

	[SerializeField]
	private GameObject iconPrefab;

	/// <summary>
	/// Holder that SetForgeFilter moves hidden material buttons into; Open deactivates it, so the
	/// buttons parked there are not shown.
	/// </summary>
	private GameObject goTemporary;

	/// <summary>
	/// The book icons in creation order; UpdatePicBookPage fills them slot by slot from the current
	/// page's data.
	/// </summary>
	public List<ForgeEquipButton> acquiredListButtons = new List<ForgeEquipButton> ();

	/// <summary>
	/// 鍛冶屋のフィルタタイプ
	/// </summary>
	//デフォルトは、全表示
	ForgingMaterialSort currentSortType = ForgingMaterialSort.All;

	/// <summary>
	/// 図鑑のソート名前テーブル
	/// </summary>
	public readonly Dictionary <MyPageDeckController.EquipmentSortType, string> sortTypeToText = new Dictionary <MyPageDeckController.EquipmentSortType, string> () {
		{ MyPageDeckController.EquipmentSortType.None, string.Empty },
		{ MyPageDeckController.EquipmentSortType.Kind, "AboutUser_004_003" },
		{ MyPageDeckController.EquipmentSortType.Date, "AboutUser_004_004" },
		{ MyPageDeckController.EquipmentSortType.Atk, "AboutUser_004_009" },
		{ MyPageDeckController.EquipmentSortType.Def, "AboutUser_004_011" },
		{ MyPageDeckController.EquipmentSortType.Attribute, "AboutUser_004_005" },
		{ MyPageDeckController.EquipmentSortType.Favorite, "AboutUser_004_006" },
		{ MyPageDeckController.EquipmentSortType.Rarelity, "AboutUser_004_007" },
		{ MyPageDeckController.EquipmentSortType.EquipCost, "AboutUser_004_013" },
		{ MyPageDeckController.EquipmentSortType.HasBonus, "AboutUser_004_015" },
		{ MyPageDeckController.EquipmentSortType.EquipLV, "Enhancing_005_002" },
	};

	/// <summary>
	/// 鍛冶屋のフィルタ名前テーブル
	/// </summary>
	public  static readonly Dictionary <ForgingMaterialSort, string[]> FilterLabelTable = new Dictionary <ForgingMaterialSort, string[]> () {
		{ ForgingMaterialSort . All, new string[] { "Forging_001_007", "Forging_001_007" } },
		{ ForgingMaterialSort . Weapon, new string[] { "Forging_001_009", "Forging_012_004" } },
		{ ForgingMaterialSort . Armor, new string[] { "Forging_001_010", "Forging_012_005" } },
		{ ForgingMaterialSort . Accessory, new string[] { "Forging_001_019", "Forging_012_006" } },
		{ ForgingMaterialSort . TwinBlades, new string[] { "Forging_001_011", "Forging_012_007" } },
		{ ForgingMaterialSort . Broadsword, new string[] { "Forging_001_012", "Forging_012_008" } },
		{ ForgingMaterialSort . Bow, new string[] { "Forging_001_013", "Forging_012_009" } },
		{ ForgingMaterialSort . Staff, new string[] { "Forging_001_014", "Forging_012_010" } },
		{ ForgingMaterialSort . Axe, new string[] { "Forging_001_031", "Forging_012_015" } },
		{ ForgingMaterialSort . Knuckles, new string[] { "Forging_001_032", "Forging_012_016" } },
		{ ForgingMaterialSort . Helm, new string[] { "Forging_001_015", "Forging_012_011" } },
		{ ForgingMaterialSort . BodyArmor, new string[] { "Forging_001_016", "Forging_012_012" } },
		{ ForgingMaterialSort . Gloves, new string[] { "Forging_001_017", "Forging_012_013" } },
		{ ForgingMaterialSort . Boots, new string[] { "Forging_001_018", "Forging_012_014" } },
	};

	// 鍛冶屋フィルターボタンの順。
	// サーバーの CommonDefine.ForgingMaterialSort の定義と合わせること。
	// また、FilterLabelTable にも全ての材料が記述されていなければならない。
	public static readonly ForgingMaterialSort[] ForgeFilter = {
		ForgingMaterialSort.All,
		ForgingMaterialSort.Weapon,
		ForgingMaterialSort.Armor,
		ForgingMaterialSort.Accessory,
		ForgingMaterialSort.TwinBlades,
		ForgingMaterialSort.Broadsword,
		ForgingMaterialSort.Bow,
		ForgingMaterialSort.Staff,
		ForgingMaterialSort.Helm,
		ForgingMaterialSort.BodyArmor,
		ForgingMaterialSort.Gloves,
		ForgingMaterialSort.Boots,
	};

	/// <summary>
	/// Same order as ForgeFilter but without All, so the book filter dialog can only choose a
	/// specific category; the dialog's button name is matched against these enum names.
	/// </summary>
	public static readonly ForgingMaterialSort[] PicBookFilter = {
		ForgingMaterialSort.Weapon,
		ForgingMaterialSort.Armor,
		ForgingMaterialSort.Accessory,
		ForgingMaterialSort.TwinBlades,
		ForgingMaterialSort.Broadsword,
		ForgingMaterialSort.Bow,
		ForgingMaterialSort.Staff,
		ForgingMaterialSort.Helm,
		ForgingMaterialSort.BodyArmor,
		ForgingMaterialSort.Gloves,
		ForgingMaterialSort.Boots,
	};

	/// <summary>
	/// 鍛冶・図鑑ページの状態
	/// </summary>
	public enum PageTab
	{
		Forge,
		PicBook
	}

	/// <summary>
	/// Chooses which tab Open builds; OpenForgePage and OpenPicBookPage set it before reopening.
	/// </summary>
	PageTab currentPage = PageTab.Forge;

	/// <summary>
	/// Re-initialised on every Open, which looks up all of its UI components again by name.
	/// </summary>
	private PageView view = new PageView ();

	public override void Open ()
	{
		base . Open ();

		// Must run before either branch, because both branches and the later filter code use the
		// components Init finds.
		view . Init (this);
		if (currentPage == PageTab.Forge)
		{
			view . OpenMaterialPage ();
			CreateForgingMaterialButtons ();
		} else
		{
			view . OpenPicBookPage (picBookCtr);
			// A coroutine because the first build waits for the manager to load the acquired list
			// before the icons are made.
			StartCoroutine (CreatePicBookAcquiredListButtons ());
		}

		// SetForgeFilter needs this holder to park hidden material buttons.
		goTemporary = Utility . FindChild (pageContainer, "TemporaryContainer");
		goTemporary . SetActive (false);
	}

	protected override void CloseCommon ()
	{
		base . CloseCommon ();
	}

	/// <summary>
	/// Delegates undo to the base forging page and does nothing if that page's instance does not
	/// exist.
	/// </summary>
	public override void Undo ()
	{
		if (null == SingletonMonoBehaviour <BrisanixForge_ForgingBasePage> . instance)
			return;
		SingletonMonoBehaviour <BrisanixForge_ForgingBasePage> . instance . Undo ();
	}

	/// <summary>
	/// 鍛冶ページを開く
	/// </summary>
	public void OpenForgePage ()
	{
		// Switches the tab and rebuilds the page through Open.
		currentPage = PageTab . Forge;
		Open ();
	}

	/// <summary>
	/// 図鑑ページを開く
	/// </summary>
	public void OpenPicBookPage ()
	{
		currentPage = PageTab . PicBook;
		Open ();
	}


	/// <summary>
	/// Filled on the first forge-tab open; an empty list sends every Open down the creation branch
	/// again.
	/// </summary>
	List<BrisanixForge_ForgingMaterialButton> compMaterialButtonList = new List<BrisanixForge_ForgingMaterialButton> ();


	/// <summary>
	/// 素材ボタンを生成する
	/// </summary>
	void CreateForgingMaterialButtons ()
	{
		// 初生成
		if (compMaterialButtonList . Count == 0)
		{
			// Buttons are built from the unfiltered list; SetForgeFilter later only reparents them
			// rather than rebuilding.
			compMaterialButtonList = MakeForgingMaterialButtons (
				SingletonMonoBehaviour <BrisanixForgeManager> . instance . GetMaterialList (ForgingMaterialSort . All),
				view . compGrid
			);

			// 素材ボタンをタップしたときのリスナーを登録
			foreach (var material in compMaterialButtonList)
			{
				// Copied into a local inside the loop so each delegate captures its own material.
				var desc = material . desc;
				var buttom = material . gameObject . GetComponent <UIButton> ();
				// EventDelegate.Set replaces the existing listeners instead of adding one, so
				// repeated opens never stack handlers.
				EventDelegate .
					Set (buttom . onClick, delegate ()
					{
						SingletonMonoBehaviour <BrisanixForgeManager> . instance . OnForgingMaterialSelected (desc);
					});
			}

			// スクロールの座標補正

			view . compScrollview . ResetPositionPlus (view . compGrid, "BGDragContainer", null);
		} else
		{
			// On later opens the buttons are reused: each is refreshed and its single listener is
			// set again.
			foreach (var material in compMaterialButtonList)
			{
				// 色更新する
				material . Refresh ();

				var desc = material . desc;
				var buttom = material . gameObject . GetComponent <UIButton> ();
				EventDelegate .
					Set (buttom . onClick, delegate ()
					{
						SingletonMonoBehaviour <BrisanixForgeManager> . instance . OnForgingMaterialSelected (desc);
					});
			}
		}
	}

	/// <summary>
	/// First run creates the icons and draws the first Weapon page; later runs re-read each filled
	/// icon's equipment info so acquisition state is current.
	/// </summary>
	IEnumerator CreatePicBookAcquiredListButtons ()
	{
		if (isPicBookPageInitialized)
		{
			foreach (var button in acquiredListButtons)
			{
				// Icons set up with SetupEmpty have no equipment and are left as they are.
				if (button . desc == null)
					continue;
				var info = EquipmentDataHelper . GetEquipmentInfo (button . desc . equipmentID);
				button . Setup (info);
				button . isAllWidgetTarget = true;
				// Gray mode and clickability both follow isAcquired, so icons for equipment not
				// yet acquired cannot open the detail dialog.
				button . ChangeGrayMode (info . isAcquired);
				button . isEnabled = info . isAcquired;
			}
		} else
		{
			// The spinner covers the load; the callback's success flag is not checked, and
			// creation continues once the coroutine ends.
			BrisanixGameSystemManager . instance . StartLoadSpinner (true);

			yield return StartCoroutine (SingletonMonoBehaviour <BrisanixForgeManager> . instance.InitializeAcquiredList (delegate (bool isSuccess) {
			}));
			// Wired before SetFilter below, so the first filter call actually draws a page.
			picBookCtr . viewUpdateAction = view . UpdatePicBookPage;

			// The prefab is loaded from Resources only when none was assigned in the inspector.
			if (iconPrefab == null)
			{
				iconPrefab = Resources.Load ("Prefabs/UI/Forge/ForgePicBookButton") as GameObject;
			}
			for (int i = 0; i < PicBookIconNum; i++)
			{
				var button = AddEmptyIcon (view . compForgingPicBookScrollViewGrid);
				if (button != null)
				{
					// ReplaceComponent is given the icon's existing UIButton and returns the
					// ForgeEquipButton that is used from here on.
					var equipButton = button . gameObject . ReplaceComponent <UIButton, ForgeEquipButton> (button);
					// Fixes this icon's slot for PicBookUIGrid.Sort, so layout order matches
					// acquiredListButtons order.
					equipButton . gridSortID = i;
					equipButton . SetupEmpty ();
					equipButton . useGrayMode = true;

					// Destroy裏処理で順序がくるうのでここで破棄
					var listOpt = equipButton . gameObject . GetComponent <ScrollViewListOpt> ();
					UnityEngine.Object . Destroy (listOpt);

					acquiredListButtons . Add (equipButton);
				}
			}
			BrisanixGameSystemManager . instance . StopLoadSpinner ();
			// Resets to page 0, builds and sorts the Weapon list, and draws it through
			// viewUpdateAction.
			picBookCtr . SetFilter (ForgingMaterialSort . Weapon);

			// Set last, so only a completed build switches later opens to the refresh path.
			isPicBookPageInitialized = true;
		}
	}

	/// <summary>
	/// Instantiates the icon prefab under the grid and returns the UIButton on the object carrying
	/// the BoxCollider; returns null if instantiation or that lookup fails, and the caller skips
	/// null, leaving fewer icons.
	/// </summary>
	UIButton AddEmptyIcon (UIGrid compGrid)
	{
		var go = NGUITools .AddChild (compGrid . gameObject, iconPrefab);

		var collision = (null == go) ? null : go . FindComponentAll <BoxCollider> ();
		var goButton = (null == collision) ? null : collision . gameObject;
		UIButton returnObject = null;

		if (goButton == null)
		{
		}else
		{
			returnObject = goButton . GetComponent <UIButton> ();
		}
		return returnObject;
	}

	/// <summary>
	/// 素材ボタンを生成する
	/// </summary>
	/// <param name='materialList'>
	/// 素材リスト
	/// </param>
	/// <param name='compGrid'>
	/// 親
	/// </param>
	public static List<BrisanixForge_ForgingMaterialButton> MakeForgingMaterialButtons (List<ForgingMaterialDesc> materialList, UIGrid compGrid)
	{
		// グリッドに登録
		List<BrisanixForge_ForgingMaterialButton> retList = new List<BrisanixForge_ForgingMaterialButton> (materialList . Count);
		// One button per material in list order; the capacity is preset from the list count.
		foreach (ForgingMaterialDesc desc in materialList)
		{
			var materialButton = BrisanixForge_ForgingMaterialButton . Create (desc, compGrid . gameObject);
			materialButton . gameObject . name = desc . material_id . ToString ();
			retList . Add (materialButton);	// リストで保持
		}
		return retList;
	}

	/// <summary>
	/// 素材詳細ダイアログ表示
	/// </summary>
	public void ShowMaterialInfoDialog ()
	{
		// Works on the material the manager currently has selected; the dialog shows the training
		// time the current unit computes from that material.
		ForgingMaterialDesc desc = SingletonMonoBehaviour <BrisanixForgeManager> . instance . selectedMaterialDesc;
		var dialog = new BrisanixForge_MaterialInfoDialog (desc, SingletonMonoBehaviour <BrisanixForgeManager> . instance . currentUnit . GetTrainingTime (desc . training_time));
		StartCoroutine (SingletonMonoBehaviour <DialogManager> . instance . Exec (dialog, false, delegate (string btn) {
			// Only the start button continues to forging; any other button closes the dialog with
			// no effect.
			if (btn == "ForgingMaterialStartButton")
			{
				// 制作
				Cost cost = new Cost (desc . training_cost_type, desc . training_cost);
				// The cost is paid and Forging called only when the cost process reports OK, with
				// payment first.
				StartCoroutine (BrisanixResourceCostProcess .
					Create () .
					Exec (cost, delegate (BrisanixResourceCostProcess . Result result) {
					if (BrisanixResourceCostProcess . Result . OK == result)
					{
						Singleton <TALDAREN . Logic . LogicResource> . instance . Pay (cost);
						SingletonMonoBehaviour <BrisanixForgeManager> . instance . Forging ();
					}
				}));
			}
		}));
	}

	/// <summary>
	/// 鍛冶屋のフィルタ指定
	/// </summary>
	/// <param name='filterDesc'>
	/// フィルタ名
	/// </param>
	void SetForgeFilter (ForgingMaterialSort filterDesc)
	{
		// The stored filter decides each button's visibility: All shows every button, Weapon,
		// Armor and Accessory use the category checks, and any other value is passed as its int to
		// checkMaterialSort, e.g. Bow becomes checkMaterialSort((int)ForgingMaterialSort.Bow).
		currentSortType = filterDesc;

		// 表示／非表示
		foreach (var button in compMaterialButtonList)
		{
			bool isVisible = false;
			switch (currentSortType)
			{
			case ForgingMaterialSort . All: isVisible = true; break;
			case ForgingMaterialSort . Weapon:
				if (button . desc . isWeapon ()) { isVisible = true; }
				break;
			case ForgingMaterialSort . Armor:
				if (button . desc . isArmor ()) { isVisible = true; }
				break;
			case ForgingMaterialSort . Accessory:
				if (button . desc . isAccessory ()) { isVisible = true; }
				break;
			default:
				if (button . desc . checkMaterialSort ((int)currentSortType)) { isVisible = true; }
				break;
			}

			// Visible buttons go back under the grid and hidden ones under the inactive holder, so
			// the grid lays out only matching materials.
			if (isVisible)
			{
				NGUIBridge.ChangeParent (view . compGrid . gameObject, button . gameObject);
			} else
			{
				NGUIBridge.ChangeParent ( goTemporary, button . gameObject);
			}
		}

		// The label and scroll position are updated after reparenting, so the reset uses the new
		// set of grid children.
		view . ChangeForgeFilter (filterDesc);
		view . compScrollview . ResetPositionPlus (view . compGrid, "BGDragContainer", null);
	}

	/// <summary>
	/// ボタンを入力時の処理
	/// </summary>
	/// <param name='uiButton'>
	/// Ui button.
	/// </param>
	public override void ClickButton (UIButton uiButton)
	{
		// Dispatches on the pressed object's name; names not listed here are ignored.
		switch (uiButton . name)
		{
		case "ForgingMaterialSorttButton":
			{          // ソートボタン
				var dialog = new BrisanixForge_ForgingMaterialSortDialog (false);
				dialog . ChangeParent (NGUIBridge.GetPanel (DepthPanel.Front));
				StartCoroutine (SingletonMonoBehaviour <DialogManager> . instance . Exec (dialog, false, delegate (string btn) {
					// The dialog returns a button name that is compared with the ForgeFilter enum
					// names; a name with no match gives -1 and the filter stays unchanged.
					int selectIndex = Array.FindIndex (ForgeFilter, (ForgingMaterialSort desc) => {
						return desc . ToString () == btn;
					});
					if (0 <= selectIndex)
					{
						SetForgeFilter (ForgeFilter [selectIndex]);
					}
				}));
				break;
			}
		case "ForgingPicBookTypeFilterButton":
			{          // フィルターボタン
				var dialog = new BrisanixForge_ForgingMaterialSortDialog (true);
				dialog . ChangeParent (NGUIBridge.GetPanel (DepthPanel.Front));
				StartCoroutine (SingletonMonoBehaviour <DialogManager> . instance . Exec (dialog, false, delegate (string btn) {
					// Same mapping against PicBookFilter; a match resets the book to page 0 under
					// the new filter.
					int selectIndex = Array.FindIndex (PicBookFilter, (ForgingMaterialSort desc) => {
						return desc . ToString () == btn;
					});
					if (0 <= selectIndex)
					{
						picBookCtr . SetFilter (PicBookFilter [selectIndex]);
					}
				}));
				break;
			}
		case "ForgingPicBookSorttButton":     // ソートボタン
			{
				var dialog = new BrisanixMyPageDeckSortDialog (picBookSort, sortTypeToText);
				StartCoroutine (
					SingletonMonoBehaviour <DialogManager> . instance . Exec (dialog, true, delegate (string buttonName) {
					// The button name is expected to be an index into picBookSort, e.g. "1"
					// selects Rarelity; a name that is not a number fails TryParse and changes
					// nothing.
					int sortIndex = 0;
					if (int.TryParse (buttonName, out sortIndex))
					{
						picBookCtr . SetSortType (picBookSort [sortIndex]);
					}
				}));
			}
			break;
		case "UpDownButton":      //昇順・降順
			// Toggles the order: AscendingOrder becomes DescendingOrder, and any other value
			// becomes AscendingOrder.
			picBookCtr . SetSortOrder (picBookCtr . currentSortOrder == CommonDefine . SortOrder . AscendingOrder ? CommonDefine . SortOrder . DescendingOrder : CommonDefine . SortOrder . AscendingOrder);
			break;
		case "NextButton":
			// Paging wraps around at both ends; see MoveNextPage and MovePreviousPage.
			picBookCtr . MoveNextPage ();
			break;
		case "PreviousButton":
			picBookCtr . MovePreviousPage ();
			break;
		}
	}

	/// <summary>
	/// Opens the detail dialog for the equipment behind a clicked book icon, using the page's atlas
	/// cache; the dialog's result is not used.
	/// </summary>
	private void OnAcquiredListButtonClicked (EquipmentInfo desc)
	{
		BrisanixPicBookDialog dialog = new BrisanixPicBookDialog (atlasCache, desc, null);
		StartCoroutine (SingletonMonoBehaviour <DialogManager> . instance . Exec (dialog, false, delegate (string btn) {
		}));
	}


	/// <summary>
	/// 鍛冶屋ページのビュー
	/// </summary>
	public class PageView : PageViewBase
	{
		// 鍛冶屋詳細ページ用
		private UIButton compForgingMaterialSorttButton;

		/// <summary>
		/// 鍛冶素材リスト
		/// </summary>
		public UIGrid compGrid;
		public UIScrollView compScrollview;
		public UIWidget compForgingMaterialContainer;
		public UIWidget compForgingPicBookContainer;
		public UIScrollView compForgingPicBookScrollView;
		public PicBookUIGrid compForgingPicBookScrollViewGrid;
		//コンテナ回収用
		public GameObject goTemporaryContainer;
		//昇順、降順ボタン
		public UIButton compUpDownButton;

		public UIWidget compUpContainer;
		public UIWidget compDownContainer;

		public UILabel compPicBookFilterButtonLabel;
		public UILabel compPicBookSortButtonLabel;
		public GameObject goForgingTitleContainer01;
		public GameObject goForgingTitleContainer02;

		public UIButton compNextButton;
		public UIButton compPreviousButton;
		public UILabel compCurrentLabel;

		/// <summary>
		/// Looks up every component by object name under the page container; Open calls it each
		/// time, so the fields always refer to the current hierarchy.
		/// </summary>
		public override void Init (IPageController pageController)
		{
			GameObject pageContainer = pageController . pageContainer;
			compForgingMaterialSorttButton = pageContainer . FindComponentAll <UIButton> ("ForgingMaterialSorttButton");

			// スクロールビュー
			compScrollview = pageContainer . GetComponentDeep <UIScrollView> ("+10_ForgingMaterialScroll View");
			// グリッド
			compGrid = compScrollview . gameObject . GetComponentDeep <UIGrid> ("Grid");

			compForgingMaterialContainer = pageContainer . FindComponentAll <UIWidget> ("ForgingMaterialContainer");
			compForgingPicBookContainer = pageContainer . FindComponentAll <UIWidget> ("ForgingPicBookContainer");

			compForgingPicBookScrollView = compForgingPicBookContainer . gameObject . FindComponentAll <UIScrollView> ("+10_ForgingPicBookScroll View");
			// This holder belongs to the book container and is hidden straight away.
			goTemporaryContainer = pageContainer . FindChild ("ForgingPicBookContainer/TemporaryContainer");
			goTemporaryContainer . SetActive (false);


			// The book's scrollbar is hidden; the book moves between pages with the Next and
			// Previous buttons.
			compForgingPicBookContainer . gameObject . FindChild ("ScrollBar") . SetActive (false);
			UIGrid tempGrid = compForgingPicBookScrollView . gameObject . FindComponentAll <UIGrid> ("Grid");
			// Swaps the grid for PicBookUIGrid so the icons are ordered by gridSortID.
			compForgingPicBookScrollViewGrid = tempGrid . gameObject . ReplaceComponent <UIGrid, PicBookUIGrid> (tempGrid);
			// Custom sorting makes the grid call PicBookUIGrid's overridden Sort.
			compForgingPicBookScrollViewGrid . sorting = UIGrid.Sorting.Custom;

			compUpDownButton = pageContainer . FindComponentAll <UIButton> ("UpDownButton");
			compUpContainer = pageContainer . FindComponentAll <UIWidget> ("UpContainer");
			compDownContainer = pageContainer . FindComponentAll <UIWidget> ("DownContainer");
			compPicBookFilterButtonLabel = pageContainer . FindChild ("ForgingPicBookTypeFilterButton") . gameObject . FindComponentAll <UILabel> ("PicBookLabel");
			compPicBookSortButtonLabel = pageContainer . FindChild ("ForgingPicBookSorttButton") . gameObject . FindComponentAll <UILabel> ("PicBookLabel");

			goForgingTitleContainer01 = pageContainer . FindChild ("ForgingTitleContainer01");
			goForgingTitleContainer02 = pageContainer . FindChild ("ForgingTitleContainer02");

			compNextButton = pageContainer . FindComponentAll <UIButton> ("NextButton");
			compPreviousButton = pageContainer . FindComponentAll <UIButton> ("PreviousButton");
			compCurrentLabel = pageContainer . FindComponentAll <UILabel> ("CurrentLabel");
		}

		/// <summary>
		/// Uses the first label of the FilterLabelTable pair; the book tab uses the second. A
		/// filter missing from the table would throw here.
		/// </summary>
		public void ChangeForgeFilter (ForgingMaterialSort filter)
		{
			if (compForgingMaterialSorttButton != null)
			{
				var label = compForgingMaterialSorttButton . gameObject . FindComponentAll <UILabel> ();
				if (label != null)
				{
					// ボタンラベル
					label . text = LocalizeManager . Get (FilterLabelTable [filter] [0]);
				}
			}
		}
		/// <summary>
		/// Shows the material container and its title and hides the book ones; OpenPicBookPage does
		/// the reverse.
		/// </summary>
		public void OpenMaterialPage ()
		{
			compForgingMaterialContainer . gameObject . SetActive (true);
			compForgingPicBookContainer . gameObject . SetActive (false);

			goForgingTitleContainer01 . SetActive (true);
			goForgingTitleContainer02 . SetActive (false);
		}
		public void OpenPicBookPage (PicBookController ctr)
		{
			compForgingMaterialContainer . gameObject . SetActive (false);
			compForgingPicBookContainer . gameObject . SetActive (true);

			goForgingTitleContainer01 . SetActive (false);
			goForgingTitleContainer02 . SetActive (true);
		}
		/// <summary>
		/// Called by PicBookController after any filter, sort or page change, with up to
		/// PicBookIconNum entries for the current page.
		/// </summary>
		public void UpdatePicBookPage (PicBookController ctr, List<EquipmentInfo> infoList)
		{
			// Both values are shown 1-based: currentPage 0 with pageNum 2 displays page 1 of 3.
			compCurrentLabel . text = LocalizeManager . Get ("Forging_001_035", new System.Collections.ArrayList () { ctr . currentPage + 1, ctr . pageNum + 1 });

			compPicBookFilterButtonLabel . text = LocalizeManager . Get (FilterLabelTable [ctr . currentFilter] [1]);

			// Exactly one of the up and down markers is shown for an ascending or descending
			// order.
			compUpContainer . gameObject . SetActive (ctr . currentSortOrder == CommonDefine . SortOrder . AscendingOrder);
			compDownContainer . gameObject . SetActive (ctr . currentSortOrder == CommonDefine.SortOrder.DescendingOrder);

			compPicBookSortButtonLabel . text = LocalizeManager . Get (SingletonMonoBehaviour <BrisanixForge_ForgingMaterialPage> . instance . sortTypeToText [ctr . currentSortType]);

			// Fills icons in slot order and clears the rest; a last page with 5 entries fills
			// slots 0 to 4 and empties slots 5 to 14.
			int i = 0;
			foreach (var backButton in SingletonMonoBehaviour <BrisanixForge_ForgingMaterialPage> . instance . acquiredListButtons)
			{
				if (i >= infoList . Count)
				{
					backButton . SetupEmpty ();
				} else
				{
					backButton . Setup (infoList [i]);
					backButton . UpdateValueLabel (null, ctr . currentSortType);
					backButton . isAllWidgetTarget = true;
					backButton . ChangeGrayMode (infoList [i] . isAcquired);
					backButton . isEnabled = infoList [i] . isAcquired;
				}
				i++;
			}

			// Scroll position is reset after the icons change.
			compForgingPicBookScrollView . ResetPositionPlus (compForgingPicBookScrollViewGrid, "BGDragContainer", null);
		}
	}

	/// <summary>
	/// 鍛冶屋の図鑑の操作用
	/// </summary>
	public class PicBookController
	{
		/// <summary>
		/// pageNum is the index of the last page rather than a count; currentPage is 0-based and
		/// kept between 0 and pageNum.
		/// </summary>
		public int pageNum = 0;
		public int currentPage = 0;

		public Action <PicBookController,List <EquipmentInfo>> viewUpdateAction = null;

		/// <summary>
		/// Holds the sort type and order; SetSortType and SetSortOrder update it before resorting.
		/// </summary>
		EquipmentComparer c = new EquipmentComparer ();
		List <EquipmentInfo> currentEquipmentInfoList = new List <EquipmentInfo> ();

		//デフォルト表示は、武器
		public ForgingMaterialSort currentFilter = ForgingMaterialSort.Weapon;
		//デフォルト表示は、降順
		public CommonDefine.SortOrder currentSortOrder = CommonDefine.SortOrder.DescendingOrder;
		//デフォルト表示は、種類別
		public MyPageDeckController.EquipmentSortType currentSortType = MyPageDeckController.EquipmentSortType.Kind;

		/// <summary>
		/// Resets to the first page, rebuilds the list from all equipment matching the filter,
		/// recomputes the last page index, sorts and redraws.
		/// </summary>
		public void SetFilter (ForgingMaterialSort filter)
		{
			currentPage = 0;

			currentFilter = filter;

			var allInfoList = EquipmentDataHelper . GetAllEquipmentInfo ();

			currentEquipmentInfoList = allInfoList . FindAll (delegate (EquipmentInfo info) {
				return info . IsMatch (filter);
			});

			// For 30 entries, 30 / 15 = 2 with no remainder, giving 1 (pages 0 and 1); 31 entries
			// give 2; 0 entries give -1, which is clamped to 0.
			pageNum = currentEquipmentInfoList . Count / PicBookIconNum;
			if (currentEquipmentInfoList . Count % PicBookIconNum == 0)
			{
				pageNum -= 1;
			}
			pageNum = (pageNum < 0 ? 0 : pageNum);

			// Sorted with the comparer's current type and order, so a new filter keeps the chosen
			// sort.
			currentEquipmentInfoList . Sort (c);

			RefreshView ();
		}

		/// <summary>
		/// Changing the order resorts in place but keeps currentPage, so the same page index shows
		/// the resorted entries.
		/// </summary>
		public void SetSortOrder (CommonDefine.SortOrder sortOrder)
		{
			currentSortOrder = sortOrder;
			c.sortOrder = sortOrder;

			currentEquipmentInfoList . Sort (c);

			RefreshView ();
		}

		public void SetSortType (MyPageDeckController.EquipmentSortType sortType)
		{
			currentSortType = sortType;
			c.sortType = sortType;

			currentEquipmentInfoList . Sort (c);

			RefreshView ();
		}

		public void MoveNextPage ()
		{
			// Going past the last page wraps to page 0.
			if (currentPage + 1 > pageNum)
			{
				currentPage = 0;
			} else
			{
				currentPage ++;
			}

			RefreshView ();
		}

		public void MovePreviousPage ()
		{
			// Going back from page 0 wraps to the last page.
			if (currentPage - 1 < 0)
			{
				currentPage = pageNum;
			} else
			{
				currentPage --;
			}

			RefreshView ();
		}


		/// <summary>
		/// Slices the sorted list for the current page: with 31 entries on page 2, the start is 30
		/// and the count is 1. With an empty list on page 0, the count is 0 and the slice is empty.
		/// </summary>
		List <EquipmentInfo> GetCurrentPageInfo ()
		{
			int startIndex = currentPage * PicBookIconNum;
			int safeCount = (currentEquipmentInfoList.Count > startIndex + PicBookIconNum ? PicBookIconNum : currentEquipmentInfoList.Count - startIndex);
			var tmpList = currentEquipmentInfoList . GetRange (startIndex, safeCount);

			return tmpList;
		}

		/// <summary>
		/// Does nothing until viewUpdateAction is wired, so earlier state changes are only
		/// recorded.
		/// </summary>
		void RefreshView ()
		{
			if (null != viewUpdateAction)
			{
				viewUpdateAction (this, GetCurrentPageInfo ());
			}
		}

		// 比較クラス
		public class EquipmentComparer : IComparer <EquipmentInfo>
		{
			public CommonDefine.SortOrder sortOrder = CommonDefine.SortOrder.DescendingOrder;
			public MyPageDeckController.EquipmentSortType sortType = MyPageDeckController.EquipmentSortType.Kind;

			/// <summary>
			/// Ties on the first key fall to a second key and then to id. Each case subtracts x
			/// from y, e.g. Rarelity with x.tier 5 and y.tier 1 gives -4, so x sorts first under
			/// AscendingOrder; under DescendingOrder the sign flips and y sorts first.
			/// </summary>
			public int Compare (EquipmentInfo x, EquipmentInfo y)
			{
				int compare = 0;
				switch (sortType)
				{
				case MyPageDeckController.EquipmentSortType.Kind:       // 種類
					// Kind orders by material_type, then tier.
					compare = y.master.material_type - x.master.material_type;
					if (compare == 0)
					{
						compare = y.master.tier - x.master.tier;
					}
					break;
				case MyPageDeckController.EquipmentSortType.Rarelity:       //レアリティ
					// Rarelity orders by tier, then material_type.
					compare = y.master.tier - x.master.tier;
					if (compare == 0)
					{
						compare = y.master.material_type - x.master.material_type;
					}
					break;
				case MyPageDeckController.EquipmentSortType.EquipCost:       // 装備コスト
					// EquipCost orders by equipment_cost, then material_type.
					compare =  y.master.equipment_cost - x.master.equipment_cost;
					if (compare == 0)
					{
						compare = y.master.material_type - x.master.material_type;
					}
					break;
				default:
					// Any other sort type orders only by id.
					compare = y.master.id - x.master.id;      // 初期順
					break;
				}
				if (compare == 0)                       // 初期順で並び替える
				{
					compare = y.master.id - x.master.id;
				}

				// The cases above give y minus x; the default DescendingOrder negates it, as the
				// enhance page's comparer does.
				compare = sortOrder == CommonDefine.SortOrder.AscendingOrder ? compare : -compare;      // 昇降順
				return compare;
			}
		}
	}

	public class ForgeEquipButton : MyPageDeckController.EquipButton
	{
		/// <summary>
		/// Fixed slot index set at creation; PicBookUIGrid orders icons by it.
		/// </summary>
		public int gridSortID;

		/// <summary>
		/// Null until Setup is called; the refresh path in the book coroutine skips icons where it
		/// is null.
		/// </summary>
		public EquipmentInfo desc;

		/// <summary>
		/// Caches the child objects, hides all children, then sets the icon and attribute badge. It
		/// enables the button and replaces its click listener with one that opens the detail dialog
		/// for this equipment; the callers then set isEnabled again from isAcquired.
		/// </summary>
		public void Setup (EquipmentInfo desc)
		{
			// The equipment_type is cast to the category type that SetAttributeBadge receives.
			equipmentCategoryType = (BrisanixEquipmentCategoryType)desc.master.equipment_type;
			equipID = desc.master.id;

			this.desc = desc;
			sortValue = new MyPageDeckController.EquipmentSortValue (desc.master);
			// 更新
			CacheGameObject();
			NGUIBridge.ChangeChildrenActive (base.gameObject, false);
			SetIcon(desc);
			SetAttributeBadge (desc.master.attr, equipmentCategoryType);
			
			isEnabled = true;

			EventDelegate .
				Set (onClick, delegate {
					SingletonMonoBehaviour <BrisanixForge_ForgingMaterialPage> . instance . OnAcquiredListButtonClicked (desc);
				});
		}

		/// <summary>
		/// Shows a disabled slot with no sprite; children are hidden in the same way as in Setup.
		/// </summary>
		public void SetupEmpty ()
		{
			// 更新
			CacheGameObject();
			NGUIBridge.ChangeChildrenActive (base.gameObject, false);
			isEnabled = false;
			SetIcon (null);
		}

		/// <summary>
		/// ゲームオブジェクトも取得して置く
		/// </summary>
		void CacheGameObject ()
		{
			// Looks up named child objects into the base button's badge and label fields before
			// Setup and SetupEmpty change their visibility; slot 0 of aAttrBadge is not set here.
			equipBadge = FindGameObject ("EquipItemEquipSprite");
			aAttrBadge[1] = FindGameObject ("EquipItemFireSprite");
			aAttrBadge[2] = FindGameObject ("EquipItemWaterSprite");
			aAttrBadge[3] = FindGameObject ("EquipItemForestSprite");
			aAttrBadge[4] = FindGameObject ("EquipItemLightSprite");
			aAttrBadge[5] = FindGameObject ("EquipItemDarkSprite");

			atkAttrBadge = FindGameObject ("SwordIconSprite_ele");
			defAttrBadge = FindGameObject ("ShieldIconSprite_ele");

			aNumberLabel[0] = FindGameObject ("EquipItemPlusLabel");
			aNumberLabel[1] = FindGameObject ("EquipItemMinusLabel");
			aNumberLabel[2] = FindGameObject ("EquipItemEqualLabel");
			aNumberLabel[3] = FindGameObject ("EquipItemCostLabel");

			favoriteBadge = FindGameObject ("EquipItemFavoriteSprite");

			costIcon = FindGameObject ("EquipItemCostSprite");

			newMark = FindGameObject ("[NewMarkLabel]");
		}

		/// <summary>
		/// アイコン設定
		/// </summary>
		/// <param name='info'>
		/// 装備情報
		/// </param>
		UIButton SetIcon (EquipmentInfo info)
		{
			// Null info clears the atlas and sprite name. Otherwise the atlas is found in the
			// page's cache by atlas_name, and the sprite is applied only if that atlas contains
			// it; if not, the previous sprite stays. Returns this button.
			UIButton equip = this;
			var isCreate = false;
			UISprite sprite = equip.gameObject.GetComponent<UISprite>();
			if (info == null)
			{
				sprite.atlas = null;
				equip.normalSprite = string.Empty;
			} else
			{
				UIAtlas atlas = SingletonMonoBehaviour <BrisanixForge_ForgingMaterialPage> . instance.atlasCache.Search(info.master.atlas_name);
				var uiSprite = atlas.GetSprite(info.master.sprite_name);
				if(uiSprite != null){
					sprite.atlas = atlas;
					if (equip != null)
					{
						equip.normalSprite = info.master.sprite_name;
						isCreate = true;
					}
				}
				if(!isCreate)
				{
					
				}
			}
			return equip;
		}
	}

	/// <summary>
	/// Orders grid children by the gridSortID of the ForgeEquipButton found under each, lowest
	/// first, so icons stay in creation order whatever the grid's default sorting would do.
	/// </summary>
	public class PicBookUIGrid : UIGrid
	{
		protected override void Sort (List<Transform> list){
			list.Sort ( 
				delegate (Transform t1, Transform t2){
				var button1 = t1 . gameObject . GetComponentDeep <ForgeEquipButton> ();
				var button2 = t2 . gameObject . GetComponentDeep <ForgeEquipButton> ();
				return button1 . gridSortID - button2 . gridSortID;
			});
		}
	}
}
