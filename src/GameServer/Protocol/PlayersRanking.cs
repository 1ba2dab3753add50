/*
 * Player ranking with an empty request. The response holds world and local lists of user status
 * with rank, plus a country code string.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class PlayersRanking {

    public class Request {

      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }

    public class Response {

      // 世界ランキングリスト
      public USER_STATUS_BY_LIST_WITH_RANK[] worlds;

      // 地域ランキングリスト
      public USER_STATUS_BY_LIST_WITH_RANK[] locals;

      // 地域コード
      public string country_code;
    }
  }
}
