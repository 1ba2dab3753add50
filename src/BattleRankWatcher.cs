/*
 * Tracks battle clear progress as a star rank and a completion percentage. Setup counts the
 * required buildings, monsters and summons from the matching info into the totals. UpdateRank
 * compares those totals with cleared buildings and killed monsters, and adds a star for a boss
 * kill. It plays a sound when the rank rises and pushes the result to whichever battle, replay or
 * result UI is assigned. Retire switches that UI to a zeroed retire state.
 */
using System;
using UnityEngine;
using Worker;
using CommonResponse = TALDAREN.Network.CommonResponse;

[RequireComponent(typeof(BattleSceneCtrl))]
public class BattleRankWatcher : MonoBehaviour {

	public static BattleRankWatcher instance;

	[SerializeField] BattleSceneCtrl ctrl;
	[SerializeField] BattleUIContainer battleUI;
	[SerializeField] ReplayUIContainer replayUI;
	[SerializeField] ResultUIContainer resultUI;

	// バトルクリア条件達成度
	public int targetableUnitCount = 0;
	/// <summary>
	/// 全モンスターの数。
	/// </summary>
	public int numAllMonsters;
	/// <summary>
	/// 討伐進行度を算出するときの母数
	/// </summary>
	public int allObjectCount = 0;

	/// <summary>
	/// ボスを倒したら true　
	/// それ以外は false
	/// </summary>
	public bool bossKilled { get; private set; }

	/// <summary>
	/// クリアランク。
	/// 現在の星の数です。
	/// </summary>
	public int rank { get; private set; }
	/// <summary>
	/// クリア進行度。
	/// </summary>
	public float complete { get; private set; }

	/// <summary>
	/// Once set, UpdateRank shows retire icons and zeroes the result UI instead of the computed
	/// rank.
	/// </summary>
	bool retired = false;

	public void Retire(){
		rank = 0;
		oldRank = 0;
		complete = 0f;
		retired = true;

		UpdateRank ();
	}

	int oldRank = 0;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
		targetableUnitCount = 0;
		allObjectCount = 0;
		bossKilled = false;
		retired = false;
	}

	public void Setup () {
		CommonResponse.MATCHING_USER_INFO matchingInfo = GameInfoBrisanix.instance.matchingInfo;

		var buildingMaster = WorkerMasterData.instance.buildingMaster;
		targetableUnitCount = 0;
		numAllMonsters = 0;

		// Required buildings count toward both the clear target and the progress denominator;
		// monsters and summons only count once the unit has finished building.
		foreach (CommonResponse.SubDescription.UnitInfo desc in matchingInfo.unit_list) {
            // 必須ユニットの数を加算する
            if ((buildingMaster[desc.building_id].breakable == (int)BattleListData.TYPE_LEVEL.REQUIRED))
            {
				++targetableUnitCount;
				++allObjectCount;
			}
            // モンスター討伐数を加算する
            if (desc.monsters != null && desc.is_build_end) {
				foreach (var monster in desc.monsters) { // UnitInfoの中の討伐モンスター情報のそれぞれ
                    // モンスター投入数を加算
                    allObjectCount += monster.num;
                    // モンスター投入数を保存
                    numAllMonsters += monster.num;
                }
            }
            // 召喚ユニットを加算する
            if (desc.summon_player_status != null && desc.is_build_end) {
				++allObjectCount;
                ++numAllMonsters;
            }
		}
	}

	public void UpdateRank(){
		if (!BattleSceneCtrl.instance.battleSceneStart) return;
		if (GameInfoBrisanix.instance.isRaid) return;

		oldRank = rank;

		rank = 0;

		// Buildings still listed in rankingUnits are uncleared, so the difference is how many
		// required ones are gone.
		int clearedCount = targetableUnitCount - ctrl.rankingUnits.Count;
		int killedCount = ctrl.summoningManager.killedMonsterCount;

		float current = Convert.ToSingle(clearedCount + killedCount);
		float floatingAchievement = (current / allObjectCount);

		// Example: allObjectCount 10 and current 6 gives 0.6, so rank 1; all 10 gives rank 2, and
		// a boss kill adds one more, up to 3.
		if ((int)current == allObjectCount) {
			rank = 2;
		} else if (floatingAchievement > 0.5f) {
			rank = 1;
		}

		if (bossKilled) {
			++rank;
		}

		if (oldRank < rank) {
			OnRankUp ();
		}

		float completedCount = current;
		if (bossKilled) {
			completedCount += 1f;
		}
		// The boss counts as one extra object here: with 10 objects, 6 done and the boss dead,
		// complete is 7 / 11 * 100, about 63.6.
		complete = ((completedCount) / (allObjectCount + 1)) * 100f;

		if (battleUI != null) {

			if (!retired) {
				// This loop only lights icons, and rankIcons must hold at least rank entries.
				for (int i = 0; i < rank; i++) {
					battleUI.rankIcons [i].state = true; //アイコン光らせる
				}
			} else {
				var icons = battleUI.rankIcons;
				foreach (var icon in icons) {
					icon.Retire ();
				}
			}
		}

		if (replayUI != null) {
			for (int i = 0; i < rank; i++) {
				replayUI.rankIcons [i].state = true; //アイコン光らせる
			}
			var percent = Mathf.FloorToInt (complete);
			if (percent > 100) {
				percent = 100;
			}
			replayUI.rankAchievementLabel.text = TALDAREN.LocalizeManager.Get ("Replay_002_012", percent.ToString ());
		}

		if (resultUI != null) {
			if (!retired) {
				resultUI.rank = rank;
				var percent = Mathf.FloorToInt (complete);
				if (percent > 100) {
					percent = 100;
				}
				resultUI.rankComplete = percent;
			} else {
				resultUI.rank = 0;
				resultUI.rankComplete = 0;
			}
		}

	}

	public void OnBossKilled(EnemyCtrl en){
		if (en.isBoss) {
			bossKilled = true;
			UpdateRank ();
		}
	}

	public void OnRankUp(){
		BrisanixSoundManager.se.Play (Brisanix.SE.ID_235);
	}
}
