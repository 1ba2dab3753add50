/*
 * Takes a room ID and returns the room in ROOM_COMMON form.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class RoomsUnlockPrivate {

    public class Request {
      // ルーム内公開部屋が作成された部屋IDを指定してください
      public string room_id;
    }

    public class Response : ROOM_COMMON { }

  }

}
