/*
 * Pairs a user ID with a long creation timestamp and nothing else.
 */
namespace GameServer.Protocol {

  public class USER_ID_WITH_CREATED_AT {

    // ユーザID
    public string user_id;

    // 作成日時
    public long created_at;
  }

}
