/*
 * Cancels an outgoing friend request by target user ID, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserFriendsApplyCancel {
    public class Request {
      // 申請をキャンセルするプレイヤーID
      public string target_user_id;
    }

    public class Response {
    }
  }
}
