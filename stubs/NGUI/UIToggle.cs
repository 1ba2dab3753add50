// Stands in for NGUI's UIToggle: a checkbox or radio button whose value flips on click and fires onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public UIWidget activeSprite;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
			}
			else if (group == 0 || value || optionCanBeNone)
			{
				Set(value);
			}
		}
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	protected virtual void Start()
	{
		if (!mStarted)
		{
			mIsActive = !startsActive;
			mStarted = true;
			Set(startsActive);
		}
	}

	protected virtual void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null)
			{
				activeSprite.alpha = state ? 1f : 0f;
			}
			return;
		}
		if (mIsActive == state)
		{
			return;
		}
		if (group != 0 && state)
		{
			foreach (UIToggle other in list.ToArray())
			{
				if (other != this && other.group == group)
				{
					other.Set(false);
				}
			}
		}
		mIsActive = state;
		// The alpha changes at once here. NGUI fades the active sprite with a tween unless
		// instantTween is set.
		if (activeSprite != null)
		{
			activeSprite.alpha = state ? 1f : 0f;
		}
		UIToggle before = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = before;
	}
}
