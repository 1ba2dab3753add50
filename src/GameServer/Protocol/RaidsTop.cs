using System.Collections.Generic;

namespace GameServer.Protocol {
	public class RaidsTop {
		public class Request {
		}
		
		/// <summary>
		/// Top screen data; owner_boss and boss_list carry the same doc text but one is a single
		/// boss and the other a list.
		/// </summary>
		public class Response {
			/// <summary>
			/// 対象ユーザーの直近のBOSS化した
			/// 全て発生するまでは最新のボスを表示する
			/// </summary>
			public RAID_BOSS_INFO owner_boss;
			
			/// <summary>
			/// 対象ユーザーの直近のBOSS化した
			/// 全て発生するまでは最新のボスを表示する
			/// </summary>
			public List<RAID_BOSS_INFO> boss_list;
			
			/// <summary>
			/// ステータス
			/// </summary>
			public RaidsTop.Status status;

			/// <summary>
			/// 獲得済のレイド報酬の数
			/// </summary>
			public int reward_count;

			/// <summary>
			/// 自分のクエストのクリア数 
			/// </summary>
			public int quest_clear_count;
		}

		/// <summary>
		/// Rank and max_boss_lv are nullable, so null must be handled apart from zero.
		/// </summary>
		public class Status {
			/// <summary>
			/// 段位
			/// </summary>
			public uint? rank;
			/// <summary>
			/// ランキングポイント
			/// </summary>
			public uint rank_point;
			/// <summary>
			/// 自分がクリアしたボスの数
			/// </summary>
			public uint clear_num;
			/// <summary>
			/// クリアしたレイドボスの中で、最もレベルの高いボスのレベル
			/// </summary>
			public uint? max_boss_lv;
		}
	}
}
