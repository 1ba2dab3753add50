/*
 * Accepts a friend request from the target user, with a time value, and returns a uint
 * error_status.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserFriendsConcede {
    public class Request {
      // 申請を受け入れるプレイヤーID
      public string target_user_id;
      // Unix Time(エラーの場合は変更しなくてよい)
      public long time;
    }

    public class Response {
      public uint error_status;
    }
  }
}
