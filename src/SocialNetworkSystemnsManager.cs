/*
 * Links the game to Facebook, Twitter and Google Play Games. It signs users in and out, asks the
 * game server to connect or disconnect the Facebook account, collects Facebook friend IDs and
 * icons, and posts a screenshot with a message. SDK results and Twitter plugin events are routed
 * into FacebookEventCallbacks and TwitterEventCallbacks, which show localized dialogs, fire the
 * FacebookLabelUpdate, TwitterLabelUpdate or GooglePlayLabelUpdate actions, and set
 * SuspentionTimer.isAvailableLoadLevel back to true after a login or post cleared it. Coroutines
 * wait on the shared flags waitFlag and postWait, which those callbacks clear, so overlapping
 * waits on the same flag release each other. ShareScreenCapture ties it together: Capture stores
 * PNG bytes in postImagePngData and on disk, and PostFacebook and PostTwitter send those bytes.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;
using GameServer.Protocol;
using TALDAREN;
using Prime31;

public class SocialNetworkSystemnsManager : MonoBehaviour {

    private enum SnsAppNum : int
    {
        GameCenter,
        GooglePlay,
        Facebook,
    }

    // FacebookレスポンスContractClass
    public class FriendRankingResponse
    {
        public string user_id = null;
        public string facebook_id = null;
        public string platform_id = null;
    }

    /// <summary>
    /// Seconds that PostFacebook and PostTwitter keep waiting while postTimeOutEnabled is true,
    /// summed from Time.deltaTime; at 60 fps that is roughly 600 frames.
    /// </summary>
    private const float PostTimeOut = 10.0f;
    /// <summary>
    /// Set by the first Awake; any later copy removes itself, so every caller shares this one
    /// object.
    /// </summary>
    public static SocialNetworkSystemnsManager instance;
    /// <summary>
    /// Invoked after a login state change so UI labels can refresh; ShareScreenCapture also
    /// subscribes for a moment to learn when a login attempt has finished.
    /// </summary>
    public Action FacebookLabelUpdate;
    public Action TwitterLabelUpdate;
    public Action GooglePlayLabelUpdate;
    /// <summary>
    /// PNG bytes from the latest Capture; both post methods send only when this is non-null, and
    /// CaptureScreenShot reports false while it is null.
    /// </summary>
    private byte[] postImagePngData;
    /// <summary>
    /// Serialized Twitter credentials; Start passes each through BrisanixBankService.BalanceCheck
    /// before handing them to TwitterAndroid.init.
    /// </summary>
    [SerializeField] private string twitterConsumerKey;
    [SerializeField] private string twitterConsumerSecret;

    /// <summary>
    /// Path of the last screenshot file, or string.Empty when none is kept; CaptureScreenShot and
    /// OnDestroy delete that file through DeleteCapture.
    /// </summary>
    private string oldCapturePath;
    private string dataPath;
    /// <summary>
    /// Set true just before an asynchronous Facebook call and cleared by its callback;
    /// PostFacebook, LoadAllSnsFriends, CallFBLogin and the Graph callbacks all share it.
    /// </summary>
    private bool waitFlag = false;
    /// <summary>
    /// True while a post is in flight; cleared by the OK button of the result dialog, or at once
    /// when there is no image to send.
    /// </summary>
    private bool postWait = false;
    /// <summary>
    /// The post timeout applies only while this is true; the result handlers clear it, so once a
    /// response arrives the wait lasts until the dialog is closed.
    /// </summary>
    private bool postTimeOutEnabled = false;
    /// <summary>
    /// True only on the instance that won the singleton check, and only until Start has finished.
    /// </summary>
    private bool initFlag = false;
    /// <summary>
    /// Becomes true when Start has finished setting up, or immediately on a duplicate instance so
    /// nothing waits on it.
    /// </summary>
    public bool initComplate = false;
    /// <summary>
    /// Set false when a Google Play sign-in starts and true when the attempt returns or the user
    /// was already authenticated.
    /// </summary>
    public bool isPlatformLoginAction = false;

    /// <summary>
    /// Permission names from the last /me/permissions reply; rebuilt on every call to
    /// GetFacebookUserPermissionCallbackHandle.
    /// </summary>
    private List<string> facebookUserPermission = new List<string>();
    /// <summary>
    /// Facebook IDs without duplicates; LoadAllSnsFriends puts the player's own ID in before the
    /// friends.
    /// </summary>
    private List<string> facebookFriendLists = new List<string>();
    /// <summary>
    /// Icon cache keyed by Facebook ID, filled by LoadFacebookFrindsImage.
    /// </summary>
    private Dictionary<string, Texture2D> snsFriendIconImages = new Dictionary<string, Texture2D>();
    private string gameCenterID = string.Empty;
    /// <summary>
    /// Key under which GameCenterAccountCompareCoroutine reads the stored platform ID from
    /// UserSetting.dataSaveUtil.
    /// </summary>
    [NonSerialized]public string GameCenterSavePrefString = "gamecenterid";
    
    private static Dictionary<string, int> FBLoginPerSet;

    private static Dictionary<string, int> DialogEnumType;

    private static HideUnityDelegate hideUnityDelegate;
    private static Dictionary<string, int> OnInitCompleteDelegateType;

    private static Dictionary<string, int> FakeBrowserPerSet;

	/// <summary>
	/// The first instance claims the singleton and survives scene loads. A later copy destroys only
	/// this component and marks itself complete so no code polling initComplate blocks on it.
	/// </summary>
	private void Awake()
    {
		if(instance == null) {
            initFlag = true;
			instance = this;
            initComplate = false;
			DontDestroyOnLoad(this);
		} else {
            initFlag = false;
            initComplate = true;
			Destroy(this);
		}
	}

	/// <summary>
	/// Runs setup only on the surviving instance; the yield puts the work off by one frame, and
	/// event listeners are registered before the SDKs are started.
	/// </summary>
	private IEnumerator Start() {
        if(initFlag) {
            yield return null;
            StartEventListener();
            CallFBInit();

            // BrisanixBankService.instance must already exist at this point, since its
            // BalanceCheck prepares both Twitter values.
            BrisanixBankService bank = BrisanixBankService.instance;
            string key = bank.BalanceCheck(twitterConsumerKey);
            string secret = bank.BalanceCheck(twitterConsumerSecret);
            TwitterAndroid.init(key, secret, "twitterplugin");

            GooglePlayGames.PlayGamesPlatform.Activate();

            // The capture checks compare against string.Empty, so the field has to start empty
            // rather than at its default null.
            oldCapturePath = string.Empty;
            // Set only after every SDK has been started, so code polling this flag sees a finished
            // setup.
            initComplate = true;
            initFlag = false;
        }
	} 

    /// <summary>
    /// Clears only the icon cache; the friend ID list stays.
    /// </summary>
    public void ClearFriendItems()
    {
        if(snsFriendIconImages != null)
        {
            if(snsFriendIconImages.Count > 0)
            {
                snsFriendIconImages.Clear();
            }
        }
    }

    /// <summary>
    /// Clears both the icon cache and the friend ID list; used after a Facebook logout so no stale
    /// friends remain.
    /// </summary>
    public void ClearFriendAllItems()
    {
        if(snsFriendIconImages != null)
        {
            if(snsFriendIconImages.Count > 0)
            {
                snsFriendIconImages.Clear();
            }
        }

        if(facebookFriendLists != null)
        {
            if(facebookFriendLists.Count > 0)
            {
                facebookFriendLists.Clear();
            }
        }
    }

    /// <summary>
    /// Returns the list itself, so callers see later additions and any change they make affects
    /// this object.
    /// </summary>
    public List<string> GetFacebookFriendLists()
    {
        return facebookFriendLists;
    }

    /// <summary>
    /// Sign-in result handler that shows no dialog; it ignores success and only marks the attempt
    /// finished and refreshes the label.
    /// </summary>
    void PlatformSignInNoErrorDialog(bool success)
    {
        isPlatformLoginAction = true;
        if(GooglePlayLabelUpdate != null)
        {
            GooglePlayLabelUpdate();
        }
    }

    /// <summary>
    /// On failure it opens a confirm dialog whose button signs the user out of Play Games.
    /// </summary>
    void PlatformSignIn(bool success)
    {
        isPlatformLoginAction = true;
        if(GooglePlayLabelUpdate != null)
        {
            GooglePlayLabelUpdate();
        }
        
        string title = string.Empty;
        string message = string.Empty;

        if(!success)
        {
            title = LocalizeManager.Get("OptionMenu_005_001");
            message = LocalizeManager.Get("OptionMenu_005_002");

            StartCoroutine(this.PlatformServiceEventCallbacks(title, message));
        }
        
    }

    /// <summary>
    /// Toggles the Facebook session: starts the SDK if needed, then logs in when logged out,
    /// otherwise runs the logout coroutine.
    /// </summary>
    public void FacebookLoginorLogout()
    {
        if(!FB.IsInitialized)
        {
            CallFBInit();
        }        

        if(!FB.IsLoggedIn)
        {
            CallFBLogin();
        }
        else
        {
            StartCoroutine(LabelUpdate());
        }
    }

    /// <summary>
    /// Logs out, then waits half a second before dropping friend data and refreshing the label.
    /// </summary>
    private IEnumerator LabelUpdate()
    {
        CallFBLogout();
        yield return new WaitForSeconds(0.5f);
        ClearFriendAllItems();

        if(FacebookLabelUpdate != null)
        {
            FacebookLabelUpdate();
        }
    }

    /// <summary>
    /// Blocks level loading during the Twitter login; TwitterEventCallbacks sets it back when
    /// loginSucceeded or loginFailed arrives, and those handlers also stop the spinner started
    /// here.
    /// </summary>
    public void TwitterLoginorLogout()
    {
        SuspentionTimer.isAvailableLoadLevel = false;
        if(TwitterAndroid.isLoggedIn() == false)
        {
            GameSystemManager.instance.StartLoadSpinner(true);
            TwitterAndroid.showLoginDialog(false);
        }
        else
        {
            TwitterAndroid.logout();
            if(TwitterLabelUpdate != null)
            {
                TwitterLabelUpdate();
            }
        }
    }

    /// <summary>
    /// The server disconnect runs as its own coroutine, so the label refresh below fires without
    /// waiting for the server reply.
    /// </summary>
    public void FacebookLogout()
    {
        CallFBLogout();
        StartCoroutine(FacebookAccountDisconnect());
        
        if(FacebookLabelUpdate != null)
        {
            FacebookLabelUpdate();
        }
    }

    public void TwitterLogout()
    {
        TwitterAndroid.logout();
    }

    public void FacebookLogin()
    {
        CallFBLogin();
    }

    public void TwitterLogin()
    {
        TwitterAndroid.showLoginDialog(false);
    }

    /// <summary>
    /// Does nothing off Android; the casts rely on Social.Active being the PlayGamesPlatform
    /// activated in Start.
    /// </summary>
    public void GooglePlayGamesLogout()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if((Social.Active as GooglePlayGames.PlayGamesPlatform).IsAuthenticated())
        {
            (Social.Active as GooglePlayGames.PlayGamesPlatform).SignOut();
        }
    }

    public void GameCenterLogin() {
    }

    /// <summary>
    /// errorDialog selects whether a failed sign-in shows a dialog, and googlePlusSilentFlag is
    /// passed to Authenticate as its silent argument; an already authenticated user is marked
    /// finished without a new call.
    /// </summary>
    public void GooglePlayLogin(bool errorDialog, bool googlePlusSilentFlag)
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        isPlatformLoginAction = false;

        if((Social.Active as GooglePlayGames.PlayGamesPlatform).IsAuthenticated() == false)
        {
            if(errorDialog == true)
            {
                (Social.Active as GooglePlayGames.PlayGamesPlatform).Authenticate(PlatformSignIn, googlePlusSilentFlag);
            }
            else
            {
                (Social.Active as GooglePlayGames.PlayGamesPlatform).Authenticate(PlatformSignInNoErrorDialog, googlePlusSilentFlag);
            }
        }
        else
        {
            isPlatformLoginAction = true;
        }
    }

    /// <summary>
    /// Starts both login flows one after the other without waiting for either result.
    /// </summary>
    public void SnsLogin()
    {
        FacebookLogin();
        TwitterLogin();
    }
    
    /// <summary>
    /// Removes the last screenshot file when this object goes away.
    /// </summary>
    void OnDestroy()
    {
        if(string.Empty != oldCapturePath) 
        {
            DeleteCapture();
        }
    }


    /// <summary>
    /// Facebookのポスト機能です。
    /// </summary>
    /// <remarks>
    /// メソッドが返却するIEnumeratorを、引数callbackに渡してください。
    /// </remarks>
    /// <returns>Facebook側のcallback</returns>
    public IEnumerator PostFacebook(string message)
    {
        postWait = true;
        // The localized Preset_001 text is added on its own line, so "Hi" is posted as "Hi", a
        // line break, then that text.
        message = message + "\n";
        message = message + LocalizeManager.Get("Preset_001");

        if(FB.IsLoggedIn == true) {
            // The timeout is armed here, but the two permission waits below never check time; only
            // the final post loop can time out.
            postTimeOutEnabled = true;
            waitFlag = true;
            // GetFacebookUserPermissionCallbackHandle refills facebookUserPermission and clears
            // waitFlag.
            FB.API("/me/permissions", HttpMethod.GET, GetFacebookUserPermissionCallbackHandle);

            while(waitFlag) {
                yield return null;
            }

            waitFlag = true;
            // When publish_actions is missing it is requested through a login call and the
            // coroutine waits for that result; otherwise it continues at once.
            if(!facebookUserPermission.Contains("publish_actions"))
            {
                List<string> perms = new List<string>(){"publish_actions"};
                FB.LogInWithReadPermissions(perms, delegate(ILoginResult result) {
                    waitFlag = false;
                });
            }
            else
            {
                waitFlag = false;
            }

            while(waitFlag) 
            {
                yield return null;
            }

            float time = 0f;
            // With no captured image nothing is posted, and both flags are cleared so the wait
            // loop below exits at once.
            if(postImagePngData != null)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddBinaryData("image", postImagePngData, "InteractiveConsole.png");
                wwwForm.AddField("message", message);
                
                // PostFacebookCallbackHandle routes the reply to FacebookEventCallbacks, whose
                // dialog clears postWait when its button is pressed.
                FB.API("me/photos", Facebook.Unity.HttpMethod.POST, PostFacebookCallbackHandle, wwwForm);
            }
            else
            {
                postWait = false;
                postTimeOutEnabled = false;
            }
            time = 0f;
            // Ends when postWait is cleared, or after PostTimeOut seconds while postTimeOutEnabled
            // is still true; at 30 fps that is about 300 frames, and once a reply has disabled the
            // timeout the loop waits for the dialog with no limit.
            while (postWait)
            {
                time += Time.deltaTime;
                if(postTimeOutEnabled && time > PostTimeOut)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Twitterのポスト機能です。
    /// </summary>
    /// <remarks>
    /// メソッドが返却するIEnumeratorを、引数callbackに渡してください。
    /// </remarks>
    /// <returns>Twitter側のcallback</returns>
    public IEnumerator PostTwitter(string message)
    {
        // Level loading stays blocked until a Twitter result event reaches TwitterEventCallbacks.
        SuspentionTimer.isAvailableLoadLevel = false;
        float time = 0f;
        postWait = true;
        postTimeOutEnabled = true;

        message = message + "\n";
        message = message + LocalizeManager.Get("Preset_001");

        if(TwitterAndroid.isLoggedIn()) {
            if(postImagePngData != null)
            {
                // 画像付きでつぶやく
                TwitterAndroid.postStatusUpdate(message, postImagePngData);
            }
            else
            {
                postWait = false;
                postTimeOutEnabled = false;
            }
            
            while (postWait)
            {
                time += Time.deltaTime;
                if(postTimeOutEnabled && time > PostTimeOut)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// 各プラットフォームのEvent登録を行います。
    /// </summary>
    /// <remarks>
    /// 各プラットフォーム内で意味のない登録・処理がある場合もありますが、ソース
    /// ベースの統一性を保つために処理を入れています。
    /// </remarks>
    private void StartEventListener() {
        // Called once from Start on the surviving instance.
        TwitterManager.loginSucceededEvent += loginSucceeded;
        TwitterManager.loginFailedEvent += loginFailed;
        TwitterManager.requestDidFinishEvent += requestDidFinishEvent;
        TwitterManager.requestDidFailEvent += requestDidFailEvent;
        TwitterManager.tweetSheetCompletedEvent += tweetSheetCompletedEvent;
    }

    /// <summary>
    /// 設定したEventのリスナー登録を解除しています。
    /// </summary>
    /// <remarks>
    /// 各プラットフォーム内で意味のないリスナー登録解除宣言がある場合もあり
    /// ますが、ソースベースの統一性を保つために入れています。
    /// </remarks>
    private void EndEventListener() {
        TwitterManager.loginSucceededEvent -= loginSucceeded;
        TwitterManager.loginFailedEvent -= loginFailed;
        TwitterManager.requestDidFinishEvent -= requestDidFinishEvent;
        TwitterManager.requestDidFailEvent -= requestDidFailEvent;
        TwitterManager.tweetSheetCompletedEvent -= tweetSheetCompletedEvent;
    }

    /// <summary>
    /// callbackName selects the case; any other name, including "reauthorizationSucceededEvent",
    /// falls to default and does nothing, and every handled case replaces errorMessage with
    /// localized text.
    /// </summary>
    private IEnumerator FacebookEventCallbacks(string callbackName, string errorMessage)
    {
        string title = string.Empty;
        string message = errorMessage;

        switch(callbackName)
        {
            case "sessionOpenedEvent":
                // 1.認証成功
                if(FacebookLabelUpdate != null)
                {
                    FacebookLabelUpdate();
                }

                //　2.サーバーとの情報取得と定期ログイン化
                yield return StartCoroutine(FacebookAccountConnect());
                yield return StartCoroutine(LoadAllSnsFriends());
                SuspentionTimer.isAvailableLoadLevel = true;
               
                yield break;
            case "loginFailedEvent":
                // 2.認証エラー dialog表示
                title = LocalizeManager.Get("OptionMenu_005_001");
                message = LocalizeManager.Get("OptionMenu_005_002");

                // OKボタンのみのダイアログ
                BrisanixOkButtonOnlyDialogS loginFaileddialog = new BrisanixOkButtonOnlyDialogS(title, message, LocalizeManager.Get("Button_Txt_001"));

                // ダイアログ画面表示
                yield return StartCoroutine(DialogManager.instance.Exec(loginFaileddialog, false, (string btn) => {
                    SuspentionTimer.isAvailableLoadLevel = true;
                }));

                if(FacebookLabelUpdate != null)
                {
                    FacebookLabelUpdate();
                }
                yield break;
            case "requestDidFinishEvent":
                // Message投稿成功
                postTimeOutEnabled = false;
                SuspentionTimer.isAvailableLoadLevel = true;

                title = LocalizeManager.Get("Profile_004_001");
                message = LocalizeManager.Get("Profile_004_002");

                // OKボタンのみのダイアログ
                BrisanixOkButtonOnlyDialogS reauthorizationSucceededdialog = new BrisanixOkButtonOnlyDialogS(title, message, LocalizeManager.Get("Button_Txt_001"));

                // ダイアログ画面表示
                yield return StartCoroutine(DialogManager.instance.Exec(reauthorizationSucceededdialog, false, (string btn) => {
                    postWait = false;
                }));
                
                yield break;            
            case "requestDidFailEvent":
                // Message未投稿
                postTimeOutEnabled = false;
                SuspentionTimer.isAvailableLoadLevel = true;

                title = LocalizeManager.Get("Profile_005_001");
                message = LocalizeManager.Get("Profile_005_002");

                // OKボタンのみのダイアログ
                BrisanixOkButtonOnlyDialogS reauthorizationFaileddialog = new BrisanixOkButtonOnlyDialogS(title, message, LocalizeManager.Get("Button_Txt_001"));

                // ダイアログ画面表示
                yield return StartCoroutine(DialogManager.instance.Exec(reauthorizationFaileddialog, false, (string btn) => {
                    postWait = false;
                }));
    
                yield break;
            default:
                yield break;
        }
    }

    /// <summary>
    /// The file is named after the current local time down to the second, so a capture within the
    /// same second reuses the name; the earlier file is deleted first in any case.
    /// </summary>
    public IEnumerator CaptureScreenShot(Action<bool> callback) {
        // 端末がWritableなPathを取得
        dataPath = System.IO.Path.Combine(Application.persistentDataPath, "ScreenShots");
        string format = "yyyy-MM-dd-HH-mm-ss";
        string dataName = System.DateTime.Now.ToString(format) + ".png";

        // 端末がWritableなPath + 保存するファイル名でPathを取得
        string capturePath = System.IO.Path.Combine(dataPath, dataName);

        // ディレクトリが存在しなかったら作る
        if (!System.IO.Directory.Exists(dataPath))
        {
            System.IO.Directory.CreateDirectory(dataPath);
        }

        // Deleting before a new capture keeps at most one screenshot on disk.
        if(oldCapturePath != string.Empty) 
        {
            DeleteCapture();
        }

        // Capture writes the file before it ends, so the poll below normally passes at once.
        yield return StartCoroutine(Capture(capturePath));
        oldCapturePath = capturePath;
        
        // スクリーンキャプチャ取得時間計測
        Stopwatch stopWatch = new Stopwatch();
        
        float waitFrame = 0f;

        stopWatch.Start();
        // Polls for the file for up to 5 seconds of summed frame time and reports failure if it
        // never appears.
        while (!System.IO.File.Exists(capturePath)) {
            waitFrame += Time.deltaTime;
            if(waitFrame  > 5.0f)
            {
                callback(false);
                yield break;
            }
            yield return null;
        }
        stopWatch.Stop();

        // Success needs both the file on disk and the PNG bytes kept in memory for posting.
        if(System.IO.File.Exists(capturePath) == true) {
            if(postImagePngData == null)
            {
                callback(false);
                yield break;
            }
            else
            {
                callback(true);
                yield break;
            }
            
        } else {
            callback(false);
            yield break;
        }
    }

    /// <summary>
    /// Both branches reset the path, so later checks treat the capture as gone even when the file
    /// was already missing.
    /// </summary>
    public void  DeleteCapture() 
    {
        if(System.IO.File.Exists(oldCapturePath) == true) {
            System.IO.File.Delete(oldCapturePath);
            oldCapturePath = string.Empty;
        } else {
            oldCapturePath = string.Empty;
        }
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels reads a fully rendered screen; the whole screen
    /// goes into an RGB24 texture, is encoded to PNG, and the texture is destroyed once the bytes
    /// are kept.
    /// </summary>
    private IEnumerator Capture(string filePath) {
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        postImagePngData = tex.EncodeToPNG();
        Destroy(tex);
        tex = null;

        System.IO.File.WriteAllBytes(filePath, postImagePngData);
        
    }

    public string GetCapturePath()
    {
        return oldCapturePath;
    }

    /// <summary>
    /// Mirrors the Facebook handler for Twitter, but on loginFailed level loading is allowed again
    /// before the dialog opens, and requestDidFailEvent takes its message from
    /// LocalizeManager.GetSplitOS.
    /// </summary>
    private IEnumerator TwitterEventCallbacks(string callbackName, string errorMessage)
    {
       string title = string.Empty;
       string message = errorMessage;

        switch(callbackName)
        {
            case "loginSucceeded":
                if(TwitterLabelUpdate != null)
                {
                    TwitterLabelUpdate();
                }

                SuspentionTimer.isAvailableLoadLevel = true;
                yield break;
            case "loginFailed":
                title = LocalizeManager.Get("OptionMenu_005_001");
                message = LocalizeManager.Get("OptionMenu_005_002");

                SuspentionTimer.isAvailableLoadLevel = true;

                // OKボタンのみのダイアログ
                BrisanixOkButtonOnlyDialogS loginFaileddialog = new BrisanixOkButtonOnlyDialogS(title, message, LocalizeManager.Get("Button_Txt_001"));

                // ダイアログ画面表示
                yield return StartCoroutine(DialogManager.instance.Exec(loginFaileddialog, false, (string btn) => {}));

                if(TwitterLabelUpdate != null)
                {
                    TwitterLabelUpdate();
                }
                yield break;
            case "requestDidFinishEvent":
                SuspentionTimer.isAvailableLoadLevel = true;
                postTimeOutEnabled = false;

                title = LocalizeManager.Get("Profile_004_001");
                message = LocalizeManager.Get("Profile_004_002");

                // OKボタンのみのダイアログ
                BrisanixOkButtonOnlyDialogS reauthorizationSucceededdialog = new BrisanixOkButtonOnlyDialogS(title, message, LocalizeManager.Get("Button_Txt_001"));

                // ダイアログ画面表示
                yield return StartCoroutine(DialogManager.instance.Exec(reauthorizationSucceededdialog, false, (string btn) => {
                    // Pressing OK clears postWait, which ends PostTwitter's wait.
                    postWait = false;
                }));

                yield break;
            case "requestDidFailEvent":
                SuspentionTimer.isAvailableLoadLevel = true;
                postTimeOutEnabled = false;
                title = LocalizeManager.Get("Profile_005_001");
                message = LocalizeManager.GetSplitOS("Profile_005_003");

                // OKボタンのみのダイアログ
                BrisanixOkButtonOnlyDialogS reauthorizationFaileddialog = new BrisanixOkButtonOnlyDialogS(title, message, LocalizeManager.Get("Button_Txt_001"));

                // ダイアログ画面表示
                yield return StartCoroutine(DialogManager.instance.Exec(reauthorizationFaileddialog, false, (string btn) => {
                    postWait = false;
                }));

                yield break;
            // Only allows level loading again; no dialog is shown.
            case "tweetSheetCompletedEvent":
                SuspentionTimer.isAvailableLoadLevel = true;
                yield break;
            default:
                yield break;
        }
    }

    /// <summary>
    /// Whichever button closes the dialog, the user is signed out of Play Games.
    /// </summary>
    private IEnumerator PlatformServiceEventCallbacks(string title, string message)
    {
        BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(title, message, null);
        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) => {
             GooglePlayGamesLogout();
        }));

    }

    /// <summary>
    /// Returns null off Android or when no local user is authenticated.
    /// </summary>
    public string GetPlatformId()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return null;
        }

        if(Social.Active.localUser.authenticated)
        {
            return Social.Active.localUser.id;
        }
        else
        {
            return null;
        }
    }

    public bool IsPlatformLogin()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return false;
        }

        return Social.Active.localUser.authenticated;
    }

    public bool IsFacebookLogin()
    {
        return FB.IsLoggedIn;
    }

    public bool IsTwitterLogin()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return false;
        }

        return TwitterAndroid.isLoggedIn();
    }

    /// <summary>
    /// Sends the current access token's user ID to the server and resumes only after a reply
    /// without error.
    /// </summary>
    private IEnumerator FacebookAccountConnect()
    {
        if(!IsFacebookLogin()) { yield break; }

        string myFacebookID = AccessToken.CurrentAccessToken.UserId;

        UserFacebookAccountConnect.Request request = new UserFacebookAccountConnect.Request();
        bool isDone = false;
        request.facebook_id = myFacebookID;

        BrisanixServiceManager.service.gsConnection.UserFacebookAccountConnect(request, 
            (response, err) =>
            {
                if(err == AsyncRequestError.None)
                {
                    // 正常
                    isDone = true;
                }
                else
                {
                    // エラー
                }
            });

        while (!isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Asks the server to disconnect the account and resumes only after a reply without error.
    /// </summary>
    private IEnumerator FacebookAccountDisconnect()
    {
        UserFacebookAccountDisconnect.Request request = new UserFacebookAccountDisconnect.Request();
        bool isDone = false;

        BrisanixServiceManager.service.gsConnection.UserFacebookAccountDisconnect(request, 
            (response, err) =>
            {
                if(err == AsyncRequestError.None)
                {
                    // 正常
                    isDone = true;
                }
                else
                {
                    // エラー
                }
            });

        while (!isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Three steps, each waiting on waitFlag: read granted permissions, request user_friends when
    /// it is missing, then fetch the friend list; the player's own ID is added first so the list
    /// includes them.
    /// </summary>
    public IEnumerator LoadAllSnsFriends()
    {
        if(facebookFriendLists == null)
        {
            facebookFriendLists = new List<string>();
        }
        
        if(IsFacebookLogin())
        {
            if(!facebookFriendLists.Contains(AccessToken.CurrentAccessToken.UserId))
            {
                facebookFriendLists.Add(AccessToken.CurrentAccessToken.UserId);    
            }

            waitFlag = true;
            FB.API("/me/permissions", HttpMethod.GET, GetFacebookUserPermissionCallbackHandle);

            while(waitFlag) {
                yield return null;
            }

            // ユーザフレンドリスト許可チェック
            waitFlag = true;
            if(!facebookUserPermission.Contains("user_friends"))
            {
                List<string> perms = new List<string>(){"user_friends"};
                // The login result goes to the permission handler, which clears waitFlag and
                // rebuilds facebookUserPermission from the result's raw JSON.
                FB.LogInWithReadPermissions(perms, delegate(ILoginResult result) {
                    GetFacebookUserPermissionCallbackHandle(result);
                });
            }
            else
            {
                waitFlag = false;
            }
            while(waitFlag) {
                yield return null;
            }

            // ユーザのフレンドリスト取得
            waitFlag = true;
            // CallBackFriendsLists appends each new friend ID and clears waitFlag.
            FB.API("/" + AccessToken.CurrentAccessToken.UserId + "/friends", HttpMethod.GET, CallBackFriendsLists);
            while(waitFlag) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Facebookフレンドアイコンを返却するメソッド
    /// Loadイベント→戻り値texture
    /// </summary>
    /// <param name="facebookID">ロードするフレンドのfacebookID</param>
    /// <param name="callback">結果</param>
    public IEnumerator LoadFacebookFrindsImage(string facebookID, Action<Texture2D> callback)
    {
        // Serves a cached texture when present; otherwise downloads the profile picture, caches it
        // and passes it on. On a download error the callback is not called.
        if(snsFriendIconImages != null && facebookFriendLists != null)
        {
            if(!snsFriendIconImages.ContainsKey(facebookID))
            {
                string urlPrefix = "http://graph.facebook.com/";
                string urlPostfix = "/picture";
                string url = urlPrefix + facebookID + urlPostfix;

                using (WWW www = new WWW(url))
                {
                    yield return www;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        // The 50 by 50 size is only a start; LoadImageIntoTexture resizes the
                        // texture to the downloaded image.
                        Texture2D facebookImageTex2D = new Texture2D(50, 50);
                        www.LoadImageIntoTexture(facebookImageTex2D);
                        if(facebookImageTex2D != null)
                        {
                            // Checked again because another call for the same ID may have cached
                            // its icon while this one waited on the download.
                            if(!snsFriendIconImages.ContainsKey(facebookID))
                            {
                                snsFriendIconImages.Add(facebookID, facebookImageTex2D);
                            }
                        }

                        callback(facebookImageTex2D);
                    }
                }
            }
            else
            {
                callback(snsFriendIconImages[facebookID]);
            }
        }
        yield break;
    }

    /// <summary>
    /// ロード済みフレンドリストのTexture2Dを返却するメソッド
    /// NotLoadだとnull
    /// </summary>
    public Texture2D GetFacebookIconImage(string facebookId)
    {
        if(snsFriendIconImages != null)
        {
            if(snsFriendIconImages.ContainsKey(facebookId))
            {
                return snsFriendIconImages[facebookId];
            }
        }
        return null;
    }

    #region Facebook Callbacks

    private void sessionOpenedEvent() {
        StartCoroutine(FacebookEventCallbacks("sessionOpenedEvent", null));
    }

    private void reauthorizationSucceededEvent() {
        StartCoroutine(FacebookEventCallbacks("reauthorizationSucceededEvent", null));
    }

    /// <summary>
    /// The list is cleared and waitFlag released before parsing, so a waiter resumes even on an
    /// error, then with no permissions. A reply whose data holds {"permission":"user_friends"} adds
    /// "user_friends".
    /// </summary>
    private void GetFacebookUserPermissionCallbackHandle(IResult response)
    {
        facebookUserPermission.Clear();
        waitFlag = false;
        if(string.IsNullOrEmpty(response.Error))
        {
            Dictionary<string, object> responseObject = Facebook.MiniJSON.Json.Deserialize(response.RawResult) as Dictionary<string, object>;
            foreach(object item in (List<object>)responseObject["data"])
            {
                IDictionary permissionItem = (IDictionary)item;
                if(!facebookUserPermission.Contains((string)permissionItem["permission"]))
                {
                    facebookUserPermission.Add((string)permissionItem["permission"]);
                }
            }
        }
    }

    /// <summary>
    /// An error leads to the failure dialog and a non-empty body to the success dialog; a reply
    /// with neither starts no dialog, so PostFacebook waits until its timeout.
    /// </summary>
    private void PostFacebookCallbackHandle(IGraphResult response)
    {
        waitFlag = false;
        if(!string.IsNullOrEmpty(response.Error))
        {
            StartCoroutine(FacebookEventCallbacks("requestDidFailEvent", response.Error));
        }
        else if(!string.IsNullOrEmpty(response.RawResult))
        {
            StartCoroutine(FacebookEventCallbacks("requestDidFinishEvent", response.Error));
        }
    }

    /// <summary>
    /// Adds each "id" from the data array once; data [{"id":"1"},{"id":"2"},{"id":"1"}] adds "1"
    /// and "2".
    /// </summary>
    private void CallBackFriendsLists(IGraphResult result)
    {
        waitFlag = false;
        if(string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult))
        {
            Dictionary<string, object> responseObject = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            foreach(object item in (List<object>)responseObject["data"])
            {
                IDictionary friendItem = (IDictionary)item;
                string friendId = (string)friendItem["id"];
                if(!facebookFriendLists.Contains(friendId))
                {
                    facebookFriendLists.Add(friendId);
                }
            }
        }
    }
    #endregion

    #region Twitter Callbacks
    /// <summary>
    /// Stops the spinner started by TwitterLoginorLogout before the result is handled.
    /// </summary>
    private void loginSucceeded(string username) {
        GameSystemManager.instance.StopLoadSpinner();
        StartCoroutine(TwitterEventCallbacks("loginSucceeded",null));
    }

    private void loginFailed(string error) {
        GameSystemManager.instance.StopLoadSpinner();
        StartCoroutine(TwitterEventCallbacks("loginFailed", error));
    }

    void requestDidFailEvent( string error )
    {
        StartCoroutine(TwitterEventCallbacks("requestDidFailEvent", error));
    }

    /// <summary>
    /// A null result is ignored; otherwise it is logged and handled as a successful post.
    /// </summary>
    private void requestDidFinishEvent( object result )
    {
        if(result != null) 
        {
            Utils.logObject(result);
            StartCoroutine(TwitterEventCallbacks("requestDidFinishEvent", null));
        }
    }

    /// <summary>
    /// Maps the sheet's outcome onto the same success and failure paths as a direct post, so the
    /// same dialogs appear.
    /// </summary>
    void tweetSheetCompletedEvent( bool didSucceed ) {
        if(didSucceed) 
        {
            StartCoroutine(TwitterEventCallbacks("requestDidFinishEvent", null));
        } 
        else 
        {
            StartCoroutine(TwitterEventCallbacks("requestDidFailEvent", null));
        }
    }
    #endregion

    /// <summary>
    /// SDKを初期化を行います。
    /// </summary>
    private void CallFBInit() {
        // Facebookへの接続 初期化処理
        if (!FB.IsInitialized)
        {
            // Starts the SDK only once; when the init callback finds a restored session it loads
            // friends through the singleton, and the visibility callback ignores its argument.
            FB.Init(
                () =>
                {
                    if (FB.IsLoggedIn)
                    {
                        StartCoroutine(instance.LoadAllSnsFriends());
                    }
                },
                isGameShown =>
                {
                }
            );
        }
    }

    /// <summary>
    /// ログインを行います。
    /// </summary>
    private void CallFBLogin() {

        if(!FB.IsInitialized)
        {
            CallFBInit();
        }

        // Blocked until FacebookEventCallbacks handles the login result and allows loading again.
        SuspentionTimer.isAvailableLoadLevel = false;
        
        var Perms = new List<string>();
        Perms.Add(""+"email,user_friends");
        

        // An error or a result that left the user logged out goes to the failure dialog; otherwise
        // the session opens, the account is linked on the server and friends are loaded.
        FB.LogInWithReadPermissions(Perms, delegate(ILoginResult result) {
            waitFlag = false;
            if (result.Error != null)
            {
                StartCoroutine(FacebookEventCallbacks("loginFailedEvent", null));
            }
            else if (!FB.IsLoggedIn)
            {
                StartCoroutine(FacebookEventCallbacks("loginFailedEvent", null));
            }
            else
            {
                StartCoroutine(FacebookEventCallbacks("sessionOpenedEvent", null));
            }
        } );
    }

    /// <summary>
    /// ログアウトを行います。
    /// </summary>
    private void CallFBLogout() {
        FB.LogOut();
    }

    /// <summary>
    /// Takes one screenshot, then reopens the share dialog after every Twitter or Facebook press
    /// with the edited text kept, until any other button ends the loop.
    /// </summary>
    public IEnumerator ShareScreenCapture(string defaultText, Action<string> finishCallback)
    {
        string inputText = defaultText;
        bool exitFlag = false;
        bool cancelButton = false;
        bool facebookShare = false;
        bool twitterShare = false;
        bool facebookLogin = false;
        bool twitterLogin = false;

        ProfileCaptureDialog captureDialog;
        UIInput captureInput;

        yield return StartCoroutine(CaptureScreenShot((result) => {
            if(result == false)
            {
                exitFlag = true;
            }
        }));
        while(!cancelButton)
        {
            // Reset on every pass so each dialog press triggers one action only.
            facebookShare = false;
            twitterShare = false;
            facebookLogin = false;
            twitterLogin = false;
            
            captureDialog = new ProfileCaptureDialog(inputText);
            captureInput = Utility.FindComponentAll<UIInput>(captureDialog.dialogGameObject);

            if(captureInput != null)
            {
                TaldarenUIInputImeHelper imeHelper = captureInput.gameObject.GetOrAddComponent<TaldarenUIInputImeHelper>();
                imeHelper.Setup(captureInput, 80);
            }
            
            yield return StartCoroutine(DialogManager.instance.Exec(captureDialog, true, (buttonName) => 
            {
                switch(buttonName) 
                {
                case "TwitteButton":
                    bool isTwitterLogin = IsTwitterLogin();
                    if(isTwitterLogin == false)
                    {
                        twitterLogin = true;                        
                    }
                    else
                    {
                        twitterShare = true;
                    }
                    break;
                case "FacebookButton":
                    bool isFacebookLogin = IsFacebookLogin();
                    if(isFacebookLogin == false)
                    {
                        facebookLogin = true;
                    }
                    else
                    {
                        facebookShare = true;
                    }
                    break;
                default:
                    cancelButton = true;
                    // Any other button also removes the screenshot, since no post will follow.
                    DeleteCapture();
                    break;
                }
            }));

            // The edited text is read back so the next dialog and finishCallback receive it.
            inputText = captureDialog.GetInputText();

            if(facebookLogin)
            {
                GameSystemManager.instance.StartLoadSpinner(true);
                
                bool facebookLabelUpdated = false;
                Action facebookCallback = () => {
                    facebookLabelUpdated = true;
                };
                // FacebookLabelUpdate fires on both login success and failure, so this wait ends
                // either way; the handler is removed right after.
                FacebookLabelUpdate += facebookCallback;
                FacebookLoginorLogout();
                while(!facebookLabelUpdated) {
                    yield return null;
                }
                FacebookLabelUpdate -= facebookCallback;
                GameSystemManager.instance.StopLoadSpinner();
            }
            else if(twitterLogin)
            {
                GameSystemManager.instance.StartLoadSpinner(true);
                
                bool twitterLabelUpdated = false;
                Action twitterCallback = () => {
                    twitterLabelUpdated = true;
                };
                // Same wait as for Facebook: TwitterEventCallbacks fires TwitterLabelUpdate on
                // both login success and failure.
                TwitterLabelUpdate += twitterCallback;
                TwitterLoginorLogout();
                while(!twitterLabelUpdated) {
                    yield return null;
                }
                TwitterLabelUpdate -= twitterCallback;
                GameSystemManager.instance.StopLoadSpinner();
            }
            else if(facebookShare) 
            {
                GameSystemManager.instance.StartLoadSpinner(true);
                yield return StartCoroutine(this.PostFacebook(inputText));
                GameSystemManager.instance.StopLoadSpinner();
            }
            else if(twitterShare)
            {
                GameSystemManager.instance.StartLoadSpinner(true);
                yield return StartCoroutine(this.PostTwitter(inputText));
                GameSystemManager.instance.StopLoadSpinner();
            }

            // Called after every pass, including the last one that ends the loop.
            if(finishCallback != null) 
            {
                finishCallback(inputText);
            }
        }
    }

    private IEnumerator GameCenterMessageDialog(string title, string message, Action callback)
    {
        // Time.timeScale is set back to 1 whatever button is pressed, but the callback is skipped
        // when the dialog closes as ".DialogManager.ErrorForceClose".
        BrisanixRebootDialog dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_001"), false);
        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) => {
            Time.timeScale = 1f;
            if(btn != ".DialogManager.ErrorForceClose")
            {
                callback();
            }
        }));
    }

    private IEnumerator GameCenterAccountCompareCoroutine()
    {
        // A stored ID that differs from the signed-in platform ID, or no stored ID for a
        // registered user, pauses the game and sends it to the title scene after the dialog;
        // without a platform login nothing happens.
        gameCenterID = UserSetting.dataSaveUtil.GetString(GameCenterSavePrefString, string.Empty);
        if(gameCenterID != string.Empty) 
        {
            if(instance.IsPlatformLogin())
            {
                if(gameCenterID != instance.GetPlatformId())
                {
                    Time.timeScale = 0f;
                    yield return StartCoroutine(GameCenterMessageDialog(LocalizeManager.Get("Transfer_012_001"), LocalizeManager.Get("Transfer_012_002"), () => {
                        SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
                    }));
                }
            }
        }
        else
        {
            if(UserSetting.isUserRegister())
            {
                Time.timeScale = 0f;
                yield return StartCoroutine(GameCenterMessageDialog(LocalizeManager.Get("Transfer_012_001"), LocalizeManager.Get("Transfer_012_002"), () => {
                    SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
                }));
            }
        }
        yield return null;
    }
}
