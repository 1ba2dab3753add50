using System;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// The screen wipe: fades the screen out to a colour and in again at a speed (the part of a full
/// fade done in a second), holds the system dialog panel that stays above it, and shows the
/// loading indicator and the loading tips. A fade out may lock the wipe under a tag (-1 gives a
/// new one) that the fade in of the same tag lets go of once the screen is clear.
/// </summary>
public class WipeCtrl : AutoSingletonMonoBehaviour<WipeCtrl>
{
	public Color color = Color.black;
	public float alpha = 0f;
	public bool isLoadingIndicatorVisible;
	public bool isLoadingTipsVisible;
	public Scene loadingTipsScene = Scene.Other;

	private float targetAlpha = 0f;
	private float speed = 1f;
	private int lastTag = 1;
	private HashSet<int> lockedTags = new HashSet<int>();
	private HashSet<int> releasingTags = new HashSet<int>();
	private GameObject systemDialogPanel;
	private Action onLoadingTipsShown;

	private void Awake()
	{
		// The wipe stays on screen while the scene under it changes.
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
		GetSystemDielogPanel();
	}

	private void Update()
	{
		if (alpha < targetAlpha)
		{
			alpha = Mathf.Min(targetAlpha, alpha + speed * Time.unscaledDeltaTime);
		}
		else if (alpha > targetAlpha)
		{
			alpha = Mathf.Max(targetAlpha, alpha - speed * Time.unscaledDeltaTime);
		}

		if (alpha <= 0f && targetAlpha <= 0f && releasingTags.Count > 0)
		{
			foreach (int tag in releasingTags)
			{
				lockedTags.Remove(tag);
			}
			releasingTags.Clear();
		}

		if (onLoadingTipsShown != null && isLoadingTipsVisible)
		{
			Action callback = onLoadingTipsShown;
			onLoadingTipsShown = null;
			callback();
		}
	}

	public GameObject GetSystemDielogPanel()
	{
		if (systemDialogPanel == null)
		{
			Transform found = transform.Find(NGUIBridge.WipeFadePanelName);
			if (found != null)
			{
				systemDialogPanel = found.gameObject;
			}
			else
			{
				systemDialogPanel = new GameObject(NGUIBridge.WipeFadePanelName);
				systemDialogPanel.transform.parent = transform;
			}
		}
		return systemDialogPanel;
	}

	public void SetColor(Color color)
	{
		this.color = color;
	}

	public int FadeOut(float speed, int tag = 0)
	{
		if (tag < 0)
		{
			tag = ++lastTag;
		}
		if (tag != 0)
		{
			lockedTags.Add(tag);
			releasingTags.Remove(tag);
		}
		this.speed = speed;
		targetAlpha = 1f;
		return tag;
	}

	public void FadeIn(float speed, float tag = 0)
	{
		int t = (int)tag;
		if (t != 0)
		{
			releasingTags.Add(t);
		}
		this.speed = speed;
		targetAlpha = 0f;
	}

	public void FadeSkip()
	{
		alpha = targetAlpha;
	}

	/// <summary>
	/// True while a fade runs.
	/// </summary>
	public bool IsActive()
	{
		return !Mathf.Approximately(alpha, targetAlpha);
	}

	/// <summary>
	/// True while the screen fades out, until it is covered.
	/// </summary>
	public bool IsFadeingOut()
	{
		return targetAlpha > 0f && alpha < targetAlpha;
	}

	public bool CheckPanelTagLocked(int tag)
	{
		return lockedTags.Contains(tag);
	}

	public void ShowLoadingIndicator()
	{
		isLoadingIndicatorVisible = true;
	}

	public void HideLoadingIndicator()
	{
		isLoadingIndicatorVisible = false;
	}

	/// <summary>
	/// Shows the tips for the scene to come; the callback runs once they are on screen.
	/// </summary>
	public void ShowLoadingTips(Scene next, Action onShown = null)
	{
		loadingTipsScene = next;
		isLoadingTipsVisible = true;
		onLoadingTipsShown = onShown;
	}

	public void HideLoadingTips()
	{
		isLoadingTipsVisible = false;
		onLoadingTipsShown = null;
	}
}
