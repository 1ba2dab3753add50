using TALDAREN.Network;
using TALDAREN.Network.CommonResponse.SubDescription;

namespace GameServer.Protocol {

  /// <summary>
  /// Global chat history.
  /// </summary>
  public class GlobalChatsList {

    public class Request {

      /// <summary>
      /// 指定された発言チャットID以前の履歴情報を取得する。<br />
      /// RoutineSubscription API で、limit/offset情報を合わせて送信することはできない。
      /// </summary>
      public string skip_id_before;
    }

    public class Response {

      /// <summary>
      /// 発言履歴リスト
      /// </summary>
      public Content[] list;
    }

    /// <summary>
    /// メッセージコンテンツ
    /// </summary>
    public class Content {

      /// <summary>
      /// 発言ID
      /// APIによって扱いが異なるので注意
      /// </summary>
      /// <remarks>APIレスポンスで返却されるものは
      /// int32型の最大値を超える可能性のある値が返却されるためulong型とする</remarks>
      public ulong id;

      /// <summary>
      /// 発言内容
      /// </summary>
      public string body_text;

      /// <summary>
      /// 送信したユーザー情報ユーザーID
      /// </summary>
      public string user_id;

      /// <summary>
      /// 送信したユーザー情報ユーザー名
      /// </summary>
      public string user_name;

      /// <summary>
      /// 送信日時
      /// </summary>
      public uint created_at;

      /// <summary>
      /// 送信したユーザー情報リーグID
      /// </summary>
      public uint league_id;

      /// <summary>
      /// 送信したユーザー情報の所属ギルド情報
      /// </summary>
      public GuildInfo guild;
    }
  }
}
