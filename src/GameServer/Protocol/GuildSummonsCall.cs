using TALDAREN.Network;

namespace GameServer.Protocol {

	/// <summary>
	/// Requests help from a summoned member; it only succeeds while the summon is active and the
	/// call time has been reached.
	/// </summary>
	public class GuildSummonsCall {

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
			///  5 : 召喚中ではない
			///  6 : 救援を要請できない日時に到達してない
			/// </summary>
			public uint error_status;
		}
	}
}
