using System.Collections.Generic;

namespace GameServer.Protocol {
	public class RaidRewardsList {
		public class Request {
			/// <summary>
			/// ページ数 
			/// 未指定なら1ページ目 
			/// </summary>
			public int? page;
		}
		
		/// <summary>
		/// count is returned next to page so paging can show the total without another call.
		/// </summary>
		public class Response {
			/// <summary>
			/// レイド報酬一覧
			/// （unity側でページング時に件数取得を簡単にするためpageと合わせて返しておく） 
			/// </summary>
			public List<Reward> list;
			/// <summary>
			/// Total reward count; page and max_page locate this slice inside it.
			/// </summary>
			public int count;
			
			/// <summary>
			/// リクエストしたページ 
			/// </summary>
			public int page;
			
			/// <summary>
			/// 最大ページ 
			/// </summary>
			public int max_page;
		}
		
		/// <summary>
		/// created_at is uint unix seconds, while other time fields in this protocol use long.
		/// </summary>
		public class Reward {
			/// <summary>
			/// 一意に特定する為のID
			/// </summary>
			public string id;

			/// <summary>
			/// どのボスを倒したのかのID
			/// </summary>
			public uint mst_raid_boss_id;

			/// <summary>
			/// オーナー報酬か
			/// </summary>
			public bool is_owner;

			/// <summary>
			/// ボスのオーナーの名前
			/// </summary>
			public string owner_user_name;
			
			/// <summary>
			///レイド報酬タイプ
			/// </summary>
			public RaidBossRewardType reward_type;

			/// <summary>
			/// Uses the common present type rather than the raid reward type above.
			/// </summary>
			public CommonDefine.PresentType bonus_type;

			/// <summary>
			/// ID
			/// </summary>
			public uint extra_id;

			/// <summary>
			/// 数量
			/// </summary>
			public uint amount;

			/// <summary>
			/// このリストから取ると消えるか
			/// </summary>
			public bool is_treasured;

			/// <summary>
			/// 〇〇前を表している　unixTime
			/// </summary>
			public uint created_at;
		}
	}
}
