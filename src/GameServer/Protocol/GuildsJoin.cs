using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Joins a guild directly.
  /// </summary>
  public class GuildsJoin {
    public class Request {

      // ギルドID
      public string guild_id;
    }
    public class Response {
      /// <summary>
      /// error_status
      ///  0 : 無償参加 可能プレイヤーレベルになっていない
      ///  1 : 無償参加 可能拠点レベルになっていない
      ///  2 : 無償参加 可能名誉ポイントになっていない
      ///  3 : 名誉ポイント支払い 可能名誉ポイントになっていない
      ///  4 : ギルドに所属済み
      ///  5 : 申請待ち中
      ///  6 : 参加先のギルドメンバーが最大
      ///  7 : 参加先のギルドが存在しない
      /// </summary>
      public uint error_status;
    }
  }
}
