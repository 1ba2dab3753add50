/*
 * Holds the player's login identity, session token and progress flags in static fields, and
 * persists them through one shared DataSaveUtil store. Login data is keyed per API endpoint: the
 * current user ID goes under "<apiurl>.id", and the name and password under
 * "<apiurl>.<userID>.name" and "<apiurl>.<userID>.password". SaveLogin, LoadLogin and
 * ClearLoginData therefore only meet when they see the same APIURL and userID. Load goes through
 * LoadLogin, which first reloads the store with LoadPerf and then reads the saved ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TALDAREN.Network;

namespace TALDAREN
{
	// ローカル保存データからの読み込み用・プレイヤーデータ保存用のクラス
	public class UserSetting
	{
		/// <summary>
		/// SaveLogin and LoadLogin cut userName to this many characters; for example, a
		/// 12-character name keeps its first 10.
		/// </summary>
		private const int maxUserNameLength = 10;
		public static string bundleVersion = "1.0.0";
		public static string userID = string.Empty;
		public static int verifyID = 0;
		public static string userName = string.Empty;
		public static string password = string.Empty;
		public static string authenticityToken = string.Empty;

		public static uint loginID = 0;				//ログイン通信数

		public static uint RequestID = 0;			//リクエストID

		public static DataSaveUtil dataSaveUtil = new DataSaveUtil ();
		public static int masterDataFileVersion = 0;
		/// <summary>
		/// This value is not cached in a field: each get reads the store, and each set writes and
		/// saves it at once.
		/// </summary>
		public static string masterdataHash {
			get {
				return dataSaveUtil.GetString ("masterdata_hash", string.Empty);
			}
			set {
				dataSaveUtil.SetString ("masterdata_hash", value);
				dataSaveUtil.Save();
			}
		}

		public static uint tutorialPhase = 0;			//通常ビンゴの進行状況(フェーズ)
		public static bool isMagicLaboTutorialFinished = false;
		public static bool isEnhancerTutorialFinished = false;

		public static void ClearLoginData() {
			string api_url_string = NetworkConnector.instance.APIURL.ToString();
			// The key is built while userID still holds the old ID; building it after userID is
			// reset below would point the password key at "<apiurl>.." instead.
			string key_string = string.Format ("{0}.{1}.", api_url_string, userID);
			dataSaveUtil.SetString ( key_string + "password" , string.Empty );
			dataSaveUtil.SetString ( string.Format("{0}.id", api_url_string) , string.Empty );
			userID = string.Empty;
			verifyID = 0;
			password = string.Empty;
			authenticityToken = string.Empty;
			// These unprefixed keys are also blanked, although nothing else in this class reads
			// them.
			dataSaveUtil.SetString ("user_id", userID);
			dataSaveUtil.SetString ("password", password);
			dataSaveUtil.SetString ("authenticityToken", authenticityToken);
			dataSaveUtil.Save ();
		}

		public static void SaveMasterVersion() {
			dataSaveUtil.SetInt ("masterdata_version", masterDataFileVersion);
			dataSaveUtil.Save ();
		}

		/// <summary>
		/// ログインデータの保存
		/// </summary>
		public static void SaveLogin()
		{
			if ( userName.Length > maxUserNameLength )
			{
				// Remove(n) drops every character from index n onward.
				userName = userName.Remove ( maxUserNameLength );
			}
			string api_url_string = NetworkConnector.instance.APIURL.ToString();
			string key_string = string.Format ("{0}.{1}.", api_url_string, userID);
			dataSaveUtil.SetString ( key_string + "name" , userName );
			dataSaveUtil.SetString ( key_string + "password" , password );
			dataSaveUtil.SetString ( string.Format("{0}.id", api_url_string) , userID );
			dataSaveUtil.Save ();
		}

		/// <summary>
		/// ログインデータの読込
		/// </summary>
		public static void LoadLogin()
		{
			//登録状況を取得
			LoadPerf();
            string api_url_string = NetworkConnector.instance.APIURL.ToString();
            // LoadPerf has just reloaded the store, so these reads return persisted values rather
            // than unsaved in-memory changes.
            userID = dataSaveUtil.GetString (string.Format("{0}.id", api_url_string), string.Empty);
			string key_string = string.Format ("{0}.{1}.", api_url_string, userID);
			// When no ID is stored, userName and password keep whatever values they already hold.
			if (userID != string.Empty) 
			{
				userName = dataSaveUtil.GetString ( key_string + "name" , string.Empty );
				password = dataSaveUtil.GetString ( key_string + "password" , string.Empty );
				if ( userName.Length > maxUserNameLength )
				{
					userName = userName.Remove ( maxUserNameLength );
				}
			}	
		}

		public static void Load(){
			// セーブデータの読み込み

			//ログインデータ
			LoadLogin();
		}

		/// <summary>
		/// ログイン用プロファイルが保存されているかどうか
		/// </summary>
		public static bool isUserRegister()	
		{
			return userID != string.Empty? true :  false; 
		}

		public static bool isLogin() {
			// Login state depends on the token, not on userID, and ClearLoginData empties the
			// token.
			return !string.IsNullOrEmpty(authenticityToken);
		}
			
		/// <summary>
		/// 現在登録されているユーザー名を取得
		/// </summary>
		public static string getUserName() {
			return userName;
		}

		/// <summary>
		/// 文字列をBase64エンコードする.
		/// </summary>
		/// <returns>The base64.</returns>
		/// <param name="s">入力文字列</param>
		public static string ToBase64(string s){
			return Convert.ToBase64String (System.Text.Encoding.UTF8.GetBytes (s));
		}

		public static string FromBase64(string s){
			// Input that is not valid Base64 makes Convert throw a FormatException.
			return System.Text.Encoding.UTF8.GetString (Convert.FromBase64String (s));
		}

		//パフォーマンス用プロファイルを読み出し。
		public static void LoadPerf(){
			//既存のパフォーマンス情報はクリア
			dataSaveUtil.Clear();
			// Clearing before loading means entries that were set but never saved are lost.
			dataSaveUtil.Load();
		}

		//消去
		public static void Clear(){
			UserSetting.dataSaveUtil.Clear();
			UserSetting.dataSaveUtil.Save();
		}
	}
}
