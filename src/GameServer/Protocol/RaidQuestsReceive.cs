namespace GameServer.Protocol {
	public class RaidQuestsReceive {
		public class Request {
			/// <summary>
			/// 獲得した報酬のID
			/// </summary>
			public int raid_quest_id;

			/// <summary>
			/// unixtime 時刻（秒）
			/// </summary>
			public long time;
		}
		
		/// <summary>
		/// The response inherits the equipment info fields directly.
		/// </summary>
		public class Response : TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO {
		}
	}
}
