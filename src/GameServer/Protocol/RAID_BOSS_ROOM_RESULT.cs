using TALDAREN.Network.CommonResponse.SubDescription;

namespace GameServer.Protocol {
	/// <summary>
	/// Result of one room battle; each raid log entry embeds one of these.
	/// </summary>
	public class RAID_BOSS_ROOM_RESULT {
		public RAID_BOSS_INFO raid_boss;

		/// <summary>
		/// Unsigned, so a total above uint.MaxValue cannot be represented.
		/// </summary>
		public uint total_damages;

		public UserResult[] user_results;

		public class UserResult {
			/// <summary>
			/// ユーザーID
			/// </summary>
			public string user_id;
			/// <summary>
			///レベル
			/// </summary>
			public uint lv;
			/// <summary>
			///名誉点
			/// </summary>
			public uint honor_point;
			/// <summary>
			///お気に入りのアイコン
			/// </summary>
			public Figure figure;
			/// <summary>
			///名前
			/// </summary>
			public string name;
			/// <summary>
			///最後に戦った武器
			/// </summary>
			public uint weapon_id;
			/// <summary>
			///戦国リーグ
			/// </summary>
			public uint league_id;
			/// <summary>
			///所属ギルド情報
			/// </summary>
			public GuildInfo guild;
		}
	}
}
