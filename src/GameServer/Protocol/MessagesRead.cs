/*
 * Read marking call, keyed by a string ID plus an integer type, and the response has no fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesRead {

    public class Request {
      //  既読処理をかけるID
      public string id;
      //  既読処理をかけるメッセージ種別
      //  0: news
      //  1：present
      //  2: message
      public int type;
    }

    public class Response { }

  }

}
