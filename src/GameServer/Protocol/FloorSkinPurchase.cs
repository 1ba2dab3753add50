/*
 * Request sends one shop_id for a floor skin purchase; response carries nothing.
 */
namespace GameServer.Protocol {
	public class FloorSkinPurchase {
		public class Request {
			/// <summary>
			/// 購入陣幕の店舗ID 
			/// </summary>
			public int shop_id;
		}
		
		public class Response {
		}
	}
}
