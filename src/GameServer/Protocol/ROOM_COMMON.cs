using TALDAREN.Network.CommonResponse.SubDescription;

namespace GameServer.Protocol {

  /// <summary>
  /// Room data shared by the create, join, unlock, list and search responses.
  /// </summary>
  public class ROOM_COMMON {
    // ルームID
    public string room_id;
    // ルーム名
    // プレイヤーが作成したルームの場合は、プレイヤー名
    public string room_name;
    // ルームオーナーユーザID
    public string leader_user_id;
    // ルームオーナーの所属ギルド情報
    public GuildInfo leader_guild_info;
    // 終了時間(ISOタイプ)
    public long close_time;
    // メンバー共通情報
    public ROOM_MEMBER_COMMON[] members;
    // PhotonAddress
    public string photon_address;
    // PhotonAppID
    public string app_id;
    // 兄弟鯖振り分けキー
    public int key;
    // ルーム作成者名
    public string create_user_name;
    // ルーム作成時に必要な wait をするかどうか(NPC対戦などは作成時にwaitが不要)
    public bool need_wait_create;
  }

}
