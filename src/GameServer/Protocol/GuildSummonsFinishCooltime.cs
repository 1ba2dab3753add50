using TALDAREN.Network;

namespace GameServer.Protocol {

	/// <summary>
	/// Ends a member's summon cooldown early.
	/// </summary>
	public class GuildSummonsFinishCooltime {

		public class Request {
			// 対象ユーザ
			public string target_user_id;
			// Iso8601UtcDateConvertor#getUnixtimeFromIso(String iso) のフォーマット
			public long time;
		}

		public class Response {

			// error_status
			/// <summary>
			///  1 : ギルドがない
			///  2 : ギルド所属メンバーではない
			///  3 : 対象となる参加申請済みユーザーがいない
			///  4 : 対象となる参加申請済みユーザー / ソーシャルがいない
			/// </summary>
			public uint error_status;
		}
	}
}
