/*
 * Drives the room scene's top HUD. Awake finds labels, badges and buttons by child name and sorts
 * tweens into menu-open, menu-close and quest-balloon groups. Start routes every child UIButton's
 * click through a per-button wrapper to OnClick, which dispatches on the button name and the
 * current scene. RefresEditRoomInitialized pushes player data into each widget, and the replay,
 * friend and guild badge refreshers then recompute the menu badge from those three badges. Menu
 * and balloon state live in isOpenMenuButton and isDisplayQuestSuggest, which are reset on every
 * enable, and Update collapses an open menu when a page opens or an object is selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;

public class EditRoom_SceneUIController : SingletonMonoBehaviour<EditRoom_SceneUIController>
{
	/// <summary>
	/// Awake compares each UITweener's tweenGroup under IconObject with these values, so they must
	/// match the groups set on the tweens themselves; other groups are ignored.
	/// </summary>
	private const int MenuButtonOpenTweenGroup = 80;
	private const int MenuButtonCloseTweenGroup = 90;
	/// <summary>
	/// Searched only among the quest balloon sprite's children.
	/// </summary>
	private const int QuestSuggestCloseTweenGroup = 8;

	private EditRoom_PlayerExpBar compPlayerExp;
	private UILabel compPixieNumLabel;
	private UILabel compLevelLabel;
	private EditRoom_PlayerIcon compPlayerIcon;
	private UILabel compPlayerNameLabel;
	private UILabel compHonorPointLabel;
	private UISprite compLeagueIconSprite;
	private EditRoom_OrbLabel compOrbLabel;
	private EditRoom_BonusPassLabel compBonusPassLabel;
	private UISprite compReplayLogBadge;
	private UIButton compBackButton;
	private UILabel compSkipLabel;
	private UIButton compPixiePlusButton;
	private EditRoom_ShieldUI compShieldUI;
	private EditRoom_SpinLabel compSpinLabel;
	private UISprite compFriendBadge;
	private UISprite compInviteBadge;
	private UISprite compGuildBadge;
	private GameObject raidBanner;

	private UIButton compMenuButton;
	private UIButton compMenuButtonDown;
	private UISprite compMenuButtonBadge;

	private UISprite compPlayerButtonBadge;

	private UISprite compQuestSuggest;

	/// <summary>
	/// Filled in Start with one wrapper per child UIButton; each wrapper carries its button into
	/// OnClick because NGUI onClick callbacks take no argument.
	/// </summary>
	private List<Button_> uiButtons;

	/// <summary>
	/// True from OpenMenuButtons until the next CloseMenuButtons or ResetMenuButtons; Update polls
	/// it every frame.
	/// </summary>
	public bool isOpenMenuButton { get; private set; }

	private List<UITweener> menuButtonOpenTweens = new List<UITweener>();

	private List<UITweener> menuButtonCloseTweens = new List<UITweener>();

	private List<UITweener> questSuggestTweens = new List<UITweener>();

	/// <summary>
	/// Keeps StartQuestSuggest from restarting a balloon that is already showing; cleared by
	/// FinishQuestSuggest and ResetQuestSuggest.
	/// </summary>
	private bool isDisplayQuestSuggest { get; set; }

	#region Unity functions
	void Awake()
	{
		// Get Component
		compPlayerExp = Utility.GetComponentDeep<EditRoom_PlayerExpBar>(gameObject, "pgsb_EXPbar - Foreground");
		compPixieNumLabel = Utility.GetComponentDeep<UILabel>(gameObject, "PixieNumLabel");
		compLevelLabel = Utility.GetComponentDeep<UILabel>(gameObject, "LevelLabel");
		compPlayerIcon = Utility.GetComponentDeep<EditRoom_PlayerIcon>(gameObject, "PlayerBg");
		compPlayerNameLabel = Utility.GetComponentDeep<UILabel>(gameObject, "PlayerNameLabel");
		compHonorPointLabel = Utility.GetComponentDeep<UILabel>(gameObject, "HonorLabel");
		compLeagueIconSprite = Utility.GetComponentDeep<UISprite>(gameObject, "RankSprite");
		compOrbLabel = Utility.FindComponentAll<EditRoom_OrbLabel>(gameObject, "OrbSprite");
		compBonusPassLabel = Utility.FindComponentAll<EditRoom_BonusPassLabel>(gameObject, "MonthlyPassContainer");
		compReplayLogBadge = Utility.FindComponentAll<UISprite>(gameObject, "LogBadge");
		compBackButton = Utility.GetComponentDeep<UIButton>(gameObject, "Break_ButtonSprite");
		compSkipLabel = Utility.GetComponentDeep<UILabel>(gameObject, "SkipLabel");
		compPixiePlusButton = Utility.GetComponentDeep<UIButton>(gameObject, "PixiePlusButton");
		compShieldUI = Utility.GetComponentDeep<EditRoom_ShieldUI>(gameObject, "Shield");
		compSpinLabel = Utility.FindComponentAll<EditRoom_SpinLabel>(gameObject, "SpinButton");
		compFriendBadge = Utility.FindComponentAll<UISprite>(gameObject, "FriendBadge");
		compInviteBadge = Utility.FindComponentAll<UISprite>(gameObject, "AttackInviteBadge");
		compGuildBadge = Utility.FindComponentAll<UISprite>(gameObject, "GuildBadge");
		compPlayerButtonBadge = Utility.FindComponentAll<UISprite>(gameObject, "PlayerBgBadge");
		compQuestSuggest = Utility.FindComponentAll<UISprite>(gameObject, "QuestSuggestSprite");

		raidBanner = Utility.FindChild(gameObject, "RaidBannerObject");

		// Menu buttons and their tweens are searched only under IconObject; without it those
		// fields stay null and both tween lists stay empty, so opening and closing then change
		// only isOpenMenuButton.
		GameObject iconRoot = Utility.FindChild(gameObject, "IconObject");
		if(iconRoot != null)
		{
			compMenuButton = Utility.FindComponentAll<UIButton>(iconRoot, "MenuButton");
			compMenuButtonDown = Utility.FindComponentAll<UIButton>(iconRoot, "MenuButton_Down");
			compMenuButtonBadge = Utility.FindComponentAll<UISprite>(iconRoot, "MenuBadge");

			// Passing true also collects tweens on children that are currently inactive.
			UITweener[] tweens = iconRoot.GetComponentsInChildren<UITweener>(true);
			foreach(UITweener t in tweens)
			{
				if(t.tweenGroup == MenuButtonOpenTweenGroup)
				{
					menuButtonOpenTweens.Add(t);
				}
				else if(t.tweenGroup == MenuButtonCloseTweenGroup)
				{
					menuButtonCloseTweens.Add(t);
				}
			}
		}

		{
			UITweener[] tweens = compQuestSuggest.GetComponentsInChildren<UITweener>(true);
			foreach(UITweener t in tweens)
			{
				if(t.tweenGroup == QuestSuggestCloseTweenGroup)
				{
					questSuggestTweens.Add(t);

					// Only the TweenAlpha in the balloon group gets FinishQuestSuggest as its
					// finish callback, so the balloon hides and its flag clears when the fade
					// completes.
					if(t is TweenAlpha)
					{
						EventDelegate.Callback ca = new EventDelegate.Callback(FinishQuestSuggest);
						t.AddOnFinished(ca);
					}
				}
			}
		}
	}

	void Start()
	{
		// Add object to uiButtons
		UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>(true);
		// Capacity is preset to the number of buttons found.
		uiButtons = new List<Button_>(buttons.Length);
		foreach(UIButton button in buttons)
		{
			Button_ btn = new Button_();
			btn.parent = this;
			btn.self = button;
			uiButtons.Add(btn);

			EventDelegate.Add(button.onClick, btn.OnClick);
		}

		if(compMenuButton != null)
		{
			// With tweenTarget null the button has no widget to color-tween on hover or press.
			compMenuButton.defaultColor = Color.white;
			compMenuButton.tweenTarget = null;
		}

		if(compMenuButtonDown != null)
		{
			compMenuButtonDown.defaultColor = Color.white;
			compMenuButtonDown.tweenTarget = null;
		}

		// Registers the invited-room count callback, which updates the invite badge and the raid
		// banner.
		BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
		BrisanixServerRoutineSubscription.instance.onSubscriptionInvitedRoomNumContent = OnSubscriptionInvitedRoomNumContent;

		// Puts both menu tween sets and the quest balloon into their closed, stopped state before
		// the first frame.
		ResetMenuButtons();

		ResetQuestSuggest();
	}

	/// <summary>
	/// On first activation this runs before Start, after Awake has filled the tween lists; every
	/// later re-enable also discards an open menu or balloon.
	/// </summary>
	void OnEnable()
	{
		ResetMenuButtons();

		ResetQuestSuggest();
	}

	void Update()
	{
		if(isOpenMenuButton)
		{
			// A visible page, or a selected object whose menu is not already closing, collapses
			// the open menu with its close animation.
			if(BrisanixGameSystemManager.instance.IsPageVisible() || (GameController.instance.selected != null && BrisanixActiveMenuManager.instance.isClosing == false))
			{
				CloseMenuButtons();
			}
		}
	}

	private void OnSubscriptionInvitedRoomNumContent(int num)
	{
		RefreshInviteBadge(num);

		RefreshRaidBanner();
	}
	#endregion


	#region Refresh functions
	/// <summary>
	/// Order matters: the replay, friend and guild badge refreshers each end in RefreshMenuButton,
	/// so the menu badge reflects all three after the last one runs. The invite badge starts hidden
	/// with 0 until the subscription reports a count.
	/// </summary>
	public void RefresEditRoomInitialized(string userId, BrisanixLogicPlayerData player)
	{
		// refresh resorce
		LogicResource.instance.RefreshInfos();

		// refresh Exp
		EditRoom_SceneUIController.instance.RefreshPlayerExp(player);
		// refresh Pixie
		EditRoom_SceneUIController.instance.RefreshPixiesNum();
		//refresh Shield
		EditRoom_SceneUIController.instance.RefreshShiledTime();
		// refresh icon
		EditRoom_SceneUIController.instance.RefreshPlayerIcon(player);
		// refresh PlayerName
		EditRoom_SceneUIController.instance.RefreshPlayerName(player);
		// refresh HonorPoint
		EditRoom_SceneUIController.instance.RefreshHonorPoint(player);
		// refresh LeaguIcon
		EditRoom_SceneUIController.instance.RefreshLeagueIcon(player);

		// refresh Replay badge
		EditRoom_SceneUIController.instance.RefreshReplayBadge(player.battle_log_new_amount);
		// refresh MessageBox badge
		EditRoom_SceneUIController.instance.RefreshMessageBoxBadge(player.messages_new_amount);

		// refresh BackButton
		EditRoom_SceneUIController.instance.RefreshBackButton(userId);
		// refresh SpinLabel
		EditRoom_SceneUIController.instance.RefreshSpinLabel(player);
		// refresh FriendBadge
		EditRoom_SceneUIController.instance.RefreshFriendBadge(player);
		// refresh InviteBadge
		EditRoom_SceneUIController.instance.RefreshInviteBadge(0);
		// refresh GuildBadge
		EditRoom_SceneUIController.instance.RefreshGuildBadge(player);

		// refresh PouchLabel
		EditRoom_SceneUIController.instance.RefreshPouchLabel(player);

		// refresh RaidBanner
		EditRoom_SceneUIController.instance.RefreshRaidBanner();

		// player button badge
		EditRoom_SceneUIController.instance.RefreshPlayerBadge(userId);

		// orb label, bonus pass
		EditRoom_SceneUIController.instance.RefreshOrbLabel(player);
		EditRoom_SceneUIController.instance.RefreshBonusPassLabel(player);

		EditRoom_SceneUIController.instance.RefreshQuestSuggest();
		BrisanixShop_AllNewItemBadge.S_UpdateBadge();
	}

	/// <summary>
	/// Uses the stored player data and the logged-in user id, so the back button is hidden and the
	/// skill badge may show.
	/// </summary>
	public void RefresEditRoomInitialized()
	{
		BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

		EditRoom_SceneUIController.instance.RefresEditRoomInitialized(UserSetting.userID, player);
	}

	// Exp
	public void RefreshPlayerExp(BrisanixLogicPlayerData player)
	{
		if(compLevelLabel != null)
		{
			// The level is passed as the argument to the localized template.
			compLevelLabel.text = LocalizeManager.Get("CastleMenu_001_010", player.level);
		}

		if(compPlayerExp != null)
		{
			compPlayerExp.UpdateBar(player);
		}
	}

	public void RefreshShiledTime()
	{
		if(compShieldUI != null)
		{
			compShieldUI.RefreshView();
		}
	}

	// Pixie
	public void RefreshPixiesNum()
	{
		if(compPixieNumLabel != null)
		{
			// Passes free and total builder counts to the template, e.g. 2 free of 5 gives the
			// list [2, 5].
			compPixieNumLabel.text = LocalizeManager.Get("CastleMenu_001_001", new System.Collections.ArrayList { SingletonMonoBehaviour<BuildersManager>.instance.freeBuildersNum, SingletonMonoBehaviour<BuildersManager>.instance.buildersNum });
		}

		if(compPixiePlusButton != null)
		{
			// Plus button visibility changes only in EditRoom; in other scenes it keeps its last
			// state.
			if(SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.currentScene == Scene.EditRoom)
			{
				compPixiePlusButton.gameObject.SetActive(!SingletonMonoBehaviour<BuildersManager>.instance.isMax);
			}
		}
	}

	// icon
	public void RefreshPlayerIcon(BrisanixLogicPlayerData player)
	{
		if(compPlayerIcon != null)
		{
			compPlayerIcon.RefreshIcon(player);
		}
	}

	// PlayerName
	public void RefreshPlayerName(BrisanixLogicPlayerData player)
	{
		if(compPlayerNameLabel != null)
		{
			compPlayerNameLabel.text = player.name.ToString();
		}
	}

	// HonorPoint
	public void RefreshHonorPoint(BrisanixLogicPlayerData player)
	{
		if(compHonorPointLabel != null)
		{
			compHonorPointLabel.text = LocalizeManager.Get("CastleMenu_001_008", player.honor_point);
		}
	}

	// LeaguIcon
	public void RefreshLeagueIcon(BrisanixLogicPlayerData player)
	{
		if(compLeagueIconSprite != null)
		{
			BattleMenuUtility.SetLeagueIcon(compLeagueIconSprite, player.league_id);
		}
	}

	// Replay badge
	public void RefreshReplayBadge(int count)
	{
		if(compReplayLogBadge != null)
		{
			// The badge hides at zero but its label is still written, e.g. count 3 shows the badge
			// with "3".
			compReplayLogBadge.gameObject.SetActive(count > 0);
			NGUIBridge.ChangeLabelInChildren(compReplayLogBadge.gameObject, "Label", count.ToString());
		}

		RefreshMenuButton();
	}

	// MessageBox badge
	public void RefreshMessageBoxBadge(int count)
	{
		// The message badge belongs to a separate singleton and is skipped while that singleton is
		// absent.
		if(BrisanixMessageContainerAllNewItemBadge.instance != null)
		{
			BrisanixMessageContainerAllNewItemBadge.instance.numberInBadge = count;
			BrisanixMessageContainerAllNewItemBadge.instance.UpdateBadge();
		}
	}

	// Back Button
	public void RefreshBackButton(string userId)
	{
		if(compBackButton != null)
		{
			// Shown for an empty id or another user's id; hidden when the id equals the logged-in
			// user's.
			compBackButton.gameObject.SetActive(string.IsNullOrEmpty(userId) || userId != UserSetting.userID);
		}

		if(compSkipLabel != null)
		{
			// An empty id selects the tutorial text key; any other id selects the regular key.
			compSkipLabel.text = LocalizeManager.Get(((string.IsNullOrEmpty(userId)) ? "Tutorial1_99_001_001" : "CastleMenu_001_014"));
		}
	}

	// Spin
	public void RefreshSpinLabel(BrisanixLogicPlayerData player)
	{
		if(compSpinLabel != null)
		{
			compSpinLabel.RefreshSpinLabel(player);
		}
	}

	// freind badge
	public void RefreshFriendBadge(BrisanixLogicPlayerData player)
	{
		if(compFriendBadge != null)
		{
			int num = FriendController.GetNewFriendsAndPendingsCount(player);
			// Only shown or hidden; no count is written, unlike the guild badge.
			compFriendBadge.gameObject.SetActive(num > 0);
		}

		RefreshMenuButton();
	}

	// invite badge
	public void RefreshInviteBadge(int num)
	{
		if(compInviteBadge != null)
		{
			compInviteBadge.gameObject.SetActive(num > 0);
		}
	}

	public void RefreshGuildBadge(BrisanixLogicPlayerData player)
	{
		if(compGuildBadge != null)
		{
			int num = GuildController.GetNewAppliesCount(player);
			compGuildBadge.gameObject.SetActive(num > 0);
			// The guild badge also shows the count as text.
			NGUIBridge.ChangeLabel(compGuildBadge.gameObject, "Label", num.ToString());
		}

		RefreshMenuButton();
	}

	// orb label
	public void RefreshOrbLabel(BrisanixLogicPlayerData player)
	{
		if(compOrbLabel != null)
		{
			compOrbLabel.RefreshOrbLabel(player);
		}
	}
	/// <summary>
	/// The pouch text is set through the same component as the orb label.
	/// </summary>
	public void RefreshPouchLabel(BrisanixLogicPlayerData player)
	{
		if(compOrbLabel != null)
		{
			compOrbLabel.RefreshPouchLabel(player);
		}
	}

	// bonus pass
	public void RefreshBonusPassLabel(BrisanixLogicPlayerData player)
	{
		if(compBonusPassLabel != null)
		{
			compBonusPassLabel.RefreshBonusPassLabel(player);
		}
	}

	// Refresh raid button
	public void RefreshRaidBanner()
	{
		if(raidBanner != null)
		{
			// Visible only while master data returns a current raid event.
			raidBanner.SetActive(Worker.WorkerMasterData.instance.GetCurrentRaidEvent() != null);
		}
	}

	// player badge
	public bool isNewSkillPoint
	{
		get
		{
			return GameInfoBrisanix.instance.isNewSkillPoint;
		}
		// Writes through to the shared game info and immediately refreshes the badge for the
		// logged-in user.
		set
		{
			GameInfoBrisanix.instance.isNewSkillPoint = value;

			RefreshPlayerBadge(UserSetting.userID);
		}
	}

	public void RefreshPlayerBadge(string userId)
	{
		if(compPlayerButtonBadge != null)
		{
			// Other users' rooms and an empty id never show the skill point badge.
			if(string.IsNullOrEmpty(userId) || userId != UserSetting.userID)
			{
				compPlayerButtonBadge.gameObject.SetActive(false);
			}
			else
			{
				compPlayerButtonBadge.gameObject.SetActive(isNewSkillPoint);
			}
		}
	}

	// menu badge update
	public void RefreshMenuButton()
	{
		if(compMenuButtonBadge != null)
		{
			// The menu badge shows if the friend, replay or guild badge has its own active flag
			// set; it stays off if any of the three was not found.
			if(compFriendBadge != null && compReplayLogBadge != null && compGuildBadge != null)
			{
				compMenuButtonBadge.gameObject.SetActive(compFriendBadge.gameObject.activeSelf || compReplayLogBadge.gameObject.activeSelf || compGuildBadge.gameObject.activeSelf);
			}
			else
			{
				compMenuButtonBadge.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only hides any balloon that is showing; a new one appears only through StartQuestSuggest.
	/// </summary>
	public void RefreshQuestSuggest()
	{
		if(compQuestSuggest != null)
		{
			ResetQuestSuggest();
		}
	}
	#endregion

	#region MenuButton functions

	public void OpenMenuButtons()
	{
		isOpenMenuButton = true;

		// The close tweens are rewound and stopped first, so a half-played close animation doesn't
		// keep running alongside the open one.
		foreach(UITweener tw in menuButtonCloseTweens)
		{
			tw.ResetToBeginning();
			tw.enabled = false;
		}

		foreach(UITweener tw in menuButtonOpenTweens)
		{
			tw.ResetToBeginning();
			tw.PlayForward();
		}

		// A selection makes Update collapse the menu while the active object menu isn't closing,
		// so that object menu is closed here.
		if(GameController.instance.selected)
		{
			BrisanixActiveMenuManager.instance.Close(false);
		}
	}

	public void CloseMenuButtons()
	{
		isOpenMenuButton = false;

		foreach(UITweener tw in menuButtonOpenTweens)
		{
			tw.ResetToBeginning();
			tw.enabled = false;
		}

		foreach(UITweener tw in menuButtonCloseTweens)
		{
			tw.ResetToBeginning();
			tw.PlayForward();
		}
	}

	/// <summary>
	/// Unlike CloseMenuButtons, no animation plays: both sets are rewound to their starting values
	/// and disabled.
	/// </summary>
	public void ResetMenuButtons()
	{
		isOpenMenuButton = false;

		foreach(UITweener tw in menuButtonCloseTweens)
		{
			tw.ResetToBeginning();
			tw.enabled = false;
		}

		foreach(UITweener tw in menuButtonOpenTweens)
		{
			tw.ResetToBeginning();
			tw.enabled = false;
		}
	}

	#endregion

	#region QuestSuggest functions

	/// <summary>
	/// Shows the balloon for the recommended quest unless it is already showing or that quest is in
	/// the Received state.
	/// </summary>
	public void StartQuestSuggest()
	{
		BrisanixQuestManager questManager = BrisanixQuestManager.instance;
		if(compQuestSuggest != null && questManager != null && isDisplayQuestSuggest == false)
		{
			BrisanixQuestManager.RecommendQuest questid = questManager.GetRecommendQuestId();
			if(questid.state == GameServer.Protocol.QuestsList.QuestState.Received)
			{
				return;
			}

			// Both labels are looked up on each call and are used without null checks.
			UILabel label1 = Utility.FindComponentAll<UILabel>(compQuestSuggest.gameObject, "QuestSuggestLabel1");
			UILabel label2 = Utility.FindComponentAll<UILabel>(compQuestSuggest.gameObject, "QuestSuggestLabel2");

			// The second label is shown only for a Complete quest.
			label2.enabled = (questid.state == GameServer.Protocol.QuestsList.QuestState.Complete);

			if(questid.state == GameServer.Protocol.QuestsList.QuestState.Complete)
			{
				// The key is the zero-padded id, e.g. quest_id 7 gives "QuestTitle_007", and the
				// localized title is inserted into the balloon template.
				string titleKey = string.Format("QuestTitle_{0:000}", questid.quest_id);
				string titleString = LocalizeManager.Get(titleKey);
				titleString = LocalizeManager.Get("CastleMenu_Balloon_003", titleString);

				label1.text = titleString;
			}
			else
			{
				// Other states show the condition text instead, e.g. "QuestCondition_012" for id
				// 12.
				string conditionKey = string.Format("QuestCondition_{0:000}", questid.quest_id);
				string conditionString = LocalizeManager.Get(conditionKey);
				conditionString = LocalizeManager.Get("CastleMenu_Balloon_004", conditionString);

				label1.text = conditionString;
			}

			// Set before the tweens start, so calls made during the animation are ignored.
			isDisplayQuestSuggest = true;
			compQuestSuggest.gameObject.SetActive(true);
			
			foreach(UITweener tw in questSuggestTweens)
			{
				tw.ResetToBeginning();
				tw.PlayForward();
			}
		}
	}

	/// <summary>
	/// Runs as the alpha tween's finish callback and performs the same steps as ResetQuestSuggest.
	/// </summary>
	public void FinishQuestSuggest()
	{
		isDisplayQuestSuggest = false;

		foreach(UITweener tw in questSuggestTweens)
		{
			tw.ResetToBeginning();
			tw.enabled = false;
		}

		compQuestSuggest.gameObject.SetActive(false);
	}

	public void ResetQuestSuggest()
	{
		isDisplayQuestSuggest = false;

		foreach(UITweener tw in questSuggestTweens)
		{
			tw.ResetToBeginning();
			tw.enabled = false;
		}

		compQuestSuggest.gameObject.SetActive(false);
	}

	#endregion

	#region UIButton events

	/// <summary>
	/// Dispatches on the clicked GameObject's name and ignores every click while a page is visible.
	/// ViewRoom allows only the profile and back buttons, Tutorial allows none, and every other
	/// scene uses the full set.
	/// </summary>
	public void OnClick(UIButton uiButton)
	{
		if(BrisanixGameSystemManager.instance.IsPageVisible())
		{
			return;
		}

		Scene scene = GameInfoBrisanix.instance.currentScene;
		if(scene == Scene.ViewRoom)
		{
			switch(uiButton.name)
			{
				case "PlayerBg":
					// In another player's room the profile opens for the viewed user's id.
					SingletonMonoBehaviour<MyPageProfileController>.instance.Open(GameInfoBrisanix.instance.viewRoomTargetUserId);
					break;
				case "Break_ButtonSprite":
					SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.EditRoom);
					break;
			}

		}
		else if(scene == Scene.Tutorial)
		{
		}
		else
		{
			switch(uiButton.name)
			{
				// Gem
				case "GemPlusButton":
					SingletonMonoBehaviour<BrisanixShopManager>.instance.OnGemPlusButtonClicked();
					break;
				// shield
				case "ShieldPlusButton":
					SingletonMonoBehaviour<BrisanixShopManager>.instance.OnShiledPlusButtonClicked();
					break;

				// Pixie
				case "PixiePlusButton":
					SingletonMonoBehaviour<BrisanixShopManager>.instance.OnCarpenterPlusButtonClicked();
					break;

				// MonthlyPass
				case "MonthlyPassSprite":
					SingletonMonoBehaviour<BrisanixShopManager>.instance.OnBonusPassButtonClicked();
					break;
				// MyPage
				case "PlayerBg":
					SingletonMonoBehaviour<MyPageController>.instance.Open();
					break;

				// Quest
				case "QuestButton":
					SingletonMonoBehaviour<AchievementController>.instance.Open();
					break;

				// Ranking
				case "RankingButton":
				// Both button names open the ranking view.
				case "HonorButton":
					SingletonMonoBehaviour<RankingController>.instance.Open();
					break;

				// battle log
				case "LogButton":
					SingletonMonoBehaviour<ReplayController>.instance.Open();
					break;

				// Attack
				case "AttackButton":
					SingletonMonoBehaviour<BattleMenuController>.instance.Open();
					break;

				// setting
				case "OptionButton":
					SingletonMonoBehaviour<OptionMenuController>.instance.Open();
					break;

				// MessageBox
				case "MessageBoxButton":
					SingletonMonoBehaviour<BrisanixMessageBoxPageController>.instance.Open();
					break;

				// Shop
				case "ShopButton":
					SingletonMonoBehaviour<BrisanixShopManager>.instance.OnLaunchButtonClicked();
					break;

				// OrbShop
				case "OrbShopButtonSprite":
					SingletonMonoBehaviour<BrisanixShopManager>.instance.OnOrbPlusButtonClicked();
					break;

				// BulidIcon
				case "ObjectEditButton":
					// Opens the inventory only if it exists and isn't already open.
					if(InventoryController.isInstanciated && !InventoryController.instance.isOpen)
					{
						InventoryController.instance.Open();
					}
					break;

				// SpinIcon
				case "SpinButton":
					SingletonMonoBehaviour<SpinController>.instance.Open();
					break;

				// FriendIcon
				case "FriendButton":
					SingletonMonoBehaviour<FriendController>.instance.Open();
					break;

				// GuildIcon
				case "GuildButton":
					SingletonMonoBehaviour<GuildController>.instance.Open();
					break;

				// MenuIcon
				case "MenuButton":
					OpenMenuButtons();
					break;

				// MenuButton and MenuButton_Down act as open and close for the same menu.
				case "MenuButton_Down":
					CloseMenuButtons();
					break;

				// Raid
				case "FrameSprite":
					SingletonMonoBehaviour<BattleMenuRaidController>.instance.Open();
					break;
			}
		}
	}

	#endregion

	#region class

	/// <summary>
	/// Binds one UIButton to the controller so the button's parameterless click delegate can report
	/// which button was pressed.
	/// </summary>
	private class Button_
	{
		public EditRoom_SceneUIController parent;
		public UIButton self;

		public void OnClick()
		{
			parent.OnClick(self);
		}
	}
	#endregion

}
