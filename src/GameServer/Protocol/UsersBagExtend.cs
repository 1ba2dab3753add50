/*
 * Bag extension call with an empty request, whose response reports the bag cap as an int.
 */
using TALDAREN.Network;


namespace GameServer.Protocol {
  public class UsersBagExtend {

    public class Request {
      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }

    public class Response {

      /// <summary>
      /// 拡張後に保持出来る装備の最大数を返します。
      /// </summary>
      public int max_bag_num;
    }
  }
}
