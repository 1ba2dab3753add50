/*
 * Reports a global chat entry by its string ID, and the response carries no fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GlobalChatsReport {

    public class Request {

      /// <summary>
      /// グローバルのchat情報のID、LobbyUser.chat_id とは異なる。
      /// </summary>
      public string global_chat_id;
    }

    public class Response {

    }
  }
}
