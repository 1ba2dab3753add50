/*
 * Same shape as the receive call: a quest ID and a time, with an empty response.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class QuestsSuccess {

    public class Request {
      public uint quest_id;
      public long time;

    }

    public class Response {
    }

  }
}
