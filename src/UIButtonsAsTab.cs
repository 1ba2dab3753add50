/*
 * Makes a group of UIButtons act as tabs with one selected at a time, and Setup selects the first.
 * With no overlay sprite name, the selected button is disabled and shows its pressed sprite, while
 * the others are enabled with their normal sprite. With a name, only the selected button's child
 * sprite of that name is shown. GetSelected returns the first disabled button, so it reflects the
 * selection only in the first mode.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;

public class UIButtonsAsTab
{
	private List<UIButton> compButtons;
	private string overwrapSrpiteName;

	public UIButtonsAsTab() {}

	public void Setup(List<UIButton> buttonsInTabGroup, string overwrapSrpiteName = null)
	{
		this.compButtons = buttonsInTabGroup;
		this.overwrapSrpiteName = overwrapSrpiteName;

		if (this.compButtons.Count > 0)
		{
			this.SelectTab(this.compButtons[0]);
		}
	}

	/// <summary>
	/// Clears the selection look: all buttons are enabled, or all overlay sprites are hidden.
	/// Sprite names are not restored.
	/// </summary>
	public void Reset()
	{
		foreach (UIButton compButton in this.compButtons)
		{
			if (compButton != null)
			{
				if (this.overwrapSrpiteName == null)
				{
					compButton.enabled = true;
				}
				else
				{
					UISprite compSprite = Utility.FindComponentAll<UISprite>(compButton.gameObject, this.overwrapSrpiteName);
					if (compSprite != null)
					{
						compSprite.enabled = false;
					}
				}
			}
		}
	}

	public void SelectTab(int index)
	{
		// An index past the end, or a null entry, is ignored.
		if (index < this.compButtons.Count)
		{
			if (this.compButtons[index] != null)
			{
				this.SelectTab(this.compButtons[index]);
			}
		}
	}
	public void SelectTab(UIButton selectedButton)
	{
		// A button outside the group leaves the current selection unchanged.
		if (!this.compButtons.Exists(compButton => compButton == selectedButton))
		{
			return;
		}

		foreach (UIButton compButton in this.compButtons)
		{
			if (compButton == null)
			{
				continue;
			}
			bool isSelected = (selectedButton == compButton);

			if (this.overwrapSrpiteName == null)
			{
				UISprite compSprite = compButton.gameObject.GetComponent<UISprite>();

				// A button with no UISprite on its own object is left untouched, including its
				// enabled state.
				if (compSprite != null)
				{
					compButton.enabled = !isSelected;
					string spriteName = compButton.normalSprite;
					string spriteName2 = compButton.pressedSprite;
					// Falls back to the normal sprite when the pressed sprite name is empty.
					compSprite.spriteName = isSelected && !string.IsNullOrEmpty(spriteName2) ? spriteName2 : spriteName;
				}
			}
			else
			{
				UISprite compSprite = Utility.FindComponentAll<UISprite>(compButton.gameObject, this.overwrapSrpiteName);
				if (compSprite != null)
				{
					compSprite.enabled = isSelected;
				}
			}
		}
	}

	public UIButton GetSelected()
	{
		foreach (UIButton compButton in this.compButtons)
		{
			if (compButton == null)
			{
				continue;
			}

			if (compButton.enabled == false)
			{
				return compButton;
			}
		}
		return null;
	}
}
