/*
 * Shows one sample monster for preview screens. SpawnEnemy(name, lv) finds a prefab name in the
 * monster master for that level, loads it and places it at a per-name position. Each spawn, start
 * or end destroys the previous sample first, so at most one exists. The rotate methods turn
 * whichever sample is currently shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// モンスターの見本を 1 体だけ出す (モンスター情報・レイドのマッチング・バトル確認の画面)
/// </summary>
public class EnemyGen : MonoBehaviour, IRotatableModel
{
	[Serializable]
	public class EnemyPosition
	{
		// プレハブ名の頭 (例 "bhm")
		public string name;
		public Vector3 position;
	}

	// 出したモンスター
	public GameObject visibleEnemy;
	public Quaternion initEnemyAngle = Quaternion.Euler(0f, 180f, 0f);
	// 見本を出す位置. 名前ごとの指定がなければ defaultPosition
	public Vector3 defaultPosition = Vector3.zero;
	public List<EnemyPosition> enemyPositions = new List<EnemyPosition>();

	const string MonsterPrefabPath = "Monsters";

	public void StartEnemyGen()
	{
		enabled = true;
		// Clears any sample left over from an earlier use of this generator.
		ClearEnemy();
	}

	public void EndEnemyGen()
	{
		ClearEnemy();
		enabled = false;
	}

	private void ClearEnemy()
	{
		if (visibleEnemy != null)
		{
			Destroy(visibleEnemy);
		}
		visibleEnemy = null;
	}

	/// <summary>出したモンスターを Y 軸で回す</summary>
	public void RotateY(float y)
	{
		if (visibleEnemy != null)
		{
			// Transform.Rotate defaults to local space, so the monster turns about its own up
			// axis.
			visibleEnemy.transform.Rotate(new Vector3(0f, y, 0f));
		}
	}

	/// <summary>モンスターは頭を軸にせず、その場で回す</summary>
	public void HeadRotateY(float y)
	{
		RotateY(y);
	}

	/// <summary>
	/// 名前の見本を出す位置
	/// </summary>
	public Vector3 SetPos(string name)
	{
		// Takes the first entry whose non-empty name prefixes the given name, matching
		// case-sensitively. SpawnEnemy passes the name as it was given, not lower-cased. A null
		// name would throw here.
		EnemyPosition entry = enemyPositions.Find(e => !string.IsNullOrEmpty(e.name) && name.StartsWith(e.name));
		return entry != null ? entry.position : defaultPosition;
	}

	/// <summary>
	/// 名前 (マスターのプレハブ名から先頭 4 文字を除いたもの、またはその頭) とレベルのモンスターを出す
	/// </summary>
	public void SpawnEnemy(string name, int lv)
	{
		string prefabName = FindPrefabName(name.ToLower(), lv);
		// When no prefab matches, the current sample is left as it is. A matched but unloadable
		// prefab clears it in the overload below.
		if (prefabName == null)
		{
			return;
		}
		GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(MonsterPrefabPath + "/" + prefabName);
		SpawnEnemy(prefab, SetPos(name), initEnemyAngle, Vector3.one, lv);
	}

	public void SpawnEnemy(GameObject prefab, Vector3 position, Quaternion angle, Vector3 scale, int lv)
	{
		ClearEnemy();
		if (prefab == null)
		{
			return;
		}
		visibleEnemy = Instantiate(prefab, position, angle);
		visibleEnemy.transform.localScale = scale;
	}

	public SkillBase GetEnemySkillBase()
	{
		return visibleEnemy != null ? visibleEnemy.GetComponentInChildren<SkillBase>() : null;
	}

	/// <summary>
	/// Walks every master level row at level lv, drops the first 4 characters of its prefab name,
	/// lower-cases the rest and tests the prefix. For example "xxxxbhm_a" becomes "bhm_a", which
	/// matches "bhm". The first hit in dictionary order wins, and an empty name matches any prefab
	/// at that level.
	/// </summary>
	private static string FindPrefabName(string name, int lv)
	{
		foreach (MonsterMaster master in Worker.WorkerMasterData.instance.monsterMaster.Values)
		{
			if (master.level_info == null)
			{
				continue;
			}
			foreach (MonsterLevelInfo info in master.level_info)
			{
				// The length check keeps Remove(0, 4) from throwing on short prefab names.
				if (info.lv != lv || string.IsNullOrEmpty(info.prefab) || info.prefab.Length < 4)
				{
					continue;
				}
				if (info.prefab.Remove(0, 4).ToLower().StartsWith(name))
				{
					return info.prefab;
				}
			}
		}
		return null;
	}
}
