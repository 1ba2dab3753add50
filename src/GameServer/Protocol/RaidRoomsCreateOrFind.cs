namespace GameServer.Protocol {
	public class RaidRoomsCreateOrFind {
		public class Request {
			/// <summary>
			/// 部屋作成するレイドボスのID 
			/// </summary>
			public string raid_boss_id;

			/// <summary>
			/// 部屋内Worker、クライアントのローカルでする場合true
			/// </summary>
			public bool worker_is_local;
		}
		
		/// <summary>
		/// Adds the boss status on top of the shared room fields.
		/// </summary>
		public class Response : ROOM_COMMON {
			/// <summary>
			/// ボスの状態
			/// </summary>
			public RaidBossStatus raid_boss_status;
		}
	}
}
