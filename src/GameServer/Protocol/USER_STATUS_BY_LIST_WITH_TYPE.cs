/*
 * Wraps a user status with two boolean flags, one for friend and one for guild.
 */
namespace GameServer.Protocol {

	public class USER_STATUS_BY_LIST_WITH_TYPE {

		// ユーザー情報
		public USER_STATUS_BY_LIST status;

		// フレンドかどうか
		public bool is_friend;
		// ギルドかどうか
		public bool is_guild;
	}
}
