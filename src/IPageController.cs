using UnityEngine;

/// <summary>
/// A page of the menus: its container object, the page it came from, and opening and closing.
/// </summary>
public interface IPageController
{
	GameObject pageContainer { get; set; }
	bool isOpen { get; }
	void SetActiveInner(bool b);
	void Open();
	void Close();
	void Back();
	void OnBackPage();
	void OnExitFromChildPage();
	void ClickButtonInner(UIButton uiButton);
}
