/*
 * Shows a popup announcing the player's new league by comparing the league ID saved in PlayerPrefs
 * with the current one in player data. HasConditionToOpen reports whether they differ. Open reads
 * both IDs and passes them to OpenBy, which looks up the league master records and starts the
 * PlayAnimation coroutine. The animation hides the containers, waits, then reveals the new league
 * icon, message, effects and tweens. SaveCurrentLeagueID stores the current league, so
 * HasConditionToOpen returns false until the league changes again.
 */
using Brisanix;
using System;
using System.Collections;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

public class RankingPopUpController : PageControllerBase<RankingPopUpController> {
	private static readonly string PLAYER_PREFS_KEY_LEAGUE_ID = "Player.Status.LeagueID";

	public static bool HasConditionToOpen() {
		// A missing key reads as 0. Example: saved 0 and current 3 gives true, saved 3 and current
		// 3 gives false. A current league of 0 never opens the popup.
		uint prevLeague = (uint)PlayerPrefs.GetInt (PLAYER_PREFS_KEY_LEAGUE_ID, 0);
		var playerData = LogicDataBase.instance.GetPlayerData () as BrisanixLogicPlayerData;
		uint newLeague = playerData.league_id;
		return (newLeague != 0 && prevLeague != newLeague);
	}

	public static void SaveCurrentLeagueID() {
		var playerData = LogicDataBase.instance.GetPlayerData () as BrisanixLogicPlayerData;
		// The uint is stored as int, and readers cast it back to uint.
		PlayerPrefs.SetInt (PLAYER_PREFS_KEY_LEAGUE_ID, (int)playerData.league_id);
		PlayerPrefs.Save ();
	}

	private UIButton okButton;


	private IEnumerator PlayAnimation(LeagueMaster prevLeague, LeagueMaster newLeague) {
		if (newLeague == null) {
			yield break;
		}

		// Runs an action on every UITweener in the container and its children.
		var EachTween = new Action<GameObject, Action<UITweener>> ((container, action) => {
			UITweener[] tweens = container.GetComponentsInChildren<UITweener>();
			foreach (UITweener tween in tweens) {
				action(tween);
			}
		});

		var iconDownContainer = pageContainer.FindChild ("LeagueIconDownContainer");
		var promotionContainer = pageContainer.FindChild ("LeagueIconPromotionContainer");
		var demotionContainer = pageContainer.FindChild ("LeagueIconDemotionContainer");
		iconDownContainer.SetActive (false);
		promotionContainer.SetActive (false);
		demotionContainer.SetActive (false);

		// The old icon appears only when a previous league exists. It is placed at the promotion
		// icon's position with reset rotation and scale.
		var prevLeagueContainer = (prevLeague != null ? iconDownContainer : null);
		if (prevLeagueContainer != null) {

			SetClassIcon (prevLeagueContainer, prevLeague);
			prevLeagueContainer.SetActive (true);
			prevLeagueContainer.transform.position = promotionContainer.transform.position;
			prevLeagueContainer.transform.rotation = Quaternion.identity;
			prevLeagueContainer.transform.localScale = new Vector3 (1f, 1f, 1f);
		}

		// Equal honor points count as a demotion. Example: previous 200 and new 300 is a
		// promotion, previous 200 and new 200 uses the demotion container.
		var isPromotion = (prevLeague == null || prevLeague.belong_honor_point < newLeague.belong_honor_point);
		var newLeagueContainer = (isPromotion ? promotionContainer : demotionContainer);
		
		SetClassIcon (newLeagueContainer, newLeague);

		// Chooses the first-league, promotion or demotion text, filled in with the localized name
		// of the new league.
		var textLabel = (prevLeague == null ? "Ranking_005_002" : isPromotion ? "Ranking_005_003" : "Ranking_005_004");
		pageContainer.ChangeLabel ("MessegeLabel", LocalizeManager.Get (textLabel, LocalizeManager.Get ("League_Name_" + newLeague.id)));

		pageContainer.ChangeActive ("PopUpCharacterNSprite", (isPromotion == false));
		pageContainer.ChangeActive ("PopUpCharacterHSprite", isPromotion);


		var messegeContainer = pageContainer.FindChild ("PopUpMessegeContainer");
		messegeContainer.SetActive (false);
		var effectContainer = pageContainer.FindChild ("EffectContainer");
		effectContainer.SetActive (false);
		// Tweens are disabled during the one-second pause so nothing animates before the reveal.
		EachTween (pageContainer, (tween) => tween.enabled = false);
		yield return new WaitForSeconds (1f);

		newLeagueContainer.SetActive (true);
		messegeContainer.SetActive (true);
		effectContainer.SetActive (isPromotion);
		EachTween (pageContainer, (tween) => tween.enabled = true);

		var tweener = pageContainer.GetComponent<UIPlayTween> ();
		if (tweener != null) {
			// Removing before adding keeps the callback registered only once across repeated
			// opens.
			EventDelegate.Remove (tweener.onFinished, onFinishCallback);
			EventDelegate.Add (tweener.onFinished, onFinishCallback);
			tweener.Play (forward: true);
		}

		yield return new WaitForSeconds (0.7f);
		BrisanixSoundManager.se.Play (isPromotion ? Brisanix.SE.TACTICS_RANK_UP : Brisanix.SE.TACTICS_RANK_DOWN);
	}


	private static void SetClassIcon(GameObject container, LeagueMaster league) {
		// The division sprite is hidden when its name is null or empty.
		var isActive = !string.IsNullOrEmpty (league.division_sprite_name);
		container.ChangeActive ("DivisionSprite", isActive);
		if (isActive) {
			container.ChangeSprite ("DivisionSprite", league.division_sprite_name);
		}
		container.ChangeSprite ("LeagueIconSprite", league.class_sprite_name);
	}

	private void onFinishCallback() {
		pageContainer.ChangeButtonDisabled ("PopUpButtonSprite", true);
	}


	public void OpenBy(uint prevLeagueID, uint newLeagueID) {
		base.Open ();
		// The OK button state is set here when the popup opens. onFinishCallback changes it again
		// after the tween ends.
		pageContainer.ChangeButtonDisabled ("PopUpButtonSprite", false);
		okButton = pageContainer.FindComponentAll<UIButton> ("PopUpButtonSprite");

		LeagueMaster prevLeague = null;
		// The master is keyed by int. An unknown ID leaves the league null, and a null previous
		// league is treated as a first league.
		if (WorkerMasterData.instance.leagueMaster.ContainsKey ((int)prevLeagueID)) {
			prevLeague = WorkerMasterData.instance.leagueMaster [(int)prevLeagueID];
		}

		LeagueMaster newLeague = null;
		if (WorkerMasterData.instance.leagueMaster.ContainsKey ((int)newLeagueID)) {
			newLeague = WorkerMasterData.instance.leagueMaster [(int)newLeagueID];
		}

		// Without a known new league there is nothing to show, so the popup closes at once.
		if (newLeague == null) {
			Close ();
			return;
		}

		StartCoroutine (PlayAnimation (prevLeague, newLeague));
	}

	public override void Open() {
		uint prevLeagueID = (uint)PlayerPrefs.GetInt (PLAYER_PREFS_KEY_LEAGUE_ID, 0);
		var playerData = LogicDataBase.instance.GetPlayerData () as BrisanixLogicPlayerData;
		uint newLeagueID = playerData.league_id;
		OpenBy (prevLeagueID, newLeagueID);
	}

	protected override void CloseCommon() {
		base.CloseCommon();
	}

	public override void Undo() {
		// Going back is allowed when the OK button is enabled, or when it was not found.
		if (okButton == null || okButton.isEnabled) {
			base.Undo ();
		}
	}
	public override void ClickButton( UIButton uiButton ){
		switch (uiButton.name){
		case "PopUpButtonSprite":
			Close ();
			break;
		}
	}

}
