/*
 * Returns a list of recommended guild summaries from a request that carries no fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildsRecommended {

    public class Request {
      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }

    public class Response {

      public COMMON_GUILD_SUMMARY[] list;
    }
  }
}
