/*
 * Request sends one shop_id for a pouch purchase; response carries nothing.
 */
namespace GameServer.Protocol {
	public class PouchesPurchase {
		public class Request {
			/// <summary> 
			/// 購入するものの店舗ID 
			/// </summary>
			public int shop_id;
		}
		
		public class Response {
		}
	}
}
