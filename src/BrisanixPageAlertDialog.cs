/*
 * Shows a titled notice with one button per page. The constructor names page i's button PageButton
 * plus i, labels that button with the page's title, and then shows the top text. DialogUpdate
 * reads the pressed button's name. Return and page presses clear isDone so the dialog goes on; any
 * other press leaves isDone set. currentPage is -1 while the top text shows and the page index
 * otherwise.
 */
using System;
using TALDAREN;

/// <summary>
/// Notice with a choice of pages: "PageButton&lt;n&gt;" opens page n (its title and text) and runs
/// the page's action; "ReturnButton" goes back to the first text; "CloseButton" closes.
/// </summary>
public class BrisanixPageAlertDialog : DialogManager.DialogBase
{
	public class PageInfo
	{
		public string title;
		public string message;
		public Action action;

		public PageInfo(string title, string message, Action action)
		{
			this.title = title;
			this.message = message;
			this.action = action;
		}
	}

	private const string PageButtonName = "PageButton";

	private string title;
	private string message;
	private PageInfo[] pages;
	public int currentPage { get; private set; }

	public BrisanixPageAlertDialog(string title, string message, PageInfo[] pages)
		: base("Common/BrisanixPageAlertDialogContainer", new[] {
				"ReturnButton",
				"CloseButton"
			})
	{
		this.title = title;
		this.message = message;
		// A null array becomes empty, so only ReturnButton and CloseButton get set.
		this.pages = pages ?? new PageInfo[0];

		// Page buttons come first, then Return and Close; with two pages the names are
		// PageButton0, PageButton1, ReturnButton, CloseButton.
		string[] buttonNames = new string[this.pages.Length + 2];
		for (int i = 0; i < this.pages.Length; ++i)
		{
			buttonNames[i] = PageButtonName + i;
			NGUIBridge.ChangeLabelInChildren(dialogGameObject, buttonNames[i], this.pages[i].title);
		}
		buttonNames[this.pages.Length] = "ReturnButton";
		buttonNames[this.pages.Length + 1] = "CloseButton";
		SetButton(buttonNames);

		ShowTop();
	}

	private void ShowTop()
	{
		currentPage = -1;
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", title);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", message);
		// The top text hides ReturnButton and ShowPage shows it again.
		NGUIBridge.ChangeActive(dialogGameObject, "ReturnButton", false);
	}

	private void ShowPage(int no)
	{
		currentPage = no;
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", pages[no].title);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", pages[no].message);
		NGUIBridge.ChangeActive(dialogGameObject, "ReturnButton", true);
		// The page's action runs after its labels are set, and it runs again each time the page is
		// opened.
		if (pages[no].action != null)
		{
			pages[no].action();
		}
	}

	public override void DialogUpdate()
	{
		if (!isDone) return;

		if (buttonName == "ReturnButton")
		{
			isDone = false;
			ShowTop();
		}
		else if (buttonName != null && buttonName.StartsWith(PageButtonName))
		{
			int no;
			// The text after the prefix is the page index, so "PageButton1" gives 1. A non-numeric
			// or out-of-range suffix leaves isDone set, as CloseButton does.
			if (int.TryParse(buttonName.Substring(PageButtonName.Length), out no) && no >= 0 && no < pages.Length)
			{
				isDone = false;
				ShowPage(no);
			}
		}
	}
}
