/*
 * Request sends one target_user_id; response returns a single USER_STATUS_BY_LIST for the search.
 */
namespace GameServer.Protocol {
	public class UserFriendsSearch {
		public class Request {
			/// <summary>
			/// 検索対象のユーザーID
			/// </summary>
			public string target_user_id;
		}
		
		public class Response {
			public USER_STATUS_BY_LIST status;
		}
	}
}
