using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Demotes a subleader back to a regular member.
  /// </summary>
  public class GuildsDemotionSubleader {

    public class Request {

      // ギルドID
      public string guild_id;
      // 対象ユーザ
      public string target_user_id;
    }

    public class Response {
      /// <summary>
      /// error_status
      ///  1 : ギルドがない
      ///  2 : ギルド所属メンバーではない
      ///  3 : ギルド所属メンバー / ソーシャルがいない
      /// </summary>
      public uint error_status;
    }
  }
}
