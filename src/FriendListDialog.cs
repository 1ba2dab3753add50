using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// Mini dialog shown when a player in a list is tapped: the player's name and a row of action
/// buttons. Each button answers with its object name through DialogManager.
/// </summary>
public class FriendListDialog : DialogManager.DialogBase
{
	public class ButtonParam
	{
		public enum Mode
		{
			Enable,
			Disable,
		}
		public string name;
		public string text;
		public Mode mode;
		public ButtonParam(string name, string text, Mode mode)
		{
			this.name = name;
			this.text = text;
			this.mode = mode;
		}
	}

	public FriendListDialog(string playerName) : base("Common/FriendListDialogContainer", new string[0])
	{
		if (dialogGameObject == null)
		{
			return;
		}
		NGUIBridge.ChangeLabel(dialogGameObject, "NameLabel", playerName);
	}

	/// <summary>
	/// Shows the listed buttons in the given order with their captions; a disabled one stays
	/// visible but cannot be pressed. Buttons of the container not listed are hidden.
	/// </summary>
	protected void MakeButtons(List<ButtonParam> buttons)
	{
		if (dialogGameObject == null || buttons == null)
		{
			return;
		}
		foreach (UIButton button in dialogGameObject.GetComponentsInChildren<UIButton>(true))
		{
			ButtonParam param = buttons.Find(b => b.name == button.name);
			button.gameObject.SetActive(param != null);
			if (param == null)
			{
				continue;
			}
			button.isEnabled = (param.mode == ButtonParam.Mode.Enable);
			UILabel label = button.GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.text = param.text;
			}
			button.transform.SetSiblingIndex(buttons.IndexOf(param));
		}
		UIGrid grid = dialogGameObject.GetComponentInChildren<UIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}
	}
}
