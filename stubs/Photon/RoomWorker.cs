// Stands in for the game's room worker, the server program that is in each battle room and answers the requests sent to its master client.
using System;
using UnityEngine;

/// <summary>
/// The room worker, offline. It is in each room the client joins by name (the game server made the room for it), as a
/// player without a name, and makes the first player who comes in the room's "owner". It answers the requests sent to
/// the master client that no class of the client holds, with the reply the client waits for: a matching draw with
/// OnMatchingChangedClient, the accepted matching with ChangeSceneClient(the players in the room), a sync request with
/// SyncResponseClientSide of the same data; once the player has set "ready" (its battle is loaded) it sends
/// InstantiateCompleteClientSide(server time, material_drop_0) to the view that holds it. The decided boss, a player's
/// own death and a raid boss request are taken with no reply.
/// </summary>
internal static class RoomWorker
{
	internal static readonly PhotonPlayer player = new PhotonPlayer(2, string.Empty);
	internal static bool inRoom;
	static bool instantiated;

	internal static void Enter(Room room)
	{
		inRoom = true;
		instantiated = false;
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
		}
		return methodName == "MatchigSelectedMasterSide" || methodName == "KillSelf" || methodName == "RaidBossGenerateOwnerSide";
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
