namespace GameServer.Protocol {
	/// <summary>
	/// 陣幕変更 
	/// </summary>
	public class UserFloorsChangeSkin {
		/// <summary>
		/// Takes the master skin ID, unlike the purchase request, which takes a shop ID.
		/// </summary>
		public class Request {
			/// <summary>
			/// 陣幕スキンID
			/// </summary>
			public int mst_floor_skin_id;
		}
		
		public class Response {
		}
	}
}
