/*
 * Message timestamp update call whose request and response both have no fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesChangeMessageLatestTime {

    public class Request { }

    public class Response { }

  }

}
