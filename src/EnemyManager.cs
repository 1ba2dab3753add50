/*
 * Holds the live enemy list, which other code fills, and a private raid boss list. Adding an
 * object already in the raid list does nothing, and removing an absent one is a no-op.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;

/// <summary>
/// 戦闘中の敵の一覧 (出現・消滅で EnemyCtrl が出し入れする) と、レイドボスの一覧
/// </summary>
public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
	public List<GameObject> enemyList = new List<GameObject>();

	private List<GameObject> raidList = new List<GameObject>();

	public void AddRaidList(GameObject raidBoss)
	{
		if (!raidList.Contains(raidBoss))
		{
			raidList.Add(raidBoss);
		}
	}

	public void RemoveRaidList(GameObject raidBoss)
	{
		raidList.Remove(raidBoss);
	}
}
