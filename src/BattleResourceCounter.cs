using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleResourceCounter : MonoBehaviour
{
	protected float currentCount;
	protected int targetCount;

	protected float deltaCount;

	[HideInInspector] public virtual int count
	{
		get
		{
			return targetCount;
		}
		set
		{
			// Setting the same value does nothing, so effects never replay; deltaCount holds the
			// whole gap, which Update spreads over about 1/counterSpeed seconds.
			if (value != targetCount)
			{
				targetCount = value;
				deltaCount = targetCount - currentCount;

				// An inactive object skips the coroutine and tweens, and Update counts toward the
				// new target once the object is active again.
				if (this.gameObject.activeSelf == true)
				{
					StartCoroutine(Exec());
					PlayEffect();
				}
			}
		}
	}

	[HideInInspector] public virtual int directCount
	{
		get
		{
			return targetCount;
		}
		set
		{
			// Same target update as count, but without Exec or the tween effects.
			if (value != targetCount)
			{
				targetCount = value;
				deltaCount = targetCount - currentCount;
			}
		}
	}

	protected virtual System.Collections.IEnumerator Exec()
	{
		yield return null;
	}

	public Action OnArraived = delegate() { };

	[SerializeField]
	protected UILabel ui;

	private List<UITweener> tweeners = new List<UITweener>();
	protected float counterSpeed = 1f;
	private float ratio = 1f;

	public void SetRatio(float newRatio)
	{
		ratio = newRatio;
		// Snaps currentCount to the target so the label shows the new ratio at once instead of
		// animating.
		ResetCounter(targetCount);
	}

	public void ResetCounter(int value)
	{
		currentCount = value;
		// Zero rather than NaN keeps Update running, but it adds nothing and never fires
		// OnArraived.
		deltaCount = 0f;
	}

	public void SetSpeed(float speed)
	{
		counterSpeed = speed;
	}

	private void GetTweeners(GameObject obj)
	{
		UITweener[] tweener = obj.GetComponents<UITweener>();
		if (tweener != null && tweener.Length > 0)
		{
			tweeners.AddRange(tweener);
		}
		// Runs over every tweener gathered so far, so each call resets and disables all of them.
		foreach (var t in tweeners)
		{
			t.ResetToBeginning();
			t.enabled = false;
		}
	}
	
	void PlayEffect()
	{
		foreach (var t in tweeners)
		{
			t.ResetToBeginning();
			t.PlayForward();
		}
	}

	private void Awake()
	{
	}

	void Start()
	{
		GetTweeners(this.gameObject);
		int count = transform.childCount;
		for (int i=0; i<count ;++i)
		{
			GetTweeners(transform.GetChild(i).gameObject);
		}
	}

	void Update()
	{
		// NaN marks arrival, and the counter idles until a new target is set.
		if (float.IsNaN(deltaCount) == true)
		{
			return;
		}
		// The step is linear: going from 0 to 100 at speed 1 adds about 100 per second, arriving
		// after roughly one second.
		float frameCount = deltaCount * Time.deltaTime * counterSpeed;
		currentCount += frameCount;

		if (deltaCount > 0)
		{
			if (currentCount.ToInt() >= targetCount)
			{
				// Snapping to the exact target hides any overshoot from the last frame.
				currentCount = Mathf.Floor(targetCount);
				deltaCount = float.NaN;
				OnArraived();
			}	
		}
		else if (deltaCount < 0)
		{
			if (currentCount.ToInt() <= targetCount)
			{
				currentCount = Mathf.Floor(targetCount);
				deltaCount = float.NaN;
				OnArraived();
			}	
		}
		
		if (ui != null)
		{
			// ratio scales only the displayed number, not the stored counts.
			int val = (currentCount * ratio).ToInt();
			ui.text = Convert.ToString(val);
		}
	}
}
