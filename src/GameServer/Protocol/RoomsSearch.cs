using TALDAREN.Network;

namespace GameServer.Protocol
{
	/// <summary>
	/// Finds a room by its numeric key.
	/// </summary>
	public class RoomsSearch
	{

		/// <summary>
		/// key holds at most 4 digits, that is 0 to 9999.
		/// </summary>
		public class Request
		{
			// ルーム検索のための key (4桁まで)
			public int key;
		}

		public class Response
		{
			// ルーム情報
			// メンバーは ROOM_COMMON で取得
			public ROOM_COMMON room_info;
		}

	}

}
