using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Sends a message to one player.
  /// </summary>
  public class FriendMessagesPost {

    public class Request {

      /// <summary>
      /// 送信先のプレイヤーID
      /// </summary>
      public string target_user_id;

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
