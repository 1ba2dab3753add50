/*
 * Turns an effect on and off by activating or deactivating every direct child. OnePlay switches
 * the children on and arms a countdown that Update uses to switch them off again.
 */
using UnityEngine;

/// <summary>
/// ループするエフェクトの再生を入れたり切ったりする
/// </summary>
public class EffectLoopOnOff : MonoBehaviour
{
	// 一回だけ再生するときの長さ(秒)
	public float onePlayTime = 1.0f;

	private float onePlayRemain;

	/// <summary>
	/// ループ再生を始める
	/// </summary>
	public void On()
	{
		// Clearing the countdown here keeps a pending OnePlay from switching the loop off later;
		// Off does the same.
		onePlayRemain = 0f;
		SetEmit(true);
	}

	/// <summary>
	/// ループを止める (出ているものはそのまま消えていく)
	/// </summary>
	public void Off()
	{
		onePlayRemain = 0f;
		SetEmit(false);
	}

	/// <summary>
	/// 一回だけ再生する
	/// </summary>
	public void OnePlay()
	{
		SetEmit(true);
		onePlayRemain = onePlayTime;
	}

	void Update()
	{
		// Also covers an onePlayTime of zero or less: Update then never counts down, and the
		// effect simply stays on.
		if (onePlayRemain <= 0f)
		{
			return;
		}
		onePlayRemain -= Time.deltaTime;
		if (onePlayRemain <= 0f)
		{
			SetEmit(false);
		}
	}

	private void SetEmit(bool on)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(on);
		}
	}
}
