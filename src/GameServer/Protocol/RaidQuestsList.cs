using System.Collections.Generic;

namespace GameServer.Protocol {
	/// <summary>
	/// The client sends its own current time in unix seconds.
	/// </summary>
	public class RaidQuestsList {
		public class Request {
			/// <summary>
			/// unixtime 現在時間（秒） 
			/// </summary>
			public long time;
		}
		
		public class Response {
			/// <summary>
			/// 達成数
			/// </summary>
			public int achieved_count;

			/// <summary>
			/// レイドクエスト一覧 
			/// </summary>
			public List<Quest> quests;
		}
		
		/// <summary>
		/// state is a plain int, not an enum, so unknown values pass through unchecked.
		/// </summary>
		public class Quest {
			/// <summary>
			/// レイドクエストID
			/// </summary>
			public int id;

			/// <summary>
			/// レイドクエストステータスタイプ
			/// </summary>
			public int state; // RaidQuestStatus

			/// <summary>
			/// 進捗率（現時点のクエスト値 / クエスト値）
			/// </summary>
			public int? progress;

			/// <summary>
			/// レイドクエストタイプ
			/// </summary>
			public int quest_type;

			/// <summary>
			/// state の値 (1 = 達成済み、報酬受取可)
			/// </summary>
			public enum ProgressState {
				PROGRESS = 0,
				CLEAR = 1
			}
		}
	}
}
