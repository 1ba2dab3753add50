/*
 * Reports one guild chat entry, picked by guild ID and string chat ID, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildChatsReport {

    public class Request {

      // ギルドID
      public string guild_id;
      // ギルドチャットID
      public string chat_id;
    }

    public class Response {

      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }
  }
}
