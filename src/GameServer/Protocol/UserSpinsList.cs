using TALDAREN.Network;

namespace GameServer.Protocol {
  /// <summary>
  /// Spin reward board and spin availability.
  /// </summary>
  public class UserSpinsList {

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
      public Slot[] slot_list;

      /// <summary>
      /// 次の無料回転可能時間（タイムスタンプ）
      /// </summary>
      public long next_free_spin_at;

      /// <summary>
      /// 現在回せる回数
      /// maximum: 3
      /// </summary>
      public int spin_count;
    }

    /// <summary>
    /// One board slot; slot_position is at most 12.
    /// </summary>
    public class Slot {

      /// <summary>
      /// スロット上の位置
      /// maximum: 12
      /// </summary>
      public int slot_position;

      /// <summary>
      /// マスターデータのスロットリストID
      /// </summary>
      public int spin_reward_id;

      /// <summary>
      /// 回ったか
      /// false → 回っていない, true → すでに回った
      /// </summary>
      public bool is_gotten;

    }

  }
}
