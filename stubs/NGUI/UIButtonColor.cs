// Stands in for NGUI's UIButtonColor: colours the target widget by state (normal, hover, pressed, disabled) as press and drag-over messages arrive.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected Color mDefaultColor = Color.white;
	protected bool mInitDone = false;
	protected State mState = State.Normal;
	protected UIWidget mWidget;

	public Color defaultColor
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			mDefaultColor = value;
			if (mState == State.Normal)
			{
				UpdateColor(true);
			}
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null)
		{
			mDefaultColor = mWidget.color;
		}
	}

	protected virtual void OnEnable()
	{
		if (!mInitDone)
		{
			OnInit();
		}
		SetState(isEnabled ? State.Normal : State.Disabled, true);
	}

	protected virtual void OnDisable()
	{
		if (mInitDone && tweenTarget != null)
		{
			SetState(State.Normal, true);
		}
	}

	/// <summary>
	/// Release always gives Normal here, and with no OnHover handler the Hover state comes only
	/// from SetState, whereas NGUI's UIButtonColor handles hover messages and can return to Hover
	/// on release.
	/// </summary>
	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			SetState(isPressed ? State.Pressed : State.Normal, false);
		}
	}

	protected virtual void OnDragOver()
	{
		if (isEnabled && UICamera.currentTouch != null && UICamera.currentTouch.pressed == gameObject)
		{
			SetState(State.Pressed, false);
		}
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone)
		{
			OnInit();
		}
		if (mState != state)
		{
			mState = state;
			UpdateColor(instant);
		}
	}

	protected virtual Color GetStateColor(State state)
	{
		switch (state)
		{
			case State.Hover: return hover;
			case State.Pressed: return pressed;
			case State.Disabled: return disabledColor;
		}
		return mDefaultColor;
	}

	// Colours are set at once: there is no renderer here to fade them over the duration.
	public virtual void UpdateColor(bool instant)
	{
		if (!mInitDone)
		{
			OnInit();
		}
		if (mWidget != null)
		{
			mWidget.color = GetStateColor(mState);
		}
	}
}
