/*
 * Returns three int unread counts for news, presents and messages from an empty request.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesTop {

    public class Request { }

    public class Response {

      //  お知らせ未読数
      public int news_count;
      //  受け取り箱未読数
      public int present_count;
      //  メッセージ未読数
      public int message_count;

    }

  }

}
