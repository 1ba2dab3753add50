/*
 * Rejects one applicant to a guild, named by guild ID and target user ID, and status 1 means no
 * such guild.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildsApplyReject {

    public class Request {

      // ギルドID
      public string guild_id;

      // 対象ユーザ
      public string target_user_id;
    }

    public class Response {

      // error_status
      /// <summary>
      /// 1 : 処理対象ギルドがない
      /// </summary>
      public uint error_status;
    }
  }
}
