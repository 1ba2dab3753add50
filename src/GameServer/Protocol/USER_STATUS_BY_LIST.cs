using TALDAREN.Network.CommonResponse.SubDescription;

namespace GameServer.Protocol {

  /// <summary>
  /// Player summary shared by the ranking, guild and friend lists.
  /// </summary>
  public class USER_STATUS_BY_LIST {

    /// <summary>
    /// ユーザーID
    /// </summary>
    public string user_id;

    /// <summary>
    /// ユーザー名
    /// </summary>
    public string name;

    /// <summary>
    /// ユーザーレベル
    /// </summary>
    public int lv;

    /// <summary>
    /// 名誉ポイント
    /// </summary>
    public int honor_point;

    /// <summary>
    /// リーグID
    /// </summary>
    public uint league_id;

    /// <summary>
    /// 攻撃勝利数
    /// </summary>
    public uint attack_win;

    /// <summary>
    /// 防衛勝利数
    /// </summary>
    public uint defense_win;

    /// <summary>
    /// フィギュア
    /// </summary>
    public USER_STATUS_BY_LIST_FIGURE figure;

    /// <summary>
    /// ログインした時間(timestamp)
    /// </summary>
    public uint login_at;

    /// <summary>
    /// ユーザーのギルド情報
    /// </summary>
    public GuildInfo guild;
  }
}
