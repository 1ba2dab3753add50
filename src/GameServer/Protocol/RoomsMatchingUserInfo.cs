/*
 * Fetches matching user info for a room ID, and the response inherits MATCHING_USER_INFO through
 * the CommonResponse alias.
 */
using TALDAREN.Network;
using CommonResponse = TALDAREN.Network.CommonResponse;

namespace GameServer.Protocol {
  public class RoomsMatchingUserInfo {

    public class Request {

      // ルーム ID
      public string room_id;
    }

    public class Response : CommonResponse.MATCHING_USER_INFO { }

  }

}
