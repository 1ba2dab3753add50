/*
 * Looks up one player by target user ID, and the response is TARGET_PLAYER_STATUS itself.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class PlayersTargetStatus {

    public class Request {

      public string target_user_id;
    }

    public class Response : TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS { }
  }
}
