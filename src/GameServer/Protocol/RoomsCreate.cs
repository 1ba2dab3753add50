using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Opens a battle room.
  /// </summary>
  public class RoomsCreate {

    /// <summary>
    /// Private mode values match the PrivateMode enum; only values 0 to 3 are meant to be sent.
    /// </summary>
    public class Request {

      // ルーム公開モード
      //   0: ノーマル
      //   1: 友達限定
      //   2: 鍵
      //   3: 単身
      // 注意：そのほかの key は理由が無い限り指定しないでください
      public uint private_mode;
      // リベンジ対象のルームID
      public string revenge_room_id;
      // 招待するユーザ一覧
      public string[] invite_user_ids;
      // PhotonWorkerの交戦先は本番サーバの場合「 false」 / ローカルPhotonなら 「 true」
      // この値は、サーバ側で自動判定してセットするプロパティなので、設定必要なしです
      public bool? worker_is_local;
      // PhotonWorkerの交戦先は本番サーバの場合「 true」 / Dev サーバなら 「 false」
      // この値は、サーバ側で自動判定してセットするプロパティなので、設定必要なしです
      public bool? use_photon_cloud;
      // [デバッグ用]マッチングさせるユーザーのID
      public string debug_matching_user_id;
    }

    /// <summary>
    /// On a revenge request, a nonzero status gives the reason and matches
    /// RevengeTargetErrorStatus.
    /// </summary>
    public class Response : ROOM_COMMON {
      // リベンジキャンセル理由
      // 0: なし
      // 1: 要求先が攻撃を受けている
      // 2: 要求先がシールド中である
      // 3: 対象が交戦中
      public uint revenge_target_error_status;
    }

    /// <summary>
    /// Numeric values match private_mode; do not renumber them.
    /// </summary>
    public enum PrivateMode {
      Normal = 0,
      Friend = 1,
      Key = 2,
      Single = 3
    }

    /// <summary>
    /// Numeric values match revenge_target_error_status; do not renumber them.
    /// </summary>
    public enum RevengeTargetErrorStatus {
      None = 0,
      UnderAttack = 1,
      HasShield = 2,
      OnPlay = 3
    }

  }
}
