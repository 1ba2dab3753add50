using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 発光する床のトラップ T を集め、出現・消滅のたびに階層 (フロアID) ごとの効果 rates を作り直す
/// </summary>
public abstract class GlowFloorManager<T> : MonoBehaviour where T : MonoBehaviour
{
	// いま立っているトラップ
	protected List<T> traps = new List<T>();
	// フロアID → そのフロアの効果
	protected Dictionary<int, GlowFloorCoefficientRate> rates = new Dictionary<int, GlowFloorCoefficientRate>();

	protected virtual void Awake()
	{
		SetInstance();
	}

	/// <summary>最初の一つを instance にする</summary>
	protected abstract void SetInstance();

	/// <summary>traps から rates を作り直す</summary>
	protected abstract void GlowApply();

	/// <summary>フロアごとに残したトラップの効果を rates に書き、敵に知らせる</summary>
	protected abstract void SetGlowEffect(Dictionary<int, List<T>> trapsInFloor);

	/// <summary>トラップが発動した</summary>
	public void OnTrapTrigger(T trap)
	{
		if (!traps.Contains(trap))
		{
			traps.Add(trap);
		}
		GlowApply();
	}

	/// <summary>トラップが壊された</summary>
	public void OnDestroyedSimbol(T trap)
	{
		traps.Remove(trap);
		GlowApply();
	}

	/// <summary>戦闘をやり直すときに空にする</summary>
	public void Reset()
	{
		traps.Clear();
		rates.Clear();
	}
}
