/*
 * Returns a list of users, each tagged with friend and guild flags, from an empty request.
 */
using System.Collections.Generic;
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class RoomsPrivateUsers {

    public class Request {
      // このクラスは、send_param無しでリクエストを送信するための予約枠なので、
      // 現状、属性とその説明が無い状態です。
    }
    public class Response {
      public List<USER_STATUS_BY_LIST_WITH_TYPE> list;
    }
  }
}
