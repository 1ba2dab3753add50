using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// バトルの部屋 (床) ひとつ分
/// </summary>
public class BattleFloorInfo
{
	/// <summary>
	/// 隣の部屋への扉
	/// </summary>
	public class Door
	{
		public GameObject obj;
		// 扉の当たり判定
		public GameObject colision;
	}

	public int floorID;
	public int gridX;
	public int gridZ;
	public GameObject obj;
	// 床のマス (0, 0) の角のワールド座標
	public Vector3 pos;
	public int mst_skin_id;
	// gridZ + 1 側の扉
	public Door lDoor = new Door();
	// gridX + 1 側の扉
	public Door rDoor = new Door();
	// プレイヤーが部屋にいる間は隠すもの
	public List<GameObject> hideObjects = new List<GameObject>();
	// レイドボスがいるか
	public bool raidBoss;
}
