/*
 * Shows the FAQ as two levels in one scroll grid: a list of categories, then the items of a chosen
 * category. Open initialises the view and builds the category list. currentCategoryNo records
 * which level is shown, so Undo either returns from an item list to the categories or leaves the
 * page through Back. The category list's scroll position is saved when a category is opened and
 * restored on return. Close and Back buttons are dispatched by GameObject name in ClickButton.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Worker;
using TALDAREN;


public class OptionInformationFAQController : PageControllerBase<OptionInformationFAQController>
{
	// カテゴリ番号と名称の対応表
	static Dictionary<string, int> cei;

	PageView view = new PageView();

	public override void Open ()
	{
		base.Open ();
		view.Init(this);
		view.OpenCategoryPage();

		return;
	}
	
	protected override void CloseCommon ()
	{
		base.CloseCommon ();
	}

	public override void Undo ()
	{
		// カテゴリ一覧の表示中
		if (this.view.isOpenCategoryPage) {
			Back();
		}
		else {
			this.view.OpenCategoryPage();
		}
		return;
	}

	public override void ClickButton (UIButton uiButton)
	{
		switch (uiButton.name)
		{
			// Buttons are matched by GameObject name; any other name is ignored.
			case "CloseButton":
				Close ();
				break;
			case "BackButton":
				Undo ();
				break;
			default:
				break;
		}
	}
	
	// ページビュー
	class PageView : PageViewBase
	{
		private GameObject		pageContainer;
		private	UIScrollView	compHelpScroll;
		private UIGrid			compHelpGrid;

		private	GameObject	helpItemPrefab;

		// カテゴリングリストの位置
		private float categoryScrollPosition = 0f;
		// 現在表示しているカテゴリ番号 ＜0：初期化済 ＝0：カテゴリ一覧 ＞0 ：カテゴリ別FAQ一覧
		private int		currentCategoryNo = -1;

		public bool isOpenCategoryPage {
			get {
				return this.currentCategoryNo == 0;
			}
		}

		// 初期化
		public	 override void	Init (IPageController pageController)
		{
			this.pageContainer	= pageController.pageContainer;

			// スクロールコンポーネント
			this.compHelpScroll = Utility.FindComponentAll<UIScrollView> (pageContainer, "FAQScroll View");
			// グリッドコンポーネント
			this.compHelpGrid   = Utility.FindComponentAll<UIGrid>(this.compHelpScroll.gameObject);
			// The prefab is loaded only once and kept across later Opens.
			if (this.helpItemPrefab == null) {
				this.helpItemPrefab = (AssetsManager.instance.LoadResourceFromCache ("Prefabs/UI/OptionMenu/InfoButtonSpriteFAQs") as GameObject);
			}

			// 初期化
			this.currentCategoryNo   = -1;
			// Because this resets on each Open, a reopened page shows the category list scrolled
			// to 0, not where it was last left.
			this.categoryScrollPosition = 0f;
		}

		public void OpenCategoryPage()
		{
			this.currentCategoryNo = 0;
			NGUIBridge.ChangeLabel (this.pageContainer, "FAQLabel", LocalizeManager.Get ("OptionMenu_003_001"));
			// Old entries are destroyed first, so switching levels rebuilds the grid instead of
			// appending to it.
			NGUIBridge.DestroyGridChildren (this.compHelpGrid);

            // Keys are copied and sorted, so categories appear in ascending number order whatever
            // the dictionary's order; keys 3, 1, 2 become 1, 2, 3.
            var keys = new List<int>(Worker.WorkerMasterData.instance.helpMenuCategoryNames.Keys);
            keys.Sort();
            for (int i = 0; i < keys.Count; ++i )
            {
                int categoryNo = keys[i];
                string categoryName = Worker.WorkerMasterData.instance.helpMenuCategoryNames[categoryNo];
                GameObject faqItem = NGUITools.AddChild(this.compHelpGrid.gameObject, this.helpItemPrefab);

                // Every category number in helpMenuCategoryNames must also be a key here, or this
                // indexer throws KeyNotFoundException.
                List<HelpMenuMaster> pageItemDatas = Worker.WorkerMasterData.instance.helpMenuCategoryItems[categoryNo];
                NGUIBridge.ChangeLabel (faqItem, "InfoLabelFAQ", LocalizeManager.Get (categoryName));
                // categoryNo, categoryName and pageItemDatas are declared inside the loop, so each
                // button's delegate keeps the values for its own category.
                EventDelegate.Set (faqItem.GetComponent<UIButton> ().onClick, delegate() {
                    // An empty category opens a not-registered dialog instead of an empty list,
                    // and that dialog's callback does nothing.
                    if (pageItemDatas.Count == 0)
                    {
						OptionInformationFAQNotRegisteredDialog dialog = new OptionInformationFAQNotRegisteredDialog (LocalizeManager.Get (categoryName));
						SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine (SingletonMonoBehaviour<DialogManager>.instance.Exec (dialog, true, delegate(string buttonName) {
						}));
                    }
                    else
                    {
                        // Saved before switching, so that OpenCategoryPage can restore it when
                        // ResetScrollBar runs.
                        this.categoryScrollPosition = this.compHelpScroll.verticalScrollBar.value;
                        this.OpenHelpPage (categoryNo, categoryName);
                    }
                    return;
                });
            }

			this.compHelpGrid.Reposition ();
			this.compHelpScroll.ResetScrollBar(this.categoryScrollPosition, true);
		}

		public void OpenHelpPage(int categoryNo, string categoryName)
		{
			this.currentCategoryNo = categoryNo;
			NGUIBridge.ChangeLabel(this.pageContainer, "FAQLabel", LocalizeManager.Get(categoryName));
			NGUIBridge.DestroyGridChildren(this.compHelpGrid);

			// A category number with no items entry leaves the grid empty, showing only the header
			// label.
			if (Worker.WorkerMasterData.instance.helpMenuCategoryItems.ContainsKey (categoryNo))
			{
				List<HelpMenuMaster> pageItemDatas = Worker.WorkerMasterData.instance.helpMenuCategoryItems[categoryNo];
				foreach (HelpMenuMaster itemData in pageItemDatas)
				{
					string title    = itemData.title;
					string question = itemData.question;
					string answer   = itemData.answer;

					GameObject resourceItem		= NGUITools.AddChild (this.compHelpGrid.gameObject, this.helpItemPrefab);
					string titleString = LocalizeManager.Get(title);
					// Long titles are cut to the limit plus a localized suffix; with a limit of
					// 20, a 25-character title shows its first 20 characters followed by the
					// Help_Txt_004 text.
					if (titleString.Length > Worker.WorkerMasterData.instance.constants.help_title_char_limit)
					{
						char[] titleArray = new char[Worker.WorkerMasterData.instance.constants.help_title_char_limit];
						titleString.CopyTo(0, titleArray, 0, titleArray.Length);
						string stringLimited = new string(titleArray);
						NGUIBridge.ChangeLabel (resourceItem, "InfoLabelFAQ", stringLimited + LocalizeManager.Get("Help_Txt_004"));
					}
					else
					{
						NGUIBridge.ChangeLabel (resourceItem, "InfoLabelFAQ", titleString);
					}
					
					EventDelegate.Set(resourceItem.GetComponent<UIButton>().onClick, delegate() {
						// Question and answer are localized when clicked, and the dialog's
						// callback ignores which button closed it.
						OptionInformationFAQDialog dialog = new OptionInformationFAQDialog (LocalizeManager.Get (categoryName), LocalizeManager.Get (question), LocalizeManager.Get (answer));
						SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine (SingletonMonoBehaviour<DialogManager>.instance.Exec (dialog, true, delegate(string buttonName) {
						}));
						return;
					});
				}
			}

			this.compHelpGrid.Reposition ();
			// Unlike the category list, an item list always opens scrolled to the top.
			this.compHelpScroll.ResetScrollBar (0.0f, true);
		}
	}
}
