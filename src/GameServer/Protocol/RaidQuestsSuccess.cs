namespace GameServer.Protocol {
	/// <summary>
	/// Reports a cleared quest with the client time in unix seconds.
	/// </summary>
	public class RaidQuestsSuccess {
		public class Request {
			/// <summary>
			/// クエストをクリアしたID
			/// </summary>
			public int raid_quest_id;

			/// <summary>
			/// unixtime 時刻（秒）
			/// </summary>
			public long time;
		}
		
		public class Response {
		}
	}
}
