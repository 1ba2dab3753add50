/*
 * Drives a UISprite fill from the exp before enhancement to the exp after it. The bar fills to 1
 * for each level crossed, then restarts at 0 on the next level. Setup animates the fill, while
 * Skip stops any animation and jumps to the final ratio. Ratios come from the master's need-exp
 * table for each level.
 */
using System.Collections;
using UnityEngine;
using Worker;

/// <summary>
/// 装備強化の経験値メーター。強化前の経験値から強化後の経験値まで、レベルアップをまたいでバーを伸ばす。
/// </summary>
public class ForgingEnhanceMeter : MonoBehaviour
{
	/// <summary>1レベル分を伸ばす時間(秒)</summary>
	public float secondsPerLevel = 0.5f;

	private UISprite barSprite;
	private Coroutine playing;

	void Awake()
	{
		barSprite = GetComponent<UISprite>();
	}

	/// <summary>メーター演出を開始</summary>
	public void Setup(int masterId, int beforeLv, int afterLv, int beforeExp, int afterExp, EquipmentEnhanceSuccessType type)
	{
		Stop();
		playing = StartCoroutine(Play(masterId, beforeLv, afterLv, beforeExp, afterExp));
	}

	/// <summary>メーター演出を飛ばして強化後の値を表示</summary>
	public void Skip(int masterId, int beforeLv, int afterLv, int beforeExp, int afterExp, EquipmentEnhanceSuccessType type)
	{
		Stop();
		SetFill(Normalized(masterId, afterLv, afterExp));
	}

	void Stop()
	{
		if (playing != null)
		{
			StopCoroutine(playing);
			playing = null;
		}
	}

	IEnumerator Play(int masterId, int beforeLv, int afterLv, int beforeExp, int afterExp)
	{
		float from = Normalized(masterId, beforeLv, beforeExp);
		for (int lv = beforeLv; lv <= afterLv; lv++)
		{
			// Each level crossed before the last fills to 1; the last level stops at the after
			// ratio.
			float to = (lv < afterLv) ? 1.0f : Normalized(masterId, afterLv, afterExp);
			float time = 0.0f;
			// Time is proportional to the distance covered. For example, level 3 at 0.5 rising to
			// level 4 at 0.25 takes 0.25 s then 0.125 s at the default speed. A drop within the
			// same level takes zero time and snaps.
			float duration = secondsPerLevel * Mathf.Max(to - from, 0.0f);
			while (time < duration)
			{
				time += Time.deltaTime;
				// Mathf.Lerp clamps t to 1, so overshooting time on the last frame stays at `to`.
				SetFill(Mathf.Lerp(from, to, time / duration));
				yield return null;
			}
			SetFill(to);
			// The next level starts from an empty bar.
			from = 0.0f;
		}
		playing = null;
	}

	void SetFill(float value)
	{
		if (barSprite != null)
		{
			barSprite.fillAmount = value;
		}
	}

	/// <summary>レベル内の経験値の割合 (最大レベルでは 1)</summary>
	static float Normalized(int masterId, int lv, int exp)
	{
		EquipmentDescMaster master = WorkerMasterData.instance.GetEquipmentInfo(masterId);
		if (master == null || lv >= master.max_lv)
		{
			return 1.0f;
		}
		EquipmentLvTableDesc table;
		// The table is chosen by the master's need_exp_type and indexed by level. A missing table,
		// stage or non-positive stage counts as full.
		if (!WorkerMasterData.instance.equipmentNeedExpTableMaster.TryGetValue(master.need_exp_type, out table) || lv >= table.stage.Length || table.stage[lv] <= 0)
		{
			return 1.0f;
		}
		return Mathf.Clamp01((float)exp / (float)table.stage[lv]);
	}
}
