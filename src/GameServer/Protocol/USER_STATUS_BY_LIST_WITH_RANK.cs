/*
 * Wraps one list-form user status with its uint rank position.
 */
namespace GameServer.Protocol {

  public class USER_STATUS_BY_LIST_WITH_RANK {

    // ユーザー情報
    public USER_STATUS_BY_LIST status;

    // 順位
    public uint rank;
  }

}
