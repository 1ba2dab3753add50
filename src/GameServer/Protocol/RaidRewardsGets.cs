/*
 * Batch form of RaidRewardsGet: the request sends several reward IDs at once and the response
 * returns a list of RaidRewardsGet.Response entries.
 */
using System.Collections.Generic;

namespace GameServer.Protocol {
	public class RaidRewardsGets {
		public class Request {
			/// <summary>
			/// 報酬IDを複数指定
			/// </summary>
			public string[] ids;
		}
		
		public class Response {
			/// <summary>
			/// レイド報酬一覧
			/// </summary>
			public List<RaidRewardsGet.Response> rewards;
		}
	}
}
