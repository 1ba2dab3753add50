using TALDAREN.Network;

namespace GameServer.Protocol {
  /// <summary>
  /// Creates a guild; the new ID is returned in guild_id.
  /// </summary>
  public class GuildsCreate {

    public class Request {

      // ギルド名
      public string name;
      // 紹介文
      public string introduction;
      // シンボルID
      public uint symbol_id;
      // 参加タイプ
      public uint join_type;
      // 参加制限 名誉ポイント数値
      public uint join_honor_point;
      // 参加制限 プレイヤーレベル数値
      public uint join_lv;
    }

    /// <summary>
    /// guild_id can only be used when error_status reports no error.
    /// </summary>
    public class Response {

      // ギルドID
      public string guild_id;

      // error_status
      /// <summary>
      /// 1 : 名前がエラー
      /// 2 : 文章がエラー
      /// 3 : 参加タイプがエラー
      /// 4 : 参加制限数値がエラー
      /// </summary>
      public uint error_status;
    }
  }
}
