/*
 * Quest list for a long time value. The response gives an achieved count and one Quest per entry,
 * each with a uint ID, an int state and an int progress. QuestType numbers the kinds of quest
 * condition from 1 to 29, and QuestState names three stages.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class QuestsList {

    public class Request {

      public long time;

    }

    public class Response {

      public int achieved_count;

      public Quest[] quests;

    }

    public enum QuestType {
      ///1:建造物の数（建設物の配置数）
      BuildingCount = 1,
      ///2:建造物の最大レベル
      BuildingLevel = 2,
      ///3:モンスター召喚の回数
      MonsterSummoning = 3,
      ///4:モンスターの最大レベル
      MonsterLevel = 4,
      ///5:魔法作成回数
      MagicCreation = 5,
      ///6:魔法の最大レベル
      MagicLevel = 6,
      ///7:装備コスト
      EquipmentCost = 7,
      ///8:アクティブスキルの解放
      ActiveSkillUnlock = 8,
      ///9:パッシブスキルの解放
      PassiveSkillUnlock = 9,
      ///10:ジョブをマスターする
      JobMaster = 10,
      ///11:アクティブスキルの数
      ActiveSkillCount = 11,
      ///12:ジョブを解放する
      JobUnlock = 12,
      ///13:装備を強化や進化できるか
      EquipmentForging = 13,
      ///14:装飾品を強化や進化できるか
      AccessoryForging = 14,
      ///15:装備の複数を同時に強化や進化ができるか
      EquipmentBonusForging = 15,
      ///16:リーグを上昇させる
      LeagueUp = 16,
      ///17:チャレンジステージを指定のステージまでクリア
      ChallengeStageClear = 17,
      ///18:チャレンジステージを指定のステージまでステージクリア%の条件を満たす
      ChallengeStageClearPercent = 18,
      ///19:協力戦に挑戦する
      BattleCOOPTrying = 19,
      ///20:協力戦に勝利する
      BattleCOOPVictory = 20,
      ///21:1人用戦闘に挑戦する
      BattleSingleTrying = 21,
      ///22:1人用戦闘に勝利する
      BattleSingleVictory = 22,
      ///23:防衛戦で勝利する
      BattleDefenceVictory = 23,
      ///24:攻撃戦で勝利する
      BattleAttackVictory = 24,
      ///25:プレイヤーレベルを上げる
      PlayerLevelUp = 25,
      ///26:プロフィールコメントを設定する
      CommentSetting = 26,
      ///27:防衛装備を設定する
      DefenseEquipmentSetting = 27,
      ///28:リプレイを再生する
      Replay = 28,
      ///29:床を配置する
      BuildingFloor = 29,
    }

    /// <summary>
    /// The members have no explicit values, so Start is 0, Complete is 1 and Received is 2.
    /// </summary>
    public enum QuestState {
      Start,
      Complete,
      Received
    }

    public class Quest {
      public uint id;
      /// <summary>
      /// This is a plain int, not a QuestState, so comparing it with the enum needs a cast, for
      /// example (QuestState)state == QuestState.Complete holds when state is 1.
      /// </summary>
      public int state;
      public int progress;
    }

  }
}
