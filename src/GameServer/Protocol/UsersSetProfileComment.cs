/*
 * Sets the profile comment string, and the response has no fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UsersSetProfileComment {

    public class Request {
      // プロフィールコメント
      public string profile_comment;
    }

    public class Response { }

  }

}
