/*
 * Builds a reward table with one row per league, sorted by descending belong_honor_point, and
 * centers the player's league. Rows are built only on the first Open, while the prefab is still
 * unloaded. Later opens only reset and recenter the scroll view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

public class RankingRewardController : PageControllerBase<RankingRewardController> {
	private GameObject rewardPrefab;
	private UIGrid compGrid;
	private UIScrollView compScrollView;

	public override void Open() {
		base.Open ();

		var playerData = LogicDataBase.instance.GetPlayerData () as BrisanixLogicPlayerData;
		var descLeagueList = new List<LeagueMaster> (WorkerMasterData.instance.leagueMaster.Values);
		// Example: points 300, 100 and 200 become 300, 200, 100. Row order and the centering index
		// below both depend on this order.
		descLeagueList.Sort ((a, b) => b.belong_honor_point.CompareTo(a.belong_honor_point));

		// インスタンス作成
		if (rewardPrefab == null) {
			rewardPrefab = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/Ranking/RewardContainer") as GameObject;
			pageContainer.ChangeLabel ("RewardBg01Label", LocalizeManager.Get ("Ranking_009_004"));
			pageContainer.ChangeLabel ("RewardBg02Label", LocalizeManager.Get ("Ranking_009_005"));
			pageContainer.ChangeLabel ("RewardBg03Label", LocalizeManager.Get ("Ranking_009_006"));
			pageContainer.ChangeLabel ("RewardTextLabel", string.Empty);
			compGrid = pageContainer.FindComponentAll<UIGrid> ("Grid");
			compScrollView = pageContainer.FindComponentAll<UIScrollView> ("+100_Scroll View");


			if (compGrid != null) {
				var allLeagueRewards = WorkerMasterData.instance.leagueRewardMaster;
				// Rewards with period 0 are the general set. If the player's period has no rewards
				// at all, the general set is used.
				var generalLeagueRewards = allLeagueRewards.FindAll (reward => reward.league_period_id == 0);
				var thundersLeagueRewards = allLeagueRewards.FindAll (reward => reward.league_period_id == playerData.league_period_id);
				if (thundersLeagueRewards.Count == 0) {
					thundersLeagueRewards = generalLeagueRewards;
				}
				foreach (var league in descLeagueList) {
					var instance = NGUITools.AddChild(compGrid.gameObject, rewardPrefab);
					if (instance != null) {
						instance.ChangeSprite ("RewardLegueSprite", league.sprite_name);
						instance.ChangeActive ("RankingRewardCursol", league.id == playerData.league_id);

						// This also falls back per league. A league missing from the period set
						// takes its rewards from the general set.
						var leagueRewards = thundersLeagueRewards.FindAll (reward => reward.league_id == league.id);
						if (leagueRewards.Count == 0) {
							leagueRewards = generalLeagueRewards.FindAll (reward => reward.league_id == league.id);
						}
						leagueRewards.Sort ((a, b) => a.rank.CompareTo (b.rank));

						// There are always six slots. Empty slots, or rewards whose gold, mana and
						// gem are all zero, show the gold icon with 0. Otherwise the first
						// non-zero of gold, mana and gem is shown.
						for (int i = 0; i < 6; i++) {
							var imageName = "icon_gold";
							var rewardValue = 0;
							if (i < leagueRewards.Count) {
								var reward = leagueRewards [i];
								if (reward.gold != 0) {
									imageName = "icon_gold";
									rewardValue = reward.gold;
								} else if (reward.mana != 0) {
									imageName = "icon_mana";
									rewardValue = reward.mana;
								} else if (reward.gem != 0) {
									imageName = "icon_GEM";
									rewardValue = reward.gem;
								} 
							}
							instance.ChangeSprite ("RewardItem" + (i + 1) + "Sprite", imageName);
							instance.ChangeLabel ("RewardItem" + (i + 1) + "Label", LocalizeManager.Get ("Ranking_009_003", rewardValue));
						} 
					}
				}
			}
		}

		if (compScrollView != null && compGrid != null) {
			compScrollView.ResetPositionPlus (compGrid, "", () => {
				// The index into descLeagueList matches the row order built above. The centering
				// runs in the callback after the scroll view reset.
				int selfLeagueIndex = descLeagueList.FindIndex (league => league.id == playerData.league_id);
				compScrollView.CenteringListItem(compGrid, selfLeagueIndex);
			});
		}
	}

	protected override void CloseCommon() {
		base.CloseCommon();
	}

	public override void ClickButton( UIButton uiButton ){
		switch (uiButton.name){
		case "RewardBackButton":
			Back ();
			break;
		}
	}
}
