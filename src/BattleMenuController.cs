/*
 * Runs a battle menu page. On Open it registers itself as the active menu with BattleMenuManager,
 * sets up its nested PageView, and asks the game server for the raid list to set the raid badge.
 * It also builds the player character and camera, and on the first open starts a raid countdown
 * that updates every second. ClickButton routes button presses by GameObject name to dialogs or
 * other page controllers. Before handing off to another page it usually removes the player model
 * and camera, and OnBackPage rebuilds them. The multiplay lobby opens through a deferred delegate
 * that Update runs only while this controller is the active page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;

public class BattleMenuController : PageControllerBase<BattleMenuController>
{
	private BattleMenuManager battleMenuManager;
	/// <summary>
	/// Holds the action that opens the multiplay lobby. OpenBattlePage stores it, and Update
	/// invokes it so the lobby opens from the frame loop rather than inside the coroutine.
	/// </summary>
	private BattleMenuUtility.FunctionalLoadingIcon pageOpener = new BattleMenuUtility.FunctionalLoadingIcon();

	private PageView view = new PageView();

	private PlayerGen playerGen;
	private Camera  playerCamera;

	/// <summary>
	/// Selects an entry of PageView's helpPageNames. HelpSprite sets it to 0 and HelpBgSprite moves
	/// it to 1. Only these two values are used.
	/// </summary>
	private int currentHelpPageIndex;

	///////////////////////////////////
	protected void Update()
	{
		// Before the first Open the manager is null. When another controller is active, a pending
		// pageOpener action waits until this page is in front again.
		if (battleMenuManager == null || !battleMenuManager.IsActivePageController(this)) return;
		
		pageOpener.InvokeIfExistFunction();
	}

	/// <summary>
	/// Loops for the page's lifetime, which is why Open starts it only on the first open. A limit
	/// of 0 means unknown or expired, so CalcRaidTimeLimit is retried each second until it returns
	/// a nonzero value. For example, with a limit of 1000 and a clock of 1000, the label is drawn
	/// once more, the limit drops to 0, and the next tick looks up a fresh limit.
	/// </summary>
	IEnumerator RefreshRemainTimeLabel()
	{
		long raidTimeLimit = 0;
		for (; ; ) {
			if (raidTimeLimit == 0) {
				raidTimeLimit = BattleMenuUtility.CalcRaidTimeLimit();
			}
			if (raidTimeLimit != 0) {
				view.UpdateRaidRemainTime(raidTimeLimit);
				if(raidTimeLimit - TALDAREN.Clock.instance.GetTime() <= 0)
				{
					raidTimeLimit = 0;
				}
			}

			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Turns the callback-style RaidsTop request into a coroutine. The callback sets finish before
	/// forwarding the response and error, and the loop yields one frame at a time until then. The
	/// method is static, so callers run it through StartCoroutine.
	/// </summary>
	private static IEnumerator RequestRaidsTop(AsyncCallback<GameServer.Protocol.RaidsTop.Response> callback)
	{
		bool finish = false;
		GameServer.Protocol.RaidsTop.Request request = new GameServer.Protocol.RaidsTop.Request();
		BrisanixServiceManager.service.gsConnection.RaidsTop(request, 
			delegate (GameServer.Protocol.RaidsTop.Response response, AsyncRequestError err) { finish = true; if (callback != null) callback(response, err); });

		while (!finish) {
			yield return null;
		}
	}
	/// <summary>
	/// Keeps the loading spinner up for the whole request. The response is handed to
	/// BattleMenuRaidController's cache whatever err holds. The badge is then read from that cache,
	/// the same source OnBackPage uses, and it is shown only when boss_list has at least one entry.
	/// </summary>
	IEnumerator WaitRequestRaidsTop()
	{
		BrisanixGameSystemManager.instance.StartLoadSpinner();
		yield return StartCoroutine(RequestRaidsTop(delegate(GameServer.Protocol.RaidsTop.Response response, AsyncRequestError err) {
			TALDAREN.SingletonMonoBehaviour<BattleMenuRaidController>.instance	.SetBossListCache(response);
			if(TALDAREN.SingletonMonoBehaviour<BattleMenuRaidController>.instance.bossListCache != null)
			{
				view.SetActiveRaidBossBadge(TALDAREN.SingletonMonoBehaviour<BattleMenuRaidController>.instance.bossListCache.boss_list.Count > 0);
			}
			else
			{
				view.SetActiveRaidBossBadge(false);
			}
		}
		));
		BrisanixGameSystemManager.instance.StopLoadSpinner();
	}

	/// <summary>
	/// Checks run in order. With zero orbs it shows the dialog and stops. If a shield exists, the
	/// confirm dialog's answer decides whether to continue. Only after both checks does it branch
	/// on the mode. MULTIPLAY removes the player and opens the lobby from Update rather than right
	/// away.
	/// </summary>
	private IEnumerator OpenBattlePage(GameInfoBrisanix.BattleMode battleMode)
	{
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
		if (playerData.orb_num == 0)
		{
			yield return StartCoroutine(BattleMenuUtility.NotEnoughOrbDialog());
			yield break;
		}
		// Starts as true so the path without a shield goes on without asking.
		bool isShieldOk = true;
		if ( BattleMenuManager.HasShield() )
		{
			yield return StartCoroutine(BattleMenuUtility.ShieldConfirmDialog(delegate(bool isOk) {
				isShieldOk = isOk;
			}));
		}
		if (isShieldOk)
		{
			switch (battleMode)
			{
			case GameInfoBrisanix.BattleMode.SINGLEPLAY:
				yield return StartCoroutine(CreateRoomForSingleMode());
				break;

			case GameInfoBrisanix.BattleMode.MULTIPLAY:
				pageOpener.function = delegate() {
					RemovePlayer();
					TALDAREN.SingletonMonoBehaviour<BattleMenuLobbyController>.instance.Open();
				};
				break;
			}
		}
	}
	IEnumerator CreateRoomForSingleMode()
	{
		yield break;
	}

	////////////////////////////////////
	public override void Open()
	{
		// hasOpened is read before the rest of Open runs. This keeps the endless countdown
		// coroutine from being started twice.
		bool	isFirstTimeOpen = !hasOpened;

		battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);

		BattleMenuUtility.OnOpenBattleMenu();

		// The component is added on demand. ClickButton ignores every press until it exists, and
		// its label supplies the text for the Coop and Okay buttons.
		GoBattleButton goBattleButton = gameObject.GetComponent<GoBattleButton>();
		if (goBattleButton == null) goBattleButton = gameObject.AddComponent<GoBattleButton>();
		if (goBattleButton != null) {
			goBattleButton.uilabel = TALDAREN.Utility.FindComponentAll<UILabel>(pageContainer, "BattleMenuLabel");
		}
		
		base.Open();
		view.Init(this);
		// A null last raid event shows the container without the raid button instead of the one
		// with it.
		view.SetButtonContainer(Worker.WorkerMasterData.instance.GetLastRaidEvent());
		StartCoroutine(WaitRequestRaidsTop());
		
		StartCoroutine(MakePlayer());

		if (isFirstTimeOpen) {
			StartCoroutine(RefreshRemainTimeLabel());
		}

		// StartCoroutine runs MakePlayer up to its first yield at once, so playerGen has already
		// been looked up when Setup receives it. The replacement happens only while the button is
		// not yet a ManipulateAreaButton, so later Opens keep the existing one.
		UIButton o = GetUIButton("CharacterManipulateButton");
		if(o != null && o as CharacterViewHelper.ManipulateAreaButton == null)
		{
			RemoveButton("CharacterManipulateButton");
			CharacterViewHelper.ManipulateAreaButton manipulateButton = o.gameObject.ReplaceComponent<UIButton, CharacterViewHelper.ManipulateAreaButton>(o);
			manipulateButton.Setup(playerGen);
		}


		
		//デバッグ情報いったんOFF
		GameObject	debugItems = TALDAREN.Utility.FindChild( pageContainer, "@BattleMenuDevelopItems" );
		// Hides the container and each of its children.
		if( debugItems != null ){
			debugItems.SetActive( false );
			TALDAREN.NGUIBridge.ChangeChildrenActive( debugItems, false );
		}
	}
	
	//プレイヤー表示
	private IEnumerator MakePlayer()
	{
		// Fills in the status panel, builds the character from the deck chosen by deck_slot_id,
		// turns the camera on, and hides both sprites. Once isCompleteSetup is true, it shows the
		// tutorial sprite when the level is at or below the recommended limit, and the event
		// sprite with the remaining time. For example, with startDashEndAt 5000 and a clock of
		// 4000, 1000 is passed and the sprite shows. With a clock of 6000, -1000 hides it.
		BrisanixLogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

		view.ShowPlayerStatus(playerData);

		//NGUIはConstructingで行っているので、以下のコードの数行の間にNGUIを使うとおかしくなることがあるので注意
		playerGen = FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
		if( playerGen != null ){
			//プレイヤー生成
			TALDAREN.Logic.LogicPlayerData.TmpBrisanixDecks	deck = playerData.brisanixDecks[TALDAREN.Logic.LogicPlayerData.GetDeckIndex(playerData.deck_slot_id)];
			CharacterViewHelper.MakeCharacterViewMySelf(playerGen, deck);
			playerGen.ChangeStayMotionToStayDeckMotion();
		}

		playerCamera = TALDAREN.Utility.FindComponentAll<Camera>(GameObject.Find("World"), "BattleMenuTopCamera");
		if (playerCamera!=null)
		{
			playerCamera.gameObject.SetActive(true);
		}

		view.SetActiveTutorialSprite(false);
		// Passing 0 hides the sprite, because it is shown only for a positive remaining time.
		view.SetExpEventSprite(0);

		while (!playerGen.isCompleteSetup) {
			yield return null;
		}
		view.SetActiveTutorialSprite(playerData.level <= Worker.WorkerMasterData.instance.constants.player_lv_limit_recommended_challenge_stage);
		view.SetExpEventSprite(playerData.startDashEndAt - TALDAREN.Clock.instance.GetTime());
	}

	/// <summary>
	/// Each part is checked on its own, so this can run when no player or camera was made, or when
	/// both were already removed.
	/// </summary>
	private void RemovePlayer(){
		if( playerGen != null ){
			playerGen.Remove();
		}
		if( playerCamera != null ){
			playerCamera.gameObject.SetActive(false);
		}
	}

	
	protected override void CloseCommon()
	{
		RemovePlayer();
		base.CloseCommon();
	}

	/// <summary>
	/// 一つ前のページに戻ります
	/// </summary>
	public override void OnBackPage()
	{
		// Registers this page as active again and rebuilds the player removed on leaving. It
		// restores the badge from the cached raid list without a new server request.
		battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);

		StartCoroutine(MakePlayer());
		if (TALDAREN.SingletonMonoBehaviour<BattleMenuRaidController>.instance.bossListCache != null)
		{
			view.SetActiveRaidBossBadge(TALDAREN.SingletonMonoBehaviour<BattleMenuRaidController>.instance.bossListCache.boss_list.Count > 0);
		}
		else
		{
			view.SetActiveRaidBossBadge(false);
		}

		BattleMenuUtility.PlayBattleMenuBGM();

		base.OnBackPage();
	}

	public override void OnExitFromChildPage()
	{
		RemovePlayer();
		base.OnExitFromChildPage();
	}

	public override void Undo()
	{
		// Back input is dropped while GUI input is off. An open help panel takes the back press
		// and closes, and the page stays.
		if (BrisanixGameSystemManager.instance.IsGUIInputEnabled() == false) return;
		
		if (view.IsOpenHelpPanel()) {
			view.CloseHelpPanel();
		} else {
			base.Undo();
		}
	}

	//==================================================
	//ボタンが押された時に呼び出されます
	//引数では押されたボタンの情報が渡されます
	public override void ClickButton(UIButton uiButton)
	{
		// Presses are handled only after Open has attached GoBattleButton. Button names that match
		// no case do nothing.
		GoBattleButton goBattleButton = gameObject.GetComponent<GoBattleButton>();
		if (goBattleButton == null) return;

		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();

		switch (uiButton.name) {
		case "BattleMenuCloseButton":
			goBattleButton.Cancel();
			Close();
			break;

		case "BattleMenuCoopButton":
			BattleMenuManager.dbgMatchingUserID = goBattleButton.uilabel.text;
			StartCoroutine(OpenBattlePage(GameInfoBrisanix.BattleMode.MULTIPLAY));
			break;

		case "BattleMenuRaidButton":
			RemovePlayer();
			TALDAREN.SingletonMonoBehaviour<BattleMenuRaidController>.instance.oneTimeBeforePageController = this;
			TALDAREN.SingletonMonoBehaviour<BattleMenuRaidController>.instance.Open();
			break;

		case "BattleMenuTestButton":
			goBattleButton.PlayMyRoom();
			break;

		case "BattleMenuChallengeButton":
			// Checks orbs here itself, without the shield confirmation that OpenBattlePage asks
			// for.
			if( playerData.orb_num == 0){
				StartCoroutine( BattleMenuUtility.NotEnoughOrbDialog() );
			}else{
				RemovePlayer();
				TALDAREN.SingletonMonoBehaviour<BattleMenuChallengeController>.instance.Open();
			}
			break;
		
		case "OrbShopButtonSprite":
			TALDAREN.SingletonMonoBehaviour<BrisanixShopManager>.instance.OnOrbPlusButtonClicked();
			break;
		
		case "HelpSprite":
			currentHelpPageIndex = 0;
			view.OpenHelpPanel(currentHelpPageIndex);
			break;
		
		case "HelpBgSprite":
			// The help panel has two pages. The first tap on the background goes from page 0 to
			// page 1, and the next tap closes it.
			if (currentHelpPageIndex == 0) {
				currentHelpPageIndex = 1;
				view.OpenHelpPanel(currentHelpPageIndex);
			} else {
				view.CloseHelpPanel();
			}
			break;

		
		case "ChangeEquipButton":
			RemovePlayer();
			TALDAREN.SingletonMonoBehaviour<MyPageDeckController>.instance.oneTimeBeforePageController = this;
			TALDAREN.SingletonMonoBehaviour<MyPageDeckController>.instance.OpenDeck(MyPageDeckController.GetDeckLabel(playerData.deck_slot_id));
			break;

		case "BattleMenuOkayButton":
			// An empty label, or one still reading "User ID", falls back to the user's own ID. Any
			// other text is opened as a profile ID.
			string id = (string.IsNullOrEmpty(goBattleButton.uilabel.text) || goBattleButton.uilabel.text == "User ID") ?
				TALDAREN.UserSetting.userID : goBattleButton.uilabel.text;
			Close();
			TALDAREN.SingletonMonoBehaviour<MyPageProfileController>.instance.Open(id);
			break;
		}
	}

	////////////////////////////////////
	public class PageView : PageViewBase
	{
		/// <summary>
		/// Guards the child lookups so they run once, while the reset steps after the guard run on
		/// every Init.
		/// </summary>
		private bool isInitialized = false;
		private GameObject pageContainer;
		private GameObject playerContainer;
		private GameObject medicineContainer;
		private GameObject skillContainer;
		private GameObject helpPanel;
		private string[] helpPageNames;
		private GameObject	buttonContainer;
		private GameObject	buttonContainerWithoutRaid;
		private GameObject raidBossBadge;
		private UILabel compRaidRemainTimeLabel;

		public override void Init(IPageController pageController)
		{
			if (!isInitialized) {
				isInitialized = true;
				this.pageContainer = pageController.pageContainer;

				playerContainer = TALDAREN.Utility.FindChild(pageContainer, "PlayerContainer");
				medicineContainer = TALDAREN.Utility.FindChild(pageContainer, "MedicineContainer");
				skillContainer = TALDAREN.Utility.FindChild(pageContainer, "SkillSet");
				helpPanel = TALDAREN.Utility.FindChild(pageContainer, "HelpContainer");
				// Entries match currentHelpPageIndex. ChangeChildrenActive gets the index of the
				// page to show among these children.
				helpPageNames = new string[]{"FadeContainer", "FadeContainer1"};
				buttonContainer = TALDAREN.Utility.FindChild(pageContainer, "RightContainer");
				buttonContainerWithoutRaid = TALDAREN.Utility.FindChild(pageContainer, "RightContainerWithoutRaid");
				raidBossBadge = TALDAREN.Utility.FindChild(pageContainer, "BattleMenuRaidBadge");
				compRaidRemainTimeLabel = TALDAREN.Utility.FindComponentAll<UILabel>(pageContainer, "BattleMenuRaidTimeLabel");
				
				// Draws the label with a limit of 0 until the countdown supplies a real one.
				UpdateRaidRemainTime(0);

				TALDAREN.NGUIBridge.ChangeActive(pageContainer, "BattleMenuSingleButton", false);

				TALDAREN.NGUIBridge.ChangeActive(pageContainer, "HelpSprite_3", false);
			}

			// Runs on every Open. The help panel closes, and the badge stays hidden until the raid
			// request sets it.
			CloseHelpPanel();

			SetActiveTutorialSprite(false);
			raidBossBadge.SetActive(false);
		}

		public void SetButtonContainer(RaidEventMaster lastEvent)
		{
			bool isExistRaid = lastEvent != null;
			buttonContainer.SetActive(isExistRaid);
			buttonContainerWithoutRaid.SetActive(!isExistRaid);
		}

		public void SetActiveRaidBossBadge(bool enable)
		{
			raidBossBadge.SetActive(enable);
		}

		public void SetActiveTutorialSprite(bool active)
		{
			// Uses whichever container SetButtonContainer left active. In Open, Init and
			// SetButtonContainer run before MakePlayer calls this.
			GameObject usingContainer = buttonContainer.activeSelf ? buttonContainer : buttonContainerWithoutRaid;
			GameObject tutorialSprite = TALDAREN.Utility.FindChild(usingContainer, "Lv1Lv2SuggestSprite_1");
			if (tutorialSprite != null)
			{				
				tutorialSprite.SetActive(active);
				if (active)
				{
					// Restarts every tween in the sprite so the animation plays from the beginning
					// each time it is shown.
					UITweener[] tweens = tutorialSprite.GetComponentsInChildren<UITweener>();
					foreach (UITweener tw in tweens) {
						tw.ResetToBeginning();
						tw.PlayForward();
					}
				}
			}
		}
		public void SetExpEventSprite(long remainTime)
		{
			GameObject usingContainer = buttonContainer.activeSelf ? buttonContainer : buttonContainerWithoutRaid;
			GameObject tutorialSprite = TALDAREN.Utility.FindChild(usingContainer, "StartDashCampaignSprite");
			if (tutorialSprite != null)
			{
				
				bool isActive = remainTime > 0;
				tutorialSprite.SetActive(isActive);
				if (isActive)
				{
					TALDAREN.NGUIBridge.ChangeLabel(tutorialSprite, "StartDashCampaignLabel2",
						TALDAREN.LocalizeManager.Get("BattleCampaign_001_002", TALDAREN.Clock.instance.ConvertShieldFormatText(remainTime)));
					
					UITweener[] tweens = tutorialSprite.GetComponentsInChildren<UITweener>();
					foreach (UITweener tw in tweens) {
						tw.ResetToBeginning();
						tw.PlayForward();
					}
				}	
			}
		}

		public void UpdateRaidRemainTime(long timeLimit)
		{
			BattleMenuUtility.SetRaidTimeLimitText(compRaidRemainTimeLabel, timeLimit);
		}
		
		public void ShowPlayerStatus(BrisanixLogicPlayerData playerData)
		{
			GameObject container	= this.pageContainer;
			if( container == null ){
				return;
			}


			// The same index picks the deck name label and the deck whose skills are shown.
			int slotIndex = TALDAREN.Logic.LogicPlayerData.GetDeckIndex(playerData.deck_slot_id);

			TALDAREN.NGUIBridge.ChangeLabel(playerContainer, "AttackSetLabel",									TALDAREN.LocalizeManager.Get(MyPageDeckController.GetDeckNameLabel(slotIndex)));

			TALDAREN.Logic.LogicPlayerData.TmpBrisanixDecks	deck = playerData.brisanixDecks[slotIndex];
			
			UpdateSkillIcon(deck.active_skill_ids);
			UpdateSpellIcon();
		}
		
		
		public void UpdateSkillIcon(int[] skillIds)
		{
			if( skillContainer == null ){
				return;
			}
			
			// Slot names start at 1, so i = 0 matches "Skill1Sprite" and "NoSkillSprite1". An ID
			// missing from skillMaster leaves skill null, which hides the icon and shows the
			// empty-slot sprite.
			for( int i = 0; i < skillIds.Length; ++i ){
				SkillMaster skill = null;
				Worker.WorkerMasterData.instance.skillMaster.TryGetValue(skillIds[i], out skill);
				UISprite icon = TALDAREN.Utility.FindComponentAll<UISprite>(skillContainer, "Skill" + (i+1) + "Sprite");
				if( icon != null){
					BattleMenuUtility.SetSkillIcon(icon, skill);
					icon.enabled = (skill != null);
				}
				TALDAREN.NGUIBridge.ChangeActive( skillContainer, "NoSkillSprite" + (i+1), skill == null );
			}
		}
		
		
		public void UpdateSpellIcon()
		{
			List<BrisanixLogicSpellInfo>	spellList = MyPageDeckController.GetPlayerSpellList();


			if( medicineContainer == null ){
				return;
			}
			
			// disp_order is 1-based. A spell with disp_order 3 turns on child index 2,
			// "Medicine3Sprite", and turns the other listed children off.
			string[] atlases = new string[]{ "Medicine1Sprite","Medicine2Sprite","Medicine3Sprite","Medicine4Sprite","Medicine5Sprite"};
			
			
			// Only three slots are filled, so spells after the third are not shown. Slots past the
			// end of spellList are hidden.
			for (int i = 0; i < 3; ++i) {
				GameObject item = TALDAREN.Utility.FindChild(medicineContainer,"Medicine"+(i+1)+"Object");
				if( item == null ){		// 規定量ないときがあり
					continue;
				}
				if (i < spellList.Count)
				{
					item.SetActive( true );
					TALDAREN.NGUIBridge.ChangeChildrenActive(item, atlases, spellList[i].disp_order-1);
				}
				else
				{
					item.SetActive( false );
				}
				
			}
		}
		
		public void OpenHelpPanel(int index)
		{
			if (helpPanel != null) {
				helpPanel.SetActive(true);
				TALDAREN.NGUIBridge.ChangeChildrenActive(helpPanel, helpPageNames, index);
				TALDAREN.NGUIBridge.PlayChildUITween(helpPanel);
			}
		}
		
		public void CloseHelpPanel()
		{
			if (helpPanel != null) {
				helpPanel.SetActive(false);
			}
		}
		
		public bool IsOpenHelpPanel()
		{
			// Returns false when no help container was found.
			return helpPanel != null ? helpPanel.activeSelf : false;
		}
	}
}
