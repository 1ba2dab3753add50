/*
 * Request and response for this call are both empty types.
 */
namespace GameServer.Protocol {
	public class RookieLoginBonusesAcquisition {
		public class Request {
		}
		
		public class Response {
		}
	}
}
