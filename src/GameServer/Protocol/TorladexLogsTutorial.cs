/*
 * Request sends user_id, country_code, step and title_bg_no for the tutorial log; response is
 * empty.
 */
namespace GameServer.Protocol {
	public class TorladexLogsTutorial {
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
