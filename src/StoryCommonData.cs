using System;
using UnityEngine;

/// <summary>
/// Tween presets shared by the story commands: a story script names a preset by its index.
/// </summary>
public class StoryCommonData : ScriptableObject
{
	[Serializable]
	public class TweenCurve
	{
		public AnimationCurve curves = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		public bool isSteeper;
		public UITweener.Method method = UITweener.Method.Linear;
		public UITweener.Style style = UITweener.Style.Once;
	}

	[Serializable]
	public class QuakeTweenCurve
	{
		public AnimationCurve curvesX = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		public float durationX = 0.1f;
		public AnimationCurve curvesY = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		public float durationY = 0.1f;
		public UITweener.Method method = UITweener.Method.Linear;
		public UITweener.Style style = UITweener.Style.PingPong;
	}

	public TweenCurve[] tweenCurves = new TweenCurve[0];
	public QuakeTweenCurve[] quakeTweenCurves = new QuakeTweenCurve[0];

	/// <summary>
	/// An index outside the list gives the plain linear preset.
	/// </summary>
	public TweenCurve GetTweenCurve(int index)
	{
		if (tweenCurves == null || index < 0 || index >= tweenCurves.Length || tweenCurves[index] == null)
		{
			return new TweenCurve();
		}
		return tweenCurves[index];
	}

	public QuakeTweenCurve GetQuakeTweenCurve(int index)
	{
		if (quakeTweenCurves == null || index < 0 || index >= quakeTweenCurves.Length || quakeTweenCurves[index] == null)
		{
			return new QuakeTweenCurve();
		}
		return quakeTweenCurves[index];
	}
}
