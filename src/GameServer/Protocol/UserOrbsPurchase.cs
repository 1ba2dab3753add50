/*
 * Buys orbs by shop ID, and the response returns an Orb that holds a uint count and a uint
 * calculation timestamp.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserOrbsPurchase {

    public class Request {
      ///<summary>オーブ購入の為に必要です。</summary>
      public uint shop_id;
    }

    public class Response {
      public Orb orb;
    }

    public class Orb {
      /// <summary>
			/// マイユーザのオーブ
			/// </summary>
			public uint num;
      
      /// <summary>
			/// 計算された時間
			/// </summary>
			public uint calculated_at;
    }
  }
}
