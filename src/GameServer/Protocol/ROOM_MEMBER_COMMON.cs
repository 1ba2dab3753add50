namespace GameServer.Protocol {

  /// <summary>
  /// Per-member summary inside ROOM_COMMON.members.
  /// </summary>
  public class ROOM_MEMBER_COMMON {
    // ユーザID
    public string user_id;
    // プレイヤー名
    public string name;
    // プレイヤーレベル
    public uint lv;

    // 拠点レベル
    public int townhall_lv;
    // 名誉ポイント
    public int honor_point;
    // フィギュア
    public ROOM_MEMBER_FIGURE figure;
    // 所属リーグID
    public uint league_id;
  }

}
