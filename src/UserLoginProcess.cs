/*
 * Registers a new account if none is stored locally, then logs in. The result is reported through
 * the callback passed to Exec, and the object's own GameObject is destroyed. Exec loads the local
 * settings, runs UsersCreater only for an unregistered user, and polls until the server reply sets
 * a local flag; it then runs UsersLogin. UsersLogin builds its request from the stored credentials
 * plus device and language values. It repeats the login call while a dialog handler asks for a
 * retry, and stores the returned session data on success. Afterwards it may send reports and
 * switch to character creation. Server replies arrive in callbacks, so each coroutine waits by
 * yielding frame by frame on a local flag. The result callback is invoked only through
 * CloseProcess.
 */
using System;
using System.Collections;
using UnityEngine;
using TALDAREN;
using LocalizeManager = TALDAREN.LocalizeManager;
using System.Collections.Generic;
public class UserLoginProcess : SingletonMonoBehaviour<UserLoginProcess>
{
	public enum ProcessResult
	{
		Success,
		Faild
	}
	string loginUserName = string.Empty;

	System.Action<ProcessResult> callback;
	public bool changeSceneTutorial;

	/// <summary>
	/// Set from Application.genuine by InitalizeSettings_; when it is false, UsersLogin adds bit 4
	/// to device_code.
	/// </summary>
	bool initalized_;

	/// <summary>
	/// The appearance and job arguments are used only when no registration is stored locally.
	/// </summary>
	public IEnumerator Exec(System.Action<ProcessResult> callback, string name, int gender, int face, int facecolor, int hair, int hairColor, BrisanixJobType jobType, int gesture_id, GameServer.Protocol.UsersCreater.Floor[] floors)
	{
		this.callback = callback;

		this.loginUserName = name;

		// ローカルのユーザー情報を読み込みます.
		TALDAREN.UserSetting.Load();

		// 登録済みか?
		bool isRegisterFinished = TALDAREN.UserSetting.isUserRegister();

		// 未登録の場合はユーザー登録処理.
		if (isRegisterFinished == false)
		{
			// If registration fails, CloseProcess runs and the flag is never set. The wait below
			// then continues until the GameObject's destruction stops its coroutines.
			UsersCreater(
				() => { isRegisterFinished = true; },
				name, gender, face, facecolor, hair, hairColor, jobType, gesture_id, floors
				);
		}

		// ユーザー登録終了を待機.
		while (isRegisterFinished == false) yield return null;

		// ユーザーログイン処理.
		yield return StartCoroutine(UsersLogin());
	}

	void UsersCreater(System.Action registerCallback, string name, int gender, int face, int facecolor, int hair, int hairColor, BrisanixJobType jobType, int gesture_id, GameServer.Protocol.UsersCreater.Floor[] floors)
	{
		// ユーザー登録処理
		string language = string.Empty;
		string country = string.Empty;
		// Fills the language and country codes from the current LocalizeManager language.
		Language.GetLanguageCode(LocalizeManager.language, out language, out country);

		GameServer.Protocol.UsersCreater.Request request = new GameServer.Protocol.UsersCreater.Request();
		request.language_code = language;
		request.country_code = country;
		request.name = name;
		request.sex = gender;
		request.face_type = face;
		request.skin_color = facecolor;
		request.hair_type = hair;
		request.hair_color = hairColor;
		request.job_type = (int)jobType;
		request.gesture_id = gesture_id;
		request.floors = floors;
		request.tutorial_user_id = GameInfoBrisanix.instance.tutorialUserID;

		// On success the new credentials are stored before registerCallback runs, so UsersLogin
		// reads them.
		BrisanixServiceManager.service.gsConnection.UsersCreater(
			request,
			(response, err) =>
			{
				if (err == AsyncRequestError.None)
				{
					UserSetting.userID = response.user_id;
					UserSetting.password = response.password;

					// ユーザー登録完了を通知.
					registerCallback();
				}
				else
				{
					CloseProcess(ProcessResult.Faild);
					return;
				}
			});
	}

	/// <summary>
	/// Overwrites the stored credentials only with non-null values from the reply.
	/// </summary>
	public IEnumerator UsersPlatformInfo()
	{
		GameServer.Protocol.UserPlatformInfo.Request request = new GameServer.Protocol.UserPlatformInfo.Request();
		request.platform_user_id = SocialNetworkSystemnsManager.instance.GetPlatformId();
		bool isDone = false;
		BrisanixServiceManager.service.gsConnection.UserPlatformInfo(
			request,
			(response, err) =>
			{
				// Set before the error check so that the wait below also ends on failure.
				isDone = true;
				if (err == AsyncRequestError.None)
				{
					if (response.user_id != null) UserSetting.userID = response.user_id;
					if (response.password != null) UserSetting.password = response.password;
				}
				else
				{
					CloseProcess(ProcessResult.Faild);
					return;
				}
			});
		while (isDone == false) yield return null;

	}

	public IEnumerator UsersLogin()
	{
		GameServer.Protocol.UsersLogin.Request request = new GameServer.Protocol.UsersLogin.Request();

		// Comes from a registration just completed or from credentials loaded earlier.
		request.user_id = UserSetting.userID;
		request.password = UserSetting.password;
		// PushNotification用の識別ID
		request.device_token = GameInfoBrisanix.instance.pushNotificationRegistrationID;
		// device_code and device_query both start from the same value and are masked differently
		// below.
		request.device_code = BrisanixDspLib.dspColorNo;
		request.device_query = BrisanixDspLib.dspColorNo;

		// ユーザーの現在の言語設定.
		string languageCode = string.Empty;
		string countryCode = string.Empty;
		Language.GetLanguageCode(LocalizeManager.language, out languageCode, out countryCode);

		request.language_code = languageCode;
		request.language_serialize = BrisanixDspPack.languageLabel;
		request.language_class = BrisanixDspPack.languageClass;
		request.language_attribute = BrisanixDspPack.languageAttribute;
		request.language_first = BrisanixDspPack.languageFirst;

		// device_code keeps only bit 1 and device_query only bit 2. Example: a value of 7 gives 1
		// and 2; a value of 4 gives 0 and 0.
		if (request.device_code > 0)
		{
			request.device_code &= 1u;
		}
		if (request.device_query > 0)
		{
			request.device_query &= 2u;
		}

		// Waits for InitalizeSettings_ so that initalized_ is current before it is read.
		yield return StartCoroutine(InitalizeSettings_());

		if (initalized_ == false)
		{
			// Example: a device_code of 1 with initalized_ false becomes 5.
			request.device_code |= 4u;
		}

		bool changeSceneFlag = false;

		// Sends the same request again on each pass; only the dialog handlers set isRetry to true.
		while (true)
		{
			bool isDone = false;
			GameServer.Protocol.UsersLogin.Response loginResponse = null;
			AsyncRequestError loginError = AsyncRequestError.None;
			BrisanixServiceManager.service.gsConnection.UsersLogin(request,
			(response, err) =>
			{
				if (err == AsyncRequestError.None)
				{
					// login_id and request_id are read with uint.Parse, which throws on
					// non-numeric text.
					UserSetting.authenticityToken = response.authenticity_token;
					UserSetting.loginID = uint.Parse(response.login_id);
					UserSetting.RequestID = uint.Parse(response.request_id);
					UserSetting.userName = response.name;

					GameInfoBrisanix.instance.SetDefenseInfo(response.defense_info);
					GameInfoBrisanix.instance.eventID = response.event_id;
					GameInfoBrisanix.instance.SetRestriction(response.restrictions);
					GameInfoBrisanix.instance.SetLoginBonusDays(response.rookie_login_bonus_days);
				}
				// The response and error are copied out so the branch below runs in the coroutine
				// after the wait.
				loginResponse = response;
				loginError = err;
				isDone = true;
			});

			while (isDone == false) yield return null;

			bool isRetry = false;

			if (loginError == AsyncRequestError.None)
			{
				// Saves the login, reports success, and leaves the loop because isRetry stays
				// false.
				UserSetting.SaveLogin();

				CloseProcess(ProcessResult.Success);

			}
			else if (loginError == AsyncRequestError.UserDefenseInfo)
			{
				// The dialog is built from the response's unlock_second. OKButton retries; any
				// other button name ends the loop without calling CloseProcess.
				BeingAttackedDialog dialog = new BeingAttackedDialog(loginResponse.unlock_second);
				yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, buttonName =>
				{
					switch (buttonName)
					{
						case "OKButton":
							isRetry = true;
							break;
					}
				}));
			}
			else if (loginError == AsyncRequestError.AuthenticityToken)
			{
				// On OK, clears PlayerPrefs and the local user and login data, and sets
				// changeSceneFlag so the code after the loop moves to character creation.
				BrisanixOkButtonOnlyDialogS dialogConfirm =
					new BrisanixOkButtonOnlyDialogS(LocalizeManager.Get("Account_Erase_001"),
						LocalizeManager.Get("Account_Erase_002"),
						LocalizeManager.Get("Button_Txt_001"));

				yield return StartCoroutine(DialogManager.instance.Exec(dialogConfirm, false,
					buttonName =>
					{
						switch (buttonName)
						{
							case "OKButton":
								isRetry = false;
								changeSceneFlag = true;

								PlayerPrefs.DeleteAll();
								TALDAREN.UserSetting.Clear();
								TALDAREN.UserSetting.ClearLoginData();
								break;
						}
					}));
			}
			else if (loginError == AsyncRequestError.BlockedUser)
			{
				// Any button press requests a retry, which follows a 5-second wait.
				BrisanixConfirmDialog dialog = new BrisanixConfirmDialog();
				dialog.title = LocalizeManager.Get("Account_Block_001");
				dialog.message = LocalizeManager.Get("Account_Block_002");
				dialog.useCloseButton = false;

				yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, delegate (string buttonName)
				{
					isRetry = true;
				}));
				yield return new WaitForSeconds(5);
			}
			else
			{
				// Any other error reports failure, and the loop then ends.
				CloseProcess(ProcessResult.Faild);
			}

			if (isRetry == false)
			{
				break;
			}
		}

		// Runs whichever way the loop ended. It records the user ID and the lowercased API URL,
		// then starts StartConnection.
		if (null != SmartBeatOptions.instance
			&& null != TALDAREN.Network.NetworkConnector.instance)
		{
			SmartBeatOptions.instance.SetSendUserID(UserSetting.userID);
			SmartBeatOptions.instance.AddExtraData("Server", TALDAREN.Network.NetworkConnector.instance.APIURL.ToString().ToLower());

			StartCoroutine(StartConnection());
		}

		if (changeSceneFlag)
		{
			// Resets locks, shows the loading UI, fades out, waits for the fade to finish, then
			// loads CharacterCreate and sets changeSceneTutorial.
			BrisanixGameSystemManager.instance.AllLockReset();
			WipeCtrl.instance.ShowLoadingIndicator();
			WipeCtrl.instance.ShowLoadingTips(Scene.Title);
			WipeCtrl.instance.FadeOut(BattleParams.instance.FadeSpeed, 1);

			while (WipeCtrl.instance.IsFadeingOut())
				yield return null;

			SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.CharacterCreate);
			changeSceneTutorial = true;
		}
	}

	// プラットフォーム登録.
	public IEnumerator PlatformRegist(Action<AsyncRequestError> callback)
	{
		GameServer.Protocol.UserPlatformRegist.Request request = new GameServer.Protocol.UserPlatformRegist.Request();
		request.platform_user_id = SocialNetworkSystemnsManager.instance.GetPlatformId();
		bool isDone = false;
		BrisanixServiceManager.service.gsConnection.UserPlatformRegist(
			request, (response, err) =>
			{
				isDone = true;
				callback(err);
			});
		while (isDone == false) yield return null;
	}

	/// <summary>
	/// Invokes callback only when the dialog returns exactly "OkButton".
	/// </summary>
	IEnumerator MessageDialog(string title, string message, System.Action<string> callback)
	{
		BrisanixOkButtonOnlyDialogS dialog = new BrisanixOkButtonOnlyDialogS(title, message, LocalizeManager.Get("Button_Txt_001"));
		yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (btn) =>
		{
			if (btn == "OkButton")
			{
				callback(btn);
			}
		}));
	}

	/// <summary>
	/// callback may be null. Destroy takes effect at the end of the frame, so the calling coroutine
	/// still finishes its current step.
	/// </summary>
	void CloseProcess(ProcessResult err)
	{
		if (callback != null)
			callback(err);

		UnityEngine.Object.Destroy(gameObject);
	}
	#region SmartBeat検証用の初期処理
	IEnumerator StartConnection()
	{
		// Dsp情報の取得
		if (BrisanixDspLib.dspColorNo != 0u)
		{
			// Bits 1 and 2 each send their own report; for example, a value of 3 sends both.
			if ((BrisanixDspLib.dspColorNo & 1u) != 0u)
			{
				SmartBeatOptions.SendReport("Connection faild (1).");
			}
			if ((BrisanixDspLib.dspColorNo & 2u) != 0u)
			{
				SmartBeatOptions.SendReport("Room faild (2).");
			}
		}

		yield return null;
	}

	IEnumerator InitalizeSettings_()
	{
		// Copies Application.genuine; the single yield makes this a coroutine that UsersLogin can
		// wait on.
		initalized_ = Application.genuine;
		yield return null;

	}
	#endregion SmartBeat検証用の初期処理
}
