/*
 * Pairs a floor skin ID with a purchase flag. It reads from player data whether this is the
 * current skin, and takes the master record and localized name from the skin table, keyed by the
 * ID as a string.
 */
using GameServer.Protocol;
using UnityEngine;
using Worker;

public class FloorSkinInfo {
	public int skinID;
	public bool isPurchased;

	public bool isSet {
		get {
			BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
			return playerData.floor_skin_id == skinID;
		}
	}

	public FloorSkinMaster master {
		get {
			return WorkerMasterData.instance.floorMaster.skinTable[skinID.ToString()];
		}
	}

	public string name {
		get {
			return TALDAREN.LocalizeManager.Get(master.name);
		}
	}
}
