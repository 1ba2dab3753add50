/*
 * Request names one room; response reuses every RAID_ROOM_BOSS_INFO field through inheritance.
 */
namespace GameServer.Protocol {
	public class RaidRoomsBossInfo {
		public class Request {
			/// <summary>
			/// 情報をとりたい部屋のID 
			/// </summary>
			public string room_id;
		}
		
		public class Response : RAID_ROOM_BOSS_INFO {
		}
	}
}
