/*
 * Request has no fields, only an explicit empty constructor; the response returns three arrays of
 * USER_STATUS_BY_LIST_WITH_CREATED_AT, holding friends, pending outgoing applications and
 * applications awaiting this user's approval.
 */
namespace GameServer.Protocol {
	public class UserFriendsList {
		
		public class Request {
			public Request() {
			}
		}
		
		public class Response {
			/// <summary>
			/// フレンドリスト
			/// </summary>
			public USER_STATUS_BY_LIST_WITH_CREATED_AT[] friend_list;

			/// <summary>
			/// 申請中リスト
			/// </summary>
			public USER_STATUS_BY_LIST_WITH_CREATED_AT[] apply_list;

			/// <summary>
			/// 申請受付中リスト
			/// </summary>
			public USER_STATUS_BY_LIST_WITH_CREATED_AT[] wait_approval_list;
		}
	}
}
