/*
 * Reports one friend message, picked by its integer message index, and gets back a response class
 * with no fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class FriendMessagesReport {

    public class Request {

      /// <summary>
      /// 通報する発言ID
      /// </summary>
      public int message_index;
    }

    /// <summary>
    /// このレスポンスは意味がないので外には公開しないでください。
    /// </summary>
    public class Response {
    }
  }
}
