using TALDAREN.Network;
using TALDAREN.Network.CommonResponse.SubDescription;

namespace GameServer.Protocol {

  /// <summary>
  /// Friend message history across all friends.
  /// </summary>
  public class FriendMessagesList {

    public class Request {

      /// <summary>
      /// 指定された発言Indexの以前の履歴情報を返す。<br />
      /// RoutineSubscription API で、limit/offset情報を合わせて送信することはできない。
      /// </summary>
      public int? skip_id_before;
    }

    public class Response {
      public Content[] list;
    }

    /// <summary>
    /// メッセージコンテンツ
    /// </summary>
    public class Content {

      /// <summary>
      /// 発言ID
      /// </summary>
      public int message_index;

      /// <summary>
      /// 相手のプレイヤーID
      /// </summary>
      public string target_user_id;

      /// <summary>
      /// 相手のプレイヤー名
      /// </summary>
      public string target_user_name;

      /// <summary>
      /// 自分から相手への発言かどうか
      /// </summary>
      public bool is_own;

      /// <summary>
      /// 発言内容
      /// </summary>
      public string body_text;

      /// <summary>
      /// 送信日時
      /// </summary>
      public uint created_at;

      /// <summary>
      /// 送信したユーザー情報の所属ギルド情報
      /// </summary>
      public GuildInfo guild;

      /// <summary>
      /// 送信したユーザー情報リーグID
      /// </summary>
      public uint league_id;
    }
  }
}
