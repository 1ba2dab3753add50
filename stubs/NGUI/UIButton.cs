// Stands in for NGUI's UIButton (with the game's grey mode): fires onClick on a click, swaps sprites and colours by state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	// The game's grey mode: when on and ChangeGrayMode(false) was called, the target widgets are shown grey
	// (all widgets under the target when isAllWidgetTarget, except those named in ignoreWidgetNames).
	public bool useGrayMode = false;
	public bool isAllWidgetTarget = false;
	public string[] ignoreWidgetNames;
	// The game's click sound switch (kept; the stand-in plays no sound).
	public bool enableBrisanixSound = true;

	[SerializeField] string mNormalSprite;
	[SerializeField] string mHoverSprite;
	[SerializeField] string mPressedSprite;
	[SerializeField] string mDisabledSprite;

	[SerializeField] bool mIsEnabled = true;
	bool mIsGray = false;
	UISprite mSprite;
	Dictionary<UIWidget, Color> mWidgetColors;

	public override bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (mIsEnabled != value)
			{
				mIsEnabled = value;
				SetState(value ? State.Normal : State.Disabled, false);
			}
		}
	}

	public string normalSprite
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			mNormalSprite = value;
			if (mSprite != null && mState == State.Normal)
			{
				mSprite.spriteName = value;
			}
		}
	}

	public string hoverSprite
	{
		get { return mHoverSprite; }
		set { mHoverSprite = value; }
	}

	public string pressedSprite
	{
		get { return mPressedSprite; }
		set { mPressedSprite = value; }
	}

	public string disabledSprite
	{
		get { return mDisabledSprite; }
		set { mDisabledSprite = value; }
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = tweenTarget.GetComponent<UISprite>();
		if (mSprite != null && string.IsNullOrEmpty(mNormalSprite))
		{
			mNormalSprite = mSprite.spriteName;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		if (mSprite != null)
		{
			string name = mNormalSprite;
			if (state == State.Hover && !string.IsNullOrEmpty(mHoverSprite))
			{
				name = mHoverSprite;
			}
			else if (state == State.Pressed && !string.IsNullOrEmpty(mPressedSprite))
			{
				name = mPressedSprite;
			}
			else if (state == State.Disabled && !string.IsNullOrEmpty(mDisabledSprite))
			{
				name = mDisabledSprite;
			}
			if (!string.IsNullOrEmpty(name))
			{
				mSprite.spriteName = name;
			}
		}
	}

	// isColored false turns grey mode on, true turns it off; UpdateColor shows the change.
	public void ChangeGrayMode(bool isColored)
	{
		mIsGray = !isColored;
	}

	// Sets a widget's colour and keeps it as that widget's own colour for later UpdateColor calls.
	public void ChangeColor(UIWidget widget, Color color)
	{
		if (widget == null)
		{
			return;
		}
		widget.color = color;
		if (mWidgetColors != null && mWidgetColors.ContainsKey(widget))
		{
			mWidgetColors[widget] = color;
		}
		if (widget == mWidget)
		{
			mDefaultColor = color;
		}
	}

	public override void UpdateColor(bool instant)
	{
		if (!mInitDone)
		{
			OnInit();
		}
		bool gray = useGrayMode && mIsGray;
		if (!isAllWidgetTarget)
		{
			if (mWidget != null)
			{
				mWidget.color = gray ? Color.gray : GetStateColor(mState);
			}
			return;
		}
		if (mWidgetColors == null)
		{
			mWidgetColors = new Dictionary<UIWidget, Color>();
		}
		foreach (UIWidget w in tweenTarget.GetComponentsInChildren<UIWidget>(true))
		{
			if (ignoreWidgetNames != null && System.Array.IndexOf(ignoreWidgetNames, w.name) >= 0)
			{
				continue;
			}
			if (!mWidgetColors.ContainsKey(w))
			{
				mWidgetColors[w] = w == mWidget ? mDefaultColor : w.color;
			}
			Color c = w == mWidget ? GetStateColor(mState) : mWidgetColors[w];
			w.color = gray ? Color.gray : c;
		}
	}
}
