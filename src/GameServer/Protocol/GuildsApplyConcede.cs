using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Accepts one applicant; status 5 means the guild is already full.
  /// </summary>
  public class GuildsApplyConcede {

    public class Request {

      // ギルドID
      public string guild_id;

      // 対象ユーザ
      public string target_user_id;
    }

    public class Response {

      // error_status
      /// <summary>
      ///  1 : 処理対象のギルドがない
      ///  2 : ギルドのメンバーではない
      ///  3 : 処理対象とする申請が存在しない
      ///  4 : 処理対象とするメンバー / ソーシャルがいない
      ///  5 : ギルドの所属することができる上限数を超えた
      /// </summary>
      public uint error_status;
    }
  }
}
