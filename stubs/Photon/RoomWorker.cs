// Stands in for the game's room worker, the server program that is in each battle room and answers the requests sent to its master client.
using System;
using UnityEngine;

/// <summary>
/// The room worker, offline. It is in each room the client joins by name (the game server made the room for it), as a
/// player without a name, and makes the first player who comes in the room's "owner". It answers the requests sent to
/// the master client that no class of the client holds, with the reply the client waits for: a matching draw with
/// OnMatchingChangedClient, the accepted matching with ChangeSceneClient(the players in the room), a sync request with
/// SyncResponseClientSide of the same data; once the player has set "ready" (its battle is loaded) it sends
/// InstantiateCompleteClientSide(server time, material_drop_0) to the view that holds it; a raid boss portal's first request
/// makes the room's raid boss there. The decided boss and a player's own death are taken with no reply.
/// </summary>
internal static class RoomWorker
{
	internal static readonly PhotonPlayer player = new PhotonPlayer(2, string.Empty);
	internal static bool inRoom;
	static bool instantiated;
	static readonly System.Collections.Generic.HashSet<int> raidPortals = new System.Collections.Generic.HashSet<int>();

	internal static void Enter(Room room)
	{
		inRoom = true;
		instantiated = false;
		raidPortals.Clear();
		room.customProperties["owner"] = PhotonNetwork.player.customProperties["id"];
	}

	internal static bool Answer(PhotonView view, string methodName, object[] parameters)
	{
		if (!inRoom)
		{
			return false;
		}
		switch (methodName)
		{
			case "OnMapChangeRequestMasterSide":
				PhotonNetwork.ExecuteRpc(view, "OnMatchingChangedClient", new object[0]);
				return true;
			case "MatchingAcceptMasterSide":
				PhotonNetwork.ExecuteRpc(view, "ChangeSceneClient", new object[] { PhotonNetwork.playerList.Length - 1 });
				return true;
			case "SyncRequestMasterSide":
				PhotonNetwork.ExecuteRpc(view, "SyncResponseClientSide", parameters);
				return true;
			case "RaidBossGenerateOwnerSide":
				if (raidPortals.Add(Convert.ToInt32(parameters[1])))
				{
					GenerateRaidBoss(view.transform, parameters[1]);
				}
				return true;
		}
		return methodName == "MatchigSelectedMasterSide" || methodName == "KillSelf";
	}

	/// <summary>
	/// Makes the room's raid boss at the portal, as the client's generators make theirs (RPCManager.Instantiate with the data
	/// RaidBossCtrl reads): the raid master row of the room's boss gives the prefab (of its skin), the level and this body's
	/// HP; the boss's HP left and in full are the room's; the raid count is of the bosses made before in the room, out of
	/// its portals.
	/// </summary>
	static void GenerateRaidBoss(Transform portal, object unitID)
	{
		GameServer.Protocol.RAID_BOSS_INFO boss = GameInfoBrisanix.instance.raidMatchingInfo.raid_boss;
		RaidMaster raid = Worker.WorkerMasterData.instance.raidMaster[boss.mst_raid_boss_id];
		int id = (int)boss.mst_raid_boss_id;
		RPCManager.Instantiate(Worker.WorkerMasterData.instance.raidSkinMaster[raid.skin_id].prefab_name, portal.position, portal.rotation,
			id, unitID, id, raid.hp, raid.hp, id, (int)boss.hp, (int)boss.max_hp, raidPortals.Count - 1, UnityEngine.Object.FindObjectsOfType<RaidBossPortalCtrl>().Length);
	}

	internal static void PlayerPropertiesSet()
	{
		if (!inRoom || instantiated || !1.Equals(PhotonNetwork.player.customProperties["ready"]))
		{
			return;
		}
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
			{
				if (SupportClass.GetMethods(behaviour.GetType(), typeof(PunRPC)).Exists(m => m.Name == "InstantiateCompleteClientSide"))
				{
					instantiated = true;
					PhotonNetwork.ExecuteRpc(view, "InstantiateCompleteClientSide", new object[] { PhotonNetwork.ServerTimestamp, Convert.ToInt32(Worker.WorkerMasterData.instance.constants.material_drop_0) });
					return;
				}
			}
		}
	}
}
