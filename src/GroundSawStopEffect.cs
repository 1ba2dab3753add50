/*
 * Shows a one-shot effect by activating every child object on Play and deactivating them all once
 * playTime seconds of frame time have run out; Awake starts them hidden.
 */
using UnityEngine;

/// <summary>
/// 回転ノコが端で止まったときに一回だけ出るエフェクト (子オブジェクトを playTime 秒だけ出す)
/// </summary>
public class GroundSawStopEffect : MonoBehaviour
{
	// 一回の再生の長さ(秒)
	public float playTime = 1.0f;

	private float remainTime;

	void Awake()
	{
		SetEmit(false);
	}

	/// <summary>
	/// 最初から再生する
	/// </summary>
	public void Play()
	{
		remainTime = playTime;
		SetEmit(true);
	}

	void Update()
	{
		if (remainTime <= 0f)
		{
			return;
		}
		remainTime -= Time.deltaTime;
		if (remainTime <= 0f)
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
