/*
 * Sends a room ID for a room result, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class RoomsResult {

    public class Request {
      // ルーム ID
      public string room_id;
    }

    public class Response { }
  }
}
