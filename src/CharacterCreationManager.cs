/*
 * Runs the first-launch choice screen as a coroutine state machine. If the tutorial flag is set it
 * loads the Tutorial scene at once; otherwise it fades in and shows one dialog or server step per
 * pass, chosen by a FirstCheck value. Dialog and server callbacks change the shared locals state,
 * endFlag, newEditFlag, isSuccess and the error texts, and the loop reads them on its next pass.
 * One exit starts a new game in the Tutorial scene. The other links a platform account, takes a
 * migration code and stores the returned credentials, then runs the user login and loads EditRoom
 * unless that login flagged a tutorial scene change.
 */
using TALDAREN;
using GameServer.Protocol;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Start fetches this component to clear its listeners, and RequireComponent makes Unity add it
/// alongside this script.
/// </summary>
[RequireComponent(typeof(AndroidBackButtonController))]
public class CharacterCreationManager : MonoBehaviour
{
    /// <summary>
    /// Steps of the InitializeFirstTime loop: each value picks one dialog or server exchange, and
    /// the callbacks pick the next value.
    /// </summary>
    private enum FirstCheck
    {
        /// <summary>
        /// Shows the main choice dialog, and is the fallback state after every cancel, failure or
        /// acknowledged error.
        /// </summary>
        Default,
        Warning,
        Login,
        InputPass,
        Result,
        InfoHelp,
        Error
    }

    /// <summary>
    /// Caches the NGUI main panel before the flow starts, then clears back-button listeners at the
    /// EndDefault priority, skipping that when GetComponent finds nothing.
    /// </summary>
    private void Start()
    {
        NGUIBridge.CacheMainPanel();
        // StartCoroutine runs InitializeFirstTime up to its first yield before returning, so the
        // fade and the first dialog's Exec coroutine are started before the listeners are cleared.
        base.StartCoroutine(this.InitializeFirstTime());
        AndroidBackButtonController component = base.GetComponent<AndroidBackButtonController>();
        if (null != component)
        {
            component.ClearEventListener(AndroidBackButtonController.Priority.EndDefault);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Each pass of the while loop waits for one dialog or request coroutine to finish, then yields
    /// a frame, so the next pass acts on the state its callback set.
    /// </summary>
    private IEnumerator InitializeFirstTime()
    {
        if (GameInfoBrisanix.instance.isTutorial)
        {
            SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Tutorial);
            yield break;
        }
        WipeCtrl.instance.HideLoadingIndicator();
        WipeCtrl.instance.HideLoadingTips();
        WipeCtrl.instance.FadeIn(BattleParams.instance.FadeSpeed, 1f);
        // Picks the path after the loop: true loads the Tutorial scene, false runs the user login.
        bool newEditFlag = false;
        bool endFlag = false;
        CharacterCreationManager.FirstCheck state = CharacterCreationManager.FirstCheck.Default;
        // Set only by a successful migration, and read by the Result dialog to decide whether OK
        // ends the loop.
        bool isSuccess = false;
        // Filled by a callback just before it switches to Error, and shown by the Error dialog;
        // the texts stay until the next failure overwrites them.
        string errorTitle = string.Empty;
        string errorMessage = string.Empty;
        while (!endFlag)
        {
            switch (state)
            {
                // Button1Sprite ends the loop on the new-game path, Button2Sprite moves to Warning
                // and InfoSprite to InfoHelp; any other button leaves state at Default, so the
                // dialog opens again.
                case CharacterCreationManager.FirstCheck.Default:
                    {
                        BrisanixFirstCheckDialog brisanixFirstCheckDialog = new BrisanixFirstCheckDialog();
                        yield return base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(brisanixFirstCheckDialog, false, delegate (string btn)
                        {
                            if (btn == "Button1Sprite")
                            {
                                endFlag = true;
                                newEditFlag = true;
                                // Logs tutorial progress only for an unregistered, non-tutorial
                                // user below StartNewGame. The state is raised before the request
                                // starts, so a repeat press fails the check and logs nothing. The
                                // request runs as its own coroutine, and the loop does not wait
                                // for it.
                                if (!UserSetting.isUserRegister() && !GameInfoBrisanix.instance.isTutorial && GameInfoBrisanix.instance.currentTutorialState < GameInfoBrisanix.TutorialState.StartNewGame)
                                {
                                    GameInfoBrisanix.instance.currentTutorialState = GameInfoBrisanix.TutorialState.StartNewGame;
                                    base.StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorial(GameInfoBrisanix.instance.currentTutorialState));
                                }
                            }
                            else if (btn == "Button2Sprite")
                            {
                                state = CharacterCreationManager.FirstCheck.Warning;
                                // Same guard as the new-game branch, but for the StartTransferData
                                // step.
                                if (!UserSetting.isUserRegister() && !GameInfoBrisanix.instance.isTutorial && GameInfoBrisanix.instance.currentTutorialState < GameInfoBrisanix.TutorialState.StartTransferData)
                                {
                                    GameInfoBrisanix.instance.currentTutorialState = GameInfoBrisanix.TutorialState.StartTransferData;
                                    base.StartCoroutine(GameInfoBrisanix.instance.RequestTorladexLogTutorial(GameInfoBrisanix.instance.currentTutorialState));
                                }
                            }
                            else if (btn == "InfoSprite")
                            {
                                state = CharacterCreationManager.FirstCheck.InfoHelp;
                            }
                        }));
                    }
                    break;
                // Only ButtonGoSprite goes on to the platform login; every other button returns to
                // the main choice.
                case CharacterCreationManager.FirstCheck.Warning:
                    {
                        BrisanixFirstCheckWarningDialog warningDialog = new BrisanixFirstCheckWarningDialog();
                        yield return base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(warningDialog, false, delegate (string btn)
                        {
                            if (btn == "ButtonGoSprite")
                            {
                                state = CharacterCreationManager.FirstCheck.Login;
                            }
                            else
                            {
                                state = CharacterCreationManager.FirstCheck.Default;
                            }
                        }));
                    }
                    break;
                // Logs in to the platform first when needed. Login failure logs out and returns to
                // Default, while success or an existing login goes on to the server lookup; until
                // that lookup's callback runs, state stays Login.
                case CharacterCreationManager.FirstCheck.Login:
                    {
                        bool checkPlatform = false;
                        if (!SocialNetworkSystemnsManager.instance.IsPlatformLogin())
                        {
                            yield return base.StartCoroutine(this.CheckPlatformLogin(delegate (bool success)
                            {
                                if (success)
                                {
                                    checkPlatform = true;
                                }
                                else
                                {
                                    SocialNetworkSystemnsManager.instance.GooglePlayGamesLogout();
                                    state = CharacterCreationManager.FirstCheck.Default;
                                }
                            }));
                        }
                        else
                        {
                            checkPlatform = true;
                        }
                        if (checkPlatform)
                        {
                            // Every outcome sets the next state. A request error logs out and
                            // returns to Default, and a missing user_id or password moves to the
                            // code entry. When both are present, it logs out and shows the
                            // OptionMenu error texts.
                            yield return base.StartCoroutine(this.CheckPlatformID(delegate (AsyncRequestError err, UserPlatformInfo.Response res)
                            {
                                if (err != AsyncRequestError.None)
                                {
                                    state = CharacterCreationManager.FirstCheck.Default;
                                    SocialNetworkSystemnsManager.instance.GooglePlayGamesLogout();
                                }
                                else if (string.IsNullOrEmpty(res.user_id) || string.IsNullOrEmpty(res.password))
                                {
                                    state = CharacterCreationManager.FirstCheck.InputPass;
                                }
                                else
                                {
                                    SocialNetworkSystemnsManager.instance.GooglePlayGamesLogout();
                                    state = CharacterCreationManager.FirstCheck.Error;
                                    errorTitle = LocalizeManager.Get("OptionMenu_008_001");
                                    errorMessage = LocalizeManager.GetSplitOS("OptionMenu_008_002");
                                }
                            }));
                        }
                    }
                    break;
                // ButtonSprite reads the entered code and any other button returns to Default. If
                // ButtonSprite yields an empty code, no request is sent and state stays InputPass,
                // so the dialog reappears.
                case CharacterCreationManager.FirstCheck.InputPass:
                    {
                        string passward = string.Empty;
                        BrisanixCheckPasswordDialog brisanixCheckPasswordDialog = new BrisanixCheckPasswordDialog();
                        yield return base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(brisanixCheckPasswordDialog, false, delegate (string btn)
                        {
                            switch (btn)
                            {
                                case "ButtonSprite":
                                    passward = brisanixCheckPasswordDialog.GetText();
                                    break;
                                default:
                                    state = CharacterCreationManager.FirstCheck.Default;
                                    break;
                            }
                        }));
                        if (passward != string.Empty)
                        {
                            yield return base.StartCoroutine(this.PlatformMigration(passward, delegate (AsyncRequestError err, UserPlatformMigration.Response response)
                            {
                                // Four known errors map to Error with their own texts, and only
                                // UserPlatformMigrationAlready also logs out. Any other error sets
                                // nothing, leaving state at InputPass, so the code dialog is shown
                                // again.
                                if (err != AsyncRequestError.None)
                                {
                                    if (err == AsyncRequestError.PlatformMigrationNotExists)
                                    {
                                        state = CharacterCreationManager.FirstCheck.Error;
                                        errorTitle = LocalizeManager.Get("Transfer_004_001");
                                        errorMessage = LocalizeManager.Get("Transfer_004_002");
                                    }
                                    else if (err == AsyncRequestError.PlatformMigrationNotSameCode)
                                    {
                                        state = CharacterCreationManager.FirstCheck.Error;
                                        errorTitle = LocalizeManager.Get("Transfer_005_001");
                                        errorMessage = LocalizeManager.Get("Transfer_005_002");
                                    }
                                    else if (err == AsyncRequestError.PlatformMigrationTimeOut)
                                    {
                                        state = CharacterCreationManager.FirstCheck.Error;
                                        errorTitle = LocalizeManager.Get("Transfer_006_001");
                                        errorMessage = LocalizeManager.Get("Transfer_006_002");
                                    }
                                    else if (err == AsyncRequestError.UserPlatformMigrationAlready)
                                    {
                                        SocialNetworkSystemnsManager.instance.GooglePlayGamesLogout();
                                        state = CharacterCreationManager.FirstCheck.Error;
                                        errorTitle = LocalizeManager.Get("Transfer_014_001");
                                        errorMessage = LocalizeManager.GetSplitOS("Transfer_014_002");
                                    }
                                }
                                else
                                {
                                    // The stored credentials are replaced field by field, and only
                                    // when the response supplies a non-null value.
                                    isSuccess = true;
                                    state = CharacterCreationManager.FirstCheck.Result;
                                    if (response.user_id != null)
                                    {
                                        UserSetting.userID = response.user_id;
                                    }
                                    if (response.password != null)
                                    {
                                        UserSetting.password = response.password;
                                    }
                                }
                            }));
                        }
                    }
                    break;
                // OK ends the loop with newEditFlag still false, so the login path runs when
                // isSuccess is set and the code entry reopens otherwise; any other button returns
                // to Default.
                case CharacterCreationManager.FirstCheck.Result:
                    {
                        string title = LocalizeManager.Get("Transfer_008_001");
                        string message = LocalizeManager.Get("Transfer_008_002");
                        BrisanixOkButtonOnlyDialogS resultDialog = new BrisanixOkButtonOnlyDialogS(title, message, LocalizeManager.Get("Button_Txt_001"));
                        yield return base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(resultDialog, false, delegate (string btn)
                        {
                            if (btn == "OKButton")
                            {
                                if (isSuccess)
                                {
                                    endFlag = true;
                                }
                                else
                                {
                                    state = CharacterCreationManager.FirstCheck.InputPass;
                                }
                            }
                            else
                            {
                                state = CharacterCreationManager.FirstCheck.Default;
                            }
                        }));
                    }
                    break;
                // The help dialog returns to Default whichever button closes it.
                case CharacterCreationManager.FirstCheck.InfoHelp:
                    {
                        BrisanixFirstCheckHelpDialog helpDialog = new BrisanixFirstCheckHelpDialog();
                        yield return base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(helpDialog, false, delegate (string btn)
                        {
                            state = CharacterCreationManager.FirstCheck.Default;
                        }));
                    }
                    break;
                // Shows the texts saved by the failing step, then returns to Default on any
                // button.
                case CharacterCreationManager.FirstCheck.Error:
                    {
                        BrisanixOkButtonOnlyDialogS errorDialog = new BrisanixOkButtonOnlyDialogS(errorTitle, errorMessage, LocalizeManager.Get("Button_Txt_001"));
                        yield return base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(errorDialog, false, delegate (string btn)
                        {
                            state = CharacterCreationManager.FirstCheck.Default;
                        }));
                    }
                    break;
            }
            // Waits one frame between steps, including after a callback that set endFlag, before
            // the loop condition is checked.
            yield return null;
        }
        if (newEditFlag)
        {
            SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Tutorial);
        }
        else
        {
            // Waits for the whole user login. EditRoom loads only when the login did not ask for
            // the tutorial, and the flag is then reset so it does not carry into a later login.
            yield return base.StartCoroutine(SingletonMonoBehaviour<UserLoginProcess>.instance.UsersLogin());
            if (!SingletonMonoBehaviour<UserLoginProcess>.instance.changeSceneTutorial)
            {
                SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.EditRoom);
            }
            SingletonMonoBehaviour<UserLoginProcess>.instance.changeSceneTutorial = false;
        }
        yield break;
    }

    /// <summary>
    /// Sends the platform user id with the entered code, then polls once per frame until the
    /// response delegate sets isDone. The caller's callback runs inside that delegate with the
    /// arguments swapped to error first, so its state changes are in place when this coroutine
    /// ends.
    /// </summary>
    private IEnumerator PlatformMigration(string migrationCode, Action<AsyncRequestError, UserPlatformMigration.Response> callback)
    {
        UserPlatformMigration.Request request = new UserPlatformMigration.Request();
        request.platform_user_id = SocialNetworkSystemnsManager.instance.GetPlatformId();
        request.migration_code = migrationCode;
        bool isDone = false;
        BrisanixServiceManager.service.gsConnection.UserPlatformMigration(request, delegate (UserPlatformMigration.Response response, AsyncRequestError err)
        {
            isDone = true;
            callback(err, response);
        });
        while (!isDone)
        {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Asks the server what is stored for the current platform id, using the same poll-until-done
    /// pattern as PlatformMigration.
    /// </summary>
    private IEnumerator CheckPlatformID(Action<AsyncRequestError, UserPlatformInfo.Response> callback)
    {
        UserPlatformInfo.Request request = new UserPlatformInfo.Request();
        request.platform_user_id = SocialNetworkSystemnsManager.instance.GetPlatformId();
        bool isDone = false;
        BrisanixServiceManager.service.gsConnection.UserPlatformInfo(request, delegate (UserPlatformInfo.Response response, AsyncRequestError err)
        {
            isDone = true;
            callback(err, response);
        });
        while (!isDone)
        {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Starts the platform login and waits frame by frame until the manager reports that the login
    /// action has finished. It then passes Unity's Social.Active.localUser.authenticated to the
    /// callback as the success value.
    /// </summary>
    private IEnumerator CheckPlatformLogin(Action<bool> callback)
    {
        SocialNetworkSystemnsManager.instance.GooglePlayLogin(true, false);
        while (!SocialNetworkSystemnsManager.instance.isPlatformLoginAction)
        {
            yield return null;
        }
        callback(UnityEngine.Social.Active.localUser.authenticated);
        yield break;
    }
}
