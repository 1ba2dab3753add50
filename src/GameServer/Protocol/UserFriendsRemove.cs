/*
 * Removes a friend by target user ID, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserFriendsRemove {
    public class Request {
      // 解除先のプレイヤーID
      public string target_user_id;
    }

    public class Response {
    }
  }
}
