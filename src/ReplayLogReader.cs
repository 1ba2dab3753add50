/*
 * Replays a recorded battle from a log of RPC calls. The loaders decompress gzip data, and
 * DeserializeCoroutine parses it one JSON record per line into logList, normalizing parameter
 * types; GetInGameTime then measures the match length. InitializeMap must run before Play: it
 * applies the match info and executes and removes every record up to the first
 * InstantiateCompleteClientSide. Play starts PlayCoroutine, which advances elapsedTime by scaled
 * frame time and passes each due record to Exec, which forwards it to RPCManager.OnRPC. Exec also
 * chooses the camera target (own player, leader or first listed player) and fills the replay UI.
 * Speed and pause work through Time.timeScale via playSpeed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;
using System;
using System.Diagnostics;
using System.Linq;

[RequireComponent (typeof(RPCManager))]
public partial class ReplayLogReader : Photon.MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened reader.
	/// </summary>
	public static ReplayLogReader instance { get; private set; }
	/// <summary>
	/// In seconds, compared with inGameTime: a match of two seconds or less is rejected by
	/// PlayCoroutine and IsReplayableLog.
	/// </summary>
	public const int ErrorLogTime = 2;

	[Serializable]
	public class LogFormat {
		[SerializeField] public long time;
		[SerializeField] public string room;
		[SerializeField] public int sourceID;
		[SerializeField] public int senderID;
		[SerializeField] public string target;
		[SerializeField] public string method;
		[SerializeField] public object[] parameters;
	}

	public bool isPlaying {
		get;
		private set;
	}

	public bool isPausing {
		get;
		private set;
	}

	/// <summary>
	/// Setting speedState alone changes nothing; PlayCoroutineAfterPause maps it to playSpeed 1, 2,
	/// 4 or 8.
	/// </summary>
	public enum ReplaySpeedState {
		x1 = 0,
		x2 = 1,
		x4 = 2,
		x8 = 3
	}

	private List<LogFormat> logList;
	/// <summary>
	/// Index of the first record PlayCoroutine has not yet executed.
	/// </summary>
	private int logIndex;
	/// <summary>
	/// Index of the record most recently passed to Exec, exposed through Line and RPC.
	/// </summary>
	private int logLine;
	internal int Line {
		get { return logLine; }
	}
	internal string RPC {
		get {
			// Returns the JSON of the record most recently passed to Exec.
			return JsonConvert.SerializeObject (logList[logLine]);
		}
	}

	private float localPlaySpeed = 1.0f;
	/// <summary>
	/// Seconds; set by ReadMatchingInfo and ReadCreateUnit, and copied into elapsedTime by Play so
	/// records up to that time count as already played.
	/// </summary>
	private float marginTime = 0.0f;
	public float playSpeed {
		get { return localPlaySpeed; }
		set {
			localPlaySpeed = value;
			// timeScale is global, so playSpeed 0 freezes all scaled time in the scene, including
			// the Time.deltaTime that drives elapsedTime.
			Time.timeScale = value;
		}
	}
	public float elapsedTime {
		get;
		private set;
	}
	/// <summary>
	/// Whole seconds between the CountStartClientSide record and the result record.
	/// </summary>
	public long inGameTime {
		get;
		private set;
	}
	private Camera mainCamera;
	private Transform activeCamTarget;
	/// <summary>
	/// PhotonView ID of the followed player, used by ChangeCam to find its place in the player
	/// list.
	/// </summary>
	private int camTargetPlyaerID;
	private string battleLogPath;

	// リトライ検知用
	private int loglifeHours = 186;
	/// <summary>
	/// While true, Exec ignores every record. It is set by the ResultPanelClientSide record or
	/// ForceComplete, and cleared in Awake and after each deserialization.
	/// </summary>
	private bool complete = false;
	/// <summary>
	/// Becomes true once DeserializeCoroutine has filled logList.
	/// </summary>
	public bool isReady {
		get;
		private set;
	}

	//自分・リーダIDの格納
	private bool camSettedMyPlayer = false;
	/// <summary>
	/// Each flag, once true, stops Exec's camera search from choosing the same kind of player
	/// again.
	/// </summary>
	private bool camSettedLeader = false;

	public int resourceGold;
	public int resourceMana;
	public int resourceDarkMana;
	/// <summary>
	/// Null until ChangeResouce runs; PlayCoroutine refreshes the fortress resource UI only when it
	/// is set.
	/// </summary>
	public TALDAREN.Network.CommonResponse.RESOURCERATIO resourceRatio {
		get; private set;
	} 

	public int orbNum;
	public string replayLeader;

	private RPCManager rpc;

	public ReplaySpeedState speedState { get; set; }
	public int allPlayerMaterial { get; set; }

	void Awake ()
	{
		instance = this;
		rpc = gameObject.GetComponent<RPCManager> ();
		mainCamera = Camera.main;
		// The directory is created here so that RefleshCacheFile and the cache write in
		// LoadfromNetwork find it.
		battleLogPath = Path.Combine (DataSaveUtil.AppTmpPath, "BattleLog");
		if (!Directory.Exists (battleLogPath)) {
			Directory.CreateDirectory (battleLogPath);
		}
		complete = false;
		allPlayerMaterial = 0;

		// リーダー,最初のアバターを取れなかった時のリトライ用
		setFirstPlayerList = false;
		setTutorialDefenceBruteSet = false;
	}

	void Start ()
	{
		speedState = ReplaySpeedState.x1;
		playSpeed = 1.0f;
	}

	void Update ()
	{
	}

	/// <summary>
	/// The first call resets the log position and starts PlayCoroutine. A call while already
	/// playing only restores the speed after a pause.
	/// </summary>
	public void Play ()
	{
		if (isPlaying == false) {
			isPlaying = true;
			logIndex = 0;
			elapsedTime = marginTime;

			// 初回起動時 再生速度が1.0f以外にすると、通信が発生してからスピードが変わる
			if (playSpeed == 0) {
				playSpeed = 1f;
			}

			// Started by name so that Stop can end it with StopCoroutine("PlayCoroutine").
			StartCoroutine ("PlayCoroutine");
		} else {
			StartCoroutine (PlayCoroutineAfterPause ());
		}

		isPausing = false;

	}

	IEnumerator PlayCoroutineAfterPause ()
	{
		// Waits one frame, matching the delay in PauseCorotuine.
		yield return null;

		// Restores the playSpeed of the current speed state, which is 0 after a pause.
		switch (speedState) {
		case ReplaySpeedState.x1:
			playSpeed = 1f;
			break;
		case ReplaySpeedState.x2:
			playSpeed = 2f;
			break;
		case ReplaySpeedState.x4:
			playSpeed = 4f;
			break;
		case ReplaySpeedState.x8:
			playSpeed = 8f;
			break;
		}

		isPausing = false;
	}

	public void Pause ()
	{
		StartCoroutine (PauseCorotuine ());
	}

	IEnumerator PauseCorotuine ()
	{
		yield return null;

		// The guard keeps a repeated Pause from running this body again.
		if (isPausing == false) {
			playSpeed = 0;
			isPausing = true;
		}
	}

	/// <summary>
	/// logIndex and elapsedTime are left as they are; only the next Play resets them. The freeze is
	/// applied a frame later by InitializePause.
	/// </summary>
	public void Stop ()
	{
		StopCoroutine ("PlayCoroutine");
		isPlaying = false;
		isPausing = false;
		StartCoroutine (InitializePause ());
	}


	/// <summary>
	/// Example: CountStartClientSide at 5000 ms and ResultPanelClientSide at 125500 ms give (125500
	/// - 5000) / 1000 = 120 s. If no start record exists, inGameTime keeps its previous value.
	/// </summary>
	void GetInGameTime ()
	{
		int logCount = logList.Count;
		long startTimeInGame = 0;
		long endTimeInGame = 0;
		long endTimeInGameAlt = 0;

		// 2/1バトル終了時のエラー原因判明までのリプレイ回避処置
		for (int i = 0; i < logCount; i++) {
			if (logList [i].method == "CountStartClientSide") {
				startTimeInGame = logList [i].time;
				break;
			}
		}
		// Scans backward and stops before index 0. The largest time seen is the fallback end,
		// which covers indices 1 to last when no result record exists.
		for (int i = logCount - 1; i > 0; i--) {
			if (logList [i].method == "ResultPanelClientSide"
			    || logList [i].method == "RaidResultPanelClientSide") {
				endTimeInGame = logList [i].time;
				break;
			}
			if (endTimeInGameAlt < logList [i].time) {
				endTimeInGameAlt = logList [i].time;
			}
		}

		if (endTimeInGame == 0) {
			endTimeInGame = endTimeInGameAlt;
			// Makes PlayCoroutine call EndGameClientSide after the last record has played.
			isResultErrorLog = true;
		}

		if (startTimeInGame != 0 && endTimeInGame != 0) {
			inGameTime = (endTimeInGame - startTimeInGame) / 1000;
		}
		
	}

	/// <summary>
	/// Finds the followed player in the list, then walks forward cyclically to the next active one.
	/// With 4 players and the current one at index 2, it tries 3, 0, then 1. If the current player
	/// is not found or none is active, the camera stays put.
	/// </summary>
	public void ChangeCam ()
	{
		BattleSceneCtrl ctrl = BattleSceneCtrl.instance;
		int listNum = ctrl.GetPlayerListNum ();
		for (int i = 0; i < listNum; i++) {
			if (ctrl.GetPlayerViewIDFromPlayerList (i) == camTargetPlyaerID) {
				for (int j = 1; j < listNum; j++) {
					PlayerCtrl nextTarget = ctrl.GetPlayerCtrlFromPlayerList ((i + j) % listNum);
					int nextId = ctrl.GetPlayerViewIDFromPlayerList ((i + j) % listNum);
					if (nextTarget != null && nextTarget.gameObject.activeSelf) {
						//タグ変更
						if (GameInfoBrisanix.instance.isRaid == false) {
							ChangeCamView (nextTarget.gameObject, nextId);
						} else {
							RaidChangeCamView (nextTarget.gameObject, nextId);
						}
						break;
					}
				}

				break;
			}
		}
	}

	/// <summary>
	/// Rebinds BattleSceneCtrl's own-player fields and sound listener to the target. Scene code
	/// reading those fields, and the camera's SetLookTarget, then follow that player.
	/// </summary>
	public void ChangeCamView (GameObject target, int playerId)
	{
		camTargetPlyaerID = playerId;

		activeCamTarget = target.transform;
		BattleSceneCtrl.instance.myPlayer = target;
		BattleSceneCtrl.instance.soundListenerTransform = target.transform;
		PlayerCtrl pCtrl = BattleSceneCtrl.instance.myPlayer.GetComponent<PlayerCtrl> ();
		BattleSceneCtrl.instance.myPlayerCtrl = pCtrl;
		BattleSceneCtrl.instance.myPlayerStatus = pCtrl.status;
		BattleSceneCtrl.instance.myPlayerPhotonView 
			= BattleSceneCtrl.instance.myPlayerCtrl.photonView;
		mainCamera.SendMessage ("SetLookTarget", activeCamTarget);

		// Runs as a coroutine because it has to wait until the player's ownerUserId is known.
		StartCoroutine (ChangeResouce ());

		ReplayUIContainer.instance.Show ();

		// In tutorial defence the level, league, name, icons and MVP calculation are skipped.
		if (GameInfoBrisanix.instance.battleMode != 
			GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
			ReplayUIContainer ui = ReplayUIContainer.instance;
			ui.SetLevel (pCtrl.status);
			ui.SetLeagueIcon ();
			ui.SetNameLabel ();
			ui.SetFaceSpriteVisible (true);
			BrisanixIconManager.ChangeHairIcon (ui.playerHairIcon, 
				(int)pCtrl.status.gender, 
				pCtrl.status.figure.hair_type,
				pCtrl.status.figure.hair_color);
			BrisanixIconManager.ChangeFaceIcon (ui.playerFaceIcon, 
				(int)pCtrl.status.gender, 
				pCtrl.status.figure.face_type,
				pCtrl.status.figure.skin_color);
	
			BattleSceneCtrl.instance.CalcMVP ();
		}

		CanvasManager.instance.ChangeStatusIconPosition ();
	}

	/// <summary>
	/// Same rebinding as ChangeCamView, without the resource coroutine. The player panel is filled
	/// only when there was no previous target, and the call sets
	/// isCalledFirstSetupPlayerEtcClientSide so Exec does not fill it again.
	/// </summary>
	public void RaidChangeCamView (GameObject target, int playerId)
	{
		Transform preCamTarget = this.activeCamTarget;
		this.camTargetPlyaerID = playerId;

		activeCamTarget = target.transform;
		BattleSceneCtrl.instance.myPlayer = target;
		BattleSceneCtrl.instance.soundListenerTransform = target.transform;
		PlayerCtrl pCtrl = BattleSceneCtrl.instance.myPlayer.GetComponent<PlayerCtrl> ();
		BattleSceneCtrl.instance.myPlayerCtrl = pCtrl;
		BattleSceneCtrl.instance.myPlayerStatus = pCtrl.status;
		BattleSceneCtrl.instance.myPlayerPhotonView 
			= BattleSceneCtrl.instance.myPlayerCtrl.photonView;
		mainCamera.SendMessage ("SetLookTarget", activeCamTarget);

		ReplayUIContainer.instance.Show ();
		CanvasManager.instance.ChangeStatusIconPosition ();

		// 各RaidRankingRecordのuser_idが取れなくてDictionaryの検索がエラーになっていたので
		// 最初のリトライのために初期化しておく
		if (preCamTarget == null) {
			ReplayUIContainer ui = ReplayUIContainer.instance;

			ui.SetLevel (pCtrl.status.level.ToString ());
			ui.SetLeagueIcon ();
			ui.SetNameLabel ();
			ui.SetFaceSpriteVisible (true);
			BrisanixIconManager.ChangeHairIcon (ui.playerHairIcon, 
				(int)pCtrl.status.gender, 
				pCtrl.status.figure.hair_type,
				pCtrl.status.figure.hair_color);
			BrisanixIconManager.ChangeFaceIcon (ui.playerFaceIcon, 
				(int)pCtrl.status.gender, 
				pCtrl.status.figure.face_type,
				pCtrl.status.figure.skin_color);

			isCalledFirstSetupPlayerEtcClientSide = true;

			ReplayUIContainer.instance.Show ();
		}
	}

	//Material推移を画面下部パネルに反映するため別で呼び出す
	IEnumerator ChangeResouce ()
	{
		PlayerCtrl ctrl = BattleSceneCtrl.instance.myPlayer.GetComponent<PlayerCtrl> ();
		if (ctrl == null) {
			yield break;
		}

		while (string.IsNullOrEmpty (ctrl.ownerUserId)) {
			yield return null;
		}

		if (GameInfoBrisanix.instance.matchingInfo.users_resource_ratio == null) {
			yield break;
		}
			
		TALDAREN.Network.CommonResponse.RESOURCERATIO targetRatio = GameInfoBrisanix.instance.matchingInfo.users_resource_ratio.Find (
			c => c.user_id == ctrl.ownerUserId);
			
		if (targetRatio == null) {
			resourceRatio = new TALDAREN.Network.CommonResponse.RESOURCERATIO ();
			resourceRatio.gold = 0f;
			resourceRatio.mana = 0f;
			resourceRatio.darkmana = 0f;
		} else {
			resourceRatio = targetRatio;
		}
		//はじめからUIに入ってる場合は倍率の入り方が不十分になるので最初にも強制で入れる
		ReplayUIContainer.instance.UpdateFortressResources ();
		BattleResourceCounterUIManager.instance.goldCounter.SetRatio (resourceRatio.gold);
		BattleResourceCounterUIManager.instance.manaCounter.SetRatio (resourceRatio.mana);
		BattleResourceCounterUIManager.instance.darkManaCounter.SetRatio (resourceRatio.darkmana);

		if (BattleMaterialCounter.DirectCounter != null) {
			BattleMaterialCounter.DirectCounter (ctrl.materials);
		}
	}

	/// <summary>
	/// マップ初期化
	/// </summary>
	public void InitializeMap ()
	{
		ReadMatchingInfo ();
		ReadCreateUnit ();
	}

	IEnumerator InitializePause ()
	{
		yield return null;
		playSpeed = 0f;
	}

	/// <summary>
	/// 試合情報を読み込む
	/// </summary>
	void ReadMatchingInfo ()
	{
		// Uses only the first Setup/MatchInfo record. parameters[0] holds a JSON string parsed as
		// raid or normal match info. The record is removed so later steps never execute it.
		if (isPlaying == false) {
			int count = logList.Count;
			for (int i = 0; i < count; i++) {
				var log = logList [i];
				if (log.target == "Setup" && log.method == "MatchInfo") {
					if (GameInfoBrisanix.instance.isRaid == true) {
						GameInfoBrisanix.instance.raidMatchingInfo = JsonConvert
							.DeserializeObject<GameServer.Protocol.RAID_ROOM_BOSS_INFO> (
							(string)log.parameters [0]);
					} else {
						GameInfoBrisanix.instance.matchingInfo = JsonConvert
							.DeserializeObject<TALDAREN.Network.CommonResponse.MATCHING_USER_INFO> (
							(string)log.parameters [0]);
					}
					marginTime = log.time / 1000.0f;
					logList.Remove (log);
					break;
				}
			}
		}
	}

	/// <summary>
	/// ユニット等の生成を行う
	/// </summary>
	void ReadCreateUnit ()
	{
		// Executes, in order, every record up to and including the first
		// InstantiateCompleteClientSide, removing each. With A, B, Complete, D: A and B run and
		// are removed, with i and count stepped back to stay on index 0. Complete runs, marginTime
		// becomes D.time / 1000, and Complete is removed, so playback begins due at D.
		if (isPlaying == false) {
			// 削除を行う
			int count = logList.Count;
			for (int i = 0; i < count; i++) {
				var log = logList [i];

				if (log.method != "InstantiateCompleteClientSide") {

					Exec (log, i);
					logList.Remove (log);
					i--;
					count--;

				} else {
					Exec (log, i);

					// 生成完了を持った次のログからスタートするので、時間をもとに合わせる
					if (i + 1 < logList.Count) {
						marginTime = logList [i + 1].time / 1000.0f;
					}
					logList.Remove (log);
					break;
				}
			}
		}

	}

	IEnumerator PlayCoroutine ()
	{
		// A match of two seconds or less, or an empty log, ends the battle at once without
		// replaying.
		if (inGameTime <= ErrorLogTime
		   || logList.Count <= 0) {//勢いでバトル始めて即終了はエラー扱い
			BattleSceneCtrl.instance.EndGameClientSide ();
			yield break;
		}	
		var isResultSkip = false;
		// Logを読む
		while (isPlaying == true) {
			// deltaTime is scaled, so at x4 elapsedTime advances four times as fast, and it stops
			// during a pause.
			elapsedTime += Time.deltaTime;

			// Executes every record that is due this frame. If the loop runs off the end, all
			// records are due, and the lastStamp check below ends the coroutine in the same frame.
			for (int i = logIndex; i < logList.Count; i++) {
				var log = logList [i];
				if (isResultSkip) {
					if (log.method != "ResultPanelClientSide") {
						continue;
					}

					isResultSkip = false;
				}

				// Example: 12345 ms becomes 12.345 s on the same clock as elapsedTime.
				float timestamp = log.time / 1000.0f;
				if (elapsedTime >= timestamp) {
					Exec (log, i);
				} else {
					logIndex = i;
					break;
				}
			}

			if (resourceRatio != null) {
				ReplayUIContainer.instance.UpdateFortressResources ();
			}
			// The coroutine ends once the last timestamp is reached; isPlaying stays true.
			var lastStamp = logList [logList.Count - 1].time / 1000.0f;
			if (elapsedTime >= lastStamp) {//ExitCoru & ResultPanel起動前にラスト動作確認
				if (isResultErrorLog == true) {
					BattleSceneCtrl.instance.EndGameClientSide ();
				}
				yield break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Run-once flags for the camera fallbacks, cleared in Awake.
	/// </summary>
	bool setFirstPlayerList { get; set; }
	bool setTutorialDefenceBruteSet { get; set; }

	/// <summary>
	/// 特定ログの再生
	/// </summary>
	void Exec (LogFormat log, int line)
	{
		if (rpc == null) {
			return;
		}

		if (complete) {
			return;
		}
		if (log.method == "ResultPanelClientSide") {
			complete = true;
		}
		logLine = line;

		// Setup records store the leader's user ID and the starting player count, both read from
		// parameters[0].
		if (log.target.Contains ("Setup")) {
			if (log.method.Contains ("Leader")) {
				replayLeader = Convert.ToString (log.parameters [0]);
			}
			if (log.method.Contains ("BattlePlayerNum")) {
				GameInfoBrisanix.instance.numberOfPlayerInStart = Convert.ToInt32 (log.parameters [0]);
			}
		}

		// イベントに記録されているゲームクラスを実行する
		if (log.target.Contains ("All") || log.target.Contains ("Other") 
			|| log.method.Contains ("SetupPlayerEtcClientSide")) {
			// Replays the record on the PhotonView with the recorded sourceID, as a call to All
			// from the local player. Any exception from the call is discarded and Exec carries on.
			PhotonView pv = PhotonView.Find (log.sourceID);
			if (pv != null) {
				try {
					rpc.OnRPC (pv.viewID, PhotonNetwork.player.ID, log.method, PhotonTargets.All.ToString (), log.parameters); // 単体ではGCAllocされないが、ここはGCAllocされる
				} catch (Exception) {
				}
			}
			//カメラの初期設定が無名の可能性が残ってるのでリトライ
			if (activeCamTarget == null || camSettedMyPlayer == false) {
				bool isAlreadySetLeader = false;//フォールバックがない場合のみ有効　冗長ではある
				// 自分とリーダー探査
				BattleSceneCtrl ctrl = BattleSceneCtrl.instance;
				for (int i = 0; i < ctrl.GetPlayerListNum (); i++) {
					PlayerCtrl player = ctrl.GetPlayerCtrlFromPlayerList (i);
					if (player != null) {
						//カメラの設定
						bool checkSuccessCamera = false;
						if (camSettedMyPlayer == false
						   && player.ownerUserId == TALDAREN.UserSetting.userID
						   && player.setupedEtc == true) {
							camSettedMyPlayer = true;
							checkSuccessCamera = true;
						} else if (camSettedMyPlayer == false
						          && camSettedLeader == false
						          && string.IsNullOrEmpty (instance.replayLeader) == false
						          && player.ownerUserId == instance.replayLeader
						          && player.setupedEtc == true) {
							camSettedLeader = true;
							checkSuccessCamera = true;
						}
						// Because the loop breaks on success, this is true only when a camera was
						// set during this call.
						isAlreadySetLeader = checkSuccessCamera;
						if (checkSuccessCamera) {
							//タグ変更
							if (GameInfoBrisanix.instance.isRaid == false) {
								ChangeCamView (player.gameObject, ctrl.GetPlayerViewIDFromPlayerList (i));
							} else {
								RaidChangeCamView (player.gameObject, ctrl.GetPlayerViewIDFromPlayerList (i));
							}
							break;
						}
					}
				}
				//フォールバック
				if (camSettedLeader == false && isAlreadySetLeader == false) {
					if (setFirstPlayerList == false) {
						PlayerCtrl player = ctrl.GetPlayerCtrlFromPlayerList (0);
						if (player != null) {
							if (player.setupedEtc == true) {
								setFirstPlayerList = true;
								//タグ変更
								if (GameInfoBrisanix.instance.isRaid == false) {
									ChangeCamView (player.gameObject, ctrl.GetPlayerViewIDFromPlayerList (0));
								} else {
									RaidChangeCamView (player.gameObject, ctrl.GetPlayerViewIDFromPlayerList (0));
								}
							}
						}
					}
				}
			}

			//アクティブなPlayerじゃなくなったらカメラ位置替えてくれない対策としての命令
			if (activeCamTarget != null
			   && activeCamTarget.gameObject.activeSelf == false) {
				ChangeCam ();
			}

			// The first SetupPlayerEtcClientSide record seen after a camera target exists fills
			// the player panel, once.
			if (activeCamTarget != null
				&& isCalledFirstSetupPlayerEtcClientSide == false
				&& log.method.Contains ("SetupPlayerEtcClientSide")) {//RPC関数名を直書きしてフラグ作るのあんまやりたくないんだけど・・・
				PlayerCtrl nPlayer = BattleSceneCtrl.instance.myPlayer.GetComponent<PlayerCtrl> ();

				if (GameInfoBrisanix.instance.battleMode != 
					GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
					ReplayUIContainer ui = ReplayUIContainer.instance;
					ui.SetLevel (nPlayer.status.level.ToString ());
					ui.SetLeagueIcon ();
					ui.SetNameLabel ();
					ui.SetFaceSpriteVisible (true);
					BrisanixIconManager.ChangeHairIcon (ui.playerHairIcon, 
						(int)nPlayer.status.gender, 
						nPlayer.status.figure.hair_type,
						nPlayer.status.figure.hair_color);
					BrisanixIconManager.ChangeFaceIcon (ui.playerFaceIcon, 
						(int)nPlayer.status.gender, 
						nPlayer.status.figure.face_type,
						nPlayer.status.figure.skin_color);
				}

				isCalledFirstSetupPlayerEtcClientSide = true;
				ReplayUIContainer.instance.Show ();
			}

		}

		// In tutorial defence, the first PlayerCtrl found in the scene becomes the camera target.
		// This is checked on every executed record until one exists.
		if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE &&
		   setTutorialDefenceBruteSet == false) {
			PlayerCtrl firstPlayer = GameObject.FindObjectOfType<PlayerCtrl> ();
			if (firstPlayer != null) {
				setTutorialDefenceBruteSet = true;
				ChangeCamView (firstPlayer.gameObject, firstPlayer.photonView.viewID);
			}
		}
	}

	/// <summary>
	/// WEBサーバー上の圧縮ファイルより再現を行う
	/// </summary>
	/// <returns>The from network.</returns>
	/// <param name="url">URL.</param>
	public IEnumerator LoadfromNetwork (string url)
	{
		RefleshCacheFile ();

		// キャッシュにファイルがある場合、キャッシュファイルを読み込む。
		var fileName = Path.GetFileName (url);
		var cachePath = Path.Combine (battleLogPath, fileName);
		if (url.Contains ("://")) {
			if (File.Exists (cachePath)) {
				yield return StartCoroutine (DeserializeCoroutine (GZipManager.Decompress (cachePath)));// 圧縮バージョン
			} else {
				// キャッシュにファイルがない場合。
				var www = new WWW (url);
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
					try {
						// キャッシュファイルを作成する
						using (FileStream stream = new FileStream (cachePath, FileMode.Create, FileAccess.Write)) {
							// The cache holds the compressed bytes as downloaded; decompression
							// happens on every read.
							stream.Write (www.bytes, 0, www.bytes.Length);
						}
					} catch {
						if (File.Exists (cachePath)) {
							// Removes a partly written file so a later call does not read a
							// truncated cache entry.
							File.Delete (cachePath);
						}
					}
					yield return StartCoroutine (DeserializeCoroutine (GZipManager.Decompress (www.bytes)));// 圧縮バージョン
				}
			}
		} else {
			yield return StartCoroutine (DeserializeCoroutine (GZipManager.Decompress (url)));
		}
	}

	///現場作業用：フルパス直渡しリプレイロガー
	void LoadfromLocalWithPath (string path)
	{
		StartCoroutine (DeserializeCoroutine (GZipManager.Decompress (path)));
	}

	/// <summary>
	/// データを圧縮ファイルより再現を行う
	/// </summary>
	/// <param name="filename">File name.</param>
	void LoadfromLocal (string filename)
	{
		var path = Path.Combine (battleLogPath, filename);
		StartCoroutine (DeserializeCoroutine (GZipManager.Decompress (path)));
	}

	/// <summary>
	/// Resourcesのファイルを読み込んで再現を行う
	/// </summary>
	/// <returns>The from resources.</returns>
	/// <param name="assetPath">Asset path.</param>
	public IEnumerator LoadfromResources (string assetPath)
	{
		TextAsset res = Resources.Load<TextAsset> (assetPath);
		using (MemoryStream m = new MemoryStream (res.bytes)) {
			yield return StartCoroutine (DeserializeCoroutine (GZipManager.Decompress (m.ToArray ())));// 圧縮バージョン
		}
		Resources.UnloadAsset (res);
	}

	/// <summary>
	/// キャッシュファイルのリフレッシュ
	/// </summary>
	void RefleshCacheFile ()
	{
		var files = System.IO.Directory.GetFiles (battleLogPath);
		foreach (var filename in files) {

			// ファイル作成時間を今の時刻で引いた値が保存ファイルの指定時間を超えていたら削除する。
			var createTime = System.IO.File.GetCreationTime (filename);
			TimeSpan timeabs = DateTime.Now - createTime;
			int ageHours = Mathf.FloorToInt (Convert.ToSingle (timeabs.TotalHours));
			if (ageHours > loglifeHours) {
				File.Delete (filename);
			}

		}
	}

	/// <summary>
	/// Jsonデータよりデシリアライズを行う
	/// </summary>
	/// <param name="json">Json.</param>
	void Deserialize (string json)
	{
		var ar = JsonConvert.DeserializeObject<LogFormat[]> (json);

		foreach (var item in ar) {

			var parameters = item.parameters;
			for (int i = 0; i < parameters.Length; i++) {
				if (parameters [i] == null) {
					continue;
				}
				if (parameters [i].GetType () == typeof(JArray)) {
					// JArrayは配列でないため変換する
					parameters [i] = JArraytoArray (parameters [i]);
				}
				parameters [i] = TypeExtentions.ConvertAfterRPC (parameters [i]);

				if (item.method != "InstantiateClient") {
					parameters [i] = ConvertParam (parameters [i], item.method);
				} else {
					parameters [i] = ConvertParamToObject (parameters [i]);
				}
			}
		}
		logList = new List<LogFormat> (ar);
		GetInGameTime ();
	}

	/// <summary>
	/// データのデシリアライズを行う
	/// </summary>
	/// <param name="data">Data.</param>
	IEnumerator DeserializeCoroutine (byte[] data)
	{
		logList = new List<LogFormat> ();

		using (var stream = new MemoryStream (data)) {
			using (var reader = new StreamReader (stream, Encoding.UTF8)) {
				Stopwatch sw = new Stopwatch ();
				sw.Start ();
				while (true) {
					string json = reader.ReadLine ();
					if (string.IsNullOrEmpty (json)) {
						break;
					}

					LogFormat log = JsonConvert.DeserializeObject<LogFormat> (json);
					var ps = log.parameters;
					// Each parameter goes through three steps: a JArray becomes an array,
					// ConvertAfterRPC does general type matching, then ConvertParam is applied, or
					// ConvertParamToObject for InstantiateClient methods.
					for (int i = 0; i < ps.Length; i++) {
						if (ps [i] == null) {
							continue;
						}
						if (ps [i].GetType () == typeof(JArray)) {
							// JArrayは配列でないため変換する
							ps [i] = JArraytoArray (ps [i]);
						}
						ps [i] = TypeExtentions.ConvertAfterRPC (ps [i]);//大まかな型合わせ

						if (log.method.Contains ("InstantiateClient") == false) {
							ps [i] = ConvertParam (ps [i], log.method);//個別対応
						} else {
							ps [i] = ConvertParamToObject (ps [i]);
						}
					}
					logList.Add (log);
					if (reader.EndOfStream) {
						break;
					}
					if (sw.ElapsedMilliseconds > 1000) {
						// 1秒経過してしまったので処理を中断し、次のフレームで再開
						sw.Stop ();
						sw.Reset ();
						yield return null;
						// The stopwatch is restarted after the yield, so it measures only this
						// coroutine's work in each frame.
						sw.Start ();
					}
				}
				sw.Stop ();
			}
		}


		GetInGameTime ();
		isReady = true;
		complete = false;//２回に１バトルリトライエラー対策
	}

	/// <summary>
	/// Json.NET yields long and double for numbers; these become int and float, and a long outside
	/// int range makes Convert throw OverflowException. An object[] becomes byte[] if any element
	/// is neither string nor bool, otherwise string[] or bool[]. For example, ["a", 3] becomes
	/// byte[]{3}, and an empty array becomes byte[0].
	/// </summary>
	object ConvertParam (object param, string srcMethod)
	{
		object ret = param;
		if (param.GetType () == typeof(object[])) {
			var objects = (object[])param;
			var bytes = new List<byte> (objects.Length);
			var strings = new List<string> (objects.Length);
			var bools = new List<bool> (objects.Length);
			foreach (var obj in objects) {
				if (obj.GetType () == typeof(string)) {
					strings.Add (Convert.ToString (obj));
				} else if (obj.GetType () == typeof(bool)) {
					bools.Add (Convert.ToBoolean (obj));
				} else {
					bytes.Add (Convert.ToByte (obj));
				}
			}

			if (bytes.Count > 0) {
				ret = bytes.ToArray ();
			} else if (strings.Count > 0) {
				ret = strings.ToArray ();
			} else if (bools.Count > 0) {
				ret = bools.ToArray ();
			} else if (objects.Length == 0) {
				ret = new byte[0];
			}
		}
		if ((param.GetType () == typeof(double)) || (param.GetType () == typeof(float))) {
			ret = Convert.ToSingle (param);
		}
		if (param.GetType () == typeof(long)) {
			ret = Convert.ToInt32 (param);
		}
		if (param.GetType () == typeof(ulong)) {
			ret = Convert.ToUInt32 (param);
		}

		if (param.GetType () == typeof(string)) {
			ret = Convert.ToString (param);
		}

		return ret;
	}

	/// <summary>
	/// A JArray made into an array: all integers give int[], anything else object[] of plain values (nested JArrays too).
	/// </summary>
	object JArraytoArray (object param)
	{
		var array = (JArray)param;
		// An empty array skips this branch and becomes object[0]. [1,2] gives int[]{1,2}; [1,"a"]
		// gives object[]{1L,"a"}, since an integer JValue holds a long.
		if (array.Count > 0 && array.All (t => t.Type == JTokenType.Integer)) {
			return array.Select (t => t.Value<int> ()).ToArray ();
		}
		return array.Select (t => (t.Type == JTokenType.Array) ? JArraytoArray (t) : ((JValue)t).Value).ToArray ();
	}

	/// <summary>
	/// Turns an int[] into an object[] of boxed ints; any other value is returned unchanged.
	/// </summary>
	object ConvertParamToObject (object param)
	{
		object ret = param;
		if (param.GetType () == typeof(int[])) {
			var objects = (int[])param;
			var objs = new List<object> (objects.Length);
			foreach (var intObj in objects) {
				objs.Add (intObj);
			}
			ret = objs.ToArray ();
		}

		return ret;
	}

	/// <summary>
	/// True only when the log is loaded, is not empty, contains a SetupPlayerEtcClientSide record
	/// and lasts more than ErrorLogTime seconds.
	/// </summary>
	public bool IsReplayableLog ()
	{
		if (logList == null) {
			return false;
		}

		if (logList.Count > 0) {
			int setupLine = logList.FindIndex (log => log.method == "SetupPlayerEtcClientSide");
			if (setupLine == -1) {
				return false;
			}

			if (inGameTime <= ErrorLogTime) {
				return false;
			}

			return true;
		}

		return false;
	}

	//リトライ等ResultPanelに至る経緯で終了した場合、complete=trueにしてリプレイを終了する
	public void ForceComplete ()
	{
		// Exec then ignores all further records, while PlayCoroutine keeps running until the last
		// timestamp.
		complete = true;
	}

	/// <summary>
	/// Set once the player panel has been filled, so Exec and RaidChangeCamView do not fill it
	/// again.
	/// </summary>
	private bool isCalledFirstSetupPlayerEtcClientSide;

	private bool isResultErrorLog = false;//ResultPanelClientSideログがないときの強制エンドログ
}
