/*
 * Lists users waiting for approval into a guild. Each entry pairs a user status with a long
 * created_at, and errors use codes 1 to 3.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildsApplyWaitConcedeList {

    public class Request {

      // ギルドID
      public string guild_id;
    }

    public class Response {

      public USER_STATUS_BY_LIST_WITH_CREATED_AT[] list;

      // error_status
      /// <summary>
      ///  1 : リスト取得可能なギルドが存在しない
      ///  2 : ギルドに所属していない
      ///  3 : 対象のギルドメンバー / ソーシャルがいない
      /// </summary>
      public uint error_status;
    }
  }
}
