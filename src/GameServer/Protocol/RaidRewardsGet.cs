namespace GameServer.Protocol {
	public class RaidRewardsGet {
		public class Request {
			/// <summary>
			/// 報酬ID
			/// </summary>
			public string id;
		}
		

		/// <summary>
		/// get reports whether the reward was actually taken, so equipment may be absent when it is
		/// false.
		/// </summary>
		public class Response {
			/// <summary>
			/// 報酬ID
			/// </summary>
			public string id;

			/// <summary>
			/// 報酬を受け取れたかどうか
			/// </summary>
			public bool get;

			/// <summary>
			/// 報酬装備
			/// </summary>
			public TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO equipment;
		}
	}
}
