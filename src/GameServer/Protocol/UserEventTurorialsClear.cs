/*
 * Reports a tutorial step number as a uint, and the response is empty.
 */
using TALDAREN.Network;


namespace GameServer.Protocol {
  public class UserEventTurorialsClear {

    public class Request {
      // チュートリアル手順No
      public uint no;
    }

    public class Response {}

  }

}
