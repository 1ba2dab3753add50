/*
 * Plays the UITweener animations on this object and its direct children whenever the stock of the
 * chosen resource rises. Start collects the tweeners, records the stock, and rewinds and disables
 * them. Update compares the stock with the recorded one on each frame and replays every tweener
 * from its start on an increase. The sound plays only once the edit room scene manager exists and
 * is initialized. OnEnable re-reads the stock, so gains made while disabled don't trigger the
 * effect.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;

public class BrisanixCommon_ResourceEffect : MonoBehaviour
{
	public ResourceType type;

	/// <summary>
	/// One slot per resource type, kept by each instance, holding the stock last seen; a
	/// resource's enum value is used as the index.
	/// </summary>
	private long[] stocks = new long[System.Enum.GetNames(typeof(ResourceType)).Length];
	private List<UITweener> tweeners = new List<UITweener>();


	void Start()
	{
		this.GetTweeners(this.gameObject);
		int childCount = this.transform.childCount;
		// Only direct children are searched, not deeper descendants.
		for (int i = 0; i < childCount; i++)
		{
			this.GetTweeners(this.transform.GetChild(i).gameObject);
		}
		this.stocks[(int)type] = LogicResource.instance.GetStock(type);
		this.RewindEffect();
	}

	void OnEnable()
	{
		this.stocks[(int)type] = LogicResource.instance.GetStock(type);
	}

	void Update()
	{
		long currentStock = LogicResource.instance.GetStock(type);
		if (this.stocks[(int)type] < currentStock)
		{
			this.PlayEffect();
			if (SingletonMonoBehaviour<EditRoomSceneManager>.isInstanciated && SingletonMonoBehaviour<EditRoomSceneManager>.instance.isInitialized)
			{
				BrisanixSoundManager.se.Play(Brisanix.SE.ID_248);
			}
		}
		// The baseline is updated after the comparison, so a drop only lowers it and plays
		// nothing.
		this.stocks[(int)type] = currentStock;
	}

	void GetTweeners(GameObject obj)
	{
		UITweener[] components = obj.GetComponents<UITweener>();
		if (components != null &&
		    components.Length > 0)
		{
			this.tweeners.AddRange(components);
		}
	}

	void PlayEffect()
	{
		foreach (UITweener tweener in this.tweeners)
		{
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}
	}

	void RewindEffect()
	{
		foreach (UITweener tweener in this.tweeners)
		{
			tweener.ResetToBeginning();
			tweener.enabled = false;
		}
	}
}
