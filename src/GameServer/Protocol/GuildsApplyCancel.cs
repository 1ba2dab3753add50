/*
 * Withdraws a pending application to a guild by guild ID, and error status 1 means that guild is
 * missing.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildsApplyCancel {

    public class Request {

      // ギルドID
      public string guild_id;
    }

    public class Response {

      // error_status
      /// <summary>
      /// 1 : 申請対象のギルドが存在しない
      /// </summary>
      public uint error_status;
    }
  }
}
