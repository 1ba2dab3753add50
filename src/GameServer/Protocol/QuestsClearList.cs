/*
 * Sends a long time and a string token and receives a plain uint array.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class QuestsClearList {

    public class Request {

      public long time;
      public string token;
    }

    public class Response {

      public uint[] list;

    }
  }

}
