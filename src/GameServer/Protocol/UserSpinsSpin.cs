using TALDAREN.Network;

namespace GameServer.Protocol {
  /// <summary>
  /// Spins once at the client's time.
  /// </summary>
  public class UserSpinsSpin {

    public class Request {
      /// <summary>
      /// 現在時刻。
      /// </summary>
      public long time;
    }

    public class Response {

      /// <summary>
      ///  スロットリスト
      ///  前回の取得から変更がある場合は記載があります。
      ///  無い場合はnullです。
      /// </summary>
      public UserSpinsList.Slot[] slot_list;

      /// <summary>
      ///  スロット上の位置
      /// </summary>
      public int slot_position;

      /// <summary>
      ///   マスターデータのスロットリストID
      /// </summary>
      public int spin_reward_id;

      /// <summary>
      ///  回して当たったのが素材ID
      /// </summary>
      public int? material_id;

      /// <summary>
      ///  倉庫がいっぱいになったかどうか.
      ///  マスターの倉庫ではなく、
      ///  ユーザーの倉庫が満杯になっているのかどうか
      ///  マスターの倉庫はセッション時にゲームに読み込んであるため.
      /// </summary>
      public bool is_overflow;

      /// <summary>
      ///  回して初期化が走ったのかフラグ
      /// </summary>
      public bool is_reset;

      /// <summary>
      ///  次の無料回転可能時間（タイムスタンプ）
      /// </summary>
      public long? next_free_spin_at;

    }

  }

}
