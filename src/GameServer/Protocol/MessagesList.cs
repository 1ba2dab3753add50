/*
 * Pages through the message box. The request gives an is_new flag and a page number starting at 1,
 * and the response returns unread counts plus separate lists of present, news and player message
 * headers. The three Counts values hold int unread numbers for the latest period, the following
 * page and the requested page. Every header type derives from Header, so each entry carries a
 * string ID and its own is_new flag.
 */
using System.Collections.Generic;
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesList {
    public class Request {
      public bool is_new;

      //  指定ページを取得(1始まり)
      public int page;
    }

    public class Response {
      //  最新の時間帯における未読数
      public Counts new_counts;
      //  1ページ求めた時の次ページにおける時間帯ごとの未読数
      public Counts next_counts;
      //  求めたページにおける時間帯ごとの未読数
      public Counts page_counts;

      public List<PresentHeader> present_list;
      public List<NewsHeader> news_list;
      public List<MessageHeader> message_list;
    }

    public class Counts {
      public int news;
      public int present;
      public int message;
    }

    /// <summary>
    /// Abstract base that holds the ID and new flag shared by PresentHeader, NewsHeader and
    /// MessageHeader.
    /// </summary>
    public abstract class Header {
      //  個別のID
      public string id;
      public bool is_new;
    }

    /// <summary>
    /// 受け取り箱
    /// </summary>
    public class PresentHeader : Header {
      //  プレゼントの種類
      public int present_type;
      //  プレゼントの種類ごとの個別ID
      public int each_id;
      //  数量
      public int amount;
      //  送り主
      public int sender;
      //  件名
      public string subject_text;
      //  本文
      public string body_text;
      //  作成日時
      public uint created_at;
      //  保管期限
      public uint expire_at;
    }

    /// <summary>
    /// お知らせ
    /// </summary>
    public class NewsHeader : Header {
      //  タイトル文言
      public string title;
      // 説明文言
      public string description;
      // 画像URL
      public string banner_url;
      // プライオリティ
      public string priority;

      // 期間開始日時
      public uint start_at;
      // 期間終了日時
      public uint end_at;
    }

    /// <summary>
    /// プレイヤーからのメッセージ
    /// </summary>
    public class MessageHeader : Header {
      //  発言者のステータス
      public uint sender_type;
      //  送り主名
      public string sender_name;
      //  件名
      public string subject_text;
      //  本文
      public string body_text;
      //  作成日時
      public uint created_at;
    }
  }
}
