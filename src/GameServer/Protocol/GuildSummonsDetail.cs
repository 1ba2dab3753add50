using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Summon details of one member, including the check sum needed to summon.
  /// </summary>
  public class GuildSummonsDetail {

    public class Request {
      // 対象ユーザ
      public string target_user_id;
      // Iso8601UtcDateConvertor#getUnixtimeFromIso(String iso) のフォーマット
      public long time;
    }

    public class Response {
      // プレイヤー情報
      public TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS player_status;
      // 装備オーブ総数
      public uint equipment_cost;
      // マナ総数
      public uint need_mana;
      // クールタイム終了日時
      public long cooltime_end_at;
      // チェックサム
      public string check_sum;
      // 召喚中かどうか
      public bool is_summoning;

      // error_status
      /// <summary>
      ///  1 : ギルドがない
      ///  2 : ギルド所属メンバーではない
      ///  3 : ギルド所属メンバー / ソーシャルがいない
      ///  4 : 対象となる参加申請済みユーザーがいない
      ///  5 : 対象となる参加申請済みユーザー / ソーシャルがいない
      /// </summary>
      public uint error_status;
    }
  }
}
