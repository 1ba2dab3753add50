/*
 * News timestamp update call, where both the request and the response are empty classes.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesChangeNewsLatestTime {

    public class Request { }

    public class Response { }

  }

}
