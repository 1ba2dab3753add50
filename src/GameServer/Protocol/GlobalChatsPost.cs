/*
 * Posts one global chat message whose only payload is its body text, and the response has no
 * fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GlobalChatsPost {

    public class Request {

      /// <summary>
      /// 発言内容
      /// </summary>
      public string body_text;
    }

    public class Response {
      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }
  }
}
