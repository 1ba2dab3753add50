/*
 * Runs the options page. Open finds the tab containers, toggles, labels and buttons under
 * pageContainer and fills them from the current sound, camera and language state. It also
 * subscribes to the social-login label events, which CloseCommon removes again. ClickButton sends
 * every UI click to a case chosen by the button's name; each case either switches which content
 * container is active or starts a coroutine that shows a dialog through DialogManager. Mute and
 * camera perspective are stored in PlayerPrefs and read back by the static Load. Other flows send
 * server requests (notification settings, migration code, platform registration, story clear list)
 * and update the UI in their callbacks.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using Brisanix;
using Worker;

using Prime31;


/// <summary>
/// オプションページのコントローラ
/// </summary>
public class OptionMenuController : PageControllerBase<OptionMenuController>
{
	#region Const

	private const string SUPPORT_URL_KEY_US = "English";
	private const string SUPPORT_URL_KEY_JP = "Japanese";

	#endregion


	#region private Param

	/// <summary>
	/// Holds the content containers keyed by GameObject name and is rebuilt on every Open. Only
	/// containers that were actually found are present, so tab switching loops over Values and
	/// activates just the one whose name matches.
	/// </summary>
	private Dictionary<string ,GameObject> pageContainers = new Dictionary<string,GameObject>();

	//ラベル
	private UILabel languageLabel;

	//トグル
	private UIToggle bgmToggle;
	private UIToggle voiceSEToggle;

	//ボタン
	private UIButtonsAsTab topTab = new UIButtonsAsTab();
	private UIButton backButton;

	//カメラ視点モード
	private UILabel perspectiveModeLabel;
	/// <summary>
	/// Set only by ToggleBgm and ToggleVoiceSE and cleared on Open. CloseCommon reads it to decide
	/// whether to call PlayerPrefs.Save.
	/// </summary>
	private bool isChangePrefs = false;

	//遷移先の言語を保持する
	private String selectedLanguage = String.Empty;

	#endregion

	#region PlayerPrefs

	/// <summary>
	/// Mute keys store 1 for muted and 0 for audible; Load reads them with a default of 0, so a
	/// missing key means sound on.
	/// </summary>
	private static string PLAYER_PREFS_KEY_BGM_MUTE = "Option_bgm_mute";
	private static string PLAYER_PREFS_KEY_SE_MUTE = "Option_se_mute";
	/// <summary>
	/// カメラの視点
	/// </summary>
	private static string PLAYER_PREFS_KEY_CAMERA_PERSPECTIVE = "Option_camera_perspective";

	/// <summary>
	/// プロファイルの読み込み
	/// </summary>
	public static void Load()
	{
		// Mute state is applied only when all three sound managers exist; if any is null, no mute
		// flag changes at all. The single SE key drives both the se and voice channels.
		if (BrisanixSoundManager.bgm != null
		    && BrisanixSoundManager.se != null
		    && BrisanixSoundManager.voice != null)
		{
			BrisanixSoundManager.bgm.mute = 
				(PlayerPrefs.GetInt(PLAYER_PREFS_KEY_BGM_MUTE, 0) == 1) ? true : false;
			BrisanixSoundManager.se.mute = 
                BrisanixSoundManager.voice.mute = 
				(PlayerPrefs.GetInt(PLAYER_PREFS_KEY_SE_MUTE, 0) == 1) ? true : false;
		}

		if (GameInfoBrisanix.instance != null)
		{
			// The default here is 1, so a player with no stored value gets perspectiveMode true.
			GameInfoBrisanix.instance.perspectiveMode = (PlayerPrefs.GetInt(PLAYER_PREFS_KEY_CAMERA_PERSPECTIVE, 1) == 1) ? true : false;
		}
	}

	#endregion

	#region Call Back Process
        /// <summary>
        /// 言語切替
        /// </summary>
	public void OnLanguageChange()
	{

		// Language names that are not keys in languageMasterLkey are ignored silently and no
		// dialog opens.
		if (Worker.WorkerMasterData.instance.languageMasterLkey.ContainsKey(selectedLanguage))
		{
			StartCoroutine(LanguageChangeConfirmDialog());
		}
    }
	#endregion

	#region コルーチン

	/// <summary>
	/// 言語切替確認ダイアログオープン
	/// </summary>
	public IEnumerator LanguageChangeConfirmDialog()
	{
        BrisanixYesNoDialogS dialog = new BrisanixYesNoDialogS(TALDAREN.LocalizeManager.Get("Language_Change__001_001"), TALDAREN.LocalizeManager.Get("Language_Change__001_002"));
        bool isOk = false;

        // The callback sets isOk only when the pressed button is named "OKButton"; closing the
        // dialog any other way leaves it false.
        yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<DialogManager>.instance.Exec(
            dialog,
            true,
            delegate(string buttonName) { isOk = buttonName == "OKButton"; }));

        // On confirm, the language is applied and the title scene is loaded; yield break skips the
        // label restore below, because this page is being left.
        if (isOk)
        {
			//言語適応
			TALDAREN.LocalizeManager.language = selectedLanguage;
            //タイトルへ
            SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
            yield break;
        }
        //変化しませんでした
        if (languageLabel != null)
        {
            // On cancel, the label is redrawn from the language that is still active, undoing any
            // display of the rejected choice.
            languageLabel.text = TALDAREN.LocalizeManager.Get(
                Worker.WorkerMasterData.instance.languageMasterLkey[TALDAREN.LocalizeManager.language].option_text_key);
        }
    }

	#endregion

	#region publicmc method

	/// <summary>
	/// Shows the load spinner for the whole story-history fetch and page build.
	/// </summary>
	public IEnumerator OnClickStoryHistory()
	{
		yield return StartCoroutine(
			BetweenLoadSpinner(
				OpenStoryHistoryPage()));
	}

	/// <summary>
	/// Prepares the story with the given ID. On failure it shows a connection-error dialog without
	/// waiting for it and stops. On success it sets a finish callback first, then hides this page
	/// and opens the story.
	/// </summary>
	public IEnumerator OnClickStory(uint storyID)
	{
		yield return StartCoroutine(
			SingletonMonoBehaviour<StoryController>.instance.SetupCoroutine(
				storyID, true,
				delegate(bool isSuccess)
				{
					if (!isSuccess)
					{
						BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(
							TALDAREN.LocalizeManager.Get("ConnectionError_TITLE"),
							TALDAREN.LocalizeManager.Get("ConnectionError_MESSAGE"),
							null);

						StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(
							dialog,
							false,
							delegate(string btn) { }));
						return;
					}

					// When the story ends, the options page is shown again and the BGM_Basic cue
					// is restarted with a fade-out of other BGM, unless it is already playing.
					SingletonMonoBehaviour<StoryController>.instance.finishEventCallback = delegate()
					{
						pageContainer.SetActive(true);

						if (BrisanixSoundManager.bgm.IsPlayingCueID(BGM.BG02_Basic) == false)
						{
							BrisanixSoundManager.bgm.FadeoutAll();
							BrisanixSoundManager.bgm.Play(BGM.BG02_Basic);
						}
					};

					pageContainer.SetActive(false);
					SingletonMonoBehaviour<StoryController>.instance.Open();
				}));
	}

    /// <summary>
    /// オプション：BGM切り替え
    /// </summary>
    public void ToggleBgm()
	{
		if (bgmToggle != null)
		{
			// A toggle value of true means sound on, so mute is its inverse. The stored int is 0
			// when on and 1 when muted, matching what Load expects.
			BrisanixSoundManager.bgm.mute = !bgmToggle.value;
			PlayerPrefs.SetInt(
				PLAYER_PREFS_KEY_BGM_MUTE,
				((bgmToggle.value) ? 0 : 1));

			isChangePrefs = true;
		}
	}

	/// <summary>
	/// オプション：SE＆ボイス切り替え
	/// </summary>
	public void ToggleVoiceSE()
	{
		if (voiceSEToggle != null)
		{
			// One toggle drives both the SE and voice channels, and its state is stored under the
			// SE key only.
			BrisanixSoundManager.se.mute =
				BrisanixSoundManager.voice.mute = !voiceSEToggle.value;
			
			PlayerPrefs.SetInt(
				PLAYER_PREFS_KEY_SE_MUTE,
				((voiceSEToggle.value) ? 0 : 1));

			isChangePrefs = true;
		}
	}

	/// <summary>
	/// 問題報告画面
	/// </summary>
	/// <returns>The open report issue dialog.</returns>
	private IEnumerator WaitOpenReportIssueDialog()
	{
        BrisanixPageAlertDialog dialog = CreateReportIssueDialog();

        yield return StartCoroutine(
			SingletonMonoBehaviour<DialogManager>.instance.Exec(
				dialog,
				true,
				delegate(string buttonName) {  }));
	}

	/// <summary>
	/// Static, so it can be called from outside this page. It builds a two-page alert dialog in
	/// which only the second page carries an action, cbSupport. That action assembles a support
	/// message from device and user data and opens it as a URL.
	/// </summary>
	static public BrisanixPageAlertDialog CreateReportIssueDialog()
	{
		System.Action cbSupport = new System.Action(

		() =>
		{
			// タイムゾーンを取得する
			string timezone = "";
			// If any time-zone call throws, the exception is swallowed and timezone stays empty,
			// so the support URL still opens.
			try
			{
				//現在日時
				System.DateTime nowDatetime = System.DateTime.Now;
				//現在のタイムゾーン
				System.TimeZone zoneInfo = System.TimeZone.CurrentTimeZone;
				//現在のUTC差
				System.TimeSpan currentUtcOffset = zoneInfo.GetUtcOffset(nowDatetime);
				//サマータイム判定
				bool isSummerTime = zoneInfo.IsDaylightSavingTime(nowDatetime);

				// Removes the daylight-saving delta so the displayed offset is the standard one.
				// For example, a current offset of 02:00:00 with a one-hour delta becomes "UTC
				// 01:00:00" followed by DaylightName.
				if (isSummerTime == true)
				{
					//サマータイムだったらサマー時間解除
					currentUtcOffset = currentUtcOffset - zoneInfo.GetDaylightChanges(nowDatetime.Year).Delta;
				}

				//サマータイム時はサマータイムの名称を設定する
				string daylightZone = (isSummerTime == true) ? zoneInfo.DaylightName : zoneInfo.StandardName;

				//表示用
				timezone = "UTC " + currentUtcOffset.ToString() + " " + daylightZone;
			}
			catch (System.Exception)
			{
			}


			//ユーザー情報
			ArrayList arList = new ArrayList(){
				BuildInfomation.applicationVersion,
				TALDAREN.UserSetting.userID,
				SystemInfo.deviceModel,
				SystemInfo.operatingSystem,
				TALDAREN.UserSetting.userName,
				timezone,
			};
			string subject = TALDAREN.LocalizeManager.Get("URL_002");

			// The body text is formatted from URL_003 with the list values in this order: app
			// version, user ID, device model, OS, user name, time zone.
			string body = TALDAREN.LocalizeManager.Get("URL_003", arList);

			//件名本文URLエンコード前
			subject = UnityEngine.WWW.EscapeURL(subject).Replace("+", "%20");
			// Like the subject, the body is escaped with EscapeURL, which encodes spaces as '+'.
			// Those are replaced with %20 so spaces survive inside the URL that is opened.
			body = UnityEngine.WWW.EscapeURL(body).Replace("+", "%20");
			//件名本文URLエンコード後

			//URL_001には「{0}」に件名、「{1}」に本文を入れて使用してください。
			Application.OpenURL(TALDAREN.LocalizeManager.Get("URL_001",
				new ArrayList(){subject, body}));

		});		
		
        string title = TALDAREN.LocalizeManager.Get("support__001_001");
        string message = TALDAREN.LocalizeManager.Get("support__001_009");

        // The first page has a null callback; only the second page runs cbSupport.
        BrisanixPageAlertDialog.PageInfo[] pages = new BrisanixPageAlertDialog.PageInfo[]
		{
			new BrisanixPageAlertDialog.PageInfo(TALDAREN.LocalizeManager.Get("support__001_006"), 
				TALDAREN.LocalizeManager.Get("support__001_007"), null),
            new BrisanixPageAlertDialog.PageInfo(TALDAREN.LocalizeManager.Get("support__001_008"),
				TALDAREN.LocalizeManager.Get("support__001_009"),
				cbSupport)
		};

		return new BrisanixPageAlertDialog(title, message, pages);
	}

	/// <summary>
	/// クレジットダイアログオープン
	/// </summary>
	/// <returns>The open credit dialog.</returns>
	private IEnumerator WaitOpenCreditDialog()
	{
		BrisanixCreditDialog dialog = new BrisanixCreditDialog();

		yield return StartCoroutine(
			SingletonMonoBehaviour<DialogManager>.instance.Exec(
				dialog,
				true,
				delegate(string buttonName) {  }));
	}

	#endregion
	#region ページ操作

	/// <summary>
	/// ページが開かれたとき
	/// </summary>
	public override void Open()
	{
		base.Open();
        
        // Each opening starts with no pending preference changes, so only toggles changed during
        // this visit trigger a save on close.
        isChangePrefs = false;

		perspectiveModeLabel = Utility.FindComponentAll<UILabel>(pageContainer, "CameraLabel");
		if (perspectiveModeLabel != null)
		{
			perspectiveModeLabel.text = TALDAREN.LocalizeManager.Get(
				GameInfoBrisanix.instance.perspectiveMode ? "OptionMenu_001_019" : "OptionMenu_001_020");
		}

		//コンテナのリスト(オープン初期状態はインターロックを開く)
		string[] containerNames = 
		{
			"OptionGameConfigContainer",
			"OptionStoryContainer",
			"OptionInterlockContainer",
			"OptionInformationContainer",
			"OptionHelpContainer",
		};
		// Cleared first because Add throws on a duplicate key when the page is opened again.
		pageContainers.Clear();

		foreach (string name in containerNames)
		{
			GameObject container = Utility.FindChild(pageContainer, name);
			if (container != null)
			{
				pageContainers.Add(name, container);
			}
		}

		foreach (GameObject container in pageContainers.Values)
		{
			// Starts with only the interlock container visible; in ClickButton, the ButtonSprite2
			// case is the one that shows this same container.
			container.SetActive(container.name == "OptionInterlockContainer");
		}

		
		topTab.Setup( 
			new List<UIButton>()
				{
					Utility.FindComponentAll<UIButton>( pageContainer, "ButtonSprite1"),
					Utility.FindComponentAll<UIButton>( pageContainer, "ButtonSprite2"),
					Utility.FindComponentAll<UIButton>( pageContainer, "ButtonSprite3"),
				}
			,null);


		// Selects a tab by index within the button list passed to Setup just above.
		topTab.SelectTab(1);

		//戻るボタン
		backButton = Utility.FindComponentAll<UIButton>(pageContainer, "BackButton");
		if(backButton != null){
			// The back button stays hidden until the story-history sub-page is opened from
			// ClickButton.
			backButton.gameObject.SetActive(false);
		}

		//言語表示ラベル - 設定値に対する言語表示
		languageLabel = Utility.FindComponentAll<UILabel>(pageContainer, "LanguageLabel");
		if (languageLabel != null)
		{


			// The current language is looked up in the language master to pick which text key to
			// show.
			languageLabel.text = TALDAREN.LocalizeManager.Get(Worker.WorkerMasterData.instance.languageMasterLkey[TALDAREN.LocalizeManager.language].option_text_key);
		}

		//トグル
		bgmToggle = Utility.FindComponentAll<UIToggle>(pageContainer, "BGM_Checkbox");
		if (bgmToggle != null)
		{
			bgmToggle.value = !BrisanixSoundManager.bgm.mute;
			// EventDelegate.Set replaces any existing onChange handlers, so opening the page again
			// does not stack duplicate calls.
			EventDelegate.Set(bgmToggle.onChange, SingletonMonoBehaviour<OptionMenuController>.instance.ToggleBgm);
		}

		voiceSEToggle = Utility.FindComponentAll<UIToggle>(pageContainer, "VoiceSE_Checkbox");
		if (voiceSEToggle != null)
		{
			// Shows on only when neither SE nor voice is muted; if just one is muted, the toggle
			// appears off.
			voiceSEToggle.value = !(BrisanixSoundManager.se.mute || BrisanixSoundManager.voice.mute);
			EventDelegate.Set(voiceSEToggle.onChange, SingletonMonoBehaviour<OptionMenuController>.instance.ToggleVoiceSE);
		}


		//ページの種類によって項目ボタンの画像名を差し替える
		UILabel platformConfigHeaderLabel = Utility.FindComponentAll<UILabel>(pageContainer, "PlatformConfigHeaderLabel");
		if(platformConfigHeaderLabel != null){
			platformConfigHeaderLabel.text = TALDAREN.LocalizeManager.Get("AND_OptionMenu_004_007");
		}
		
		NGUIBridge.ChangeSprite(
			pageContainer,
			"GoogleSprite",
			"social_03"); //☆注意☆Googleはsocial_03ですよ

		// Each event is subscribed here and removed in CloseCommon. Each handler is also called
		// once right away so the label is correct before any login change arrives.
		SocialNetworkSystemnsManager.instance.TwitterLabelUpdate += TwitterLabelUpdate;
		TwitterLabelUpdate();
		
		SocialNetworkSystemnsManager.instance.FacebookLabelUpdate += FacebookLabelUpdate;
        FacebookLabelUpdate();

		SocialNetworkSystemnsManager.instance.GooglePlayLabelUpdate += PlatformLabelUpdate;
		PlatformLabelUpdate();
	}

	/// <summary>
	/// ページが閉じられたとき
	/// </summary>
	protected override void CloseCommon()
	{
        SocialNetworkSystemnsManager.instance.FacebookLabelUpdate -= FacebookLabelUpdate;
        SocialNetworkSystemnsManager.instance.TwitterLabelUpdate -= TwitterLabelUpdate;
        SocialNetworkSystemnsManager.instance.GooglePlayLabelUpdate -= PlatformLabelUpdate;		

		// Writes PlayerPrefs to disk only if a sound toggle changed while the page was open.
		if (isChangePrefs)
		{
			PlayerPrefs.Save();
		}

		base.CloseCommon();
	}
	

	/// <summary>
	/// ページ戻るコマンドが実行された
	/// androidの戻るボタンによる呼び出し
	/// </summary>
	public override void Undo()
	{
		//サブページを開いている場合は前に戻る
		if (backButton != null
		    && backButton.gameObject.activeInHierarchy)
		{
			// While the back button is visible, a sub-page is open, so its onClick handler (set in
			// the "ButtonSprite" case) returns to the ButtonSprite1 tab instead of closing the
			// page.
			EventDelegate.Execute(backButton.onClick);
			return;
		}

		base.Undo();
	}

	/// <summary>
	/// ボタンがクリックされたとき
	/// </summary>
	/// <param name="uiButton">クリックされたボタン</param>
	public override void ClickButton(UIButton uiButton)
	{
		// Every click first goes through tab selection and then hides the back button; cases that
		// need the back button turn it on again below.
		topTab.SelectTab(uiButton);

		//戻るボタン
		if (backButton != null 
		   && backButton.gameObject.activeSelf) {
			backButton.gameObject.SetActive (false);
		}

		switch (uiButton.name)
		{
			case "CloseButton":
				Close();
				break;
			// Opens the story-history sub-page. The back button is shown and wired to simulate a
			// ButtonSprite1 click and then hide itself.
			case "ButtonSprite": //ページ戻り
				if (backButton != null)
				{
					backButton.gameObject.SetActive(true);
					EventDelegate.Set (
						backButton.onClick,
						delegate{
						ClickButton( Utility.FindComponentAll<UIButton>(
							pageContainer, "ButtonSprite1") );

						backButton.gameObject.SetActive(false);
					});
				}

				StartCoroutine(OnClickStoryHistory());

				break;
			case "ButtonSprite1":
				// Shows only the game-config container; the next two cases follow the same pattern
				// for interlock and information.
				foreach (GameObject container in pageContainers.Values)
				{
					container.SetActive(container.name == "OptionGameConfigContainer");
				}
				break;
			case "ButtonSprite2":
				foreach (GameObject container in pageContainers.Values)
				{
					container.SetActive(container.name == "OptionInterlockContainer");
				}
				break;
			case "ButtonSprite3":
				foreach (GameObject container in pageContainers.Values)
				{
					container.SetActive(container.name == "OptionInformationContainer");
				}
				break;

                //プライバシーポリシー
			case "InfoButtonSpritePrivacy":
				string privacyUrl = TALDAREN.LocalizeManager.Get("URL_Privacy");
				// The URL is opened only when the localized string is non-empty.
				if(!string.IsNullOrEmpty(privacyUrl))
				{
					Application.OpenURL(privacyUrl);
				}
				break;

                //利用規約
			case "InfoButtonSpriteToS":
				BrisanixScrollDialogNext dialog = new BrisanixScrollDialogNext(
					TALDAREN.LocalizeManager.Get("PrivacyPolicy_001_007"),
					39,	// the last page of the agreement, as in TitleManager_OV.AgreePageMax
					"PrivacyPolicy_001_0",
					8,
					false);

				StartCoroutine(SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(
					dialog,
					false,
					delegate(string btn){ }));
				break;
			case "InfoButtonSpriteReport":
				StartCoroutine(WaitOpenReportIssueDialog());
				break;
			case "InfoButtonSpriteAbout":
				StartCoroutine(WaitOpenCreditDialog());
				break;
			case "InfoButtonSpriteFBCommunity":
				Application.OpenURL(TALDAREN.LocalizeManager.Get("URL_006"));
				break;
			case "InfoButtonSpritePicBook":
				// The options page is closed before the forge manager takes over.
				Close();
				SingletonMonoBehaviour<BrisanixForgeManager>.instance.OnPicBookButtonClicked();
				break;
			case "InfoButtonSpriteGem":
				break;
			case "InfoButtonSpriteAnnounce":
				// Looks for the announce controller among the children of the edit-room scene
				// manager's GameObject.
				var ControllerAnnounce = SingletonMonoBehaviour<EditRoomSceneManager>.instance.gameObject.GetComponentInChildren<BrisanixAnnounceController>();
				ControllerAnnounce.ReOpenAnnounce();
				break;
			case "InfoButtonSpriteFAQ":
				SingletonMonoBehaviour<OptionInformationFAQController>.instance.Open();
				break;
			case "FacebookButtonSprite":
				SocialNetworkSystemnsManager.instance.FacebookLoginorLogout();
				break;
			case "TwitterButtonSprite":
				SocialNetworkSystemnsManager.instance.TwitterLoginorLogout();
				break;
			case "GooglePlayButtonSprite":
				StartCoroutine(CheckPlatformLogin());
				break;

			case "DeviceButtonSprite":
			{
				BrisanixConfirmDialogS deviceDialog = new BrisanixConfirmDialogS(
						TALDAREN.LocalizeManager.Get("OptionMenu_006_001"),
						TALDAREN.LocalizeManager.Get("OptionMenu_006_002"),
						null);

				// The OK button's label is replaced, and only an OKButton press starts
				// DeviceChangeOver.
				NGUIBridge.ChangeLabelInChildren(deviceDialog.dialogGameObject, "OKButton", TALDAREN.LocalizeManager.Get("OptionMenu_006_003"));

				StartCoroutine(SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(
						deviceDialog,
						false,
						delegate(string btn)
						{
							if (btn == "OKButton")
							{
							    StartCoroutine( DeviceChangeOver() );
							}
						}));
			}
			break;
			//言語切替
			case "LanguageButton":

                BrisanixOptionLanguageListDialog languageDialog = new BrisanixOptionLanguageListDialog() ;
                StartCoroutine(SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(
                    languageDialog,
                    false,
                    delegate(string btn)
                    {
					// The language list dialog reports the chosen language as the button name.
					// Close and back names are excluded, and a choice equal to the current
					// language does nothing.
					if (btn != "CloseButton" && btn != ".DialogManager.DeviceBackButtonName")
					{
						//キャンセル及び別ウインドウでない
						selectedLanguage = btn;
					if (selectedLanguage !=TALDAREN.LocalizeManager.language)
						{
							OnLanguageChange();
						}						
					}

                    }));
                break;

			case "PopUpSetButton":

				BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
				PopUpSetMenuDialog settingDialog = new PopUpSetMenuDialog(playerData.localNotificationSettings);
				// Snapshots the settings before the dialog opens so they can be compared after it
				// closes.
				var prevSettings = settingDialog.GetSettings();
				StartCoroutine(SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(
						settingDialog,
						false,
						delegate(string buttonName)
						{
							// Only closing the dialog leads to a server update, and only when the
							// settings compare unequal. The spinner stops on every response; on an
							// error, playerData and the scheduled notifications are left
							// unchanged.
							if (buttonName == "CloseButton" || buttonName == ".DialogManager.DeviceBackButtonName")
							{
								var changedSettings = settingDialog.GetSettings();
								if (prevSettings != changedSettings)
								{
									BrisanixGameSystemManager.instance.StartLoadSpinner(true);
									var request = new UserPushNotificationsSetting.Request();
									request.settings = changedSettings.ToArray();
									BrisanixServiceManager.service.gsConnection.UserPushNotificationsSetting(
										request, delegate(UserPushNotificationsSetting.Response response, AsyncRequestError err)
										{
											BrisanixGameSystemManager.instance.StopLoadSpinner();

											if (err != AsyncRequestError.None)
											{
												return;
											}
											
											// Turns the snapshot into a LocalNotificationSettings
											// object so its fields can be compared one by one with
											// the new ones.
											var prevLocalNotificationSettings = new BrisanixLogicPlayerData.LocalNotificationSettings();
											prevLocalNotificationSettings.Setup(prevSettings.ToArray());
											
											// playerData is updated only after the server accepted
											// the change.
											playerData.localNotificationSettings.Setup(changedSettings.ToArray());

											var changedLocalNotificationSettings = playerData.localNotificationSettings;
											ResetLocalNotifications(prevLocalNotificationSettings, changedLocalNotificationSettings);
										});
								}
							}
						}));
				break;

			case "CameraButton":

				// The callback runs for whichever button closes the dialog. It stores the result,
				// saves it as 1 or 0 in PlayerPrefs and relabels the camera mode.
				OptionCameraSettingDialog cameraDialog = new OptionCameraSettingDialog(GameInfoBrisanix.instance.perspectiveMode);

				StartCoroutine(SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(
						cameraDialog,
						false,
						delegate(string btn)
						{
							GameInfoBrisanix.instance.perspectiveMode = cameraDialog.GetResult();
							PlayerPrefs.SetInt(PLAYER_PREFS_KEY_CAMERA_PERSPECTIVE, (GameInfoBrisanix.instance.perspectiveMode ? 1 : 0));
							if (perspectiveModeLabel != null)
							{
								perspectiveModeLabel.text = TALDAREN.LocalizeManager.Get(
									GameInfoBrisanix.instance.perspectiveMode ? "OptionMenu_001_019" : "OptionMenu_001_020");
							}
						}));
				break;

			default:
                // Any button name without a case only logs an error.
                Debug.LogError(uiButton.name+"の名前のコマンドは未定義です。");
				break;
		}
	}

	/// <summary>
	/// ローカル通知を開き直したときの処理
	/// </summary>
	/// <param name="prev"></param>
	/// <param name="changed"></param>
	private void ResetLocalNotifications( BrisanixLogicPlayerData.LocalNotificationSettings prev, BrisanixLogicPlayerData.LocalNotificationSettings changed )
	{
		// For each notification category whose flag changed, this schedules or cancels the
		// matching notifications. Units under construction or upgrading are rescheduled with their
		// remaining time measured from Clock.
		if( prev.buildAndUpgradeCompleted != changed.buildAndUpgradeCompleted )
		{
			foreach( LogicUnit unit in LogicDataBase.instance.GetAllUnit() )
			{
				if( unit.status == LogicUnitStatus.UnderConstruction )
				{
					if(changed.buildAndUpgradeCompleted)
					{
						LocalNotificationEventProcess.instance.NotificateBuildCompleted( unit, (double)unit.GetRemainTime( Clock.instance.GetTime() ) );
					}
					else
					{
						//キャンセルプッシュ
						LocalNotificationEventProcess.instance.NotificateBuildOrUpgradeCompletedCancel( unit );
					}
				}
				else if( unit.status == LogicUnitStatus.Upgrading )
				{
					if(changed.buildAndUpgradeCompleted)
					{
						LocalNotificationEventProcess.instance.NotificateUpgradeCompleted( unit, (double)unit.GetRemainTime( Clock.instance.GetTime() ) );
					}
					else
					{
						//キャンセルプッシュ
						LocalNotificationEventProcess.instance.NotificateBuildOrUpgradeCompletedCancel( unit );
					}

				}
			}
		}

		if( prev.forgingCompleted != changed.forgingCompleted )
		{
			foreach( LogicUnit unit in LogicDataBase.instance.GetAllUnit() )
			{
				// Only ADVANCEMISSION_PLACE units that are BrisanixLogicUForge instances in the
				// Forging state are affected.
				if( unit.buildingType == (int)BuildingTypes.ADVANCEMISSION_PLACE )
				{
					BrisanixLogicUForge unitForge = unit as BrisanixLogicUForge;
					if( unitForge != null && unitForge.state == BrisanixLogicUForge.State.Forging )
					{
						if(changed.forgingCompleted)
						{
							LocalNotificationEventProcess.instance.NotificateAlchemyCompleted( unit );
						}
						else
						{
							//キャンセルプッシュ
							LocalNotificationEventProcess.instance.NotificateAlchemyCompletedCancel( unit );
						}
					}
				}
			}
		}

		if( prev.enhancersResearch != changed.enhancersResearch )
		{
			foreach( LogicUnit unit in LogicDataBase.instance.GetAllUnit() )
			{
				// Only labs with a current research entry are affected; the research ID is used
				// both to schedule and to cancel.
				if( unit.buildingType == (int)BuildingTypes.Labo )
				{
					LogicULabo unitLabo = unit as LogicULabo;
					if( unitLabo != null && unitLabo.currentReseachDesc != null )
					{
						if(changed.enhancersResearch)
						{
							LocalNotificationEventProcess.instance.NotificateEnhancersResearch( unit, unitLabo.currentReseachDesc.id, (double)unit.GetResearchLeftTime() );
						}
						else
						{
							//キャンセルプッシュ
							LocalNotificationEventProcess.instance.NotificateEnhancersResearchCancel( unitLabo.currentReseachDesc.id );
						}
					}
				}
			}
		}

		// These last three categories are global, so they are scheduled or cancelled once without
		// looking at units.
		if( prev.longTimeLeaving != changed.longTimeLeaving )
		{
			if(changed.longTimeLeaving)
			{
				LocalNotificationEventProcess.instance.NotificateLongTimeLeaving();
			}
			else
			{
				//キャンセルプッシュ
				LocalNotificationEventProcess.instance.NotificateLongTimeLeavingCancel();
			}
		}
		
		if( prev.shiledExpire != changed.shiledExpire )
		{
			if(changed.shiledExpire)
			{
				LocalNotificationEventProcess.instance.NotificateShiledExpire();
			}
			else
			{
				//キャンセルプッシュ
				LocalNotificationEventProcess.instance.NotificateShiledExpireCancel();
			}
		}
		
		if( prev.orbRestore != changed.orbRestore )
		{
			if(changed.orbRestore)
			{
				LocalNotificationEventProcess.instance.NotificateMaxOrbStored();
			}
			else
			{
				//キャンセルプッシュ
				LocalNotificationEventProcess.instance.NotificateMaxOrbStoredCancel();
			}
		}
	}


	/// <summary>
	/// プラットフォームログインチェック：ログイン・ログアウト切換
	/// </summary>
	/// <returns>ログイン　or  ログアウト</returns>
	private IEnumerator CheckPlatformLogin()
	{
		// Acts as a toggle: when already logged in, it logs out and refreshes the label without
		// waiting.
		if (SocialNetworkSystemnsManager.instance.IsPlatformLogin())
		{
			//プラットフォームログインしている
			//プラットフォームログアウトする
			SocialNetworkSystemnsManager.instance.GooglePlayGamesLogout();
			PlatformLabelUpdate();
            yield break;
		}
		//プラットフォームログインしていない
		//プラットフォームログインする
        bool regist = false;
		SocialNetworkSystemnsManager.instance.GooglePlayLogin(true, false);
		//プラットフォーム客側処理のログイン完了を待つ
		while(!SocialNetworkSystemnsManager.instance.isPlatformLoginAction){
			yield return null;
		} 
        // The login result is read only after the wait, because IsPlatformLogin may not be settled
        // earlier.
        regist = SocialNetworkSystemnsManager.instance.IsPlatformLogin();

        if (regist)
        {
			//プラットフォームログインの時はサーバにPlatformRegistを実行する
			//loadSpinner有効
			TALDAREN.GameSystemManager.instance.StartLoadSpinner(true);
            // Registers the platform login with the server. On the PlatformRegistUnknowDeviceFraud
            // error it shows a message and logs out when that message is dismissed. Other errors
            // return without refreshing the label.
            yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<UserLoginProcess>.instance.PlatformRegist(
				(AsyncRequestError err) =>
				{
					TALDAREN.GameSystemManager.instance.StopLoadSpinner();
					if (err != AsyncRequestError.None)
					{
						if (err == AsyncRequestError.PlatformRegistUnknowDeviceFraud)
						{
							StartCoroutine(MessageDialog(TALDAREN.LocalizeManager.Get("OptionMenu_008_001"), TALDAREN.LocalizeManager.GetSplitOS("OptionMenu_008_002"),
								() => { SocialNetworkSystemnsManager.instance.GooglePlayGamesLogout(); PlatformLabelUpdate(); }));
						}
						return;
					}
					PlatformLabelUpdate();
				}));
        }
        else
        {
			//iOSでユーザー登録に失敗した場合に表示が未ログインになってしまうので
			PlatformLabelUpdate();

		}
	}

	/// <summary>
	/// The callback runs after whichever button closes the dialog.
	/// </summary>
	private IEnumerator MessageDialog( string title, string message, System.Action callback )
	{
		BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(title, message, null);

		yield return StartCoroutine(SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(
			dialog,
			false,
			delegate(string btn)
			{
				callback();
			}));
	}

	/// <summary>
	/// Asks the server for a migration code and waits for the answer. On success it shows the code
	/// and expiry time in a password dialog; otherwise it shows a connection-error dialog.
	/// </summary>
	private IEnumerator DeviceChangeOver()
	{
		string password = string.Empty;
		bool apiSuccess= false;
		string apitime = string.Empty;

//リクエスト開始
		TALDAREN.GameSystemManager.instance.StartLoadSpinner(true);

		// The spinner started above is stopped inside the callback, whether the request succeeded
		// or not.
		yield return StartCoroutine(PlatformIssueMigrationCode(
			(bool isSuccess,string code, string time)=>
			{
				TALDAREN.GameSystemManager.instance.StopLoadSpinner();
				apiSuccess = isSuccess;
					if (isSuccess)
					{
						password = code;
						apitime = time;
					}
			}));
//リクエスト終了
		if (apiSuccess)
		{
			BrisanixOptionPasswordDialog deviceDialog = new BrisanixOptionPasswordDialog(password, apitime);
				yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(
					deviceDialog,
					false,
					delegate(string btn) { }));
		}
		else
		{
			BrisanixConfirmDialogS deviceDialog = new BrisanixConfirmDialogS(
				TALDAREN.LocalizeManager.Get("ConnectionError_TITLE"),
				TALDAREN.LocalizeManager.Get("ConnectionError_MESSAGE"),
				null);

			yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(
				deviceDialog,
				false,
				delegate(string btn) { }));

		}
	}

	/// <summary>
	/// Turns the callback-based server call into a coroutine that finishes once the response
	/// arrives. A null response counts as a failure, and on failure the callback gets nulls for the
	/// code and time.
	/// </summary>
	private IEnumerator PlatformIssueMigrationCode(System.Action<bool, string, string> callback)
	{
		GameServer.Protocol.UserPlatformIssueMigrationCode.Request request =
			new GameServer.Protocol.UserPlatformIssueMigrationCode.Request();

		bool isDone = false;
		BrisanixServiceManager.service.gsConnection.UserPlatformIssueMigrationCode(
			request,
			(GameServer.Protocol.UserPlatformIssueMigrationCode.Response response, AsyncRequestError err) =>
			{
				// isDone is set before the callback runs, so the wait loop below ends on the next
				// frame after any response.
				isDone = true;
				if (err == AsyncRequestError.None)
				{
					if (response != null)
					{
						callback(true, response.migration_code, response.expire_at);
					}
					else
					{
						callback(false, null , null);
					}
				}
				else
				{
					callback(false, null , null);
				}
			});

		while (!isDone)
		{
			yield return null;
		}
	}

	/// <summary>
	/// ロード中の処理
	/// </summary>
	private IEnumerator BetweenLoadSpinner(IEnumerator coroutine)
	{
		// Each spinner call checks that the manager exists, so the wrapped coroutine still runs
		// without one.
		if (null != BrisanixGameSystemManager.instance)
		{
			BrisanixGameSystemManager.instance.StartLoadSpinner(true);
		}

		yield return StartCoroutine(coroutine);

		if (null != BrisanixGameSystemManager.instance)
		{
			BrisanixGameSystemManager.instance.StopLoadSpinner();
		}
	}

	/// <summary>
	/// Resets the tabs, fetches the cleared-story list, then activates only the story container and
	/// fills it. The building happens inside the callback, so nothing is shown until the list is
	/// ready.
	/// </summary>
	private IEnumerator OpenStoryHistoryPage()
	{
		if (topTab != null) { topTab.Reset(); }
		if (pageContainers != null) 
		{
		yield return StartCoroutine(GetStoryHistoryList(
			delegate(List<StoryMaster> masterList)
			{
				foreach (GameObject container in pageContainers.Values)
				{
					container.SetActive(container.name == "OptionStoryContainer");
						if (container.activeSelf)
							SetupStoryHistoryPage(container, masterList);
				}
			}));
		}
	}

	private IEnumerator GetStoryHistoryList(System.Action<List<StoryMaster>> callback)
	{
		// Starts empty, so a missing quest manager or a null response gives an empty clear list
		// rather than null.
		uint[] clearList = new uint[0];
		if (null != SingletonMonoBehaviour<BrisanixQuestManager>.instance)
		{
			if (SingletonMonoBehaviour<BrisanixQuestManager>.instance.cachedClearResponce != null)
			{
				// A cached clear list is used when present; otherwise the list is requested from
				// the server and the coroutine waits for it.
				clearList = SingletonMonoBehaviour<BrisanixQuestManager>.instance.cachedClearResponce.list;
			}
			else
			{
				yield return StartCoroutine(SingletonMonoBehaviour<BrisanixQuestManager>.instance.RequestQuestClearListCoroutine(
					delegate(QuestsClearList.Response res)
					{
						if (res != null)
						{
							clearList = res.list;
						}
					}));
			}
		}

		WorkerMasterData workerMaster = WorkerMasterData.instance;
		List<StoryMaster> masterList = new List<StoryMaster>();
		if (null != workerMaster)
		{
			StoryMaster master = null;
			if (workerMaster.storyMaster != null)
			{
				foreach (uint clearID in clearList)
				{
					QuestMaster questMaster = null;
					if (workerMaster.questMaster.TryGetValue((int)clearID, out questMaster)
						&& questMaster != null)
					{
						// Quests with story_id 0 are skipped, so they add no story entry.
						if (questMaster.story_id == 0)
						{
							continue;
						}
						if (workerMaster.storyMaster.TryGetValue((int)questMaster.story_id, out master)
							&& master != null)
						{
							masterList.Add(master);
						}
					}
				}
			}

			//チュートリアルストーリー
			if (workerMaster.tutorial != null
				&& workerMaster.storyMaster.TryGetValue(workerMaster.tutorial.story_id, out master)
				&& master != null)
			{
				// The tutorial story is added after the cleared-quest stories and then sorted in
				// with them below.
				masterList.Add(master);
			}
		}

		// Stories with a negative chapter_num are dropped before sorting.
		masterList.RemoveAll(x=>x.chapter_num < 0);
		// Sorts by chapter_num in ascending order; for example, chapters 3, 1, 2 become 1, 2, 3.
		masterList.Sort((x,y)=>{ return x.chapter_num - y.chapter_num;});

		if (callback != null)
		{
			callback(masterList);
		}
	}

	/// <summary>
	/// Rebuilds the story grid: it removes the old rows, creates one prefab row per story, fills in
	/// its labels and button, lays the rows out and hides the separator line on the last row.
	/// </summary>
	private void SetupStoryHistoryPage(GameObject page, System.Collections.Generic.List<StoryMaster> masterList)
	{
		UIGrid grid = Utility.GetComponentDeep<UIGrid>(page, "Grid");
		if (null == grid) { return; }
		// The child list is copied to an array first because rows are removed from the grid during
		// the loop.
		foreach (var child in grid.GetChildList().ToArray())
		{
			grid.RemoveChild(child);
			NGUITools.DestroyImmediate(child.gameObject);
		}

		var source = Resources.Load("Prefabs/UI/OptionMenu/OptionStoryChapterContainer");
		// Without the prefab, the grid is left empty and no rows are built.
		if (null == source) { return; }

		GameObject current = null;
		foreach (var story in masterList)
		{
			GameObject obj = Instantiate(source) as GameObject;
			if (null == obj) { continue; }
			current = obj;

			Transform t = current.transform;
			grid.AddChild(t);
			// The transform is reset after AddChild so each row sits at its grid slot with no
			// inherited offset, rotation or scale.
			t.localPosition = Vector3.zero;
			t.localEulerAngles = Vector3.zero;
			t.localScale = Vector3.one;

			UILabel chapterLabel = Utility.GetComponentDeep<UILabel>(current, "ChapterLabel");
			UILabel storyLabel = Utility.GetComponentDeep<UILabel>(current, "StoryLabel");
			UIButton button = Utility.GetComponentDeep<UIButton>(current, "StoryButtonSprite");
			if (null != chapterLabel)
			{
                chapterLabel.text = TALDAREN.LocalizeManager.Get("Story_001_002",story.chapter_num);
			}
			if (null != storyLabel)
			{
                storyLabel.text = TALDAREN.LocalizeManager.Get("Story_001_003", TALDAREN.LocalizeManager.Get("Story_Title_" + story.id));
            }
			if (null != button)
			{
				// Copying into a local inside the loop means each button's delegate keeps its own
				// story ID.
				uint id = story.id;

				EventDelegate.Set(
					button.onClick,
					delegate
					{
						StartCoroutine(OnClickStory(id));
					});
			}
		}

		// The grid is repositioned once, after all rows have been added.
		grid.Reposition();

		if (null == current) { return; }
		// The last row created keeps no trailing separator line.
		UISprite line = Utility.GetComponentDeep<UISprite>(current, "LineSprite");
		if (null != line)
		{
			line.cachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Facebookのログイン状態に合わせてテキスト更新
	/// </summary>
	private void FacebookLabelUpdate()
	{
		UIButton button = Utility.FindComponentAll<UIButton>(pageContainer, "FacebookButtonSprite");

		if (button != null)
		{
			string labelText = string.Empty;

			// Both states use shared text keys; only the login check differs among the three label
			// updaters.
			if (!SocialNetworkSystemnsManager.instance.IsFacebookLogin())
			{
				//ログインしていない
				labelText = TALDAREN.LocalizeManager.Get("OptionMenu_004_003");
			}
			else
			{
				labelText = TALDAREN.LocalizeManager.Get("OptionMenu_004_004");
			}

			UILabel connectLabel = Utility.FindComponentAll<UILabel>(button.gameObject, "ConnectLabel");
			if (connectLabel != null)
			{
				connectLabel.text = labelText;
			}
		}
	}

	/// <summary>
	/// Twitterのログイン状態に合わせてテキスト更新
	/// </summary>
	private void TwitterLabelUpdate()
	{
		UIButton button = Utility.FindComponentAll<UIButton>(pageContainer, "TwitterButtonSprite");

		if (button != null)
		{
			string labelText = string.Empty;

			// Twitter's state is read straight from TwitterAndroid.isLoggedIn rather than from
			// SocialNetworkSystemnsManager.
			if (!TwitterAndroid.isLoggedIn())
			{
				//ログインしていない
				labelText = TALDAREN.LocalizeManager.Get("OptionMenu_004_003");
			}
			else
			{
				labelText = TALDAREN.LocalizeManager.Get("OptionMenu_004_004");
			}

			UILabel connectLabel = Utility.FindComponentAll<UILabel>(button.gameObject, "ConnectLabel");
			if (connectLabel != null)
			{
				connectLabel.text = labelText;
			}
		}
	}

	/// <summary>
	/// GooglePlayGamesのログイン状態に合わせてテキスト更新
	/// </summary>
	private void PlatformLabelUpdate()
	{
		UIButton button = null;
		
		button = Utility.FindComponentAll<UIButton>(pageContainer, "GooglePlayButtonSprite");

		if (button != null)
		{
			string labelText = string.Empty;

			if (!SocialNetworkSystemnsManager.instance.IsPlatformLogin())
			{
				//ログインしていない
				labelText = TALDAREN.LocalizeManager.Get("OptionMenu_004_003");
			}
			else
			{
				labelText = TALDAREN.LocalizeManager.Get("OptionMenu_004_004");
			}

			// Unlike the other two updaters, this one writes to a child label named "GoogleLabel".
			UILabel connectLabel = Utility.FindComponentAll<UILabel>(button.gameObject, "GoogleLabel");
			if (connectLabel != null)
			{
				connectLabel.text = labelText;
			}
		}
	}




		#endregion
	}
