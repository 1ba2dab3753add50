using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Hands leadership to another member.
  /// </summary>
  public class GuildsAppointLeader {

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
      ///  2 : ギルド所属メンバーではない
      ///  3 : ギルド所属メンバー / ソーシャルがいない
      /// </summary>
      public uint error_status;
    }
  }
}
