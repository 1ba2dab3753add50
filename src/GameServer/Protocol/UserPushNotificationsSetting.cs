/*
 * Request sends an array of PlayersStatus.Response.PushSettings; response is empty.
 */
namespace GameServer.Protocol {
	public class UserPushNotificationsSetting {
		public class Request {
			public PlayersStatus.Response.PushSettings[] settings;
		}
		
		public class Response {
		}
	}
}
