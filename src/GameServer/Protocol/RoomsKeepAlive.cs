/*
 * Room keep-alive call where both the request and the response declare no fields, so the call
 * itself is the whole exchange.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class RoomsKeepAlive {

    public class Request {

      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。

    }

    public class Response {

      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }
  }
}
