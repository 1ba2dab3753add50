/*
 * Base class for slot spells. Use runs the subclass's Execute first and only then raises onExecute
 * with the slot, so listeners hear of a cast after its effect. Subclasses give a spell ID that
 * levelInfo looks up in the worker spell master. EnemiesInRange collects living enemies within
 * radius for area spells.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Worker;

/// <summary>
/// プレイヤーが魔法スロットから使う魔法 (スペル) の元. Use で効果を出し、onExecute で使ったスロットを知らせる
/// </summary>
public abstract class MagicBase : Photon.MonoBehaviour
{
	public event Action<MagicBase, int> onExecute;

	// 効果の届く半径 (まわりの敵にかかる魔法)
	public float radius = 6.0f;

	/// <summary>スペルマスターのID</summary>
	protected abstract int spellID { get; }

	/// <summary>効果を出す</summary>
	protected abstract void Execute();

	protected CharacterStatus status
	{
		get { return GetComponent<CharacterStatus>(); }
	}

	/// <summary>スペルマスターのレベル情報 (無ければ null)</summary>
	protected SpellLevelInfo levelInfo
	{
		get
		{
			SpellMaster master;
			// Returns null when the ID is missing or the level array is null or empty. Only entry
			// 0 is ever read, so subclasses must null-check it before use.
			if (WorkerMasterData.instance.spellMaster.TryGetValue(spellID, out master) && master.level_info != null && master.level_info.Length > 0)
			{
				return master.level_info[0];
			}
			return null;
		}
	}

	/// <summary>slot の魔法を使う</summary>
	public void Use(int slot)
	{
		Execute();
		if (onExecute != null)
		{
			onExecute(this, slot);
		}
	}

	/// <summary>radius の中にいる生きている敵</summary>
	protected List<EnemyCtrl> EnemiesInRange()
	{
		List<EnemyCtrl> result = new List<EnemyCtrl>();
		foreach (GameObject obj in EnemyManager.instance.enemyList)
		{
			// Null entries and enemies farther than radius are skipped, with distance measured in
			// full 3D.
			if (obj == null || (obj.transform.position - transform.position).magnitude > radius)
			{
				continue;
			}
			EnemyCtrl enemy = obj.GetComponent<EnemyCtrl>();
			// Objects without an EnemyCtrl, or whose status says died, are left out.
			if (enemy != null && !enemy.status.died)
			{
				result.Add(enemy);
			}
		}
		return result;
	}
}
