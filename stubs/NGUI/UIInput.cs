// Stands in for NGUI's UIInput: a text field that keeps its value, shows it on its label, and fires onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	protected static TouchScreenKeyboard mKeyboard;

	public UILabel label;
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue;
	[SerializeField] protected string mDefaultText = "";
	protected int mSelectionStart = 0;
	protected int mSelectionEnd = 0;

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public string value
	{
		get { return mValue ?? ""; }
		set
		{
			string text = value ?? "";
			if (characterLimit > 0 && text.Length > characterLimit)
			{
				text = text.Substring(0, characterLimit);
			}
			if (mValue != text)
			{
				mValue = text;
				mSelectionStart = mSelectionEnd = text.Length;
				UpdateLabel();
				ExecuteOnChange();
			}
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		// Selecting here only changes the static selection. NGUI's setter selects the object
		// through UICamera, and that is what starts text input.
		set
		{
			if (!value)
			{
				if (selection == this)
				{
					selection = null;
				}
			}
			else
			{
				selection = this;
			}
		}
	}

	public int cursorPosition
	{
		get { return isSelected ? mSelectionEnd : value.Length; }
		set
		{
			if (isSelected)
			{
				mSelectionEnd = Mathf.Clamp(value, 0, this.value.Length);
			}
		}
	}

	public int selectionStart
	{
		get { return isSelected ? mSelectionStart : value.Length; }
		set
		{
			if (isSelected)
			{
				mSelectionStart = Mathf.Clamp(value, 0, this.value.Length);
			}
		}
	}

	public int selectionEnd
	{
		get { return isSelected ? mSelectionEnd : value.Length; }
		set
		{
			if (isSelected)
			{
				mSelectionEnd = Mathf.Clamp(value, 0, this.value.Length);
			}
		}
	}

	protected virtual void Start()
	{
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		if (mValue == null)
		{
			mValue = "";
		}
		if (string.IsNullOrEmpty(mDefaultText) && label != null && string.IsNullOrEmpty(mValue))
		{
			mDefaultText = label.text;
		}
		UpdateLabel();
	}

	protected virtual void OnClick()
	{
		isSelected = true;
	}

	protected void ExecuteOnChange()
	{
		if (current == null)
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	/// <summary>
	/// This stub only copies the value, or the default text when the value is empty. NGUI's version
	/// also masks passwords and places the caret.
	/// </summary>
	public void UpdateLabel()
	{
		if (label != null)
		{
			label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
		}
	}
}
