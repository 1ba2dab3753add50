using System.Collections.Generic;

namespace GameServer.Protocol {
	public class RaidsRanking {
		public class Request {
		}
		
		/// <summary>
		/// user_rank is null when the user is not in the ranking, while user_rank_point is never
		/// null.
		/// </summary>
		public class Response {
			/// <summary>
			/// ランキング情報
			/// </summary>
			public List<USER_STATUS_BY_LIST_WITH_RANK_AND_RANK_POINT> ranking;
			
			/// <summary>
			/// 自分の順位
			/// ランキングに登場していない場合はnullが返る
			/// </summary>
			public uint? user_rank;
			
			/// <summary>
			/// 自分のランクポイント
			/// </summary>
			public uint user_rank_point;
		}
	}
}
