/*
 * Runs the title scene's startup as one coroutine. Start resets network, progress, dialog,
 * back-button and asset bundle state. InitializeFirstTime then shows logos on first load, shows a
 * background, asks for privacy-policy agreement, logs into the platform, registers push, checks
 * ban and app version with the server, downloads asset bundles and master data through a
 * BrisanixGameLoad in the scene, and changes scene. ResetProgress and UpdateProgress move
 * GameSystemManager's bar in stages. A contact dialog can be opened from the load screen until
 * contactBan is set near the end. A second component destroys its object one second after
 * starting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

[RequireComponent(typeof(AndroidBackButtonController))]
public class TitleManager : MonoBehaviour
{
	private bool clicked
    {
        get
        {
            _clicked =false;
            return _clicked;
        }
    }

    /// <summary>
    /// Page count handed to the scrolling privacy-policy dialog in state 1 of the agreement loop.
    /// </summary>
    private const int AgreePageMax = 39;
    /// <summary>
    /// LogoCoroutine shows these one after another in array order. Index values line up with
    /// LogoState, so index 1 is the logo whose hold can be tapped to end the whole sequence.
    /// </summary>
    public GameObject[] LogoObjects;
    public GameObject bgSprite;
    /// <summary>
    /// Must contain a "ComBgContainer" child whose direct children are the backgrounds. It is
    /// switched on once loading starts.
    /// </summary>
    public GameObject loadContainer;
    public bool verUpEnable = false;

    bool inputEnableFlag = false;//入力受付をするかどうか
	
    private bool _clicked;
    /// <summary>
    /// True while the contact dialog is open. Contact refuses a second dialog while it is set, and
    /// the end of loading waits for it to drop back to false.
    /// </summary>
    private bool contactEnabled = false;
    /// <summary>
    /// Set once loading is done so that no new contact dialog can open during the scene change.
    /// </summary>
    private bool contactBan = false;

    void Awake()
    {
        // Clears pause state left by the previous scene before Start begins the loading work.
        BrisanixGameSystemManager.PauseCtrl.Clear();
    }

    void Start()
    {
        // Drops Photon view registrations and the connection so the title starts offline.
        PhotonNetwork.ResetPhotonViewList();
        PhotonNetwork.Disconnect();

        systemMgr = GameSystemManager.instance;
        systemMgr.ResetProgress();

        AndroidStatusBar.instance.Hide();
        NGUIBridge.CacheMainPanel();

        UserSetting.LoadPerf();

        BrisanixGameSystemManager.instance.AllLockReset();

        SingletonMonoBehaviour<DialogManager>.instance.InitializeDialogForTitle();

        AndroidStatusBar.instance.Hide();
        
        AndroidBackButtonController backButtonController = GetComponent<AndroidBackButtonController>();

        if (null != backButtonController)
        {
            // Clears both slots first so that only the dialog handler registered below is left at
            // Rapid priority.
            backButtonController.ClearEventListener(AndroidBackButtonController.Priority.EndDefault);
            backButtonController.ClearEventListener(AndroidBackButtonController.Priority.Rapid);
            backButtonController.RegisterEventListener(AndroidBackButtonController.Priority.Rapid, new AndroidBackButtonController.AndroidBackButtonForDialiog());
        }

        if (BrisanixServerRoutineSubscription.instance != null)
        {
            BrisanixServerRoutineSubscription.instance.updateInterrupt = true;
        }

        AssetBundleManager.instance.ClearAssetbundleList();
        
        // The whole load flow lives in this coroutine; Start returns as soon as it is launched.
        StartCoroutine(InitializeFirstTime());
    }

    void Update()
    {
        //入力受付をする
        if (!this.inputEnableFlag)
        {
            inputEnableFlag = true;
        }
    }
    
    /// <summary>
    /// Cached in Start. ResetProgress and UpdateProgress use it, so they must not run before Start.
    /// </summary>
    private GameSystemManager systemMgr;

    private float maxProcess = 0;
    private float currentProcess = 0;
    
    /// <summary>
    /// Starts a new progress stage of max steps. currentProcess begins at max/100, and that raw
    /// value is sent without dividing by max. With max 6 the bar gets 0.06; with max 1 it gets
    /// 0.01.
    /// </summary>
    private void ResetProgress(float max = 0 )
    {
        maxProcess = max;
        currentProcess = max / 100.0f;
        systemMgr.SetProgress(currentProcess);
    }

    /// <summary>
    /// Adds f to the stage total, clamps it at maxProcess and sends the ratio. After
    /// ResetProgress(6), one UpdateProgress(1f) gives 1.06/6 ≈ 0.177. The sixth call clamps 6.06 to
    /// 6, which fills the bar. The callers make as many unit calls after each ResetProgress as its
    /// max.
    /// </summary>
    private void UpdateProgress(float f)
    {
        currentProcess += f;
        if (currentProcess >= maxProcess)
        {
            currentProcess = maxProcess;
        }

        systemMgr.SetProgress(currentProcess/maxProcess);
    }
    
    IEnumerator InitializeFirstTime()
	{
        // ユーザ設定情報をロードする.
        UserSetting.Load();

        // The background is chosen before the logo branch so the chosen entry can be shown right
        // after the logos end.
        List<Transform> bgList = GetBGList();
        int bgNumber = this.SetupBGNumber(bgList.Count);

        if (GameInfoBrisanix.instance.isFirstLoad)
        {
            // First load only: cancels pending notifications and starts the two DSP coroutines
            // alongside the logos without waiting for them. It then blocks until the logo sequence
            // finishes.
            GcmRegister.CancelNotification();

            WipeCtrl.instance.SetColor(Color.white);

            StartCoroutine(BrisanixDspLib.getDsp());
            StartCoroutine(BrisanixDspPack.PackDsp());

            yield return StartCoroutine(LogoCoroutine());
		}
		else
		{
			// On a later visit the logos are skipped, so the backdrop sprite is hidden here
			// instead of at the end of LogoCoroutine.
			bgSprite.SetActive(false);
		}

		// bgList must hold at least one entry, since SetupBGNumber's result indexes it directly.
		bgList[bgNumber].gameObject.SetActive(true);

        // 登録されていない場合は、最も適した言語を取得する
        if (!UserSetting.isUserRegister())
        {
            // Unregistered users get a language chosen before any localized text below is fetched.
            TALDAREN.LocalizeManager.language = Language.GetFirstLanguageKey();
        }

        systemMgr.ChangeLoadingLabel(LocalizeManager.Get("Loading_Conf_001"));
        // Six steps follow, one each for: policy, platform login, push, app version, asset bundle
        // list and download prompt.
        ResetProgress(6);
        if(loadContainer != null)
            loadContainer.SetActive(true);
        
        GameSystemManager.instance.StartLoadScreen();
        GameSystemManager.instance.SetVersion(LocalizeManager.Get("Open_002_002", BuildInfomation.applicationVersion));
        GameSystemManager.instance.SetContactDelegate(new EventDelegate(this.Contact));
        GameSystemManager.instance.LoadCircleVisible(false);

		WipeCtrl.instance.HideLoadingIndicator();
        WipeCtrl.instance.HideLoadingTips();

        WipeCtrl.instance.FadeIn( 0.5f, 1 );
        
        // Waits for the social network manager to finish initialising, then a fixed two seconds
        // more, before any dialog can appear.
        while (!SocialNetworkSystemnsManager.instance.initComplate)
        {
            yield return null;
        }

        yield return new WaitForSeconds(2.0f);

        // Unsupported devices only get a notice; once it is dismissed the flow carries on.
        if (!NotSupportDevices.IsSupport())
        {
            string title = LocalizeManager.Get("Open_009_001");
            string message = LocalizeManager.Get("Open_009_002");
            string buttonLabel = LocalizeManager.Get("Button_Txt_001");
            bool endflag = false;

            var dialog = new BrisanixOkButtonOnlyDialogS(title, message, buttonLabel);
            yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false,
                (btn) => { endflag = true; }
                ));

            while (!endflag)
            {
                yield return null;
            }
        }

        bool agreePushFlag = false;
        // Policy agreement is asked only of users who have neither registered nor started the
        // tutorial.
        if (!UserSetting.isUserRegister() && !GameInfoBrisanix.instance.isTutorial)
        {
            string scrollDialogTitle = LocalizeManager.Get("PrivacyPolicy_001_007");

            int state = 0;
            // Small state machine: state 0 shows the agreement page and state 1 the scrolling
            // policy text. Each pass builds a fresh dialog for the current state. Only the OK
            // button on the agreement page ends the loop.
            while (!agreePushFlag)
            {
                switch (state)
                {
                case 0:
                    //プライバシーポリシー本文ページ
                    BrisanixAgreeDialog agreeDialog = new BrisanixAgreeDialog();
                    yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(agreeDialog, false,
                        (btn) => {
                            // ButtonSprite1 opens the full text. ButtonSprite2 opens the localized
                            // policy URL in the browser and leaves state at 0. OkButtonSprite
                            // records agreement.
                            if (btn == "ButtonSprite1")
                            {
                                agreeDialog.Close();
                                state = 1;
                            }
                            else if (btn == "ButtonSprite2")
                            {
                                string language = LocalizeManager.Get("URL_Privacy");
                                Application.OpenURL(language);
                            }
                            else if (btn == "OkButtonSprite")
                            {
                                agreeDialog.Close();

                                // The tutorial state only moves forward, so the AgreedPolicy log
                                // request is sent once even if this flow runs again.
                                if (!UserSetting.isUserRegister() && !GameInfoBrisanix.instance.isTutorial &&
                                    GameInfoBrisanix.instance.currentTutorialState < GameInfoBrisanix.TutorialState.AgreedPolicy)
                                {
                                    GameInfoBrisanix.instance.currentTutorialState = GameInfoBrisanix.TutorialState.AgreedPolicy;
                                    StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorial(GameInfoBrisanix.instance.currentTutorialState));
                                }

                                agreePushFlag = true;
                            }
                    }));
                    break;
                case 1:
                    //スクロールダイアログ
                        BrisanixScrollDialogNext scrollDialog = new BrisanixScrollDialogNext(scrollDialogTitle, AgreePageMax, "PrivacyPolicy_001_0", 8, false);
                        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(scrollDialog, false,
                        (btn) => {
                            // Any button name that does not belong to the dialog is treated like a
                            // close and returns to the agreement page.
                            if (btn == "ReturnButton" ||
                                btn == "CloseButton" ||
                                !SingletonMonoBehaviour<DialogManager>.instance.IsButtonNameInDialog(btn))
                            {
                                scrollDialog.Close();
                                state = 0;  //戻る
                            }

                        }));
                        break;
                }
                yield return null;
            }
            while (!agreePushFlag)
            {
                yield return null;
            }
        }

        UpdateProgress(1f);

        yield return StartCoroutine(PlatformLogin());

        UpdateProgress(1f);

        // Push registration runs only when no ID is stored yet. The ID is kept only when the
        // registrar reports an empty error message. The temporary component is destroyed either
        // way, so a failed attempt leaves the ID empty and the check passes again on the next
        // visit.
        if (GameInfoBrisanix.instance.pushNotificationRegistrationID == string.Empty)
        {
            // Pushを登録する
            GcmRegister gcmRegister = this.gameObject.AddComponent<GcmRegister>();
            gcmRegister.Register(TALDARENConfig.instance.GCMSenderID);

            while (!gcmRegister.isFinished)
            {
                yield return null;
            }

            if (gcmRegister.errorMessage == string.Empty)
            {
                GameInfoBrisanix.instance.pushNotificationRegistrationID = gcmRegister.regID;
            }

            Destroy(gcmRegister);
        }
        UpdateProgress(1f);

        //本アプリ情報取得(ゲーム稼働中状態)
        GameServer.Protocol.AppVersion.Request request = new GameServer.Protocol.AppVersion.Request();
        request.user_id = UserSetting.userID;

        GameServer.Protocol.AppVersion.Response AppResponse = null;

        bool isDone = false;
        bool isBan = false;
        // The callback sets isDone only on success or a ban, so the polling loop below ends only
        // in those two cases.
        BrisanixServiceManager.service.gsConnection.AppVersion(
            request,
             (response, err) =>
             {
                 if (err == AsyncRequestError.None)
                 {
                     AppResponse = response;
                     // A non-empty override_url is handed to NetworkConnector. The asset base URL
                     // is taken from every successful response.
                     if (!string.IsNullOrEmpty(AppResponse.latest.override_url))
                     {
                        SingletonMonoBehaviour<TALDAREN.Network.NetworkConnector>.instance.overrideUrl = AppResponse.latest.override_url;
                     }
                     AssetBundleManager.instance.SetBaseURL(AppResponse.asset_base_url);
                     isDone = true;
                 }
                 else if (err == AsyncRequestError.Ban)
                 {
                     isBan = true;
                     isDone = true;
                 }
             }
        );

        //appVersionが来るのを待つ
        while (!isDone)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // A banned account sees a dialog without a close button. The coroutine then loops forever,
        // so the title never proceeds.
        if(isBan)
        {
            // システムからの強制GAME OVER
            BrisanixConfirmDialog banDialog = new BrisanixConfirmDialog();
            banDialog.title = LocalizeManager.Get("Account_Block_001");
            banDialog.message = LocalizeManager.Get("Account_Block_002");
            banDialog.useCloseButton = false;
            yield return StartCoroutine(
                SingletonMonoBehaviour<DialogManager>.instance.Exec(banDialog, false,
                    buttonName => { })
                );

            while (true)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        UpdateProgress(1f);

        //バージョン強制アップデートの判定
        string nowVersion = BuildInfomation.bundleVersion;
        // Versions are compared as integers from ApplicationVersion.ToInt. A newer server version
        // shows a dialog whose button opens app_url, and the endless loop below keeps the title
        // from moving on.
        int serverVersion = ApplicationVersion.ToInt(AppResponse.latest.app_ver);
        int localVersion = ApplicationVersion.ToInt(nowVersion);
        if (serverVersion > localVersion)
        {
            string title = LocalizeManager.Get("Open_004_001");
            string message = LocalizeManager.Get("Open_004_002");
            string buttonLabel = LocalizeManager.Get("Open_004_003");
            var dialog = new BrisanixOkButtonOnlyDialogS(title, message, buttonLabel);

            StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false,
                (btn) => {
                    Application.OpenURL(AppResponse.latest.app_url);
                }
                ));

            //操作出来ないように
            while (true)
            {
                yield return null;
            }
        }

        //AssetBundleのダウンロード
        long downloadAllSize = 0;
        long downloadUpdateSize = 0;
        bool abListLoaded = false;

        // The list is fetched only when the manager does not report itself initialized. Otherwise
        // the wait below passes at once.
        if (!AssetBundleManager.instance.IsInitialized())
        {
            StartCoroutine(AssetBundleManager.instance.GetAssetBundleList(
                (result) =>
                {
                    abListLoaded = true;

                    // AssetBundleのリスト取得に失敗してもスキップしてゲームを続行させる
                }
            ));
        }
        else
        {
            abListLoaded = true;
        }

        while (abListLoaded == false)
        {
            yield return new WaitForSeconds(0.5f);
        }

        UpdateProgress(1f);

        // ダイアログの表示中なら待つ
        while (SingletonMonoBehaviour<DialogManager>.instance.isDialogVisible)
        {
            yield return new WaitForSeconds(0.5f);
        }

        downloadAllSize = AssetBundleManager.instance.GetAllAssetBundleSize();
        downloadUpdateSize = AssetBundleManager.instance.GetUpdatedAssetBundleSize();

        // byte換算からMb換算にするため
        var unitOfSize = 1024 * 1024;
        float downloadAllSizef = (float)downloadAllSize / unitOfSize;
        float downloadUpdateSizef = (float)downloadUpdateSize / unitOfSize;

        // The result is stored on GameInfoBrisanix. The prompt only waits for the press; the
        // actual download happens later through the loader.
        GameInfoBrisanix.instance.isAssetBundleDownload = AssetBundleManager.instance.IsNeedDownload();
        if (GameInfoBrisanix.instance.isAssetBundleDownload)
        {
            string title = LocalizeManager.Get("Open_008_001");
            string message = LocalizeManager.Get("Open_008_002") + "\n" + LocalizeManager.Get("Open_008_004", new System.Collections.ArrayList() { Mathf.CeilToInt(downloadUpdateSizef).ToString() });
            string buttonLabel = LocalizeManager.Get("Open_008_003");
            var dialog = new BrisanixOkButtonOnlyDialogS(title, message, buttonLabel);
            bool pushFlag = false;

            StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false,
                (btn) =>
                {
                    pushFlag = true;
                }));

            while (!pushFlag)
            {
                yield return null;
            }

            // Same forward-only tutorial gate as the policy step, here for the AssetBundleDL
            // stage.
            if (!UserSetting.isUserRegister() && !GameInfoBrisanix.instance.isTutorial && 
                GameInfoBrisanix.instance.currentTutorialState < GameInfoBrisanix.TutorialState.AssetBundleDL)
            {
                GameInfoBrisanix.instance.currentTutorialState = GameInfoBrisanix.TutorialState.AssetBundleDL;
                StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorial(GameInfoBrisanix.instance.currentTutorialState));
            }
        }
        
        UpdateProgress(1f);
        yield return null;

        BrisanixSoundManager.bgm.Stop();
        BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG01_MainJin);

        // An BrisanixGameLoad is expected in the scene; the download and data loading all go through
        // it.
        var loader = FindObjectOfType(typeof(BrisanixGameLoad)) as BrisanixGameLoad;

        loader.InitializeClear();
        // The first callback shows "i of updateNum" and restarts a one-step stage. The second
        // switches the label and restarts the stage again. The third adds each reported download
        // progress to that stage, clamped at 1.
        yield return StartCoroutine(loader.AssetBundleDownload(
                (i, name) =>
                {
                    systemMgr.ChangeLoadingLabel(LocalizeManager.Get("Loading_Conf_002",new System.Collections.ArrayList(){i,AssetBundleManager.instance.updateNum}));
                    ResetProgress(1);
                },
                (i, name) => {
                    systemMgr.ChangeLoadingLabel(LocalizeManager.Get("Loading_Conf_003"));
                    ResetProgress(1);
                },
                (dlProgress) =>
                {
                    UpdateProgress(dlProgress);
                }
        ));

        systemMgr.ChangeLoadingLabel(LocalizeManager.Get("Loading_Conf_004"));
        // Five steps follow: master data, clock adjustment, finalize, sound setup and the Player
        // cache request.
        ResetProgress(5);
        yield return StartCoroutine(loader.LoadMasterData());

        UpdateProgress(1f);
        yield return StartCoroutine(loader.ClockAdjust());

        UpdateProgress(1f);
        loader.FinalizeLoad();
        UpdateProgress(1f);
        yield return null;
        SingletonMonoBehaviour<BrisanixSoundManager>.instance.SetupAssetBundle();
        AssetBundleManager.instance.ForceReleaseEXTSND();
        UpdateProgress(1f);

        //使用率が高いのでキャッシュに積んでおく
        StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<GameObject>("Player", (player) => { }));
        UpdateProgress(1f);
        
        //一度ロードしたので、次回はロードしない
        GameInfoBrisanix.instance.isFirstLoad = false;       
        yield return null;
        WipeCtrl.instance.SetColor (Color.black);
        
        //問い合わせ無効化、表示中なら閉じるまで待つ
        contactBan = true;
        while (contactEnabled)
        {
            yield return null;
        }

        // Unregistered users with a platform login fetch their platform profile before going to
        // character creation.
        if (!TALDAREN.UserSetting.isUserRegister() && SocialNetworkSystemnsManager.instance.IsPlatformLogin())
        {
            //ユーザーログイン前にplatformから正確なユーザ情報を取得する
            yield return StartCoroutine(SingletonMonoBehaviour<UserLoginProcess>.instance.UsersPlatformInfo());
        }

        if (!TALDAREN.UserSetting.isUserRegister())
        {
            //人物設定シーンへ
            GameSystemManager.instance.InitProgress();
            SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.CharacterCreate);
        }
        else
        {
            //チュートリアル中だった時の処理
            if (GameInfoBrisanix.instance.isTutorial)
            {
                GameInfoBrisanix.instance.FinishTutorial();
            }

            //ユーザーログイン処理
            yield return StartCoroutine(SingletonMonoBehaviour<UserLoginProcess>.instance.UsersLogin());

            // UsersLogin can set changeSceneTutorial, which stops this code from loading EditRoom.
            // The flag is reset afterwards so it does not carry over to a later login.
            if (!SingletonMonoBehaviour<UserLoginProcess>.instance.changeSceneTutorial)
            {
                //編集画面へ
                GameSystemManager.instance.InitProgress();
                SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.EditRoom);
            }
            SingletonMonoBehaviour<UserLoginProcess>.instance.changeSceneTutorial = false;
        }
	}

    /// <summary>お問い合わせ</summary>
    private void Contact()
    {
        if (contactEnabled == false && contactBan == false)
        {
            contactEnabled = true;
            StartCoroutine(this.WaitOpenReportIssueDialog());
        }
    }
    private IEnumerator WaitOpenReportIssueDialog()
    {
        //ダイアログ表示部分はOptionMenuController.OpenReportIssueDialogから流用している
        BrisanixPageAlertDialog dialog = OptionMenuController.CreateReportIssueDialog();
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, true,
            (buttonName) =>
            {
                // Any button press clears the flag, so Contact can open the dialog again and the
                // end of loading can proceed.
                contactEnabled = false;
            }
            ));
    }

    /// <summary>
    /// Plays the logo sequence. Each logo is activated and the previous one hidden a frame later.
    /// It then fades in over 1/fadespeed = 0.5 s, stays for keeptime = 1 s and fades out. A tap
    /// skips the current fade. A tap during the hold sets skipFlag, which makes the fade-out fast
    /// and also skips the next logo's fade-in. A tap while index 1 (LogoState.BNS) is held ends the
    /// sequence after that logo, so with three logos the third is never shown.
    /// </summary>
    private System.Collections.IEnumerator LogoCoroutine()
	{
        float fadespeed = 2f;
        float keeptime = 1f;

        float time = 0;
		
        int state = 0;
        bool skipFlag = false;
        float waitTime = 0f;
        bool criSkipFlag = false;

        // StartState runs alongside and only sends reports; the logos do not wait for it.
        StartCoroutine(this.StartState());

        yield return null;
        
        // 起動時間計測記録取得を行うためのサーバ通信
        if (!UserSetting.isUserRegister() && !GameInfoBrisanix.instance.isTutorial &&
                GameInfoBrisanix.instance.currentTutorialState < GameInfoBrisanix.TutorialState.BootApplication)
		{
			GameInfoBrisanix.instance.currentTutorialState = GameInfoBrisanix.TutorialState.BootApplication;
			StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorial(GameInfoBrisanix.instance.currentTutorialState));
		}

        // Fades out at the fast rate first; a tap during it calls FadeIn with the same fast rate.
        WipeCtrl.instance.FadeOut(fadespeed * 1000f, 1 );
        while (WipeCtrl.instance.IsFadeingOut())
        {
            if (Input.GetMouseButtonDown(0))
            {
                WipeCtrl.instance.FadeIn(1000f, 1);
            }
            yield return null;
        }

        while (state < LogoObjects.Length && criSkipFlag == false)
        {
            time = 0f;

            LogoObjects[state].SetActive(true);

            yield return null;

            if (state != 0)
            {
                LogoObjects[state-1].SetActive(false);
            }

            WipeCtrl.instance.FadeIn(fadespeed,1);

            time = 0;
            waitTime = 1.0f/fadespeed;
            
            while (time < waitTime)
            {
                if (Input.GetMouseButtonDown(0)||skipFlag)
                {
                    // Adding waitTime pushes time past the limit, so the loop ends this frame
                    // after FadeSkip.
                    time += waitTime;
                    WipeCtrl.instance.FadeSkip();
                }

                time += Time.deltaTime;
                yield return null;
            }

            // Reset only after the fade-in loop, so a tap from the previous logo's hold or
            // fade-out has already skipped this fade-in.
            skipFlag = false;

            float screenWait = 0;
            while (screenWait < keeptime)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    screenWait += keeptime;
                    skipFlag = true;

                    if (state == (int)LogoState.BNS)
                    {
                        criSkipFlag = true;
                    }
                }

                screenWait += Time.deltaTime;
                yield return null;
            }

            WipeCtrl.instance.FadeOut(skipFlag ? 1000f : fadespeed,1);
            while (WipeCtrl.instance.IsFadeingOut())
            {
                if (Input.GetMouseButtonDown(0) || skipFlag)
                {
                    WipeCtrl.instance.FadeSkip();
                    skipFlag = true;
                }
                yield return null;
            }
            //finish
            state ++;
        }
            
            

        // state counts the logos shown, so state-1 is the last one still active. With an empty
        // array nothing is hidden.
        if(state > 0)
            LogoObjects[state-1].SetActive(false);

        bgSprite.SetActive(false);
	}


    private System.Collections.IEnumerator StartState()
    {
        // Checks two bits of dspColorNo and sends a SmartBeat report for each one that is set; a
        // value of 3 sends both. Finishes within one frame.
        if (BrisanixDspLib.dspColorNo != 0)
        {
            if ((BrisanixDspLib.dspColorNo & 1) != 0)
            {
                SmartBeatOptions.SendReport("Connection faild (1).");
            }

            if ((BrisanixDspLib.dspColorNo & 2) != 0)
            {
                SmartBeatOptions.SendReport("Room faild (2).");
            }
        }

        yield return null;
    }


    /// <summary>
    /// Logs into the platform only while isFirstPlatformLogined is set. Unregistered users first
    /// see an OS-specific notice and then get GooglePlayLogin(false, false). Registered users go
    /// straight to GooglePlayLogin(false, true). It then waits for isPlatformLoginAction and clears
    /// the flag, so later passes return at once.
    /// </summary>
    private IEnumerator PlatformLogin()
    {
        // プラットフォームへのログインを行う
        if (GameInfoBrisanix.instance.isFirstPlatformLogined)
        {
            if (!UserSetting.isUserRegister())
            {
                string title = LocalizeManager.GetSplitOS("Transfer_013_001");
                string message = LocalizeManager.GetSplitOS("Transfer_013_002");
                string buttonLabel = LocalizeManager.Get("Button_Txt_001");
                bool endflag = false;

                var dialog = new BrisanixOkButtonOnlyDialogS(title, message, buttonLabel);
                yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false,
                    (btn) => { endflag = true; }
                    ));

                while (!endflag)
                {
                    yield return null;
                }
                SocialNetworkSystemnsManager.instance.GooglePlayLogin(false, false);
            }
            else
            {
                SocialNetworkSystemnsManager.instance.GooglePlayLogin(false, true);
            }
            
        }
        else
        {
            yield break;
        }

        

        while (!SocialNetworkSystemnsManager.instance.isPlatformLoginAction)
        {
            yield return null;
        }

        GameInfoBrisanix.instance.isFirstPlatformLogined = false;
    }


    /// <summary>
    /// Unregistered users get GameInfoBrisanix's choice for the range starting at 0. Registered
    /// users get a uniform pick whose upper bound is exclusive, so 4 backgrounds give 0 to 3.
    /// </summary>
    private int SetupBGNumber(int bgCount)
    {
        int result = -1;
        if (!UserSetting.isUserRegister())
        {
            result = GameInfoBrisanix.instance.SetupTitleBgNumber(0, bgCount);
        }
        else
        {
            int rand = UnityEngine.Random.Range(0, bgCount);
            result = rand;
        }

        return result;
    }
    /// <summary>
    /// 背景ロゴのリストを取得する
    /// </summary>
    /// <returns></returns>
    private List<Transform> GetBGList()
    {

        // Collects only the direct children of the ComBgContainer found under loadContainer, in
        // child order. If it is not found, the list is empty.
        Transform bgRoot = TALDAREN.Utility.FindComponentAll<Transform>(this.loadContainer, "ComBgContainer");
        List<Transform> transformList = new List<Transform>();

        if (bgRoot != null)
        {
            int count = bgRoot.childCount;
            for (int i = 0; i < count; ++i)
            {
                transformList.Add(bgRoot.GetChild(i));
            }
        }
        return transformList;
    }

    enum LogoState
    {
        BNE = 0,
        BNS,
        CRI,
        MAX
    };
}



/// <summary>
/// Removes its GameObject one second after Start by counting down frame time in Update. Setup plays
/// a collect effect chosen by drop type.
/// </summary>
public class BrisanixTombDestroyAttachment : MonoBehaviour
{
    private float currentRemainTime;
    private float destroyTime = 1.0f;

    private void Start()
    {
        currentRemainTime = destroyTime;
    }

    void Update()
    {
        currentRemainTime -= UnityEngine.Time.deltaTime;
        // Compares with <= since frame-time steps rarely land exactly on zero.
        if (currentRemainTime <= 0f)
        {
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }
    }

    /// <summary>
    /// Needs a TALDAREN.Unit on the same object. Type 1 plays effect 3 and type 3 plays effect 1;
    /// any other type plays nothing.
    /// </summary>
    public void Setup(int dropType)
    {
        TALDAREN.Unit u = this.GetComponent<TALDAREN.Unit> ();

        switch (dropType)
        {
        case 1:
		    {
                u.compCollectEffect.Play( 3 );
                break;
            }
        case 3:
		    {
                u.compCollectEffect.Play( 1 );
                break;
            }
        }
    }
}

//EOF
