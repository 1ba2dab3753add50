using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Removes another member from the guild.
  /// </summary>
  public class GuildsForceWithdraw {
    public class Request {

      // ギルドID
      public string guild_id;

      // 対象ユーザ
      public string target_user_id;
    }
    public class Response {

      // error_status
      /// <summary>
      ///  1 : ギルドがない
      ///  2 : 対象となる所属メンバーがいない
      ///  3 : 対象となる所属メンバー / ソーシャルがいない
      /// </summary>
      public uint error_status;
    }
  }
}
