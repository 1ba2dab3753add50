using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Edits guild settings; the name cannot be changed here.
  /// </summary>
  public class GuildsEdit {

    public class Request {

      // ギルドID
      public string guild_id;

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

    public class Response {

      // error_status
      /// <summary>
      ///  1 : 文章がエラー
      ///  2 : 参加タイプがエラー
      ///  3 : 参加制限数値がエラー
      ///  4 : 編集対象のギルドがない
      /// </summary>
      public uint error_status;
    }
  }
}
