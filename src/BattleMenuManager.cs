/*
 * Drives a client through the multiplayer battle menu: it sends game-server requests to list,
 * search, create and join rooms, connects to the chosen room over Photon, and runs the handshakes
 * that end in loading the battle scene. The Control Rooms coroutines chain the lower steps in
 * order: server request, then ConnectPhoton, then RequestRoomsJoin. Meanwhile Update polls the
 * room every frame, compares it with a RoomData snapshot and forwards changes to the registered
 * page through SendMessage. Room and player state travels as Photon custom properties, and a
 * master-client handshake ends when a client-side RPC sets a flag that the waiting coroutine
 * polls. Errors from RPCs and from losing the worker collect in lastError and become a disconnect
 * plus a dialog on the next frame, while isLeaving pauses that monitoring during a disconnect.
 */
using GameServer.Protocol;
using TALDAREN.Network;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using System;
using UnityEngine;
using Worker;

public class BattleMenuManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Sets the size of every per-slot array. Slots follow the ID-sorted valid player list, so any
	/// valid player after the fourth is never read.
	/// </summary>
	public static readonly int ROOM_MEMBER_MAX = 4;
	public static string dbgMatchingUserID = string.Empty;

	/// <summary>
	/// Endpoint that ConnectPhoton uses when the shared game info asks for the cloud; a cached room
	/// entry with its own address still replaces it.
	/// </summary>
	private const string CloudAddress = "dev-photon-01.example";
	private const int CloudPort = 5055;
	private const string CloudAppID = "YOUR_PHOTON_APP_ID";
	/// <summary>
	/// Set in Start, so SetActiveBattleMenu and GetInstance return null until some instance has
	/// started; a later Start replaces it.
	/// </summary>
	private static BattleMenuManager _instance = null;

	/// <summary>
	/// The numeric order matters, because the lastError setter accepts only a larger value than the
	/// one held. FAIL_CONNECT is the highest, and NONE is the only value that clears.
	/// </summary>
	public enum ErrorCode
	{
		FAIL_CONNECT = 8000,
		NOT_FOUND_MATCHING_INFO = 5000,
		NOT_EXIST_RAID_BOSS = 5001,
		TIME_UP_RAID_BOSS = 5002,
		NOT_EXIST_WORKER = 3000,
		NONE = 0,
	}

	/// <summary>
	/// Written by the OnJoinedRoom and OnPhotonJoinRoomFailed callbacks and polled by
	/// RequestRoomsJoin to learn how a JoinRoom call ended.
	/// </summary>
	private enum JoinRoomResult
	{
		REQUESTING,
		SUCCESS,
		FAILED,
		NONE,
	}
	/// <summary>
	/// Used when the master data gives a join timeout of exactly 0.
	/// </summary>
	private const float ROOM_JOIN_TIMEOUT_DEFAULT = 10f;
	private JoinRoomResult joinResult = JoinRoomResult.NONE;
	private ErrorCode _lastError = ErrorCode.NONE;

	/// <summary>
	/// Keeps the most severe pending error until Update handles it. Example: with
	/// NOT_FOUND_MATCHING_INFO (5000) held, NOT_EXIST_WORKER (3000) is ignored and FAIL_CONNECT
	/// (8000) replaces it. Any non-NONE value is dropped while isLeaving is set, but NONE is always
	/// accepted.
	/// </summary>
	private ErrorCode lastError
	{
		get
		{
			return _lastError;
		}
		set
		{
			if (value == ErrorCode.NONE || (isLeaving == false && value > _lastError))
			{
				_lastError = value;
			}
		}
	}
	/// <summary>
	/// ConnectPhoton throws when this is null or empty, so it must be set before any room is
	/// joined.
	/// </summary>
	public string targetVersion;
	/// <summary>
	/// Endpoint used when the cloud flag is off; a cached room address still overrides these three
	/// fields.
	/// </summary>
	public string photonOnAzureIP = "203.0.113.10";
	public int photonOnAzurePort = 5055;
	public string photonOnAzureAppID = "Master";
	/// <summary>
	/// Both debug flags are copied into server requests: the local-worker flag into both create
	/// requests, the cloud flag only into RoomsCreate.
	/// </summary>
	public bool dbgUseLocalWorker = false;
	public bool dbgUsePhotonClound = true;

	#region Rooms
	/// <summary>
	/// Holds the room entries from the last successful list, search, create or raid create-or-find
	/// call, each replacing the cache. ConnectPhoton reads it to find a per-room address.
	/// </summary>
	private List<ROOM_COMMON> rooms = new List<ROOM_COMMON>();
	#endregion

	/// <summary>
	/// Snapshot of the room as of the previous frame, which Update compares against to decide which
	/// page notifications to send.
	/// </summary>
	private class RoomData
	{
		public bool isOpenRoom = false;
		public bool isDecidedRoom = false;
		public bool isDecidedBoss = false;
		public bool isConnectWorker = false;

		public string roomName = string.Empty;
		public string leaderID = string.Empty;
		/// <summary>
		/// Index i matches the i-th entry of GetValidPlayerList, so a player's slot can move when a
		/// player with a lower actor ID leaves.
		/// </summary>
		public string[] userID = new string[ROOM_MEMBER_MAX];
		public int[] deckSlotID = new int[ROOM_MEMBER_MAX];
		public bool[] isReady = new bool[ROOM_MEMBER_MAX];
	}

	/// <summary>
	/// Pairs the page behaviour, which receives the SendMessage notifications, with its page
	/// interface, whose container visibility decides whether the page still counts as open.
	/// </summary>
	private class PageController
	{
		public PageController(MonoBehaviour controller)
		{
			this.pageController = controller as IPageController;
			this.pageBehavior = controller;
		}

		public IPageController pageController { get; private set; }
		public MonoBehaviour pageBehavior { get; private set; }
		public bool isActive { get { return this.pageController.pageContainer.activeInHierarchy; } }
	}
	/// <summary>
	/// Replaced by SetActiveBattleMenu and cleared by Update once the page's container is no longer
	/// active in the hierarchy.
	/// </summary>
	private PageController currentPageController = null;

	/// <summary>
	/// True from the start of DisconnectPhoton until it finishes. While it is set, Update does
	/// nothing after the page check, new errors are dropped, ConnectPhoton waits, and the
	/// battle-start methods return at once.
	/// </summary>
	private bool isLeaving = false;
	/// <summary>
	/// Set by the OnMatchingChangedClient RPC and cleared by the next Update, which turns it into a
	/// single OnChangeBoss notification.
	/// </summary>
	private bool isChangeBossTrigger = false;

	/// <summary>
	/// Each handshake flag is cleared just before its request RPC is sent and set by the
	/// client-side RPC that answers it; the waiting coroutine clears it again after use.
	/// </summary>
	private bool isOnMapChangeRequestMasterSide = false;
	private bool isMatchingAcceptMasterSide = false;

	/// <summary>
	/// Set when the master relays this player's leave request back to it; DisconnectPhoton waits
	/// for it before leaving the room.
	/// </summary>
	private bool leaveRequestWait = false;

	/// <summary>
	/// Null whenever there is no tracked room. The next connected Update then rebuilds it and
	/// reports a member change.
	/// </summary>
	private RoomData roomData = null;

	/// <summary>
	/// Registers the calling page as the one that receives notifications, replacing any earlier
	/// page. Returns null, and registers nothing, before Start has run.
	/// </summary>
	public static BattleMenuManager SetActiveBattleMenu(MonoBehaviour self)
	{
		if(_instance == null)
			return null;

		_instance.currentPageController = new PageController(self);
		return _instance;
	}

	public static BattleMenuManager GetInstance()
	{
		return _instance;
	}

	void Start()
	{
		_instance = this;
	}

	// Update is called once per frame
	void Update()
	{
		// Runs every frame. When the registered page's container is hidden and the game system
		// reports no page visible, the page is dropped and the battle menu is closed before any
		// room checks.
		if (this.currentPageController != null && !this.currentPageController.isActive && !BrisanixGameSystemManager.instance.IsPageVisible())
		{
			this.currentPageController = null;
			BattleMenuUtility.OnCloseBattleMenu();
		}

		// ルーム退出処理中は監視を止める
		if (this.isLeaving)
		{
			return;
		}

		// 通信エラー中は常にエラーダイアログ表示
		if (PhotonNetwork.connected == false || PhotonNetwork.room == null || lastError == ErrorCode.FAIL_CONNECT)
		{
			// Clearing here means a FAIL_CONNECT from ConnectPhoton is consumed by this branch
			// rather than by the error switch below.
			lastError = ErrorCode.NONE;
			// The dialog appears only if a room had been tracked. Because roomData is nulled
			// below, a lost room shows it once and not on every following disconnected frame.
			if (this.roomData != null && this.currentPageController != null &&
				DialogManager.instance.isSystemDialogVisible == false && BrisanixSceneChangeManager.instance.isLoadingLevel == false)
			{
				// Once the boss has been decided, the give-up variant of the connection error
				// dialog is used instead.
				if (this.roomData.isDecidedBoss)
				{
					RPCManager.RPCShowDialog_ConnectionErrorGiveup();
				}
				else
				{
					RPCManager.RPCShowDialog_ConnectionError();
				}
			}
			// Dropping the snapshot makes the first frame back in a room rebuild it from scratch.
			this.roomData = null;
			return;
		}

		// リスタートダイアログを表示している場合、リスタート用ダイアログだけを表示するためにPhotonから退出
		// リスタートダイアログ側にルームサーバーから退出させる処理がないのは、ダイアログ表示中にリスタートを続けていく仕様がいまいちだったため
		if (AutoRestartController.instance.isActiveRestartDialog)
		{
			// Repeated frames do not stack leaves, because the first DisconnectPhoton sets
			// isLeaving and Update then returns early.
			if (PhotonNetwork.connected)
			{
				this.StartCoroutine(this.DisconnectPhoton());
			}
		}

		// ルームの状態を調べて通知
		bool roomInfoChanged = false;
		// These flags are gathered across the room checks and sent together at the end, and only
		// when no error is pending.
		bool roomIsChangedToPrivate = false;
		bool roomLeaderIsChanged = false;
		// Read-and-clear, so each matching-changed RPC yields exactly one OnChangeBoss even if
		// several frames pass.
		bool changedBoss = this.isChangeBossTrigger;
		this.isChangeBossTrigger = false;
		bool decidedRoom = false;
		bool decidedBoss = false;

		if (this.roomData == null)
		{
			// The first frame inside a room always counts as a member change, so the page gets
			// OnUpdateMember right away.
			roomInfoChanged = true;

			this.roomData = new RoomData();

			Room room = PhotonNetwork.room;
			this.roomData.roomName = room.name;
			// A room is open when it has neither a non-zero key nor friend_room equal to 1.
			this.roomData.isOpenRoom = (BattleMenuManager.IsPrivateRoom(room) == false);	// 公開可能な状態にあるか

			if (room.customProperties.ContainsKey("owner"))
			{
				this.roomData.leaderID = (string)room.customProperties["owner"];
			}
			else
			{
				this.roomData.leaderID = string.Empty;
			}

			// Slots beyond the valid player count get an empty ID and deck slot 1, the same
			// defaults the diff branch uses, so empty slots do not look changed on the next frame.
			PhotonPlayer[] players = BattleMenuManager.GetValidPlayerList();
			for (int i = 0; i < ROOM_MEMBER_MAX; ++i)
			{
				if (i < players.Length && BattleMenuManager.IsValidPlayer(players[i]) && players[i].customProperties.ContainsKey("id"))
				{
					this.roomData.userID[i] = (string)players[i].customProperties["id"];
				}
				else
				{
					this.roomData.userID[i] = string.Empty;
				}

				if (i < players.Length && BattleMenuManager.IsValidPlayer(players[i]) && players[i].customProperties.ContainsKey("deck_slot_id"))
				{
					this.roomData.deckSlotID[i] = (int)players[i].customProperties["deck_slot_id"];
				}
				else
				{
					this.roomData.deckSlotID[i] = 1;
				}

				// Ready flags start false even if a player already has ready_for_battle_start set
				// to 1; the next frame's diff picks that up and reports it as a member change.
				this.roomData.isReady[i] = false;
			}
		}
		else
		{
			Room room = PhotonNetwork.room;

			// ルームの公開状態が変化したので通知する
			bool isOpenRoomTemp = (BattleMenuManager.IsPrivateRoom(room) == false);
			// Fires when the room goes from private to open, for example after
			// RequestRoomsUnlockPrivate zeroes key and friend_room; this sends OnUnlockPrivate
			// below.
			if (this.roomData.isOpenRoom == false && isOpenRoomTemp == true)
			{
				roomIsChangedToPrivate = true;
			}
			this.roomData.isOpenRoom = isOpenRoomTemp;

			// ルームのリーダーが切り替わったので通知する
			if (room.customProperties.ContainsKey("owner") && this.roomData.leaderID != (string)room.customProperties["owner"])
			{
				// The first owner seen, while leaderID is still empty, is recorded as an info
				// change but not as a leader change, so OnChangeLeader fires only on a real
				// handover.
				if (this.roomData.leaderID != string.Empty)
				{
					roomLeaderIsChanged = true;
				}
				this.roomData.leaderID = (string)room.customProperties["owner"];
				roomInfoChanged = true;
			}

			// 各プレイヤーの情報が変更されているかチェック
			PhotonPlayer[] players = BattleMenuManager.GetValidPlayerList();
			for (int i = 0; i < ROOM_MEMBER_MAX; ++i)
			{
				// Defaults for a missing or invalid player; they match the rebuild branch so
				// comparisons stay stable.
				string tempUserID = string.Empty;
				int tempDeckSlotID = 1;
				bool tempReady = false;

				if (i < players.Length && BattleMenuManager.IsValidPlayer(players[i]))
				{
					if (players[i].customProperties.ContainsKey("id"))
					{
						tempUserID = (string)players[i].customProperties["id"];
					}

					if (players[i].customProperties.ContainsKey("deck_slot_id"))
					{
						tempDeckSlotID = (int)players[i].customProperties["deck_slot_id"];
					}

					if (players[i].customProperties.ContainsKey("ready_for_battle_start"))
					{
						// Only the value 1 counts as ready; 0, the value ConnectPhoton writes,
						// does not.
						tempReady = ((int)players[i].customProperties["ready_for_battle_start"] == 1);
					}
				}

				// Any difference in ID, deck slot or readiness rewrites the whole slot and reports
				// one member change.
				if (this.roomData.userID[i] != tempUserID || this.roomData.deckSlotID[i] != tempDeckSlotID || this.roomData.isReady[i] != tempReady)
				{
					this.roomData.userID[i] = tempUserID;
					this.roomData.deckSlotID[i] = tempDeckSlotID;
					this.roomData.isReady[i] = tempReady;
					roomInfoChanged = true;
				}
			}

			// ルームが確定したかチェック
			if (this.roomData.isDecidedRoom == false)
			{
				// Latched: once the room is decided the property is not read again, so the local
				// flag is true only on the frame of the change.
				decidedRoom = (room.customProperties.ContainsKey("decided_room") && (int)room.customProperties["decided_room"] == 1);
				this.roomData.isDecidedRoom = decidedRoom;
			}

			// ボスが確定したかチェック
			if (this.roomData.isDecidedBoss == false)
			{
				// Same latch for the boss, so OnDecidedBoss below fires once per room.
				decidedBoss = (room.customProperties.ContainsKey("decided_boss") && (int)room.customProperties["decided_boss"] == 1);
				this.roomData.isDecidedBoss = decidedBoss;
			}

			// Workerとの接続が切れているかをチェック
			bool isConnectWorker = BattleMenuManager.IsConnectToWorker();
			// Workerと接続していたがつながらなくなった時の処理
			if (this.roomData.isConnectWorker == true && isConnectWorker == false)
				lastError = ErrorCode.NOT_EXIST_WORKER;

			// Worker loss is reported only on the transition from connected to disconnected. A
			// room that never had a worker does not raise NOT_EXIST_WORKER here.
			this.roomData.isConnectWorker = isConnectWorker;
		}

		// ページコントローラに通知
		if (lastError != ErrorCode.NONE)
		{
			// Every pending error starts a leave. Its dialog is shown only when no system dialog
			// is up and no level is loading; otherwise the error is cleared below without a
			// dialog.
			this.StartCoroutine(this.DisconnectPhoton());
			switch (lastError)
			{
			case ErrorCode.NOT_FOUND_MATCHING_INFO:
				if (DialogManager.instance.isSystemDialogVisible == false && BrisanixSceneChangeManager.instance.isLoadingLevel == false)
				{
					// After the dialog, the player is sent back to the title scene.
					RPCManager.RPCShowDialog_MatchingFailedErrorDialog(() =>
					{
						BrisanixSceneChangeManager.instance.LoadLevel(Scene.Title);
					});
				}
				break;
			case ErrorCode.NOT_EXIST_RAID_BOSS:
			{
				if (DialogManager.instance.isSystemDialogVisible == false && BrisanixSceneChangeManager.instance.isLoadingLevel == false)
				{
					string title = LocalizeManager.Get("Raid_Error_001_001");
					string message = LocalizeManager.Get("Raid_Error_001_002");
					string okButton = LocalizeManager.Get("Button_Txt_001");

					// Builds the dialog from localized strings with a single OK button. Pressing
					// it calls Back on the page that was registered when the button was pressed.
					BrisanixRebootDialog dialog = new BrisanixRebootDialog(title, message, okButton, false);
					DialogManager.instance.StartCoroutine(
						DialogManager.instance.Exec(dialog, false, (string buttonName) =>
						{
							currentPageController.pageController.Back();
						}));
				}
				break;
			}
			case ErrorCode.TIME_UP_RAID_BOSS:
			{
				if (DialogManager.instance.isSystemDialogVisible == false && BrisanixSceneChangeManager.instance.isLoadingLevel == false)
				{
					string title = LocalizeManager.Get("Raid_Error_002_001");
					string message = LocalizeManager.Get("Raid_Error_002_002");
					string okButton = LocalizeManager.Get("Button_Txt_001");

					BrisanixRebootDialog dialog = new BrisanixRebootDialog(title, message, okButton, false);
					DialogManager.instance.StartCoroutine(
						DialogManager.instance.Exec(dialog, false, (string buttonName) =>
						{
							currentPageController.pageController.Back();
						}));
				}
				break;
			}
			case ErrorCode.NOT_EXIST_WORKER:
				if (DialogManager.instance.isSystemDialogVisible == false && BrisanixSceneChangeManager.instance.isLoadingLevel == false)
				{
					RPCManager.RPCShowDialog_MatchingFailedErrorDialog(() =>
					{
						BrisanixSceneChangeManager.instance.LoadLevel(Scene.Title);
					});
				}
				break;
			default:
				break;
			}
			// Clears the error so each one is handled on a single frame; the setter accepts NONE
			// even while leaving.
			lastError = ErrorCode.NONE;
		}
		else if (this.currentPageController != null)
		{
			// Notifications use SendMessage with DontRequireReceiver, so a page may omit any
			// handler. They go out in this order: member, unlock, leader, boss change, boss
			// decided.
			if (roomInfoChanged)
			{
				this.currentPageController.pageBehavior.SendMessage("OnUpdateMember", SendMessageOptions.DontRequireReceiver);
			}

			if (roomIsChangedToPrivate)
			{
				this.currentPageController.pageBehavior.SendMessage("OnUnlockPrivate", SendMessageOptions.DontRequireReceiver);
			}

			if (roomLeaderIsChanged)
			{
				this.currentPageController.pageBehavior.SendMessage("OnChangeLeader", SendMessageOptions.DontRequireReceiver);
			}

			if (changedBoss)
			{
				this.currentPageController.pageBehavior.SendMessage("OnChangeBoss", SendMessageOptions.DontRequireReceiver);
			}

			if (decidedBoss)
			{
				this.currentPageController.pageBehavior.SendMessage("OnDecidedBoss", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Connects to the master server for the given room, publishes this player's profile
	/// properties, and waits for the lobby. RequestRoomsJoin then performs the actual room join.
	/// </summary>
	public IEnumerator ConnectPhoton(string roomid)
	{
		 // Does nothing while an error is still waiting for Update to handle it.
		 if (this.lastError != ErrorCode.NONE )
		 {
			 yield break;
		 }

		 bool isCloud = GameInfoBrisanix.instance.usePhotonCloud;

		// 退出処理中は完了を待つ
		while (this.isLeaving)
		{
			yield return null;
		}

		// 再接続の場合は既存の通信を切る
		if (PhotonNetwork.connected)
		{
			// A reconnect first fully leaves the current connection, so the check below finds it
			// disconnected.
			yield return this.StartCoroutine(this.DisconnectPhoton());
		}
		
		if (PhotonNetwork.connected == false)
		{
			if (string.IsNullOrEmpty(this.targetVersion))
			{
				throw new NullReferenceException("Field targetVersion is invalid.");
			}
			
			string ipAddress = string.Empty;
			string appID = string.Empty;
			int port = 0;
			if (isCloud)
			{
				ipAddress = BattleMenuManager.CloudAddress;
				port = BattleMenuManager.CloudPort;
				appID = BattleMenuManager.CloudAppID;
	 		}
	 		else
	 		{
				ipAddress = this.photonOnAzureIP;
				port = this.photonOnAzurePort;
				appID = this.photonOnAzureAppID;
			}
			
			// A cached entry for this room whose address splits on ':' into exactly two parts
			// supplies host, port and app ID. Any other shape keeps the default endpoint, and a
			// non-numeric port makes Convert.ToInt32 throw.
			foreach (var c in rooms)
			{
				if (c.room_id == roomid)
				{
					if (!string.IsNullOrEmpty(c.photon_address))
					{
						// 例："192.168.42.233:5055"
						string[] splited = c.photon_address.Split(':');
						if (splited.Length == 2)
						{
							ipAddress = splited[0];
							port = Convert.ToInt32(splited[1]);
							appID = c.app_id;
						}
					}
					break;
				}
			}
			
			// Auto-joining the lobby is what lets the insideLobby wait below finish.
			PhotonNetwork.autoJoinLobby = true;
			PhotonNetwork.ConnectToMaster(ipAddress, port, appID, this.targetVersion);
		}
		else
		{
			yield break;
		}
		
		// Polls until connected and ready. If connecting stops first, FAIL_CONNECT is recorded and
		// the loop exits, but the property setup below still runs.
		while (PhotonNetwork.connectedAndReady == false)
		{
			if (PhotonNetwork.connecting == false)
			{
				lastError = ErrorCode.FAIL_CONNECT;
				break;
			}
			yield return null;
		}
		
		// プロパティ初期化
		PhotonNetwork.playerName = TALDARENConfig.instance.GetLoginUserName();
		var hashTable = PhotonNetwork.player.customProperties;
		hashTable["id"] = UserSetting.userID;
		var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		hashTable["lv"] = playerData.level;
		hashTable["name"] = playerData.name;
		hashTable["honor_point"] = playerData.honor_point;
		hashTable["league_id"] = (int)playerData.league_id;
		hashTable["gender"] = playerData.figure.sex;
		hashTable["face_type"] = playerData.figure.face_type;
		hashTable["skin_color"] = playerData.figure.skin_color;
		hashTable["hair_type"] = playerData.figure.hair_type;
		hashTable["hair_color"] = playerData.figure.hair_color;
		// The weapon is taken from the deck at the current deck slot, the same lookup
		// SetDeckSlotID repeats when the slot changes.
		ulong weaponid = playerData.brisanixDecks[LogicPlayerData.GetDeckIndex(playerData.deck_slot_id)].user_weapon_id;
		TALDAREN.Network.CommonResponse.SubDescription.EquipInfo weapon = playerData.brisanixEquipments.GetEquipInfo(weaponid);
		hashTable["deck_slot_id"] = playerData.deck_slot_id;
		hashTable["weapon_master_id"] = weapon.id;
		hashTable["weapon_equip_lv"] = weapon.lv;
		// Both ready flags restart at 0 for each connection, so WaitForOtherPlayers waits for a
		// fresh confirmation.
		hashTable["ready_for_battle_start"] = 0;
		hashTable["ready"] = 0;
		if (!String.IsNullOrEmpty( playerData.guildId))
		{
			hashTable["guild_name"] = playerData.guildName;
			hashTable["guild_symbol_id"] = (int)playerData.guildSymbolId;
		}
		else
		{
			// Without a guild, both guild keys are left out of the table that gets sent.
			hashTable.Remove("guild_name");
			hashTable.Remove("guild_symbol_id");
		}
		
		PhotonNetwork.SetPlayerCustomProperties(hashTable);
		
		// ロビー入室を待つ
		while (PhotonNetwork.insideLobby == false)
		{
			// The lobby wait ends early with FAIL_CONNECT if the connection drops.
			if (PhotonNetwork.connected == false)
			{
				lastError = ErrorCode.FAIL_CONNECT;
				break;
			}
			yield return null;
		}
		
		// 各種データ初期化
		this.roomData = null;
		// Per-room state is reset only after the lobby is reached, so the next Update inside a
		// room rebuilds its snapshot.
		this.isChangeBossTrigger = false;
		this.isLeaving = false;
		this.isOnMapChangeRequestMasterSide = false;
		this.isMatchingAcceptMasterSide = false;
		this.leaveRequestWait = false;
	}

	/// <summary>
	/// Leaves the room and disconnects, first giving the master client a chance to learn that this
	/// player is leaving.
	/// </summary>
	public IEnumerator DisconnectPhoton()
	{
		// The raid flag is cleared even when there is nothing to disconnect.
		GameInfoBrisanix.instance.isRaid = false;

		// 未接続の場合はスルー
		if (PhotonNetwork.connected == false || this.isLeaving)
		{
			yield break;
		}

		// Setting this before any yield makes later calls and Update back off until this coroutine
		// ends.
		this.isLeaving = true;

		if (PhotonNetwork.room != null)
		{
			this.leaveRequestWait = false;

			// Asks the master client to broadcast the leave. The wait ends when
			// RequestLeaveClientSide answers for this actor, or as soon as no worker appears to be
			// present.
			RPCManager.RPC(
				this.photonView,
				"RequestLeaveMasterSide",
				PhotonTargets.MasterClient,
				new object[] { PhotonNetwork.player.ID });

			while (this.leaveRequestWait == false)
			{
				if (BattleMenuManager.IsConnectToWorker() == false)
				{
					break;
				}
				yield return null;
			}
		}

		// Leaves the room and waits until the room is gone before disconnecting.
		PhotonNetwork.LeaveRoom();
		while (PhotonNetwork.room != null)
		{
			yield return null;
		}

		PhotonNetwork.Disconnect();

		// The snapshot and isLeaving are reset last, so Update stays quiet for the whole leave.
		roomData = null;
		isLeaving = false;
	}
	#region Rooms
	/// <summary>
	/// Refreshes the room cache from the game server, with invited rooms first and then public
	/// ones. On failure the cache is kept and the callback gets a null response. The coroutine ends
	/// after the callback has run.
	/// </summary>
	public IEnumerator RequestRoomsList(bool isReload, AsyncCallback<RoomsList.Response> callback)
	{
		bool finished = false;
		RoomsList.Request request = new RoomsList.Request();
		request.is_reload = isReload;
		BrisanixServiceManager.service.gsConnection.RoomsList(request, (response, err) =>
		{
			if (err == AsyncRequestError.Success)
			{
				rooms.Clear();
				if (response.invited_room_list != null)
				{
					rooms.AddRange(response.invited_room_list);
				}
				if (response.room_list != null)
				{
					rooms.AddRange(response.room_list);
				}
				if (callback != null)
				{
					callback(response, err);
				}
			}
			else
			{
				if (callback != null)
				{
					callback(null, err);
				}
			}
			finished = true;
		});

		// The coroutine simply polls the flag that the response handler sets; this is how each
		// request method here waits.
		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// On success the cache holds just the found room. Unlike the list request, the callback gets
	/// the response object whatever the error.
	/// </summary>
	public IEnumerator RequestRoomsSearch(int key, AsyncCallback<RoomsSearch.Response> callback)
	{
		bool finished = false;
		RoomsSearch.Request request = new RoomsSearch.Request();
		request.key = key;
		BrisanixServiceManager.service.gsConnection.RoomsSearch(request, (response, err) =>
		{
			if (err == AsyncRequestError.Success)
			{
				rooms.Clear();
				rooms.Add(response.room_info);
			}
			if (callback != null)
			{
				callback(response, err);
			}
			finished = true;
		});

		while (!finished)
		{
			yield return null;
		}
	}

	// mode 0:通常モード 1:完全招待制 2:身内限定
	public IEnumerator RequestRoomsCreate(GameInfoBrisanix.BattleMode mode, bool is_hidden, string[] inviteUsers, string revengeRoomId, AsyncCallback<RoomsCreate.Response> callback)
	{
		// Picks the request's private_mode: SINGLEPLAY gives 3, hidden gives 2, a non-null invite
		// array gives 1 (even an empty one), and anything else gives 0. The battle mode is set
		// before the request, so it stays set even if the request fails.
		bool finished = false;
		bool succeeded = false;

		RoomsCreate.Request request = new RoomsCreate.Request();

		if(mode == GameInfoBrisanix.BattleMode.SINGLEPLAY)
		{
			request.private_mode = 3;
			GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.SINGLEPLAY;
		}
		else if (is_hidden)
		{
			request.private_mode = 2;
			GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.MULTIPLAY;
		}
		else if (inviteUsers != null)
		{
			request.private_mode = 1;
			GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.MULTIPLAY;
		}
		else
		{
			request.private_mode = 0;
			GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.MULTIPLAY;
		}

		// A normal room is never a raid, so the raid flag is cleared here as well.
		GameInfoBrisanix.instance.isRaid = false;

		request.invite_user_ids = inviteUsers;
		request.revenge_room_id = revengeRoomId;
		request.use_photon_cloud = dbgUsePhotonClound;
		request.worker_is_local = dbgUseLocalWorker;

		BrisanixServiceManager.service.gsConnection.RoomsCreate(request, (response, err) =>
		{
			if (err == AsyncRequestError.Success)
			{
				// ルーム作成状態へ
				succeeded = true;
				rooms.Clear();
				rooms.Add(response);
				if (callback != null)
				{
					callback(response, err);
				}
			}
			else
			{
				if (callback != null)
				{
					callback(null, err);
				}
			}
			finished = true;
		});

		while (!finished)
		{
			yield return null;
		}

		// A failed create calls DisconnectPhoton, which returns at once when not connected.
		if (!succeeded)
		{
			// ルームに入れなかった
			yield return this.StartCoroutine(this.DisconnectPhoton());
		}
	}

	/// <summary>
	/// Same flow as RequestRoomsCreate for raids. Here the raid flag is set before the request,
	/// which leaves it set even when the request fails.
	/// </summary>
	public IEnumerator RequestRaidRoomsCreateOrFind(string raidBossId, AsyncCallback<RaidRoomsCreateOrFind.Response> callback)
	{
		bool finished = false;
		bool succeeded = false;

		GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.MULTIPLAY;
		GameInfoBrisanix.instance.isRaid = true;

		RaidRoomsCreateOrFind.Request request = new RaidRoomsCreateOrFind.Request();
		request.raid_boss_id = raidBossId;
		request.worker_is_local = dbgUseLocalWorker;

		BrisanixServiceManager.service.gsConnection.RaidRoomsCreateOrFind(request, (response, err) =>
		{
			if (err == AsyncRequestError.Success)
			{
				// ルーム作成状態へ
				succeeded = true;
				rooms.Clear();
				rooms.Add(response);
				if (callback != null)
				{
					callback(response, err);
				}
			}
			else
			{
				if (callback != null)
				{
					callback(null, err);
				}
			}
			finished = true;
		});

		while (!finished)
		{
			yield return null;
		}

		if (!succeeded)
		{
			// ルームに入れなかった
			yield return this.StartCoroutine(this.DisconnectPhoton());
		}
	}

	/// <summary>
	/// Joins a Photon room by room_id and waits until the join has fully completed. Failure is
	/// shown by PhotonNetwork.room still being null when the coroutine ends; callers check that.
	/// </summary>
	public IEnumerator RequestRoomsJoin(ROOM_COMMON room, bool isCreate, string raidBossId = null)
	{
		// The room ID is recorded and the RPC manager notified before any check, so they are set
		// even when the join fails.
		GameInfoBrisanix.instance.roomID = room.room_id;
		RPCManager.instance.OnRoomJoined();

		bool exist = false;
		DateTime start = DateTime.Now;
		// Raid and coop joins each have their own timeout. Example: if the coop value in master
		// data is 0, the timeout becomes 10 seconds.
		float timeout = (raidBossId != null ? Worker.WorkerMasterData.instance.constants.room_join_time_out_sec_raid : Worker.WorkerMasterData.instance.constants.room_join_time_out_sec_coop);

		if (timeout == 0.0f)
		{
			timeout = ROOM_JOIN_TIMEOUT_DEFAULT;
		}

		// The lobby list is matched by room name equal to room_id.
		RoomInfo[] roomSource = PhotonNetwork.GetRoomList();
		List<RoomInfo> rooms = new List<RoomInfo>(roomSource);

		RoomInfo reqRoom = rooms.Find(c => c.name == room.room_id);

		if (reqRoom == null)
		{
			// A room this client just created may not be listed yet, so the creator waits 0.6 s
			// and then requests the join anyway.
			if (isCreate)
			{
				// 部屋作成したクライアントの場合、作成したルームがまだ一覧に無いことがあるので少しの間だけ待つ
				yield return new WaitForSeconds(0.6f);
			}
			else if (room.need_wait_create == false)
			{
				// 部屋が見つからなかったら離脱する
				this.joinResult = JoinRoomResult.FAILED;

				// For a raid, the unreachable room is reported to the server in a separate
				// coroutine that is not awaited.
				if (!string.IsNullOrEmpty(raidBossId))
				{
					// レイドバトルの場合、部屋が存在しない時は部屋リストから削除する
					this.StartCoroutine(this.RequestRoomsRemove(raidBossId, room.room_id));
				}
				yield break;
			}
		}
		else if (reqRoom.open == false)
		{
			// 締まっている場合は待たずに抜ける
			this.joinResult = JoinRoomResult.FAILED;
			// A listed but closed room fails at once without a join attempt and without
			// disconnecting.
			yield break;
		}

		// ルーム入室開始
		this.joinResult = JoinRoomResult.REQUESTING;
		// From here, OnJoinedRoom or OnPhotonJoinRoomFailed moves joinResult out of REQUESTING.
		PhotonNetwork.JoinRoom(room.room_id);

		// 待機
		while (exist == false)
		{
			if (this.joinResult == JoinRoomResult.SUCCESS)
			{
				// 成功したらサーバー時間の取得
				PhotonNetwork.FetchServerTimestamp();
				// On success the server timestamp is fetched, and exist ends the loop.
				exist = true;
			}
			else if (this.joinResult == JoinRoomResult.FAILED)
			{
				// 断られた場合、ルームが見つかれば再度リクエスト
				RoomInfo[] roomTemp = PhotonNetwork.GetRoomList();
				// Compares array references, so the local list is rebuilt only when a different
				// array is returned.
				if (roomTemp != roomSource)
				{
					roomSource = roomTemp;
					rooms.Clear();
					rooms.AddRange(roomSource);
				}
				reqRoom = rooms.Find(c => c.name == room.room_id);

				// After a failure, a room that is listed again and open gets a new join request; a
				// closed one ends the coroutine without disconnecting; an unlisted one keeps
				// waiting until the timeout.
				if (reqRoom != null)
				{
					// ルームが見つかったらまだ参加不可ならそのまま終了
					if (reqRoom.open == false)
					{
						// On this path the coroutine ends still connected and outside a room.
						yield break;
					}

					// 再リクエスト
					this.joinResult = JoinRoomResult.REQUESTING;
					PhotonNetwork.JoinRoom(room.room_id);
				}
			}

			// タイムアウトしていたら抜ける
			if (exist == false)
			{
				// Measured in wall-clock time from the start. Example: with a 10 s timeout, at
				// 10.2 s a raid room is removed from the server list, Photon is disconnected and
				// the coroutine ends.
				if ((DateTime.Now - start).TotalSeconds > timeout)
				{
					if (!string.IsNullOrEmpty(raidBossId))
					{
						// レイドバトルの場合、入室できない部屋は部屋リストから削除する
						this.StartCoroutine(this.RequestRoomsRemove(raidBossId, room.room_id));
					}

					yield return this.StartCoroutine(DisconnectPhoton());
					yield break;
				}
				yield return null;
			}
		}

		if (exist)
		{
			// After joining, it polls every 0.1 s until the room has an owner property, and gives
			// up early if the room is lost or no worker is detected.
			while (PhotonNetwork.room != null && BattleMenuManager.IsConnectToWorker())
			{
				// ownerを誰かが持っているときにオンライン
				if (PhotonNetwork.room.customProperties.ContainsKey("owner"))
				{
					break;
				}
				yield return new WaitForSeconds(0.1f);
			}
		}

	}

	/// <summary>
	/// Asks the server to drop a room from a raid boss's room list; the result and any error are
	/// ignored.
	/// </summary>
	public IEnumerator RequestRoomsRemove(string raidBossId, string roomId)
	{
		bool finished = false;

		RaidRoomsRemove.Request request = new RaidRoomsRemove.Request();
		request.raid_boss_id = raidBossId;
		request.room_id = roomId;

		BrisanixServiceManager.service.gsConnection.RaidRoomsRemove(request, (response, err) =>
		{
			finished = true;
		});

		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// On success, key and friend_room are zeroed in the room's properties. IsPrivateRoom then
	/// turns false and Update sends OnUnlockPrivate.
	/// </summary>
	public IEnumerator RequestRoomsUnlockPrivate(string roomId, AsyncCallback<RoomsUnlockPrivate.Response> callback)
	{
		bool finished = false;

		RoomsUnlockPrivate.Request request = new RoomsUnlockPrivate.Request();
		request.room_id = roomId;
		BrisanixServiceManager.service.gsConnection.RoomsUnlockPrivate(request, (response, err) =>
		{
			if (err == AsyncRequestError.Success)
			{
				// 鍵付きルームを開放できたので表示を合わせる
				if (PhotonNetwork.room != null)
				{
					var prop = PhotonNetwork.room.customProperties;
					prop["key"] = 0;
					prop["friend_room"] = 0;
					PhotonNetwork.room.SetCustomProperties(prop, null, false);
				}

				if (callback != null)
				{
					callback(response, err);
				}
			}
			else
			{
				if (callback != null)
				{
					callback(null, err);
				}
			}

			finished = true;
		});
		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Tells the server which deck slot is in use; the result is ignored.
	/// </summary>
	public IEnumerator RequestChangeDeck(int deckSlotID)
	{
		bool finish = false;
		UserDecksChangeSlot.Request request = new UserDecksChangeSlot.Request();
		request.deck_slot_id = deckSlotID;
		BrisanixServiceManager.service.gsConnection.UserDecksChangeSlot(request, (response, err) =>
		{
			finish = true;
		});

		while (!finish)
		{
			yield return null;
		}
	}

	/// <summary>
	/// On success the matching info in the shared game info is replaced before the callback runs.
	/// </summary>
	public IEnumerator RequestFindMatch(AsyncCallback<AttackFindMatch.Response> callback)
	{
		bool finished = false;
		AttackFindMatch.Request request = new AttackFindMatch.Request();

		BrisanixServiceManager.service.gsConnection.AttackFindMatch(request, (response, err) =>
		{
			if (err == AsyncRequestError.Success)
			{
				GameInfoBrisanix.instance.matchingInfo = response;
				if (callback != null)
				{
					callback(response, err);
				}
			}
			else
			{
				if (callback != null)
				{
					callback(null, err);
				}
			}
			finished = true;
		});
		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Sends the map-change request to the master client and waits for OnMatchingChangedClient. If
	/// the worker disappears, NOT_EXIST_WORKER is recorded and the coroutine stops.
	/// </summary>
	public IEnumerator RequestMatchingForMasterSide()
	{
		this.OnMapChangeRequestMasterSide();
		while (this.isOnMapChangeRequestMasterSide == false)
		{
			if (BattleMenuManager.IsConnectToWorker() == false)
			{
				lastError = ErrorCode.NOT_EXIST_WORKER;
				yield break;
			}
			yield return null;
		}
		this.isOnMapChangeRequestMasterSide = false;

		// 暫定対処、マッチング要求のレスポンスの前にシールドの情報をDBから取得している為
		var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		// Clearing the local shield expiry makes HasShield return false from here on.
		playerData.shield_expire_time = 0;
	}

	public IEnumerator RequestGetMatchingUserInfo(AsyncCallback<RoomsMatchingUserInfo.Response> callback)
	{
		// 422対応の為、サーバからエラーを受けてもworkerと接続できていれば成功扱いにする
		if (BattleMenuManager.IsConnectToWorker() == false)
		{
			// 422かネットワークエラーで失敗扱い
			if (callback != null)
			{
				// Without a worker, the request is skipped and the callback gets Unknown with a
				// null response.
				callback(null, AsyncRequestError.Unknown);
			}
			yield break;
		}
		bool finished = false;
		RoomsMatchingUserInfo.Request request = new RoomsMatchingUserInfo.Request();
		// The current Photon room name is sent as the room ID.
		request.room_id = PhotonNetwork.room.name;
		BrisanixServiceManager.service.gsConnection.RoomsMatchingUserInfo(request, (response, err) =>
		{
			if (err == AsyncRequestError.Success)
			{
				GameInfoBrisanix.instance.matchingInfo = response;
				if (callback != null)
				{
					callback(response, err);
				}
			}
			else
			{
				if (callback != null)
				{
					callback(null, err);
				}
			}
			finished = true;
		});
		
		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Raid variant of RequestGetMatchingUserInfo. It follows the same worker check and stores the
	/// reply as the raid matching info.
	/// </summary>
	public IEnumerator RaidRequestGetMatchingUserInfo(AsyncCallback<RaidRoomsBossInfo.Response> callback)
	{
		// 422対応の為、サーバからエラーを受けてもworkerと接続できていれば成功扱いにする

		if (BattleMenuManager.IsConnectToWorker() == false)
		{
			// 422かネットワークエラーで失敗扱い
			if (callback != null)
			{
				callback(null, AsyncRequestError.Unknown);
			}
			yield break;
		}

		bool finished = false;
		RaidRoomsBossInfo.Request request = new RaidRoomsBossInfo.Request();
		request.room_id = PhotonNetwork.room.name;
		BrisanixServiceManager.service.gsConnection.RaidRoomsBossInfo(request, (response, err) =>
		{
			if (err == AsyncRequestError.Success)
			{
				GameInfoBrisanix.instance.raidMatchingInfo = response;
				if (callback != null)
				{
					callback(response, err);
				}
			}
			else
			{
				if (callback != null)
				{
					callback(null, err);
				}
			}
			finished = true;
		});

		while (!finished)
		{
			yield return null;
		}
	}

	public IEnumerator RequestGetChallengeStageUserInfo(uint stageID, AsyncCallback<UserChallengeStagesDetail.Response> callback)
	{
		bool finished = false;
		UserChallengeStagesDetail.Request request = new UserChallengeStagesDetail.Request();
		request.stage_id = stageID;
		BrisanixServiceManager.service.gsConnection.UserChallengeStagesDetail(request, (response, err) =>
		{
			// On success, the matching info becomes the response's npc data. The callback gets the
			// full response whatever the error.
			if (err == AsyncRequestError.Success)
			{
				// ステージ用の上書きをここで行っている
				GameInfoBrisanix.instance.matchingInfo = response.npc;
			}

			if (callback != null)
			{
				callback(response, err);
			}

			finished = true;
		});

		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Only a leader sends the accept RPC; every caller then waits for ChangeSceneClient. If
	/// leadership passes to this user during the wait, it sends the accept itself. Losing the
	/// worker records NOT_EXIST_WORKER and ends the wait.
	/// </summary>
	public IEnumerator RequestMatchingAccept(bool isLeader)
	{
		this.MatchingAcceptMasterSide(isLeader);
		while (this.isMatchingAcceptMasterSide == false)
		{
			if (BattleMenuManager.IsConnectToWorker() == false)
			{
				lastError = ErrorCode.NOT_EXIST_WORKER;
				break;
			}
			// 部屋主が落ちた時対策
			if (isLeader == false && IsLeader())
			{
				isLeader = true;
				this.MatchingAcceptMasterSide(true);
			}
			yield return null;
		}
		this.isMatchingAcceptMasterSide = false;
	}

	public IEnumerator WaitForOtherPlayers(int deckSlotID, int bossHP)
	{
		// 準備完了
		var prop = PhotonNetwork.player.customProperties;
		// Marks this player ready; Update and the loop below read the value through room
		// properties.
		prop["ready_for_battle_start"] = 1;
		PhotonNetwork.SetPlayerCustomProperties(prop);

		// マッチング情報に使われているデッキをデフォのものにリクエスト
		// デッキを変えただけであれば Change/Deck でRPCが飛んでこない為
		var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		// When the chosen deck differs from the stored one, it is updated locally and on the
		// server before waiting.
		if (deckSlotID != playerData.deck_slot_id)
		{
			playerData.deck_slot_id = deckSlotID;
			yield return this.StartCoroutine(this.RequestChangeDeck(playerData.deck_slot_id));
		}

		// Stored before the accept, because ChangeSceneClient scales it by the player-count
		// coefficients for non-raid battles.
		GameInfoBrisanix.instance.bossHP = bossHP;

		// 全員が準備完了するまで待つ
		bool isReady = false;
		// Repeats each frame until every valid player in the first four slots has
		// ready_for_battle_start not equal to 0. Example: with three players of whom two are
		// ready, it loops again.
		while (isReady == false)
		{
			isReady = true;
			PhotonPlayer[] list = BattleMenuManager.GetValidPlayerList();
			for (int i = 0; i < ROOM_MEMBER_MAX; ++i)
			{
				if (i < list.Length && IsValidPlayer(list[i]))
				{
					if ((int)list[i].customProperties["ready_for_battle_start"] == 0)
					{
						isReady = false;
					}
				}
			}

			yield return null;
		}

		// Whoever is leader at this moment sends the accept.
		yield return this.StartCoroutine(RequestMatchingAccept(IsLeader()));
	}

	private IEnumerator LoadBattleScene()
	{
		// Incoming messages are held while the battle scene loads and are released once it has
		// finished.
		PhotonNetwork.isMessageQueueRunning = false;
		yield return this.StartCoroutine(BrisanixSceneChangeManager.instance.LoadLevelAsync(Scene.Battle));
		PhotonNetwork.isMessageQueueRunning = true;
	}


	/// <summary>
	/// Shows the common connection error dialog and runs the callback whichever button closes it.
	/// </summary>
	public static IEnumerator ConfirmCommonNetworkErrorDialog(System.Action callback)
	{
		string title = LocalizeManager.Get("ConnectionError_TITLE");
		string message = LocalizeManager.Get("ConnectionError_MESSAGE");
		DialogManager.DialogBase dialog = new BrisanixConfirmDialogS(title, message, null);
		yield return DialogManager.instance.StartCoroutine(
			DialogManager.instance.Exec(dialog, false, (string buttonName) =>
			{
				callback();
			}));
	}

	/// <summary>
	/// An expiry of 0 means no shield. An expiry earlier than the clock means expired, while one
	/// equal to the current time still counts as shielded.
	/// </summary>
	public static bool HasShield()
	{
		var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		if (playerData.shield_expire_time == 0)
		{
			return false;
		}

		if (playerData.shield_expire_time < Clock.instance.GetTime())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The single-play cost is a fixed zero gold.
	/// </summary>
	public static Cost GetSingleCost()
	{
		return new Cost(ResourceType.Gold, 0);
	}

	/// <summary>
	/// Ignored while disconnected or leaving. Otherwise it sets the multiplayer modes, moves the
	/// debug matching user ID out of the non-raid matching info, and loads the battle scene.
	/// </summary>
	public void CoopBattleStart()
	{
		if (PhotonNetwork.connected == false)
		{
			return;
		}

		if (this.isLeaving)
		{
			return;
		}

		GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.MULTIPLAY;
		GameInfoBrisanix.instance.menuBattleMode = GameInfoBrisanix.BattleMode.MULTIPLAY;
		// A raid has no matching info, only raidMatchingInfo (as GameInfoBrisanix's accessors read it).
		if (!GameInfoBrisanix.instance.isRaid)
		{
			// コープ選択で決めたMatchingにクライアントもあわせる
			GameInfoBrisanix.instance.develMatchingUserID = GameInfoBrisanix.instance.matchingInfo.dbg_matching_user_id;
			// コープ選択で決めたMatchingではチートを解除	
			GameInfoBrisanix.instance.develMatchingCheatMode = false;
			// The ID is cleared from the matching info after being copied, so it applies to this
			// start only.
			GameInfoBrisanix.instance.matchingInfo.dbg_matching_user_id = null;
		}
		this.StartCoroutine(this.LoadBattleScene());
	}

	public void SingleBattleStart()
	{
		if (PhotonNetwork.connected == false)
		{
			return;
		}

		if (this.isLeaving)
		{
			return;
		}

		// The battle itself runs in multiplayer mode; only the menu mode records single play.
		GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.MULTIPLAY;
		GameInfoBrisanix.instance.menuBattleMode = GameInfoBrisanix.BattleMode.SINGLEPLAY;
		// コープ選択で決めたMatchingにクライアントもあわせる
		GameInfoBrisanix.instance.develMatchingUserID = GameInfoBrisanix.instance.matchingInfo.dbg_matching_user_id;
		// ソロ選択で決めたMatchingではチートを解除	
		GameInfoBrisanix.instance.develMatchingCheatMode = false;
		GameInfoBrisanix.instance.matchingInfo.dbg_matching_user_id = null;
		this.StartCoroutine(this.LoadBattleScene());
	}

	public void ChallengeBattleStart(uint stageID, bool isCleared)
	{
		// Unlike the other starts, this one does not check the connection or isLeaving, since it
		// switches Photon to offline mode.
		GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.CHALLANGE;
		GameInfoBrisanix.instance.menuBattleMode = GameInfoBrisanix.BattleMode.CHALLANGE;
		// コープ選択で決めたMatchingにクライアントもあわせる
		GameInfoBrisanix.instance.develMatchingUserID = GameInfoBrisanix.instance.matchingInfo.dbg_matching_user_id;
		// コープ選択で決めたMatchingではチートを解除	
		GameInfoBrisanix.instance.develMatchingCheatMode = false;
		GameInfoBrisanix.instance.matchingInfo.dbg_matching_user_id = null;
		GameInfoBrisanix.instance.challengeStageID = stageID;
		GameInfoBrisanix.instance.challengeStageCleared = isCleared;
		//↓ここからBattleSceneのOnJoinRoomを回避するために、模擬的に入った後のチートを入れている
		//テストプレイなのでチートを有効化
		GameInfoBrisanix.instance.develMatchingUserID = UserSetting.userID.ToString();
		// This overwrites the debug matching ID copied a few lines above, so the user's own ID and
		// cheat mode are what the battle sees.
		GameInfoBrisanix.instance.develMatchingCheatMode = true;
		//通信を入れないように初期化
		PhotonNetwork.offlineMode = true;
		// In offline mode this connect and the room creation below run locally, which gives the
		// battle scene a room for one player.
		PhotonNetwork.ConnectToBestCloudServer("1.0");
		PhotonNetwork.CreateRoom("TestPlay" + UserSetting.userID);
		GameInfoBrisanix.instance.numberOfPlayerInStart = 1;

		this.StartCoroutine(this.LoadBattleScene());
	}

	/// <summary>
	/// True only when this behaviour is the registered page and its container is active.
	/// </summary>
	public bool IsActivePageController(MonoBehaviour self)
	{
		return this.currentPageController != null && this.currentPageController.pageBehavior == self && this.currentPageController.isActive;
	}

	//Room Master Sideで行う処理
	private void InitRoomPropertyForLeader(GameServer.Protocol.ROOM_COMMON roomInfo, string[] inviteUsers = null, BattleLogsList.BATTLE_LOG revengeRoom = null, string raidBossId = null)
	{
		// Run by the room leader right after creating or entering a new room. Its decided flags
		// start at 0, which Update later latches when they turn 1.
		var room = PhotonNetwork.room;
		if (room != null)
		{
			var prop = room.customProperties;
			prop["key"] = roomInfo.key;
			// Any non-null invite array marks the room as a friend room, so IsPrivateRoom is true
			// for it.
			prop["friend_room"] = (inviteUsers != null) ? 1 : 0;
			prop["decided_room"] = 0;
			prop["decided_boss"] = 0;
			// The creation time checked later by GetRoomCreatedAt.
			prop["created_at"] = TALDAREN.Clock.instance.GetTime();

			if (revengeRoom != null)
			{
				prop["revenge_room_id"] = revengeRoom.room_id;

				// 参加しているユーザーからリーダーの名前を取得。
				string leaderName = "";
				// The first attack user marked as leader gives the revenge target name; with none,
				// it stays empty.
				foreach (var user in revengeRoom.attack_users)
				{
					if (user.is_leader)
					{
						leaderName = user.name;
						break;
					}
				}
				prop["revenge_target_name"] = leaderName;
			}

			if (!string.IsNullOrEmpty(raidBossId))
			{
				prop["raid_boss_id"] = raidBossId;
			}

			room.SetCustomProperties(prop, null, false);
		}
	}

	/// <summary> ルームの作成時刻を取得、無効な場合は現在時刻を返す </summary>
	public static long GetRoomCreatedAt(Room room)
	{
		// Example: with now at 1000 and revenge_room_open_second at 300, a stored 800 is returned;
		// 600 (too old) and 1100 (future) both give 1000.
		long time = TALDAREN.Clock.instance.GetTime();
		if (room != null && room.customProperties.ContainsKey("created_at"))
		{
			// 未来の時刻や古すぎる時刻は無効とする
			long custom_time = (long)room.customProperties["created_at"];
			if (custom_time <= time && (time - custom_time) <= Worker.WorkerMasterData.instance.constants.revenge_room_open_second)
			{
				time = custom_time;
			}
		}
		return time;

	}
	/// <summary> ルームのキーを取得、キーがない場合0を返す </summary>
	public static int GetRoomKey(Room room)
	{
		// A room with no key property is treated as keyless (0).
		int key = 0;
		if (room != null && room.customProperties.ContainsKey("key"))
		{
			key = (int)room.customProperties["key"];
		}
		return key;

	}
	/// <summary> Keyのある部屋か。if(IsKeyRoom()) </summary>
	public static bool IsKeyRoom(Room room)
	{
		return (GetRoomKey(room) != 0);
	}

	/// <summary> フレンド招待の部屋か。 </summary>
	public static bool IsFriendRoom(Room room)
	{
		// Only a friend_room value of exactly 1 counts.
		if (room != null && room.customProperties.ContainsKey("friend_room") && (int)room.customProperties["friend_room"] == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary> 鍵付きルーム（Key、Friend） </summary>
	public static bool IsPrivateRoom(Room room)
	{
		// Update uses this to track whether the room is open, and RequestRoomsUnlockPrivate clears
		// both parts of it.
		return BattleMenuManager.IsKeyRoom(room) || BattleMenuManager.IsFriendRoom(room);
	}

	/// <summary> 復讐ルームかどうか。 </summary>
	public static bool IsRevengeRoom(Room room)
	{
		// A missing or empty revenge_room_id means the room is not a revenge room.
		string revengeRoomId = null;
		if (room != null && room.customProperties.ContainsKey("revenge_room_id"))
		{
			revengeRoomId = (string)room.customProperties["revenge_room_id"];
		}
		return !string.IsNullOrEmpty(revengeRoomId);
	}

	/// <summary> 復讐対象の名前 </summary>
	public static string GetRevengeTargetName(Room room)
	{
		// Returns an empty string when no target name was stored.
		string revengeTargetName = string.Empty;

		if (room != null && room.customProperties.ContainsKey("revenge_target_name"))
		{
			revengeTargetName = (string)room.customProperties["revenge_target_name"];
		}

		return revengeTargetName;
	}

	/// <summary> 復讐ルーム情報を解除。 </summary>
	public static void RemoveRevengeRoomInfo(Room room)
	{
		// Removes both revenge keys from the table and sends it back to the room.
		if (room != null)
		{
			var prop = room.customProperties;
			prop.Remove("revenge_room_id");
			prop.Remove("revenge_target_name");
			room.SetCustomProperties(prop, null, false);
		}
	}

	//Room Master Sideで・・・
	public static void SetDecidedRoomForLeader()
	{
		// Setting decided_room to 1 makes each client's Update latch isDecidedRoom.
		var room = PhotonNetwork.room;
		if (room != null)
		{
			var prop = room.customProperties;
			prop["decided_room"] = 1;
			room.SetCustomProperties(prop, null, false);
		}
	}

	//Room Master Sideで・・・
	public static void SetDecidedBossForLeader()
	{
		// Setting decided_boss to 1 makes each client's Update send OnDecidedBoss once. The master
		// client is also told through the RPC manager's view.
		var room = PhotonNetwork.room;
		if (room != null)
		{
			var prop = room.customProperties;
			prop["decided_boss"] = 1;
			room.SetCustomProperties(prop, null, false);

			RPCManager.RPC(RPCManager.instance.photonView, "MatchigSelectedMasterSide", PhotonTargets.MasterClient);
		}
	}

	//Room Master Sideは全員で・・・
	public static void SetDeckSlotID(int deckSlotID)
	{
		var hashTable = PhotonNetwork.player.customProperties;
		// Properties are rewritten only when the slot actually changes, and the weapon fields are
		// recomputed from that slot's deck.
		if ((int)hashTable["deck_slot_id"] != deckSlotID)
		{
			var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			ulong weaponid = playerData.brisanixDecks[LogicPlayerData.GetDeckIndex(deckSlotID)].user_weapon_id;
			TALDAREN.Network.CommonResponse.SubDescription.EquipInfo weapon = playerData.brisanixEquipments.GetEquipInfo(weaponid);
			hashTable["deck_slot_id"] = deckSlotID;
			hashTable["weapon_master_id"] = weapon.id;
			hashTable["weapon_equip_lv"] = weapon.lv;
			PhotonNetwork.SetPlayerCustomProperties(hashTable);
		}
	}

	/// <summary>
	/// Compares the room's owner property with this user's ID; outside a room it returns false.
	/// </summary>
	public static bool IsLeader()
	{
		return BattleMenuManager.IsLeader(UserSetting.userID);
	}

	public static bool IsLeader(string userID)
	{
		if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("owner") && (string)PhotonNetwork.room.customProperties["owner"] == userID)
		{
			return true;
		}

		return false;
	}

	/// <summary> プレイヤーが正常な状態か検査 </summary>
	public static bool IsValidPlayer(PhotonPlayer player)
	{
		// A player without a name is not counted as a member. IsConnectToWorker relies on that
		// difference to detect the worker.
		if (player == null)
		{   // nullチェック
			return false;
		}

		if (string.IsNullOrEmpty(player.name))
		{   // ユーザー名未設定
			return false;
		}

		return true;
	}

	/// <summary> 現在有効状態であるプレイヤーのリストを取得 </summary>
	public static PhotonPlayer[] GetValidPlayerList()
	{
		// Sorted by actor ID, which gives each player a stable slot order on every client.
		List<PhotonPlayer> list = new List<PhotonPlayer>(BattleMenuManager.ROOM_MEMBER_MAX);

		PhotonPlayer[] playerList = PhotonNetwork.playerList;
		foreach (var player in playerList)
		{
			if (BattleMenuManager.IsValidPlayer(player))
			{
				list.Add(player);
			}
		}

		// ID順にソートしておく
		list.Sort((PhotonPlayer a, PhotonPlayer b) =>
		{
			return a.ID.CompareTo(b.ID);
		});

		return list.ToArray();
	}

	public static PhotonPlayer GetPlayerFromUserID(string userID)
	{
		PhotonPlayer[] playerList = PhotonNetwork.playerList;
		foreach (var player in playerList)
		{
			// Returns the first valid player whose id property matches, or null if none does.
			if (BattleMenuManager.IsValidPlayer(player) && userID == (string)player.customProperties["id"])
			{
				return player;
			}
		}

		return null;
	}

	/// <summary>
	/// Treats a room participant without a name as the worker. Example: 3 entries in the player
	/// list with 2 valid gives true; 2 entries with 2 valid gives false, as does any list of one or
	/// fewer.
	/// </summary>
	public static bool IsConnectToWorker()
	{
		if (PhotonNetwork.connected == false || PhotonNetwork.room == null)
		{
			return false;
		}

		PhotonPlayer[] realList = PhotonNetwork.playerList;
		if (realList.Length == BattleMenuManager.GetValidPlayerList().Length)
		{
			// 入室したら自分以外のデータが存在する
			return false;
		}

		if (realList.Length <= 1)
		{
			// わーくプロセスは絶対自分以外にいるよね
			return false;
		}

		// PhotonNetwork.room.playerCount をワーカー判定に使用しない
		// バトル準備レベルでは Worker 含めて 5 となり、Worker を除外できないため

		return true;
	}
	#endregion Rooms

	[PunRPC]
	private void MatchigSelectedMasterSide()
	{
	}

	#region RPC:MASTERSIDE

	void OnMapChangeRequestMasterSide()
	{
		// Clears the flag before sending, so RequestMatchingForMasterSide waits for a fresh reply.
		this.isOnMapChangeRequestMasterSide = false;
		RPCManager.RPC(this.photonView, "OnMapChangeRequestMasterSide", PhotonTargets.MasterClient);
	}

	#endregion RPC:MASTERSIDE

	#region RPC:CLIENTSIDE

	[PunRPC]
	void OnMatchingChangedClient()
	{
		// Completes the map-change handshake and queues one OnChangeBoss for the next Update.
		isOnMapChangeRequestMasterSide = true;
		isChangeBossTrigger = true;
		
		// 攻撃をめぐる内ストックされている通知をキャンセル
		LocalNotificationEventProcess.instance.NotificateShiledExpireCancel();
	}

	[PunRPC]
	void OnMatchingFailedClient()
	{
		// Handled in the next Update: leave, then a matching-failed dialog that returns to the
		// title.
		lastError = ErrorCode.NOT_FOUND_MATCHING_INFO;
	}

	[PunRPC]
	void OnRaidFailedClient(int error)
	{
		// Error 1 maps to a missing raid boss and 2 to time up; any other value is ignored.
		if(error == 1)
		{
			lastError = ErrorCode.NOT_EXIST_RAID_BOSS;
		}
		else if (error == 2)
		{
			lastError = ErrorCode.TIME_UP_RAID_BOSS;
		}
	}

	#endregion RPC:CLIENTSIDE

	private void MatchingAcceptMasterSide(bool isLeader)
	{
		if (isLeader)
		{
			// Only the leader's call sends the RPC; for other callers this does nothing.
			this.isMatchingAcceptMasterSide = false;
			RPCManager.RPC(this.photonView, "MatchingAcceptMasterSide", PhotonTargets.MasterClient);
		}
	}

	#region RPC:MASTERSIDE

	#endregion RPC:MASTERSIDE

	#region RPC:CLIENTSIDE
	// ここで全ての処理を終わらせゲームスタートを宣言するので、全ての処理を終えてから叩く
	[PunRPC]
	void ChangeSceneClient(int num)
	{
		// Stores the player count, ends the accept wait, and for non-raid battles scales the boss
		// HP for that count. Raid battles reset the boss HP to 0.
		GameInfoBrisanix.instance.numberOfPlayerInStart = num;
		this.isMatchingAcceptMasterSide = true;
		if(!GameInfoBrisanix.instance.isRaid)
		{
			UpdateBossHPBackup();
		}
		else
		{
			// レイドこの時点で何もしなくて0で
			GameInfoBrisanix.instance.bossHP = 0;

		}
	}

	/// <summary>
	/// Overload for a start with one player; otherwise the same as the numbered version.
	/// </summary>
	[PunRPC]
	void ChangeSceneClient()
	{
		GameInfoBrisanix.instance.numberOfPlayerInStart = 1;
		this.isMatchingAcceptMasterSide = true;
		if (!GameInfoBrisanix.instance.isRaid)
		{
			UpdateBossHPBackup();
		}
		else
		{
			// レイドこの時点で何もしなくて0で
			GameInfoBrisanix.instance.bossHP = 0;

		}
	}

	void UpdateBossHPBackup()
	{
		int playerCount = GameInfoBrisanix.instance.numberOfPlayerInStart;
		// If no coefficients exist for the player count, the HP stays as it is. If the balance ID
		// has no entry, a default-constructed one is added.
		if (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(playerCount))
		{
			var current = Worker.WorkerMasterData.instance.balanceCoefficientMaster[playerCount];
			BalanceCoefficientMaster rateOfId;
			int id = GameInfoBrisanix.instance.GetBalanceID();
			if (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(id))
			{
				rateOfId = Worker.WorkerMasterData.instance.balanceCoefficientMaster[id];
			}
			else
			{
				rateOfId = new BalanceCoefficientMaster();
			}
			BalanceCoefficientMaster addition = current + rateOfId;

			int hp = GameInfoBrisanix.instance.bossHP;
			// Example: a stored HP of 1000 with a summed maxhp_boss of 0.5 becomes 1500.
			hp += (hp * addition.maxhp_boss).ToInt();
			GameInfoBrisanix.instance.bossHP = hp;
		}
	}

	#endregion RPC:CLIENTSIDE

	/// <summary>
	/// Runs on the master client and broadcasts the leaving actor's number to everyone.
	/// </summary>
	[PunRPC]
	void RequestLeaveMasterSide(int actorNo)
	{
		// DBのセッションを削除する前にクライアント側にも通知しておく
		RPCManager.RPC(this.photonView, "RequestLeaveClientSide", PhotonTargets.All, new object[] { actorNo });
	}

	[PunRPC]
	void RequestLeaveClientSide(int actorNo)
	{
		// リーダーからの通知を受け取ったら待ちフラグをたてる
		if (actorNo == PhotonNetwork.player.ID)
		{
			// Only the leaving player reacts, which releases DisconnectPhoton's wait.
			this.leaveRequestWait = true;
		}
	}

	/// <summary>
	/// These Photon callbacks are the only places here that move joinResult out of REQUESTING.
	/// </summary>
	void OnJoinedRoom()
	{
		this.joinResult = JoinRoomResult.SUCCESS;
	}

	void OnPhotonJoinRoomFailed(object[] errors)
	{
		this.joinResult = JoinRoomResult.FAILED;
	}

	#region Control Rooms

	/// <summary>
	/// 部屋作成画面からの部屋作成処理
	/// </summary>
	/// <param name="inviteUsers">フレンドのユーザーID一覧</param>
	/// <param name="successOrFailCallback">成功したかどうか</param>
	public IEnumerator CreateCoopPlayRoom(string[] inviteUsers, System.Action<bool> successOrFailCallback)
	{
		// A coop room is a revenge room with no battle log; the revenge error status is dropped.
		// The callback is invoked without a null check.
		yield return this.StartCoroutine(this.CreateRevengeRoom(inviteUsers, null, (bool result, RoomsCreate.RevengeTargetErrorStatus revengeTargetErrorStatus) =>
		{
			successOrFailCallback(result);
		}));
	}

	/// <summary>
	/// 復讐ルーム作成画面からの部屋作成処理
	/// </summary>
	/// <param name="inviteUsers">フレンドのユーザーID一覧</param>
	/// <param name="revengeRoom">復讐戦闘履歴</param>
	/// <param name="successOrFailCallback">成功したかどうか、該当ユーザーのエラーステータス</param>
	public IEnumerator CreateRevengeRoom(string[] inviteUsers, BattleLogsList.BATTLE_LOG revengeRoom, System.Action<bool, RoomsCreate.RevengeTargetErrorStatus> successOrFailCallback)
	{
		RoomsCreate.Response createdRoomInfo = null;
		// The loading icon covers the create request, the connect and the join, and goes away when
		// the block is left, including through yield break.
		using (new BattleMenuUtility.DisposableLoadingIcon("rooms/create..."))
		{
			yield return this.StartCoroutine(RequestRoomsCreate(GameInfoBrisanix.BattleMode.MULTIPLAY, false, inviteUsers, (revengeRoom != null ? revengeRoom.room_id : null), (RoomsCreate.Response response, AsyncRequestError err) =>
			{
				if (err == AsyncRequestError.Success)
				{
					createdRoomInfo = response;
				}
			}));

			// A null here means the server call failed, and RequestRoomsCreate has already
			// disconnected.
			if (createdRoomInfo == null)
			{
				if (successOrFailCallback != null)
				{
					successOrFailCallback(false, RoomsCreate.RevengeTargetErrorStatus.None);
				}
				yield break;
			}

			// A non-zero status means the revenge target can't be attacked, so the room is not
			// entered and the status goes to the caller.
			if (createdRoomInfo.revenge_target_error_status != 0)
			{
				if (successOrFailCallback != null)
				{
					successOrFailCallback(false, (RoomsCreate.RevengeTargetErrorStatus)createdRoomInfo.revenge_target_error_status);
				}
				yield break;
			}

			// Connect, then join; whether the join worked is judged only by the room check below.
			yield return this.StartCoroutine(ConnectPhoton(createdRoomInfo.room_id));
			yield return this.StartCoroutine(RequestRoomsJoin(createdRoomInfo, true));
		}

		if (PhotonNetwork.room != null)
		{
			// The creating client fills in the room's initial properties once it is inside.
			InitRoomPropertyForLeader(createdRoomInfo, inviteUsers, revengeRoom);

			if (successOrFailCallback != null)
			{
				successOrFailCallback(true, RoomsCreate.RevengeTargetErrorStatus.None);
			}
		}
		else
		{
			if (successOrFailCallback != null)
			{
				successOrFailCallback(false, RoomsCreate.RevengeTargetErrorStatus.None);
			}
			yield break;
		}
	}

	public IEnumerator JoinRoom(ROOM_COMMON room, System.Action<bool> successOrFailCallback)
	{
		// Same connect-then-join flow for an existing room, without setting room properties.
		using (new BattleMenuUtility.DisposableLoadingIcon("rooms/join... : " + room.room_id))
		{
			yield return this.StartCoroutine(ConnectPhoton(room.room_id));
			yield return this.StartCoroutine(RequestRoomsJoin(room, false));
		}

		if (PhotonNetwork.room != null)
		{
			if (successOrFailCallback != null)
			{
				successOrFailCallback(true);
			}
		}
		else
		{
			if (successOrFailCallback != null)
			{
				successOrFailCallback(false);
			}
		}
	}

	public IEnumerator JoinRaidBoss(string raidBossId, System.Action<bool, RaidBossStatus> successOrFailCallback)
	{
		// The server either creates a raid room or finds one. The caller becomes the creator when
		// it is named as the room's leader.
		RaidRoomsCreateOrFind.Response joinedRoomInfo = null;
		bool isCreate = false;
		using (new BattleMenuUtility.DisposableLoadingIcon("rooms/create..."))
		{
			yield return this.StartCoroutine(RequestRaidRoomsCreateOrFind(raidBossId, (RaidRoomsCreateOrFind.Response response, AsyncRequestError err) =>
			{
				if (err == AsyncRequestError.Success)
				{
					joinedRoomInfo = response;
				}
			}));

			if (joinedRoomInfo == null)
			{
				if (successOrFailCallback != null)
				{
					successOrFailCallback(false, RaidBossStatus.ALIVE);
				}
				yield break;
			}

			// A boss that is not alive ends the flow with its status and without connecting.
			if ((int)joinedRoomInfo.raid_boss_status != (int)GameServer.Protocol.RaidBossStatus.ALIVE)
			{
				if (successOrFailCallback != null)
				{
					successOrFailCallback(false, joinedRoomInfo.raid_boss_status);
				}
				yield break;
			}

			isCreate = (joinedRoomInfo.leader_user_id == UserSetting.userID);

			// The creator flag also changes how RequestRoomsJoin handles a room not yet listed.
			yield return this.StartCoroutine(ConnectPhoton(joinedRoomInfo.room_id));
			yield return this.StartCoroutine(RequestRoomsJoin(joinedRoomInfo, isCreate, raidBossId));
		}

		// Only the creator fills in the room's initial properties, including the raid boss ID.
		if (PhotonNetwork.room != null)
		{
			if (isCreate)
			{
				// ROOMの初期化処理をリーダー側で行う
				InitRoomPropertyForLeader(joinedRoomInfo, null, null, raidBossId);
			}

			if (successOrFailCallback != null)
			{
				successOrFailCallback(true, RaidBossStatus.ALIVE);
			}
		}
		else
		{
			if (successOrFailCallback != null)
			{
				successOrFailCallback(false, RaidBossStatus.ALIVE);
			}
			yield break;
		}
	}
	#endregion Control Rooms
}
