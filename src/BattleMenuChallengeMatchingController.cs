/*
 * Runs the pre-battle page for a challenge stage. Opening a stage stores its ID, switches the view
 * to deck selection, starts a coroutine that fetches the stage's NPC opponent and shows it, and
 * fills four member slots from the current player data. The equip button cycles the deck slot and
 * refreshes those slots. The ready button shows the waiting state, sends the chosen deck, and then
 * starts the battle. battleMenuManager is refreshed on open and on return, and both coroutines use
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Network;
using CommonResponse = TALDAREN.Network.CommonResponse;
using TALDAREN.Logic;
using Worker;
using GameServer.Protocol;

public class BattleMenuChallengeMatchingController : PageControllerBase<BattleMenuChallengeMatchingController> {

	private BattleMenuManager battleMenuManager;

	private BattleMenuMatchingController.PageView view = new BattleMenuMatchingController.PageView();
	private static Dictionary<string, int> btk;

	/// <summary>
	/// Holds the stage that OpenStage last set. Both coroutines use it, and WaitForBattleStart also
	/// uses it as a string key into the player's records.
	/// </summary>
	private uint currentStageID = 1;

	public BattleMenuChallengeMatchingController() {
	}
	
	private IEnumerator LoadBossInfo() {
		using( new BattleMenuUtility.DisposableLoadingIcon("FindMatching...") ) {
			CommonResponse.MATCHING_USER_INFO info = null;
			yield return StartCoroutine( battleMenuManager.RequestGetChallengeStageUserInfo(currentStageID,
				delegate(UserChallengeStagesDetail.Response response, AsyncRequestError err){
					if( err == AsyncRequestError.None ) {
						info = response.npc;
					}
				}) );
			if( info != null ) {
				this.ShowBossInfo(info);
			}
		}
	}

	private IEnumerator WaitForBattleStart() {
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData) LogicDataBase.instance.GetPlayerData();

		using( new BattleMenuUtility.DisposableLoadingIcon("WaitForBattleStart...") ) {
			this.SetActiveForWaitBattleStart();
			// The deck change is awaited inside the using block, so the loading icon stays up
			// until the server step ends and before the battle is started.
			yield return StartCoroutine( battleMenuManager.RequestChangeDeck(playerData.deck_slot_id) );
		}

		// The check is false when the stage has no record yet. For stage 1, the key is "1".
		bool isCleared = playerData.challengeStageRecords.ContainsKey(currentStageID.ToString()) 
						&& playerData.challengeStageRecords[currentStageID.ToString()].is_clear;
		battleMenuManager.ChallengeBattleStart(currentStageID, isCleared);
	}
	


	private void ShowMyselfInfo() {
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData) LogicDataBase.instance.GetPlayerData();
		// All four slots get the same player data. Only slot 1 is passed true.
		view.ShowMemberInfo( 1, playerData, true );
		view.ShowMemberInfo( 2, playerData, false );
		view.ShowMemberInfo( 3, playerData, false );
		view.ShowMemberInfo( 4, playerData, false );
	}
	
	private void ShowBossInfo(CommonResponse.MATCHING_USER_INFO info) {
		if( info == null ) return;
		view.SetBossInfo(info, false);
	}

	private void SetActiveForDeckSelect() {
		view.SetActiveForDeckSelect(true);
	}

	private void SetActiveForWaitBattleStart() {
		view.SetActiveForWaitBattleStart(true);
	}
	
	public override void Open() {
		// A plain Open always starts at stage 1. Use OpenStage for any other stage.
		OpenStage(1);
	}

	public void OpenStage(uint stageID) {
		// Registers this page with the manager before anything runs. The coroutines started later
		// depend on battleMenuManager being set.
		battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);
		currentStageID = stageID;

		base.Open();

		view.Init(this);

		SetActiveForDeckSelect();

		StartCoroutine(LoadBossInfo());

		view.InitBossInfo();

		// The master table is indexed by the stage ID cast to int.
		ChallengeStageMaster stageMaster = WorkerMasterData.instance.challengeStageMaster[(int)stageID];
		view.SetChallengeStageName( LocalizeManager.Get(stageMaster.stage_name) );

		ShowMyselfInfo();
	}

	public override void Undo() {
		Back ();
	}

	protected override void CloseCommon() {
		base.CloseCommon ();
	}

	public override void OnBackPage() {
		// Re-registers when the page is returned to, so requests go through the active manager
		// again.
		battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);
		base.OnBackPage();
	}
	 
	public override void ClickButton( UIButton uiButton ) {
		switch( uiButton.name ) {
		case "MatchingBackButton":
			Back();
			break;

		case "MatchingChangeButton":
			break;

		case "MatchingOkButton":
			break;

		case "MatchingReadyButton":
			StartCoroutine(WaitForBattleStart());
			break;
		case "MatchingTeam1EquipButton":
			BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData) LogicDataBase.instance.GetPlayerData();
			// Cycles the slot through 1, 2 and 3. From slot 3, deckId becomes 4, which is greater
			// than 3, so it wraps to 1. The new slot is stored on the shared player data before
			// the slots are redrawn.
			var deckId = playerData.deck_slot_id + 1;
			if( deckId > 3 ) deckId = 1;
			playerData.deck_slot_id = deckId;
			ShowMyselfInfo();
			break;
		default:
			break;
		}
	}
}
