namespace GameServer.Protocol {

  /// <summary>
  /// Short guild data used by the recommend, search and apply lists.
  /// </summary>
  public class COMMON_GUILD_SUMMARY {

    // ギルドID
    public string id;
    // ギルド名
    public string name;
    // 紹介文
    public string introduction;
    // 記号ID
    public uint symbol_id;
    // 参加タイプ
    public uint join_type;
    // 参加制限 名誉ポイント数値
    public uint join_honor_point;
    // 参加制限 プレイヤーレベル数値
    public uint join_lv;
    // 所属メンバー数
    public uint member_num;
    // リーダーの名誉ポイント
    public uint leader_honor_point;
  }
}
