/*
 * Present timestamp update call, where neither the request nor the response declares any field.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesChangePresentLatestTime {

    public class Request { }

    public class Response { }

  }

}
