/*
 * Sends a uint quest ID with a long time, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class QuestsReceive {

    public class Request {
      public uint quest_id;
      public long time;
    }

    public class Response {
    }

  }
}
