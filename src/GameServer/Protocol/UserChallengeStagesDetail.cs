using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// NPC details of a challenge stage.
  /// </summary>
  public class UserChallengeStagesDetail {

    /// <summary>
    /// stage_id runs from 0 to 9, one ID for each listed tier.
    /// </summary>
    public class Request {
      //  0: ノービス
      //  1: ソルジャー
      //  2: ランサー
      //  3: ウィザード
      //  4: マーシャル
      //  5: ウォリアー
      //  6: ディザスト
      //  7: ハーミット
      //  8: マスター
      //  9: ドロップアウト
      public uint stage_id;
    }

    public class Response {
      public TALDAREN.Network.CommonResponse.MATCHING_USER_INFO npc;
    }

  }

}
