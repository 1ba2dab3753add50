/*
 * Takes an array of IDs returned by the message list call, and the response has no fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesPresentDownIsNew {
    public class Request {
      // 受け取り時のmessages_list APIに格納されたID
      public string[] id;
    }

    public class Response { }
  }

}
