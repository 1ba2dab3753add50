namespace GameServer.Protocol {
	public class UserItemsConsume {
		/// <summary>
		/// Item ID is an enum, and the amount is a signed int.
		/// </summary>
		public class Request {
			/// <summary>
			/// 使用したアイテムID
			/// </summary>
			public CommonDefine.ItemID item_id;
			
			/// <summary>
			/// 使用したアイテムの数量
			/// </summary>
			public int amount;
		}
		
		public class Response {
		}
	}
}
