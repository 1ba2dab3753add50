/*
 * Request names a room by string ID; response reports a single created flag.
 */
namespace GameServer.Protocol {
	public class RaidLot {
		public class Request {
			public string room_id;
		}
		
		public class Response {
			/// <summary>
			/// 抽選ボタンを押して、くじ引きの部屋を作成した。
			/// </summary>
			public bool is_created;
		}
	}
}
