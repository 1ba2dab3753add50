/*
 * Lists a guild's chat history. The request names the guild and an optional string ID to page back
 * from, and each response entry gives sender, time, league and chat type beside a ulong chat ID.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildChatsList {

    public class Request {

      // ギルドID
      public string guild_id;

      /// <summary>
      /// 指定された発言チャットID以前の履歴情報を取得する。<br />
      /// RoutineSubscription API で、limit/offset情報を合わせて送信することはできない。
      /// </summary>
      public string skip_id_before;
    }

    public class Response {

      /// <summary>
      /// ギルドチャット
      /// </summary>
      public Content[] list;
    }

    public class Content {

      public ulong chat_id;

      public string body_text;

      public string user_id;

      public string user_name;

      public uint created_at;

      public uint league_id;

      public uint chat_type;
    }
  }
}
