/*
 * Serializable bundle of unit and floor lists, one RAID_BOSS_INFO, a balance coefficient ID and a
 * floor skin ID; RaidRoomsBossInfo.Response inherits all of it.
 */
using System.Collections.Generic;
using TALDAREN.Network.CommonResponse.SubDescription;

namespace GameServer.Protocol {
	[System.Serializable]
	public class RAID_ROOM_BOSS_INFO {
		public List<UnitInfo> unit_list;
		public List<TALDAREN.Network.CommonResponse.SubDescription.Floor> floor_list;
		public RAID_BOSS_INFO raid_boss;
		public int mst_balance_coeff_id;
		public uint mst_floor_skin_id;
	}
}
