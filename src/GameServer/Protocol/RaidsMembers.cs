using System.Collections.Generic;

namespace GameServer.Protocol {
	public class RaidsMembers {
		public class Request {
			/// <summary>
			/// リストを作成するレイドボスのID
			/// </summary>
			public string raid_boss_id;
		}
		
		/// <summary>
		/// member_max is the room capacity, separate from the count of entries in members.
		/// </summary>
		public class Response {
			/// <summary>
			/// 参加者の一覧
			/// </summary>
			public List<USER_STATUS_BY_LIST_WITH_BATTLE_NUM> members;
			
			/// <summary>
			/// レイドの定員数
			/// </summary>
			public uint member_max;
		}
	}
}
