/*
 * Spawns a guild boss through RPCManager at this object's position and rotation. The instantiation
 * data holds the boss monster id, the portal unit id and the member's level. The spawned
 * GuildEnemyCtrl is then given the member's name, equipment, status and figure.
 */
using UnityEngine;
using TALDAREN.Network.CommonResponse;

/// <summary>
/// ギルドポータルに置かれ、ギルドメンバーの姿と装備をまとったギルドボス (GuildEnemyCtrl) をポータルの位置に生み出す
/// </summary>
public class GuildEnemyGenerator : MonoBehaviour
{
	// ギルドボスのモンスターID
	private const int GuildBossMonsterID = 2000;

	public string guildenemyPrefabName = "Monsters/GuildEnemy";

	/// <summary>
	/// member のギルドボスを unitID のポータルのものとして生む (インスタンスデータはモンスターID・ポータル・レベルの順)
	/// </summary>
	public GuildEnemyCtrl Generator(BattleSceneResources.BattleResourceGuildEnemy member, int unitID)
	{
		object[] instantiationData = new object[] { GuildBossMonsterID, unitID, member.status.lv };
		GameObject obj = RPCManager.Instantiate(guildenemyPrefabName, transform.position, transform.rotation, instantiationData);
		if (obj == null)
		{
			return null;
		}
		GuildEnemyCtrl enemy = obj.GetComponent<GuildEnemyCtrl>();
		// If the prefab has no GuildEnemyCtrl, the object stays spawned without member info and
		// null is returned.
		if (enemy != null)
		{
			TARGET_PLAYER_STATUS info = new TARGET_PLAYER_STATUS();
			info.name = member.name;
			info.equipments = member.equipments;
			info.status = member.status;
			info.figure = member.figure;
			enemy.SetEnemyInfo(info);
		}
		return enemy;
	}
}
