namespace GameServer.Protocol {

  /// <summary>
  /// Full guild data including members.
  /// </summary>
  public class COMMON_GUILD_INFO {

    // ギルドID
    public string id;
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
    // 次にメッセージを送信できる日時
    public long next_message_at;
    // 所属メンバー情報
    public GUILD_MEMBER_STATUS[] member_list;
    // 参加申請中のメンバー数
    public uint wait_concede_count;
    // 所属メンバーの名誉ポイントの合計
    public int sum_honor_point;
  }
}
