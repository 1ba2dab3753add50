namespace GameServer.Protocol {
	/// <summary>
	/// Needs both the room ID and the boss ID; the response is empty.
	/// </summary>
	public class RaidRoomsRemove {
		public class Request {
			/// <summary>
			/// 削除するレイド部屋
			/// </summary>
			public string room_id;

			/// <summary>
			/// 対象レイドボスのID
			/// </summary>
			public string raid_boss_id;
		}
		
		public class Response {
		}
	}
}
