using TALDAREN.Network;

namespace GameServer.Protocol {
  /// <summary>
  /// Polls global chat, friend messages, guild chat and room invitations in one request.
  /// </summary>
  public class RoutineSubscription {
    public class Request {

      /// <summary>
      /// グローバルチャット
      /// </summary>
      public GlobalChatsList.Request global_chat;

      /// <summary>
      /// フレンドメッセージ
      /// </summary>
      public FriendMessagesList.Request friend_message;

      /// <summary>
      /// ギルドチャット
      /// </summary>
      public GuildChatsList.Request guild_chat;

      /// <summary>
      /// Every sub-request is created up front so none is null when the request is serialized.
      /// </summary>
      public Request() {
        global_chat = new GlobalChatsList.Request();
        friend_message = new FriendMessagesList.Request();
        guild_chat = new GuildChatsList.Request();
      }
    }

    /// <summary>
    /// 値を取得できなかった場合は、値はnullになります。
    /// </summary>
    public class Response {

      /// <summary>
      /// グローバルチャット
      /// </summary>
      public GlobalChatsList.Response global_chat;

      /// <summary>
      /// Friend message history, with the same shape as FriendMessagesList.
      /// </summary>
      public FriendMessagesList.Response friend_message;
      
      /// <summary>
      /// 招待されているロビー数
      /// </summary>
      public int invited_room_num;
      /// <summary>
      /// 招待されているロビー情報
      /// </summary>
      public InvitedRoom[] invited_rooms;
      /// <summary>
      /// ギルドチャット
      /// </summary>
      public GuildChatsList.Response guild_chat;
    }
    /// <summary>
    /// One room invitation and the user who sent it.
    /// </summary>
    public class InvitedRoom {
      // 招待されたルームID
      public string room_id;
      // ユーザーID
      public string user_id;
      // ユーザー名
      public string user_name;
    }
  }
}
