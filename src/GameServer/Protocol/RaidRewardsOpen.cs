/*
 * Request identifies a reward by string ID; the response is empty.
 */
namespace GameServer.Protocol {
	public class RaidRewardsOpen {
		public class Request {
			public string id;
		}
		
		public class Response {
		}
	}
}
