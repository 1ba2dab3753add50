/*
 * Room listing whose response returns three RoomCommon arrays: available rooms, rooms in battle
 * and rooms the user is invited to. RoomCommon adds no fields to ROOM_COMMON.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class RoomsList {

    public class Request {

      /// <summary>
      /// 前回ゲームを開始状態で閉じたかどうか
      /// </summary>
      public bool is_reload;
    }

    public class Response {

      // ルームリストデータ
      public RoomCommon[] room_list;

      // 交戦中のルームリスト
      public RoomCommon[] in_battle_room_list;

      // 招待されているロビールーム
      public RoomCommon[] invited_room_list;

    }
    // メンバーは ROOM_COMMON で取得
    public class RoomCommon : ROOM_COMMON {
    }
  }
}
