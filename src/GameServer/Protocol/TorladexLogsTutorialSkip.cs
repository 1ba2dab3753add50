/*
 * Same four request fields as TorladexLogsTutorial in a separate skip call; response is empty.
 */
namespace GameServer.Protocol {
	public class TorladexLogsTutorialSkip {
		public class Request {
			public string user_id;
			public string country_code;
			public int step;
			public int title_bg_no;
		}
		
		public class Response {
		}
	}
}
