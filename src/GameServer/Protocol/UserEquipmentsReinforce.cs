namespace GameServer.Protocol {
	/// <summary>
	/// 強化装備の強化 
	/// アイテムを部位ごとに使う 
	/// </summary>
	public class UserEquipmentsReinforce {
		public class Request {
			/// <summary>
			/// 主装備ID
			/// </summary>
			public ulong base_user_equipment_id;

			/// <summary>
			/// 強化素材に使うものの配列 
			/// </summary>
			public ulong[] part_user_equipment_ids;
		}

		/// <summary>
		/// bonus_ratio is the added success rate, used together with success_type.
		/// </summary>
		public class Response {
			/// <summary>
			/// 成功レート加算の有無 
			/// </summary>
			public uint success_type;

			/// <summary>
			/// 成功レート加算値 
			/// </summary>
			public float bonus_ratio;
			public TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO equipment;
		}
	}
}
