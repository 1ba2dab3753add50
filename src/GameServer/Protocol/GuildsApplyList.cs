/*
 * Takes no request fields and returns guild summaries in the shared COMMON_GUILD_SUMMARY shape,
 * with error status 1 when there is no target guild.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildsApplyList {

    public class Request {
      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }

    public class Response {

      public COMMON_GUILD_SUMMARY[] list;

      // error_status
      /// <summary>
      /// 1 : 処理対象のギルドがない
      /// </summary>
      public uint error_status;
    }
  }
}
