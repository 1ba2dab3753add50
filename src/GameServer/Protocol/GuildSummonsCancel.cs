using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Cancels a summon in progress.
  /// </summary>
  public class GuildSummonsCancel {

    public class Request {
      // 対象ユーザ
      public string target_user_id;
      // Iso8601UtcDateConvertor#getUnixtimeFromIso(String iso) のフォーマット
      public long time;
    }

    public class Response {

      // error_status
      /// <summary>
      /// なし : 正常終了
      /// </summary>
      public uint error_status;
    }
  }
}
