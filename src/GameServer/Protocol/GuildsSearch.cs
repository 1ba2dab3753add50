using TALDAREN.Network;

namespace GameServer.Protocol {
  /// <summary>
  /// Searches guilds by the given conditions.
  /// </summary>
  public class GuildsSearch {

    public class Request {

      // ギルド名
      public string name;
      // 参加タイプ 文字列検索のために避ける、0〜6まで実装だからワイルドカードが6
      public uint join_type;
      // 参加制限 人数
      public uint min_member_num;
      // 参加制限 名誉ポイント 文字列検索のために避ける、正整数で考える
      public uint join_honor_point;
      // 参加制限 プレイヤーレベル 文字列検索のために避ける、 正整数で考える
      public uint join_lv;
      // 言語 国名ではなく、長さ2の文字列で「CountryCode」のことになる
      public string language_code;
    }

    public class Response {

      public COMMON_GUILD_SUMMARY[] list;
    }
  }
}
