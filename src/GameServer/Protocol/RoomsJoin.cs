using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Joins a room with a chosen deck.
  /// </summary>
  public class RoomsJoin {

    /// <summary>
    /// deck_slot_id defaults to 1, the default formation, when the caller does not set it.
    /// </summary>
    public class Request {
      // ルーム ID
      public string room_id;
      // ユーザ編成スロット指定、DEFAULT が1 (指定無しの場合 DEFAULT の編成を使用)
      public uint deck_slot_id = 1;
    }

    public class Response : ROOM_COMMON { }
  }
}
