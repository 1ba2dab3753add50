using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Applies to join a guild that needs approval.
  /// </summary>
  public class GuildsApply {

    public class Request {

      // ギルドID
      public string guild_id;
    }

    public class Response {

      /// <summary>
      ///  error_status
      ///   0 : 正常終了
      ///   1 : ギルドに加入可能なプレイヤーレベルになっていない
      ///   2 : ギルドに加入可能な拠点レベルになっていない
      ///   3 : ギルドに加入可能な名誉ポイントになっていない
      ///   4 : ギルドに所属済みのため、申請できなかった
      ///   5 : 申請済み
      ///   6 : 申請対象のギルドメンバーが最大
      ///   7 : 申請対象のギルドが存在しない
      /// </summary>
      public uint error_status;
    }
  }
}
