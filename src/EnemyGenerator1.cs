/*
 * The RPC creates the boss through RPCManager at this object's position and rotation, using the
 * prefab name passed in as the argument. isMade limits each generator to a single boss.
 */
using UnityEngine;

/// <summary>
/// ボスを出す生成器 (ブリザニックスストーンに付く). マスタークライアントが生成する
/// </summary>
public class EnemyGenerator1 : Photon.MonoBehaviour
{
	// 出すボスのプレハブ名
	public string enemyPrefabName;
	// ボスを出したか
	public bool isMade;

	[PunRPC]
	public void BossGenerateMasterSide(string prefabName)
	{
		if (isMade)
		{
			return;
		}
		RPCManager.Instantiate(prefabName, transform.position, transform.rotation);
		isMade = true;
	}
}
