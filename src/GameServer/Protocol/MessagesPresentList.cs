/*
 * Pages through the present box using a page number that starts at 1. The response gives the
 * headers for that page, a more flag for a following page, the page returned and badge counts from
 * MESSAGEBOX_BADGE_INFO. These headers refer to subject and body by integer template IDs, not by
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesPresentList {
    public class Request {
      //  指定ページを取得(1始まり)
      public int page;
    }

    public class Response {
      public List<Header> header;

      // 次ページの有無
      public bool more;

      // 現在取得しているページ
      public int current_page;

      // 時間帯・未読数
      public TALDAREN.Network.CommonResponse.MESSAGEBOX_BADGE_INFO new_count;
    }

    public class Header {
      // 受け取りID
      public string id;

      // NEWマーク状態
      public bool is_new;

      // 受け取り日時(timestamp)
      public uint timestamp;

      // 受け取り箱保管期限(timestamp)
      public uint expire_at;

      //  受け取ったものの種類
      //  1:装備
      public int present_type;

      //  受け取ったものの個別ID
      public int present_id;

      //  受け取ったものの数量
      public int amount;

      //  送り主
      public int from;

      //  件名定型文
      public int subject;

      //  本文定型文
      public int body;
    }
  }
}
