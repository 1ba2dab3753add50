using TALDAREN;

/// <summary>
/// Scrolling text in pages: page n shows the localized text keyPrefix + n (two digits), from
/// firstPage to lastPage. "NextButton" and "BackButton" turn the pages and keep the dialog open;
/// "ReturnButton" or "CloseButton" (when useCloseButton is set) close it.
/// </summary>
public class BrisanixScrollDialogNext : DialogManager.DialogBase
{
	private string keyPrefix;
	private int firstPage;
	private int lastPage;
	public int page { get; private set; }

	public BrisanixScrollDialogNext(string title, int lastPage, string keyPrefix, int firstPage, bool useCloseButton)
		: base("Common/BrisanixScrollDialogNextContainer", new[] {
				"NextButton",
				"BackButton",
				"ReturnButton",
				"CloseButton"
			})
	{
		this.keyPrefix = keyPrefix;
		this.firstPage = firstPage;
		this.lastPage = lastPage < firstPage ? firstPage : lastPage;

		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", title);
		NGUIBridge.ChangeActive(dialogGameObject, "CloseButton", useCloseButton);
		ShowPage(firstPage);
	}

	private void ShowPage(int no)
	{
		page = no;
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", LocalizeManager.Get(keyPrefix + no.ToString("D2")));
		NGUIBridge.ChangeActive(dialogGameObject, "BackButton", page > firstPage);
		NGUIBridge.ChangeActive(dialogGameObject, "NextButton", page < lastPage);
	}

	public override void DialogUpdate()
	{
		if (!isDone) return;

		if (buttonName == "NextButton")
		{
			isDone = false;
			if (page < lastPage) ShowPage(page + 1);
		}
		else if (buttonName == "BackButton")
		{
			isDone = false;
			if (page > firstPage) ShowPage(page - 1);
		}
	}
}
