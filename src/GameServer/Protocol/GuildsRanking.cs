/*
 * Guild ranking with an empty request, where each RankInfo gives rank, guild ID, name, symbol,
 * member count and honor points, with every number held as uint.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildsRanking {

    public class Request {
      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }

    public class Response {
      public RankInfo[] ranking;
    }

    public class RankInfo {
      public uint rank;
      public string guild_id;
      public string name;
      public uint symbol_id;
      public uint member_num;
      public uint honor_point;
    }
  }
}
