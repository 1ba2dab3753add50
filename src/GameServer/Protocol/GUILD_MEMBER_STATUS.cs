namespace GameServer.Protocol {

  /// <summary>
  /// One member with their role, 0 to 2 from member to leader.
  /// </summary>
  public class GUILD_MEMBER_STATUS {

    // ユーザー情報
    public USER_STATUS_BY_LIST status;
    // メンバータイプ
    // 0 : メンバー
    // 1 : サブリーダー
    // 2 : リーダー
    public uint member_type;
    // 1/1970からのミリ秒
    public long created_at;
  }
}
