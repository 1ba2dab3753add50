/*
 * Posts a message to a guild chat, naming the guild and the body text, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildChatsPost {

    public class Request {

      // ギルドID
      public string guild_id;

      // 発言内容
      public string body_text;
    }

    public class Response {

      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }
  }
}
