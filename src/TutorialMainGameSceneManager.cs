/*
 * Runs the tutorial scene from start to finish. Start locks input and sets global tutorial flags,
 * then loads game data and the player and unit state from the server. It overlays the player's
 * locally saved character choices and runs an ordered list of chapter coroutines, beginning at the
 * saved tutorial state. After the chapters it logs progress, creates the account if none is
 * registered, marks the tutorial finished and loads the EditRoom scene. The skip button and the
 * Android back button both open confirmation dialogs, and OnDestroy undoes the global flags and
 * the input lock that Start set.
 */
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Worker;

public class TutorialMainGameSceneManager : SingletonMonoBehaviour<TutorialMainGameSceneManager>
{
	/// <summary>
	/// Start registers this listener at Rapid priority, after clearing the EndDefault and Rapid
	/// listeners.
	/// </summary>
	[Serializable]
	public class AndroidBackButtonListenerForTutorial : AndroidBackButtonEventListener
	{
		/// <summary>
		/// Found on the first press that passes the earlier guards, then reused on later presses.
		/// </summary>
		private UIButton skipButton;

		public AndroidBackButtonListenerForTutorial()
		{
		}

		/// <summary>
		/// Returns true only when it opens the exit dialog. It returns false if the dialog manager
		/// is missing, GUI input is disabled, a page is visible, a load is running, another dialog
		/// is showing or the skip button is inactive.
		/// </summary>
		public bool OnAndroidBackButtonPressed()
		{
			if (null == SingletonMonoBehaviour<DialogManager>.instance)
			{
				return false;
			}
			if (!BrisanixGameSystemManager.instance.IsGUIInputEnabled())
			{
				return false;
			}
			if (BrisanixGameSystemManager.instance.IsPageVisible())
			{
				return false;
			}
			if (BrisanixGameSystemManager.instance.IsLoading())
			{
				return false;
			}
			if (SingletonMonoBehaviour<DialogManager>.instance.isDialogVisible)
			{
				return false;
			}
			// Exit is offered only while the skip button under the EditRoom UI root is active.
			if (skipButton == null)
			{
				skipButton = Utility.FindComponentAll<UIButton>(SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.gameObject, SKIP_BUTTON_NAME);
			}
			if (!NGUITools.GetActive(skipButton))
			{
				return false;
			}
			TutorialAppExitDialog dialog = new TutorialAppExitDialog();
			// Only "OKButton" quits the app; any other button name leaves it running.
			SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate(string buttonName)
			{
				if ("OKButton" == buttonName)
				{
					Utility.ApplicationQuit();
				}
			}));
			return true;
		}
	}

	/// <summary>
	/// Its title and message come from localization keys, and the layer override places it on the
	/// "Fade" layer.
	/// </summary>
	private class SkipConfirmDialog : BrisanixYesNoDialogS
	{
		public override string layer
		{
			get
			{
				return "Fade";
			}
		}

		public SkipConfirmDialog()
			: base(LocalizeManager.Get("Tutorial1_99_001_002"), LocalizeManager.Get("Tutorial1_99_001_003"))
		{
		}
	}

	public class TutorialAppExitDialog : BrisanixAppExitDialog
	{
		public override string layer
		{
			get
			{
				return "Fade";
			}
		}

		public TutorialAppExitDialog()
		{
		}
	}

	/// <summary>
	/// LookAtFloor casts these values to int and passes them to FloorManager.GetFloorObject as
	/// floor numbers.
	/// </summary>
	public enum UserFloorID
	{
		BossFloor = 1,
		StartFloor = 2,
		MainFloor = 3
	}

	/// <summary>
	/// Pairs a tutorial state with the chapter coroutine that Start runs for it. The order of the
	/// list Start builds decides the chapter sequence.
	/// </summary>
	private struct TutorialEvent
	{
		public GameInfoBrisanix.TutorialState state;

		public Func<IEnumerator> function;
	}

	private const string SKIP_BUTTON_NAME = "Break_ButtonSprite";

	/// <summary>
	/// SetPlayerDataFromPlayerPrefs reads this key and the next one to override the current deck's
	/// weapon and gesture.
	/// </summary>
	public static readonly string PLAYER_PREFS_TUTORIAL_WEAPON_MASTER_ID = "Tutorial.Deck.WeaponID";

	public static readonly string PLAYER_PREFS_TUTORIAL_GESTURE_ID = "Tutorial.Deck.GestureID";

	private TutorialPlayer tutorialPlayer;

	/// <summary>
	/// Set by the StoryController setup callback, which Start calls only for NChapter1 when not
	/// skipping. It decides whether Tutorial_1 shows the story page and whether Start restores the
	/// default BGM.
	/// </summary>
	private bool isSuccessStorySetup;

	/// <summary>
	/// -1 means no input lock is held. OnDestroy calls EnableInput only when the value is 0 or
	/// greater, then resets it to -1.
	/// </summary>
	private int disableHandle = -1;

	/// <summary>
	/// On "OKButton" it sets isTutorialSkip and reloads the Tutorial scene. With the flag set,
	/// Start takes its else branch: no chapters run, and RequestCreateUser gets isSkip true.
	/// </summary>
	private void OnClickSkipButton()
	{
		SkipConfirmDialog dialog = new SkipConfirmDialog();
		StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, true, delegate(string buttonName)
		{
			if ("OKButton" == buttonName)
			{
				GameInfoBrisanix.instance.isTutorialSkip = true;
				SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Tutorial);
			}
		}));
	}

	/// <summary>
	/// Without a WipeCtrl instance, the scene goes back to Title and skips the NGUI setup below.
	/// </summary>
	private void Awake()
	{
		if (null == WipeCtrl.instance)
		{
			SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
			return;
		}
		NGUIBridge.CacheMainPanel();
		// OnDestroy resets this to 0.
		UICamera.brisanixOnClickIntervalFrame = 4;
	}

	private IEnumerator Start()
	{
		// The chapter loop runs every event from the one matching the current state to the end of
		// the list, so the list order is the play order.
		tutorialPlayer = TutorialPlayer.FindInstance();
		List<TutorialEvent> events = new List<TutorialEvent>
		{
			new TutorialEvent
			{
				state = GameInfoBrisanix.TutorialState.NChapter1,
				function = Tutorial_1
			},
			new TutorialEvent
			{
				state = GameInfoBrisanix.TutorialState.NChapter2,
				function = Tutorial_2
			},
			new TutorialEvent
			{
				state = GameInfoBrisanix.TutorialState.NChapter3,
				function = Tutorial_3
			},
			new TutorialEvent
			{
				state = GameInfoBrisanix.TutorialState.NChapter4,
				function = Tutorial_4
			},
			new TutorialEvent
			{
				state = GameInfoBrisanix.TutorialState.NChapter4_MyPage,
				function = Tutorial_4_MyPage
			},
			new TutorialEvent
			{
				state = GameInfoBrisanix.TutorialState.NChapter5,
				function = Tutorial_5
			}
		};
		// Replaces the default back-button handlers with the tutorial listener for as long as this
		// scene runs.
		AndroidBackButtonController ctrl = GetComponent<AndroidBackButtonController>();
		if (null != ctrl)
		{
			ctrl.ClearEventListener(AndroidBackButtonController.Priority.EndDefault);
			ctrl.ClearEventListener(AndroidBackButtonController.Priority.Rapid);
			ctrl.RegisterEventListener(AndroidBackButtonController.Priority.Rapid, new AndroidBackButtonListenerForTutorial());
		}
		SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.CreateButtons();
		// A state below NChapter1, compared as int, is raised to NChapter1 so that the chapter
		// loop can find a match.
		if ((int)GameInfoBrisanix.TutorialState.NChapter1 > (int)GameInfoBrisanix.instance.currentTutorialState)
		{
			GameInfoBrisanix.instance.currentTutorialState = GameInfoBrisanix.TutorialState.NChapter1;
		}
		// Not awaited; it runs alongside the rest of Start and outlives the chapters.
		StartCoroutine(LocalNotificateSwitch());
		SingletonMonoBehaviour<GameController>.instance.isDisableMoveUnit = true;
		SingletonMonoBehaviour<GameController>.instance.enableTouchAction = false;
		SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.currentMode = BrisanixActiveMenuManager.MenuMode.DEFAULT;
		// OnDestroy uses the returned handle to release this lock.
		disableHandle = BrisanixGameSystemManager.instance.DisableInput();
		// OnDestroy sets this back to false.
		GemCostCalculator.forceFreeFlag = true;
		// Only direct children of the EditRoom UI root whose names are in this list stay active.
		// Here that is only the skip button.
		List<string> activeObjNameList = new List<string>
		{
			"Break_ButtonSprite"
		};
		GameObject obj = SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.gameObject;
		if (null != obj)
		{
			for (int i = 0; i < obj.transform.childCount; i++)
			{
				GameObject child = obj.transform.GetChild(i).gameObject;
				child.SetActive(activeObjNameList.Exists((string name) => name == child.name));
			}
		}
		GameDataLoaderBase loader = UnityEngine.Object.FindObjectOfType(typeof(GameDataLoaderBase)) as GameDataLoaderBase;
		// Game data must finish loading before the server requests below.
		yield return StartCoroutine(loader.Load());
		BrisanixLogicPlayerData player = null;
		// The callback assigns player only when there is no error. A player that is still null
		// afterwards therefore means the request failed, and the scene returns to Title.
		yield return StartCoroutine(ViewRoomSceneManager.RequestPlayersStatus(string.Empty, delegate(BrisanixLogicPlayerData _player, AsyncRequestError err)
		{
			if (AsyncRequestError.None == err)
			{
				player = _player;
				LogicDataBase.instance.SetPlayerData(player);
				// The local character and deck overrides are applied before anything else reads
				// the player data.
				SetPlayerDataFromPlayerPrefs(player);
			}
		}));
		if (null == player)
		{
			SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
			yield break;
		}
		// A failed unit request does not stop the scene. The unit hash is cleared and refilled
		// only on success, and the steps below use whatever LogicDataBase holds.
		yield return StartCoroutine(ViewRoomSceneManager.RequestUserUnitList(string.Empty, delegate(UserUnitsList.Response response, AsyncRequestError err)
		{
			if (AsyncRequestError.None == err)
			{
				LogicDataBase.instance.ClearUnitObjectHash();
				SingletonMonoBehaviour<FloorManager>.instance.InitializeFromServerData(response, false);
				BrisanixLogicUnitFactory.instance.RestoreUnit(response);
			}
		}));
		// Rebuilds the view: the floors are loaded, every view unit is deleted, and one view unit
		// is created for each logic unit.
		SingletonMonoBehaviour<FloorManager>.instance.Load(-1);
		UnitManager.instance.DeleteAllUnit();
		List<LogicUnit> units = LogicDataBase.instance.GetAllUnit();
		foreach (LogicUnit unit in units)
		{
			ViewRoomSceneManager.CreateUnit(unit);
		}
		if (null != player.skills)
		{
			Singleton<BrisanixSkillManager>.instance.SetPlayerSkillState(player.skills);
			Singleton<BrisanixJobManager>.instance.UpdateJobState();
		}
		if (null != player.materials)
		{
			SingletonMonoBehaviour<BrisanixForgeManager>.instance.Initialize(player.materials);
		}
		SingletonMonoBehaviour<FloorManager>.instance.SetCameraToBossFloor();
		SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefresEditRoomInitialized(string.Empty, player);
		SkyObjectManager.instance.InitStart();
		UIButton skipButton = Utility.FindComponentAll<UIButton>(SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.gameObject, "Break_ButtonSprite");
		if (null != skipButton)
		{
			EventDelegate.Add(skipButton.onClick, OnClickSkipButton);
		}
		// The story is prepared only for a fresh start at chapter 1; isSuccessStorySetup stays
		// false otherwise.
		if (GameInfoBrisanix.instance.currentTutorialState == GameInfoBrisanix.TutorialState.NChapter1 && !GameInfoBrisanix.instance.isTutorialSkip)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<StoryController>.instance.SetupCoroutine((uint)WorkerMasterData.instance.tutorial.story_id, true, delegate(bool isSuccess)
			{
				isSuccessStorySetup = isSuccess;
			}));
		}
		// The default BGM plays whenever no story was set up, whether because setup failed or was
		// never attempted.
		if (!isSuccessStorySetup)
		{
			BattleMenuUtility.RestoreDefalutBGM();
		}
		WipeCtrl.instance.HideLoadingIndicator();
		WipeCtrl.instance.HideLoadingTips();
		// Example: with state NChapter3, the loop passes over NChapter1 and NChapter2, then runs
		// Tutorial_3, Tutorial_4, Tutorial_4_MyPage and Tutorial_5 in turn. A state not in the
		// list (other than NChapter5_FinishBattle) matches nothing, so no chapter runs and the
		// code goes straight to FinishTutorial.
		if (!GameInfoBrisanix.instance.isTutorialSkip && GameInfoBrisanix.instance.currentTutorialState != GameInfoBrisanix.TutorialState.NChapter5_FinishBattle)
		{
			bool isFindCurrentState = false;
			for (int j = 0; j < events.Count; j++)
			{
				// With six events, isLast is true only at j = 5.
				bool isLast = events.Count <= j + 1;
				TutorialEvent e = events[j];
				if (!isFindCurrentState && e.state == GameInfoBrisanix.instance.currentTutorialState)
				{
					isFindCurrentState = true;
				}
				if (isFindCurrentState)
				{
					if (e.function != null)
					{
						yield return StartCoroutine(e.function());
					}
					// Waits while a scene load that a chapter started is still in progress before
					// logging or moving the state on.
					while (SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.isLoadingLevel)
					{
						yield return null;
					}
					// Logging happens only when tutorialUserID is set. Logs for earlier chapters
					// run without waiting. The last one is awaited, and the account is then
					// created if the user is not registered.
					if (!string.IsNullOrEmpty(GameInfoBrisanix.instance.tutorialUserID))
					{
						if (!isLast)
						{
							StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorial(GameInfoBrisanix.instance.currentTutorialState));
						}
						else
						{
							yield return StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorial(GameInfoBrisanix.instance.currentTutorialState));
							if (!UserSetting.isUserRegister())
							{
								yield return StartCoroutine(RequestCreateUser(false));
							}
						}
					}
					// After each chapter other than the last, the state moves on to the next
					// event's state. The last chapter leaves the state as it is.
					if (!isLast)
					{
						GameInfoBrisanix.instance.currentTutorialState = events[j + 1].state;
					}
				}
			}
		}
		else
		{
			// This branch is reached on a skip or on NChapter5_FinishBattle. In the finish case,
			// chapter 5 is logged first, then the account is created with the skip flag.
			if (GameInfoBrisanix.instance.currentTutorialState == GameInfoBrisanix.TutorialState.NChapter5_FinishBattle)
			{
				yield return StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorial(GameInfoBrisanix.TutorialState.NChapter5));
			}
			yield return StartCoroutine(RequestCreateUser(GameInfoBrisanix.instance.isTutorialSkip));
		}
		// Marks the tutorial finished and stores the first-load-after-tutorial flag before the
		// EditRoom scene loads.
		GameInfoBrisanix.instance.FinishTutorial();
		PlayerPrefs.SetInt(GameInfoBrisanix.PLAYER_PREFS_IS_FIRST_LOAD_AFTER_TUTORIAL, 1);
		yield return StartCoroutine(SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevelAsync(Scene.EditRoom));
	}

	private void OnDestroy()
	{
		UICamera.brisanixOnClickIntervalFrame = 0;
		GemCostCalculator.forceFreeFlag = false;
		// Calls FinishTutorial here as well when an account is registered and the tutorial is
		// still marked running as the scene is destroyed.
		if (UserSetting.isUserRegister() && GameInfoBrisanix.instance.isTutorial)
		{
			GameInfoBrisanix.instance.FinishTutorial();
		}
		// Releases the input lock only if the system manager still exists and a handle is held,
		// then clears the handle so it is never released twice.
		if (null != BrisanixGameSystemManager.instance && disableHandle >= 0)
		{
			BrisanixGameSystemManager.instance.EnableInput(disableHandle);
			disableHandle = -1;
		}
	}

	/// <summary>
	/// Finds every menu button component under the top container, inactive ones included. It calls
	/// ChangeDisabled with true only for targetButton, then destroys each button component but
	/// keeps its GameObject. Returns the target's GameObject, or null when targetButton is null.
	/// </summary>
	private static GameObject ReplaceActiveMenu(BrisanixActiveMenuButtonBase targetButton)
	{
		BrisanixActiveMenuButtonBase[] componentsInChildren = SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.activeMenuTopContainer.GetComponentsInChildren<BrisanixActiveMenuButtonBase>(true);
		foreach (BrisanixActiveMenuButtonBase brisanixActiveMenuButtonBase in componentsInChildren)
		{
			NGUIBridge.ChangeDisabled(brisanixActiveMenuButtonBase.gameObject, brisanixActiveMenuButtonBase == targetButton);
			UnityEngine.Object.Destroy(brisanixActiveMenuButtonBase);
		}
		return (!(null != targetButton)) ? null : targetButton.gameObject;
	}

	/// <summary>
	/// Shows only the named element and the skip button, waits for a click on the named button with
	/// the given arrow, then hides the named element again.
	/// </summary>
	private IEnumerator WaitClickRoomEditUIButton(string name, TutorialPlayer.ArrowType arrowType)
	{
		tutorialPlayer.SetActiveInEditRoomUI(new List<string>
		{
			name,
			"Break_ButtonSprite"
		}, true);
		UIButton compButton = Utility.FindComponentAll<UIButton>(SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.gameObject, name);
		yield return StartCoroutine(tutorialPlayer.WaitClickButton(compButton, arrowType));
		tutorialPlayer.SetActiveInEditRoomUI(name, false);
	}

	/// <summary>
	/// Aborts if the unit's status changes during the camera move or the center click, so a stale
	/// menu is never opened for it.
	/// </summary>
	private IEnumerator WaitClickActiveMenu<T>(Unit unit, TALDAREN.Logic.LogicUnitStatus unitStatus) where T : BrisanixActiveMenuButtonBase
	{
		LookAtUnit(unit);
		yield return new WaitForSeconds(0.3f);
		if (unit.status != unitStatus)
		{
			yield break;
		}
		yield return StartCoroutine(tutorialPlayer.WaitClickInvisibleCenterButton(TutorialPlayer.ArrowType.Down));
		if (unit.status != unitStatus)
		{
			yield break;
		}
		SingletonMonoBehaviour<GameController>.instance.SetSelected(unit.gameObject);
		BrisanixActiveMenuButtonBase targetButton = null;
		float time = 0f;
		// Polls each frame for up to about one second of accumulated deltaTime. It stops as soon
		// as any menu button appears, even if T is not among them. In that case targetButton is
		// null, ReplaceActiveMenu returns null and no click is awaited.
		while (time < 1f)
		{
			BrisanixActiveMenuButtonBase anyActiveMenuButton = Utility.FindComponentAll<BrisanixActiveMenuButtonBase>(SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.activeMenuTopContainer);
			targetButton = Utility.FindComponentAll<T>(SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.activeMenuTopContainer);
			if (null != anyActiveMenuButton || null != targetButton)
			{
				break;
			}
			yield return null;
			time += Time.deltaTime;
		}
		GameObject button = ReplaceActiveMenu(targetButton);
		if (null != button)
		{
			time = 0f;
			// Waits until no UITweener under the button is enabled, for at most about one second,
			// so the arrow points at the button once it has settled.
			while (time < 1f)
			{
				bool finish = true;
				UITweener[] componentsInChildren = button.gameObject.GetComponentsInChildren<UITweener>();
				foreach (UITweener tween in componentsInChildren)
				{
					if (tween.enabled)
					{
						finish = false;
						break;
					}
				}
				if (finish)
				{
					break;
				}
				yield return null;
				time += Time.deltaTime;
			}
			yield return StartCoroutine(tutorialPlayer.WaitClickButton(button.GetComponent<UIButton>(), TutorialPlayer.ArrowType.Down));
		}
		// The menu is closed whether or not a button was clicked.
		SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close(false);
		yield return null;
	}

	/// <summary>
	/// Aims the camera one unit above the unit's position. Nothing happens if the camera controller
	/// or the unit is missing.
	/// </summary>
	private void LookAtUnit(Unit unit, float angle = 10f)
	{
		BrisanixCameraCtrl brisanixCameraCtrl = UnityEngine.Object.FindObjectOfType<BrisanixCameraCtrl>();
		if (null != brisanixCameraCtrl && null != unit)
		{
			brisanixCameraCtrl.LookAtInterporate(unit.gameObject.transform.position + Vector3.up, angle);
		}
	}

	/// <summary>
	/// Nothing happens if either the camera controller or the floor object is missing.
	/// </summary>
	private void LookAtFloor(UserFloorID floorID, float angle = 15f)
	{
		BrisanixCameraCtrl brisanixCameraCtrl = UnityEngine.Object.FindObjectOfType<BrisanixCameraCtrl>();
		GameObject floorObject = SingletonMonoBehaviour<FloorManager>.instance.GetFloorObject((int)floorID);
		if (null != brisanixCameraCtrl && null != floorObject)
		{
			brisanixCameraCtrl.LookAtInterporate(floorObject.gameObject.transform.position + Vector3.up, angle);
		}
	}

	/// <summary>
	/// Opens the page and polls isOpen once per frame. When asked, the room UI and 3D icons are
	/// hidden before the page opens and shown again after it closes, in reverse order.
	/// </summary>
	private IEnumerator WaitPage(IPageController page, bool isHideRoomEditUI = false)
	{
		if (isHideRoomEditUI)
		{
			SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.gameObject.SetActive(false);
			BrisanixGameSystemManager.instance.Hide3DIcons();
		}
		page.Open();
		while (page.isOpen)
		{
			yield return null;
		}
		if (isHideRoomEditUI)
		{
			BrisanixGameSystemManager.instance.Show3DIcons();
			SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The name goes through UserSetting.FromBase64, and each appearance value defaults to 1 when
	/// it has not been saved. The deck changed here is the one in brisanixDecks at the index for
	/// deck_slot_id.
	/// </summary>
	private void SetPlayerDataFromPlayerPrefs(BrisanixLogicPlayerData playerData)
	{
		string playerName = UserSetting.FromBase64(PlayerPrefs.GetString(CharacterEditController.PLAYER_PREFS_KEY_NAME, string.Empty));
		int gender = PlayerPrefs.GetInt(CharacterEditController.PLAYER_PREFS_KEY_GENDER, 1);
		int faceType = PlayerPrefs.GetInt(CharacterEditController.PLAYER_PREFS_KEY_FACE_TYPE, 1);
		int faceColor = PlayerPrefs.GetInt(CharacterEditController.PLAYER_PREFS_KEY_FACE_COLOR, 1);
		int hairType = PlayerPrefs.GetInt(CharacterEditController.PLAYER_PREFS_KEY_HAIR_TYPE, 1);
		int hairColor = PlayerPrefs.GetInt(CharacterEditController.PLAYER_PREFS_KEY_HAIR_COLOR, 1);
		playerData.name = playerName;
		playerData.figure.sex = gender;
		playerData.figure.face_type = faceType;
		playerData.figure.skin_color = faceColor;
		playerData.figure.hair_type = hairType;
		playerData.figure.hair_color = hairColor;
		LogicPlayerData.TmpBrisanixDecks deck = playerData.brisanixDecks[LogicPlayerData.GetDeckIndex(playerData.deck_slot_id)];
		// The default is the master ID of the deck's current weapon. If no owned weapon has the
		// saved master ID, the loop matches nothing and the deck weapon stays as it is.
		int weaponMasterID = PlayerPrefs.GetInt(PLAYER_PREFS_TUTORIAL_WEAPON_MASTER_ID, playerData.brisanixEquipments.GetMasterID(deck.user_weapon_id));
		foreach (LogicPlayerData.TmpBrisanixEquipments.Weapon weapon in playerData.brisanixEquipments.weapons.Values)
		{
			if (weapon.master_id == weaponMasterID)
			{
				deck.user_weapon_id = weapon.id;
				break;
			}
		}
		deck.gesture_id = PlayerPrefs.GetInt(PLAYER_PREFS_TUTORIAL_GESTURE_ID, deck.gesture_id);
		// Slot 0 of the active skills gets the first owned skill whose master entry has no passive
		// skill and whose job type matches the deck's job type.
		foreach (GameServer.Protocol.PlayersStatus.Response.Skill skill in playerData.skills)
		{
			SkillMaster value = null;
			if (WorkerMasterData.instance.skillMaster.TryGetValue(skill.skill_id, out value) && null == value.passive_skill && value.job_type == playerData.GetJobType(playerData.deck_slot_id))
			{
				deck.active_skill_ids[0] = skill.skill_id;
				break;
			}
		}
	}

	/// <summary>
	/// Returns at once if a user is already registered. When no name has been saved, the character
	/// edit page opens first, with the room UI hidden, before the account is created.
	/// </summary>
	public IEnumerator RequestCreateUser(bool isSkip)
	{
		if (UserSetting.isUserRegister())
		{
			yield break;
		}
		string playerName = UserSetting.FromBase64(PlayerPrefs.GetString(CharacterEditController.PLAYER_PREFS_KEY_NAME, string.Empty));
		bool undoneCharaEdit = string.IsNullOrEmpty(playerName);
		if (undoneCharaEdit)
		{
			yield return StartCoroutine(WaitPage(SingletonMonoBehaviour<CharacterEditController>.instance, true));
		}
		// The skip log is sent only for a skip and only when tutorialUserID is set.
		if (isSkip && !string.IsNullOrEmpty(GameInfoBrisanix.instance.tutorialUserID))
		{
			yield return StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorialSkip(GameInfoBrisanix.instance.currentTutorialState));
		}
		yield return StartCoroutine(SingletonMonoBehaviour<CharacterEditController>.instance.AccountCreate());
	}

	/// <summary>
	/// Turns notifications off as soon as the manager exists. It turns them back on only once
	/// GameInfoBrisanix exists and reports the tutorial is no longer running, so this coroutine
	/// outlives the chapters.
	/// </summary>
	private IEnumerator LocalNotificateSwitch()
	{
		while (null == LocalNotificationManager.instance)
		{
			yield return null;
		}
		LocalNotificationManager.instance.notificateEnabled = false;
		while (null == GameInfoBrisanix.instance || GameInfoBrisanix.instance.isTutorial)
		{
			yield return null;
		}
		LocalNotificationManager.instance.notificateEnabled = true;
	}

	/// <summary>
	/// Fades in only while panel tag 1 is locked, then shows the story page if story setup
	/// succeeded in Start.
	/// </summary>
	public IEnumerator Tutorial_1()
	{
		if (WipeCtrl.instance.CheckPanelTagLocked(1))
		{
			WipeCtrl.instance.FadeIn(BrisanixSceneChangeManager.defaultFadeSpeed);
		}
		if (isSuccessStorySetup)
		{
			yield return StartCoroutine(WaitPage(SingletonMonoBehaviour<StoryController>.instance));
		}
	}

	public IEnumerator Tutorial_2()
	{
		if (WipeCtrl.instance.CheckPanelTagLocked(1))
		{
			WipeCtrl.instance.FadeIn(BrisanixSceneChangeManager.defaultFadeSpeed);
		}
		tutorialPlayer.SetTalkerParam(1, LocalizeManager.Get("Tutorial1_Name_001"));
		tutorialPlayer.SetTalkerParam(2, LocalizeManager.Get("Tutorial1_Name_003"), false);
		// The talk window fades out instantly for the first line. After a one-second pause it
		// fades in over two seconds, and the two-second wait below matches that fade.
		tutorialPlayer.TalkFadeOut(0f);
		yield return StartCoroutine(tutorialPlayer.PlayTalk(new List<TalkWindowPlayer.Talk>
		{
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NONE, LocalizeManager.Get("NTutorial1_02_001"), TutorialPlayer.Action.None, 0, TutorialPlayer.TALK_WAIT_SEC)
		}));
		yield return new WaitForSeconds(1f);
		tutorialPlayer.TalkFadeIn(2f);
		yield return new WaitForSeconds(2f);
		yield return StartCoroutine(tutorialPlayer.PlayTalk(new List<TalkWindowPlayer.Talk>
		{
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_02_002"), TutorialPlayer.Action.Appear, 0, TutorialPlayer.TALK_WAIT_SEC),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_02_003")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_02_004"))
		}));
		// Starts a two-second fade-out but returns after 0.5 seconds, so the next chapter begins
		// while the fade is still running.
		if (!WipeCtrl.instance.CheckPanelTagLocked(1))
		{
			WipeCtrl.instance.FadeOut(2f);
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// After the character edit page closes, the saved choices are reapplied to the player data and
	/// the icon and name are refreshed. The overlay in Start ran before these choices existed.
	/// </summary>
	public IEnumerator Tutorial_3()
	{
		yield return StartCoroutine(WaitPage(SingletonMonoBehaviour<CharacterEditController>.instance, true));
		if (WipeCtrl.instance.CheckPanelTagLocked(1))
		{
			WipeCtrl.instance.FadeIn(BrisanixSceneChangeManager.defaultFadeSpeed);
			yield return new WaitForSeconds(0.5f);
		}
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		SetPlayerDataFromPlayerPrefs(playerData);
		SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefreshPlayerIcon(playerData);
		SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefreshPlayerName(playerData);
	}

	public IEnumerator Tutorial_4()
	{
		if (WipeCtrl.instance.CheckPanelTagLocked(1))
		{
			WipeCtrl.instance.FadeIn(BrisanixSceneChangeManager.defaultFadeSpeed);
		}
		tutorialPlayer.SetTalkerParam(1, LocalizeManager.Get("Tutorial1_Name_001"));
		tutorialPlayer.SetTalkerParam(2, LocalizeManager.Get("Tutorial1_Name_003"), false);
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		// The player's name is passed into the first line's localized text.
		yield return StartCoroutine(tutorialPlayer.PlayTalk(new List<TalkWindowPlayer.Talk>
		{
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_04_001", playerData.name), TutorialPlayer.Action.Appear, 0, TutorialPlayer.TALK_WAIT_SEC)
		}));
		// Talker 1 is switched for the remaining lines.
		tutorialPlayer.SetTalkerParam(1, LocalizeManager.Get("Tutorial1_Name_002"));
		yield return StartCoroutine(tutorialPlayer.PlayTalk(new List<TalkWindowPlayer.Talk>
		{
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_04_002")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_04_003")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, string.Empty, TutorialPlayer.Action.Unique1),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.KNIGHT_NONE, LocalizeManager.Get("NTutorial1_04_004"), TutorialPlayer.Action.None, 2086),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_ANGRY, string.Empty),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.KNIGHT_NORMAL, LocalizeManager.Get("NTutorial1_04_005"), TutorialPlayer.Action.Unique1, 0, TutorialPlayer.TALK_WAIT_SEC),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.KNIGHT_NORMAL, LocalizeManager.Get("NTutorial1_04_006")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.KNIGHT_NORMAL, string.Empty, TutorialPlayer.Action.Unique3),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_ANGRY, LocalizeManager.Get("NTutorial1_04_007"), TutorialPlayer.Action.Unique1),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_04_007_2")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_04_008")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_ANGRY, LocalizeManager.Get("NTutorial1_04_008_2")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_04_009")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_04_010")),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, string.Empty, TutorialPlayer.Action.Disappear)
		}));
	}

	/// <summary>
	/// Shows the exp bar and skip button, waits for a click on PlayerBg, then hides the exp bar. It
	/// then waits for the MyPage and deck pages in turn and ends on a click of AttackButton.
	/// </summary>
	public IEnumerator Tutorial_4_MyPage()
	{
		if (WipeCtrl.instance.CheckPanelTagLocked(1))
		{
			WipeCtrl.instance.FadeIn(BrisanixSceneChangeManager.defaultFadeSpeed);
		}
		tutorialPlayer.SetTalkerParam(1, LocalizeManager.Get("Tutorial1_Name_002"));
		tutorialPlayer.SetTalkerParam(2, LocalizeManager.Get("Tutorial1_Name_004"), false);
		tutorialPlayer.SetActiveInEditRoomUI(new List<string>
		{
			"PlayerExpBar",
			"Break_ButtonSprite"
		}, true);
		yield return StartCoroutine(WaitClickRoomEditUIButton("PlayerBg", TutorialPlayer.ArrowType.Center));
		tutorialPlayer.SetActiveInEditRoomUI(new List<string>
		{
			"PlayerExpBar"
		}, false);
		yield return StartCoroutine(WaitPage(SingletonMonoBehaviour<MyPageController>.instance, true));
		yield return StartCoroutine(WaitPage(SingletonMonoBehaviour<MyPageDeckController>.instance, true));
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(tutorialPlayer.PlayTalk(new List<TalkWindowPlayer.Talk>
		{
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_04_026"), TutorialPlayer.Action.Appear),
			TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, string.Empty, TutorialPlayer.Action.Disappear)
		}));
		yield return StartCoroutine(WaitClickRoomEditUIButton("AttackButton", TutorialPlayer.ArrowType.DownLeft));
	}

	/// <summary>
	/// Waits for the tutorial battle coroutine, then until a scene load begins. Without a
	/// GoBattleButton on this object it returns at once.
	/// </summary>
	public IEnumerator Tutorial_5()
	{
		GoBattleButton goBattleButton = base.gameObject.GetComponent<GoBattleButton>();
		if (null != goBattleButton)
		{
			yield return StartCoroutine(goBattleButton.GoTutorialAttackBattle());
			while (!SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.isLoadingLevel)
			{
				yield return null;
			}
		}
	}
}
