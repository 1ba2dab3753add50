/*
 * Rejects a pending friend request by user ID, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserFriendsConcedeReject {
    public class Request {
      // 申請を拒絶するプレイヤーID
      public string target_user_id;
    }

    public class Response {
    }
  }
}
