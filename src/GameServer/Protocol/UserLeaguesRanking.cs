/*
 * Fetches the league ranking for a period ID: group members with ranks, your own rank and a ulong
 * end time.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class UserLeaguesRanking {

    public class Request {
      public uint period_id;
    }

    public class Response {
      // 同じグループのメンバーのランキング
      public USER_STATUS_BY_LIST_WITH_RANK[] group_users;

      // 自分のランキング
      public uint own_rank;

      // 結果確定日時
      public ulong period_end_at;
    }
  }
}
