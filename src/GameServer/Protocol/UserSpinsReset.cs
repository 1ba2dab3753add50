/*
 * Resets the spin slots at a given long time and returns the slots using UserSpinsList.Slot.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserSpinsReset {

    public class Request {
      /// <summary>
      /// 現在時刻。
      /// </summary>
      public long time;
    }

    public class Response {

      /// <summary>
      ///  スロットリスト
      /// </summary>
      public UserSpinsList.Slot[] slot_list;

    }

  }

}
