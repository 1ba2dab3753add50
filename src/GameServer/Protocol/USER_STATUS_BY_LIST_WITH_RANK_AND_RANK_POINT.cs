namespace GameServer.Protocol {

  /// <summary>
  /// A player summary with a rank and rank points.
  /// </summary>
  public class USER_STATUS_BY_LIST_WITH_RANK_AND_RANK_POINT {

    /// <summary>
    /// ユーザー情報
    /// </summary>
    public USER_STATUS_BY_LIST status;

    /// <summary>
    /// 順位
    /// </summary>
    public uint rank;

    /// <summary>
    /// 順位ポイント
    /// </summary>
    public uint rank_point;
  }

}
