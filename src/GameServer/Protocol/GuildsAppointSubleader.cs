using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Promotes a member to subleader; status 4 means the subleader limit is reached.
  /// </summary>
  public class GuildsAppointSubleader {

    public class Request {

      // ギルドID
      public string guild_id;
      // 対象ユーザ
      public string target_user_id;
    }

    public class Response {

      // error_status
      /// <summary>
      ///  1 : ギルドはない
      ///  2 : ギルド所属メンバーではない
      ///  3 : ギルド所属メンバー / ソーシャルが存在ない
      ///  4 : サブリーダー最大人数を超過してる
      /// </summary>
      public uint error_status;
    }
  }
}
