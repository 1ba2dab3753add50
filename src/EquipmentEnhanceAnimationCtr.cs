/*
 * Runs the enhancement sequence as one coroutine. It calls the start callback, waits
 * pixieDuration, calls the finish callback, waits getExpDelay, then calls the exp callback; with
 * the defaults the last callback comes 1.8 s after Play. Null callbacks are skipped.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 装備強化演出の進行。ピクシー演出の開始 → ピクシー演出の終了 → 経験値取得演出の開始 の順にコールバックを呼ぶ。
/// </summary>
public class EquipmentEnhanceAnimationCtr : MonoBehaviour
{
	/// <summary>ピクシー演出の長さ(秒)</summary>
	public float pixieDuration = 1.5f;
	/// <summary>ピクシー退場から経験値取得演出までの間(秒)</summary>
	public float getExpDelay = 0.3f;

	private Coroutine playing;

	public void Play(Action onPixieAnimationStart, Action onPixieAnimationFinished, Action onGetExpAnimationStart)
	{
		// Replaying cancels the running sequence, and the callbacks it had not reached yet are
		// never called.
		Stop();
		playing = StartCoroutine(PlayCoroutine(onPixieAnimationStart, onPixieAnimationFinished, onGetExpAnimationStart));
	}

	public void Stop()
	{
		if (playing != null)
		{
			StopCoroutine(playing);
			playing = null;
		}
	}

	/// <summary>成功の種類(EquipmentEnhanceSuccessType)ごとに再生するツイーングループ。グループ番号は成功の種類と同じ。</summary>
	public int[] GetTweenIDs(int successType)
	{
		// Maps a success type straight to one tween group; for example Great (1) gives {1}.
		return new int[] { successType };
	}

	IEnumerator PlayCoroutine(Action onPixieAnimationStart, Action onPixieAnimationFinished, Action onGetExpAnimationStart)
	{
		if (onPixieAnimationStart != null)
		{
			onPixieAnimationStart();
		}
		yield return new WaitForSeconds(pixieDuration);
		if (onPixieAnimationFinished != null)
		{
			onPixieAnimationFinished();
		}
		yield return new WaitForSeconds(getExpDelay);
		// Cleared before the last callback, so a Play started from inside that callback keeps its
		// new handle.
		playing = null;
		if (onGetExpAnimationStart != null)
		{
			onGetExpAnimationStart();
		}
	}
}
