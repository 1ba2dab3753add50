/*
 * Wire shapes for a ranking lookup by Facebook IDs: the request sends an array of IDs, and each
 * response entry pairs a user status with one Facebook ID.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

	public class FacebookAccountsRanking {

		public class Request {

			// 疎通確認したい Facebook ユーザID
			public string[] facebook_ids;
		}

		public class Response {

			// フレンド情報
			public USER_STATUS_BY_LIST_WITH_FACEBOOK_ID[] facebook_friends;
		}

		public class USER_STATUS_BY_LIST_WITH_FACEBOOK_ID {

			// ユーザー情報
			public USER_STATUS_BY_LIST status;
			// facebook id
			public string facebook_id;
		}
	}
}
