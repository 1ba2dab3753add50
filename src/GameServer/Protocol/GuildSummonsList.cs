/*
 * Lists guild members who can be summoned, for a long time value. The response returns one summon
 * entry per member plus an error status whose codes 1 to 3 are listed below.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class GuildSummonsList {

    public class Request {
      // Iso8601UtcDateConvertor#getUnixtimeFromIso(String iso) のフォーマット
      public long time;
    }

    public class Response {
      public USER_STATUS_BY_LIST_WITH_SUMMON[] list;

      // error_status
      /// <summary>
      ///  1 : ギルドがない
      ///  2 : ギルド所属メンバーではない
      ///  3 : 召喚可能なうん等がない
      /// </summary>
      public uint error_status;
    }

    /// <summary>
    /// Per-member summon entry that wraps USER_STATUS_BY_LIST with summon state, where
    /// cooltime_end_at and call_available_at are long timestamps like the request's time.
    /// </summary>
    public class USER_STATUS_BY_LIST_WITH_SUMMON {

      // ユーザー
      public USER_STATUS_BY_LIST status;
      // 戦闘日
      public long battle_at;
      // 装備オーブ総数
      public uint equipment_cost;
      // 装備ID
      public uint mst_weapon_id;
      // クールタイム終了日時
      public long cooltime_end_at;
      // 召喚中かどうか
      public bool is_summoning;
      // 必要なマナ数
      public uint need_mana;
      // 召喚可能日時
      public long call_available_at;
    }
  }
}
