using UnityEngine;

/// <summary>
/// Shakes the object along y: the local y position goes from "from" to "to" on the tween's curve.
/// </summary>
public class StoryTweenQuakeY : UITweener
{
	public float from;
	public float to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.y = from * (1f - factor) + to * factor;
		cachedTransform.localPosition = pos;
	}
}
