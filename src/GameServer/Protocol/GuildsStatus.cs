/*
 * Fetches the full COMMON_GUILD_INFO for the guild ID given as target_guild_id, and error status 1
 * means there is no guild.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildsStatus {

    public class Request {

      // ギルドID
      public string target_guild_id;
    }

    public class Response {

      public COMMON_GUILD_INFO guild;

      // error_status
      // 1 : ギルドがない
      public uint error_status;
    }
  }
}
