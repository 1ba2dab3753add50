namespace GameServer.Protocol {
	public class RaidRoomsLogs {
		public class Request {
		}
		
		public class Response {
			/// <summary>
			/// Logのコンテナパス
			/// </summary>
			public string container_url;

			/// <summary>
			/// ログ一覧
			/// </summary>
			public Log[] logs;
		}
		
		/// <summary>
		/// proto_ver is per log, so entries of different versions may appear in one response.
		/// </summary>
		public class Log {
			/// <summary>
			/// どのボスの部屋か
			/// </summary>
			public string room_id;
			/// <summary>
			/// このログのプロトコルバージョン
			/// </summary>
			public uint proto_ver;
			/// <summary>
			/// このログはみたか
			/// </summary>
			public bool is_read;
			/// <summary>
			/// バトルが行われた時
			/// </summary>
			public long battled_at;
			/// <summary>
			/// バトルの結果
			/// </summary>
			public RAID_BOSS_ROOM_RESULT result;
		}
	}
}
