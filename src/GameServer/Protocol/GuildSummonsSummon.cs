using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Summons a guild member, paying orbs and mana.
  /// </summary>
  public class GuildSummonsSummon {

    public class Request {
      // 対象ユーザ
      public string target_user_id;
      // チェックサム
      public string check_sum;
      // Iso8601UtcDateConvertor#getUnixtimeFromIso(String iso) のフォーマット
      public long time;
    }

    public class Response {

      // error_status
      /// <summary>
      ///  1 : ギルドがない
      ///  2 : ギルド所属メンバーではない
      ///  3 : 対象となる参加申請済みユーザーがいない
      ///  4 : チェックサム不一致
      ///  5 : オーブ量不足
      ///  6 : マナ量不足
      /// </summary>
      public uint error_status;
    }
  }
}
