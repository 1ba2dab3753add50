// Stands in for NGUI's UIPlayTween: plays the tweens of one group on a target (and its children) and fires onFinished when all have ended.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public static UIPlayTween current;

	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay = false;
	public bool resetIfDisabled = false;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public bool includeChildren = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	int mActive = 0;

	/// <summary>
	/// Only the OnClick trigger is handled here. NGUI also plays on hover, press, double-click,
	/// select and activate triggers.
	/// </summary>
	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Play(true);
		}
	}

	public void Play(bool forward)
	{
		mActive = 0;
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
			{
				return;
			}
			NGUITools.SetActive(go, true);
		}

		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
		bool toPlayForward = playDirection == Direction.Reverse ? !forward : forward;

		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup)
			{
				continue;
			}
			if (!tw.gameObject.activeInHierarchy)
			{
				if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
				{
					continue;
				}
				NGUITools.SetActive(tw.gameObject, true);
			}
			++mActive;
			if (playDirection == Direction.Toggle)
			{
				EventDelegate.Add(tw.onFinished, OnFinished, true);
				tw.Toggle();
			}
			else
			{
				if (resetOnPlay || (resetIfDisabled && !tw.enabled))
				{
					tw.Play(toPlayForward);
					tw.ResetToBeginning();
				}
				EventDelegate.Add(tw.onFinished, OnFinished, true);
				tw.Play(toPlayForward);
			}
		}
	}

	void OnFinished()
	{
		if (--mActive == 0 && current == null)
		{
			current = this;
			EventDelegate.Execute(onFinished);
			current = null;
		}
	}
}
