/*
 * Sends a friend request to one user along with a time value, and the outcome comes back as
 * error_status.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserFriendsApply {
    public class Request {
      // 申請先のプレイヤーID
      public string target_user_id;
      // Unix Time(エラーの場合は変更しなくてよい)
      public long time;
    }

    public class Response {
      /// <summary>
      /// This is a uint while ErrorStatus is int-based, so compare it through a cast such as
      /// (ErrorStatus)error_status == ErrorStatus.HasApplied when it is 3.
      /// </summary>
      public uint error_status;
    }

    public enum ErrorStatus {
      Success = 0, // 成功
      HasReachedMax = 1, // 自分が最大数に達している
      BeReachedMax = 2, // 相手が最大数に達している
      HasApplied = 3, // 相手に既に申請中
      BeApplied = 4 // 自分がまだ申請してない相手から申請を受けている
    }
  }
}
