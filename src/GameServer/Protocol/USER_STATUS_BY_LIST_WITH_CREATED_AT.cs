namespace GameServer.Protocol {

  /// <summary>
  /// A player summary with a creation time.
  /// </summary>
  public class USER_STATUS_BY_LIST_WITH_CREATED_AT {

    /// <summary>
    /// ユーザーステータス
    /// </summary>
    public USER_STATUS_BY_LIST status;

    /// <summary>
    /// 作成日時
    /// </summary>
    public long created_at;
  }

}
