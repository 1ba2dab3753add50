using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Leaves a guild; the leader cannot leave, which is status 3.
  /// </summary>
  public class GuildsLeave {
    public class Request {

      // ギルドID
      public string guild_id;
    }

    public class Response {

      /// <summary>
      /// error_status
      ///  1 : ギルドがない
      ///  2 : 所属メンバーではない
      ///  3 : リーダーだから脱退することができない
      ///  4 : 所属メンバー / ソーシャルがいない
      /// </summary>
      public uint error_status;
    }
  }
}
