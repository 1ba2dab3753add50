/*
 * Holds session-wide game state in a single MonoBehaviour that survives scene loads. The first
 * instance registers itself in the static instance field during Awake, and later copies remove
 * their own component. Other code reads and writes its members for the battle mode, matching data,
 * tutorial progress, replay and coop settings, and several of these values are kept through
 * PlayerPrefs or the user settings store. Battle queries such as IsLeader, GetUnits or GetFloors
 * branch on battleMode or isRaid, so those must be set before matching data is read. It also
 * offers coroutines that delay a callback by frames, by seconds or to the end of a frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using GameServer.Protocol;

using TALDAREN;

using TALDAREN.Logic;

using Worker;

using TALDAREN.Network;

public class GameInfoBrisanix : MonoBehaviour
{
    public const string PhotonVersion = "1.0.0";
    /// <summary>
    /// Set in the inspector and copied into NetworkConnector's static keys during Awake, so
    /// changing it after Awake does not reach the connector.
    /// </summary>
    public string base64_request_key = string.Empty;
    public string base64_response_key = string.Empty;
    /// <summary>
    /// Set by the first Awake only; other components reach the shared state through this field.
    /// </summary>
    public static GameInfoBrisanix instance;
    public UIRoot uiRoot
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed UIRoot as null, so the tagged
            // object is looked up again after it is destroyed; otherwise the first lookup is
            // reused.
            if (null != m_CachedUIRoot) return m_CachedUIRoot;
            return m_CachedUIRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
        }
    }
    public int screenWidth
    {
        get
        {
            // Converts the UI root's fixed height into a width at the screen's aspect ratio,
            // truncated to int; e.g. manualHeight 640 on a 1920x1080 screen gives 640 * 1.777... =
            // 1137.
            if (uiRoot != null) return (int)(uiRoot.manualHeight * ((float)Screen.width / (float)Screen.height));
            return 0;
        }
    }
    public UsersLogin.DefenseInfo defenseInfo;
    private string workerUnique;
    private UIRoot m_CachedUIRoot;

    public BrisanixGameLoad gameLoadInstance;
    /// <summary>
    /// Starts as EditRoom in Awake and is replaced from the active scene's name on every level
    /// load.
    /// </summary>
    public Scene currentScene;
    public bool develMatchingCheatMode;
    /// <summary>
    /// GetBalanceID, GetUnit, GetUnits and the floor getters read raidMatchingInfo when isRaid is
    /// true and this field otherwise.
    /// </summary>
    public TALDAREN.Network.CommonResponse.MATCHING_USER_INFO matchingInfo;
    public RAID_ROOM_BOSS_INFO raidMatchingInfo;
    public string roomID;
    public BattleMode battleMode;
    public uint challengeStageID;
    public bool challengeStageCleared;
    public BattleMode menuBattleMode;
    public bool usePhotonCloud;

    [HideInInspector]
    public string replayContainerUrl;

    [HideInInspector]
    public string replayRoomID;

    [HideInInspector]
    public ReplayController.Type replayType;

    [HideInInspector]
    public string viewRoomTargetUserId;

    public string develMatchingUserID = string.Empty;
    public string pushNotificationRegistrationID = string.Empty;
    [HideInInspector]
    public List<string> hasNoticedInvitedRoomId = new List<string>();
    [HideInInspector]
    public List<ulong> newEquipmentUniqueIDs = new List<ulong>();

    [System.NonSerialized]
    public bool isRaid;

    public bool amazonMode
    {
        get;
        set;
    }

    public string nextSceneFromEmpty
    {
        get;
        set;
    }

    public bool platformDebugMode
    {
        get;
        set;
    }

    //  ---[ CONST ]-------------------------------------------------------------
    public class MemberColor
    {
        public string userID;
        public int count;
    }

    public enum DevelSyncroState
    {
        OFF,
        ON,
        LOCAL,
        NUMBER_OF_DEVELSYNCROSTATE,
    }

    public enum BattleMode
    {
        NONE,
        SINGLEPLAY,
        MULTIPLAY,
        TESTPLAY,
        CHALLANGE,
        REPLAY,
        TUTORIAL_DEFENCE,
        TUTORIAL_ATTACK,
    };

    /// <summary>
    /// Values rise with progress and are sent as the step number in the tutorial log requests;
    /// isTutorial depends on this numeric order and treats NChapter0 and above as in-tutorial.
    /// </summary>
    public enum TutorialState
    {
        None = 0,
        Finish = 1,
        BootApplication = 10000,
        AgreedPolicy = 10100,
        AssetBundleDL = 10200,
        StartTransferData = 10301,
        StartNewGame = 10302,
        NChapter0 = 100000,
        NChapter1 = 101000,
        NChapter2 = 102000,
        NChapter3 = 103000,
        NChapter4 = 104000,
        NChapter4_MyPage = 104500,
        NChapter5 = 105000,
        NChapter5_FinishBattle = 105500,
    }

    public static readonly string PLAYER_PREFS_TUTORIAL_USER_ID = "Tutorial.User.ID";
    public static readonly string PLAYER_PREFS_TUTORIAL_STATE_KEY = "GameInfo.TutorialState";
    public static readonly string PLAYER_PREFS_IS_FIRST_LOAD_AFTER_TUTORIAL = "GameInfo.IsFirstLoadAfterTutorial";
    public static readonly string PLAYER_PREFS_TITLE_BG_NUMBER = "GameInfo.TitleBgNumber";
    /// <summary>
    /// KEY_IDS holds a comma-separated list of floor ids, and each floor's fields go under
    /// KEY_FORMAT filled with its id plus one suffix, e.g. id 3 gives GameInfo.TutorialFloor3.x.
    /// </summary>
    private static class PlayerPrefsTutorialFloor
    {
        public static readonly string KEY_IDS = "GameInfo.TutorialFloorIDs";
        public static readonly string KEY_FORMAT = "GameInfo.TutorialFloor{0}";
        public static readonly string KEY_SUFFIX_ID = ".id";
        public static readonly string KEY_SUFFIX_FLOOR_ID = ".floor_id";
        public static readonly string KEY_SUFFIX_X = ".x";
        public static readonly string KEY_SUFFIX_Y = ".y";
        public static readonly string KEY_SUFFIX_ROTATION = ".rotation";
    }

    //  ---[ MEMBER ]------------------------------------------------------------
    [System.NonSerialized]
    public DevelSyncroState syncroState = DevelSyncroState.ON;

    public string localWorkerHost = "localhost";

    /// <summary>
    /// One entry per user ID with its count; AddMemberList keeps the first count given for a user.
    /// </summary>
    private List<MemberColor> memberList = new List<MemberColor>();

    private string _tutorialUserID;
    private TutorialState _currentTutorialState;
    public bool isPlayerBot;
    [System.NonSerialized]
    public int companionBotCount;

    //  デバッグ用フラグ
    public bool debugLateStart; //  開始時のデータ取得遅延

    //  ---[ EVENT ]-------------------------------------------------------------
    public uint eventID;
    /// <summary>
    /// -1 means not yet set up; SetupTitleBgNumber fills it once, and the tutorial log requests
    /// send whatever value it holds.
    /// </summary>
    private int titleBgNumber = -1;

    //  -------------------------------------------------------------------------
    [System.NonSerialized]
    public bool perspectiveMode;


    #region Awake, Move Scene on start
    protected void Awake()
    {
        // Only the first instance runs the setup below; a later copy removes just this component,
        // leaving its GameObject in place, and returns so that it never overwrites the shared
        // state.
        if (instance == null)
        {
            instance = this;
            // DontDestroyOnLoad keeps this object across scene changes, so its fields last for the
            // whole session.
            DontDestroyOnLoad(instance);
            Application.targetFrameRate = 30;
        }
        else
        {
            Destroy(this);
            return;
        }

        currentScene = Scene.EditRoom;

        // Flags reset to their start-of-session values; numberOfPlayerInStart = 1 makes the
        // parameterless GetCoopMaterialMax use the single-player drop value until something
        // changes it.
        isFirstLoad = true;
        isFirstLoadAuthenticated = true;
        isFirstPlatformLogined = true;
        isAssetBundleLoaded = false;
        isAssetBundleDownload = true;
        numberOfPlayerInStart = 1;
        applicationQuitProcess = false;
        // Restores the saved tutorial state, falling back to None when nothing was saved.
        _currentTutorialState = (TutorialState)PlayerPrefs.GetInt(PLAYER_PREFS_TUTORIAL_STATE_KEY, (int)TutorialState.None);

        TALDAREN.Network.NetworkConnector.base64_request_key = this.base64_request_key;
        TALDAREN.Network.NetworkConnector.base64_response_key = this.base64_response_key;
    }

    /// <summary>
    /// Because this object persists, Unity calls this after every scene load in the session, not
    /// just the first.
    /// </summary>
    protected void OnLevelWasLoaded()
    {
        // ロード時に占有するメモリ量を減らすため、
        // ゲームデータをシーン移動時にクリアする
        Singleton<LogicResource>.instance.ClearInfos();

        // シーン名からenum型のシーンを取得
        currentScene = BrisanixSceneChangeManager.instance.GetScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        //  2017.4.19 GCを促す
        UIDrawCall.ReleaseInactive();
    }

    /// <summary>
    /// Camera parameters are saved first; applicationQuitProcess then lets other code tell a
    /// shutdown apart from a scene change.
    /// </summary>
    protected void OnApplicationQuit()
    {
        // カメラの情報を保存
        StoredMainCameraParams.Save();

        // 終了プロセスのフラグを立てる
        applicationQuitProcess = true;
    }
    #endregion // Awake, Move Scene on start

    #region Delay Callback Method
    /// <summary>
    /// コールバックをフレームの終わりまで遅延して実行する
    /// </summary>
    /// <param name="callback">遅延して実行するメソッド</param>
    /// <returns></returns>
    public IEnumerator DelayCallbackCoroutine(Action callback)
    {
        yield return new WaitForEndOfFrame();
        callback();
    }

    /// <summary>
    /// コールバックをcountフレーム遅延して実行する
    /// </summary>
    /// <param name="callback">遅延して実行するメソッド</param>
    /// <param name="count">遅延するフレーム</param>
    /// <returns></returns>
    public IEnumerator DelayCountCallbackCoroutine(Action callback, int count = 1)
    {
        // With a count of 0 or less the loop never yields, so the callback runs inside the
        // StartCoroutine call itself; a count of 2 waits two frames.
        for (int i = 0; i < count; ++i) yield return null;
        callback();
    }

    /// <summary>
    /// コールバックをtimeout秒遅延して実行する
    /// </summary>
    /// <param name="callback">遅延して実行するメソッド</param>
    /// <param name="timeout">遅延する時間</param>
    /// <returns></returns>
    public IEnumerator TimeoutCallbackCoroutine(Action callback, float timeout)
    {
        // WaitForSeconds uses scaled time, so the delay stretches or stalls when Time.timeScale
        // changes.
        yield return new WaitForSeconds(timeout);
        callback();
    }

    /// <summary>
    /// コールバックを次のEndOfFrameで実行する
    /// </summary>
    /// <param name="callback">遅延して実行するメソッド</param>
    public IEnumerator EndFrameCallbackCoroutine(Action callback)
    {
        // Waits the same way as DelayCallbackCoroutine: the callback runs once rendering of the
        // current frame has finished.
        yield return new WaitForEndOfFrame();
        callback();
    }
    #endregion // Delay Callback Method

    #region OnApplicationQuit
    /// <summary>
    /// Only this class can set it; it becomes true in OnApplicationQuit and stays true.
    /// </summary>
    public bool applicationQuitProcess
    {
        get;
        private set;
    }
    #endregion // OnApplicationQuit

    #region Matching
    /// <summary>
    /// Outside MULTIPLAY every client counts as leader. In MULTIPLAY the leader is the user whose
    /// ID matches the room's owner custom property, not Photon's master client; no room, no
    /// properties or no owner key gives false.
    /// </summary>
    public bool IsLeader()
    {
        if (battleMode == BattleMode.MULTIPLAY)
        {
            Room room = PhotonNetwork.room;

            //	MasterClientではなく、ルーム作成時に決められたオーナーか
            string owner = "owner";
            if (room == null || room.customProperties == null)
            {
                return false;
            }
            if (!room.customProperties.ContainsKey(owner))
            {
                return false;
            }
            // This cast requires the owner value to be a string, whereas the overload below
            // converts it with Convert.ToString.
            string showner = (string)room.customProperties[owner];
            if (TALDAREN.UserSetting.userID == showner)
            {
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Tutorial-defence battles count as replays here, so IsLeader(string) also takes their leader
    /// from the replay log.
    /// </summary>
    public bool IsReplay()
    {
        return (battleMode == BattleMode.REPLAY
             || battleMode == BattleMode.TUTORIAL_DEFENCE);
    }
    #endregion

    #region Matching2
    /// <summary>
    /// Applies the same owner check as IsLeader() to any given user ID. Outside MULTIPLAY, replay
    /// and tutorial-defence battles compare against the leader recorded by ReplayLogReader, and
    /// every other mode treats any ID as leader.
    /// </summary>
    public bool IsLeader(string id)
    {
        if(battleMode == BattleMode.MULTIPLAY)
        {
            Room room = PhotonNetwork.room;

            //	MasterClientではなく、ルーム作成時に決められたオーナーか
            string owner = "owner";
            if (room == null || room.customProperties == null)
            {
                return false;
            }
            if (!room.customProperties.ContainsKey(owner))
            {
                return false;
            }
            string showner = Convert.ToString(room.customProperties[owner]);
            if (id == showner)
            {
                return true;
            }
        }
        else
        {
            if(IsReplay())
            {
                return id == ReplayLogReader.instance.replayLeader;
            }
            return true;
        }
        return false;
    }
    #endregion
 
 
    #region Floor
    /// <summary>
    /// 戦闘シーンのフロアIDを返す。
    /// </summary>
    /// <param name="obj">検索したいオブジェクト</param>
    /// <returns>フロアID。-1なら見つからず</returns>
    public int SearchFloorID(GameObject obj)
    {
        // A null object returns the not-found value -1 without touching BattleSceneCtrl.
        if(obj == null)
        {
            return -1;
        }
        return BattleSceneCtrl.instance.floorMap.SearchFloorId(obj);
    }
    /// <summary>
    /// 指定したオブジェクトが指定したフロア上に居るか
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    /// <param name="user_floor_id">調べたいフロアID</param>
    /// <returns>居たらTrue</returns>
    public bool IsOnFloor(GameObject obj, int user_floor_id)
    {
        // Rejecting negative IDs lets a -1 from SearchFloorID be passed straight in, which gives
        // false.
        if (user_floor_id < 0)
        {
            return false;
        }
        return BattleSceneCtrl.instance.floorMap.IsOnFloor(obj, user_floor_id);
    }
    #endregion // Floor

    #region Memberlist
    /// <summary>
    /// A user already in the list is left unchanged, so the first count wins; e.g. adding ("a", 2)
    /// and then ("a", 3) keeps 2.
    /// </summary>
    public void AddMemberList(string userID,int count)
    {
        foreach (MemberColor mc in memberList)
        {
            if(mc.userID == userID)
            {
                return;
            }
        }
        MemberColor mcolor = new MemberColor();
        mcolor.userID = userID;
        mcolor.count = count;
        memberList.Add(mcolor);
    }

    public void RemoveAllList()
    {
        memberList.Clear();
    }

    /// <summary>
    /// Returns the count stored for the user, or 1 when the user was never added or the list has
    /// been cleared.
    /// </summary>
    public int SearchMine(string userID)
    {
        MemberColor mc = memberList.Find((MemberColor member) =>
        {
            return member.userID == userID;
        });
        if(null != mc)
        {
            return mc.count;
        }
        return 1;
    }

    public int GetUserNum()
    {
        return memberList.Count;
    }
    #endregion


    #region DefenseInfo
    public void SetDefenseInfo(UsersLogin.DefenseInfo info)
    {
        defenseInfo = info;
    }

    public UsersLogin.DefenseInfo GetDefenseInfo()
    {
        return defenseInfo;
    }
    #endregion

    #region isAssetBundleLoaded
    public bool isAssetBundleLoaded
    {
        get;
        set;
    }
    #endregion

    #region isFirstLoad
    [HideInInspector]
    public bool isFirstLoad
    {
        get;
        set;
    }
    #endregion isFirstLoad

    #region isFirstLoadAuthenticated
    [HideInInspector]
    public bool isFirstLoadAuthenticated
    {
        get;
        set;
    }
    #endregion isFirstLoadAuthenticated

    #region isFirstPlatformLogined
    [HideInInspector]
    public bool isFirstPlatformLogined
    {
        get;
        set;
    }
    #endregion

    #region isNewsChecked
    public bool isNewsChecked
    {
        get;
        set;
    }
    #endregion isNewsChecked

    #region hasOpenedUnderAttackDialog
    [HideInInspector]
    public bool hasOpenedUnderAttackDialog
    {
        get;
        set;
    }
    #endregion hasOpenedUnderAttackDialog

    #region hasOpenedRoomInWarning
    [HideInInspector]
    public bool hasOpenedRoomInWarning
    {
        get;
        set;
    }
    #endregion hasOpenedRoomInWarning

    #region isAssetBundleDownload
    public bool isAssetBundleDownload
    {
        get;
        set;
    }
    #endregion

    #region numberOfPlayerInStart
    public int numberOfPlayerInStart
    {
        get;
        set;
    }

    #endregion numberOfPlayerInStart

    #region Replay Log
    [HideInInspector]
    public bool replayRecording
    {
        get
        {
            // Stored as an int in the user settings store under Replay.Record; any nonzero value
            // means on, and a missing value reads as off.
            string key = "Replay.Record";
            return TALDAREN.UserSetting.dataSaveUtil.GetInt(key, 0) != 0;
        }
    }
    public void SetReplayRecording(bool val)
    {
        // Writes and saves only when the value actually changes, so setting the current value does
        // not trigger a save.
        if (replayRecording != val)
        {
            string key = "Replay.Record";
            TALDAREN.UserSetting.dataSaveUtil.SetInt(key, val ? 1 : 0);
            TALDAREN.UserSetting.dataSaveUtil.Save();
        }
    }
    #endregion

    #region Tutorial
    public string tutorialUserID
    {
        get
        {
            // Resolved lazily: the cached value first, then PlayerPrefs, and otherwise a new GUID
            // that is saved at once, so the same ID is reused on later launches until the prefs
            // are cleared.
            if (string.IsNullOrEmpty(_tutorialUserID))
            {
                string savedID = PlayerPrefs.GetString(PLAYER_PREFS_TUTORIAL_USER_ID, string.Empty);
                if (string.IsNullOrEmpty(savedID))
                {
                    //  保存されていないので生成して保存
                    _tutorialUserID = Guid.NewGuid().ToString();
                    PlayerPrefs.SetString(PLAYER_PREFS_TUTORIAL_USER_ID, _tutorialUserID);
                    PlayerPrefs.Save();
                }
                else
                {
                    _tutorialUserID = savedID;
                }
            }
            return _tutorialUserID;
        }
    }

    public TutorialState currentTutorialState
    {
        get
        {
            return _currentTutorialState;
        }
        set
        {
            _currentTutorialState = value;
            // Stored in PlayerPrefs on every set but not flushed with Save; FinishTutorial saves
            // explicitly, and other states wait for a later Save or for Unity's own write of
            // PlayerPrefs.
            PlayerPrefs.SetInt(PLAYER_PREFS_TUTORIAL_STATE_KEY, (int)_currentTutorialState);
        }
    }

    public bool isTutorialSkip
    {
        get;
        set;
    }

    public bool isTutorial
    {
        get
        {
            // Only states from NChapter0 upward count; e.g. AssetBundleDL (10200) gives false,
            // NChapter4_MyPage (104500) gives true, and None (0) and Finish (1) give false.
            return currentTutorialState != TutorialState.None
                && currentTutorialState != TutorialState.Finish
                && currentTutorialState >= TutorialState.NChapter0;
        }
    }

    public void FinishTutorial()
    {
        currentTutorialState = TutorialState.Finish;
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sends a tutorial progress log for users who are not yet registered, identified by
    /// tutorialUserID, then yields each frame until the server callback runs. The response and the
    /// error are not examined, so a caller waiting on this coroutine only learns that the call
    /// returned.
    /// </summary>
    public IEnumerator RequestTorladexLogTutorial(TutorialState state)
    {
        if (string.IsNullOrEmpty(tutorialUserID))
        {
            yield break;
        }
        if (TALDAREN.UserSetting.isUserRegister())
        {
            //  登録済みユーザーは送信しない
            yield break;
        }
        string countryCode = Language.GetCountryCode();
        TorladexLogsTutorial.Request request = new TorladexLogsTutorial.Request();
        request.user_id = tutorialUserID;
        request.country_code = countryCode;
        request.step = (int)state;
        // Sends -1 if SetupTitleBgNumber has not run yet in this session.
        request.title_bg_no = titleBgNumber;

        bool finish = false;
        BrisanixServiceManager.service.gsConnection.TorladexLogsTutorial(request, new AsyncCallback<TorladexLogsTutorial.Response>((response, err) =>
        {
            finish = true;
        }));
        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Same flow as RequestTorladexLogTutorial, but through the skip call and its request type.
    /// </summary>
    public IEnumerator RequestTorladexLogTutorialSkip(TutorialState state)
    {
        if (string.IsNullOrEmpty(tutorialUserID))
        {
            yield break;
        }
        if (TALDAREN.UserSetting.isUserRegister())
        {
            //  登録済みユーザーは送信しない
            yield break;
        }
        string countryCode = Language.GetCountryCode();
        TorladexLogsTutorialSkip.Request request = new TorladexLogsTutorialSkip.Request();
        request.user_id = tutorialUserID;
        request.country_code = countryCode;
        request.step = (int)state;
        request.title_bg_no = titleBgNumber;

        bool finish = false;
        BrisanixServiceManager.service.gsConnection.TorladexLogsTutorialSkip(request, new AsyncCallback<TorladexLogsTutorialSkip.Response>((response, err) =>
        {
            finish = true;
        }));
        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Writes each floor's five integer fields under keys built from its id, then stores the
    /// comma-joined id list and saves; e.g. floors with ids 3 and 7 store "3,7" plus keys such as
    /// GameInfo.TutorialFloor3.rotation.
    /// </summary>
    public bool SaveTutorialFloorSettings(InitialFloorUnitsMaster.Floor[] floors)
    {
        if (floors == null)
        {
            return false;
        }

        string ids = string.Empty;
        foreach (InitialFloorUnitsMaster.Floor floor in floors)
        {
            // A null entry returns false at once: keys already written for earlier floors stay in
            // PlayerPrefs, but the id list and Save are skipped.
            if (floor == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(ids))
            {
                ids += ",";
            }
            ids += floor.id;

            string key = string.Format(PlayerPrefsTutorialFloor.KEY_FORMAT, floor.id);
            PlayerPrefs.SetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_ID, floor.id);
            PlayerPrefs.SetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_FLOOR_ID, floor.floor_id);
            PlayerPrefs.SetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_X, floor.x);
            PlayerPrefs.SetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_Y, floor.y);
            PlayerPrefs.SetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_ROTATION, floor.rotation);
        }
        // The id list is written only after every floor in this call has been stored; an empty
        // array stores an empty string here.
        PlayerPrefs.SetString(PlayerPrefsTutorialFloor.KEY_IDS, ids);
        PlayerPrefs.Save();
        return true;
    }

    /// <summary>
    /// Rebuilds the floors in id-list order; returns null when the list is missing or when any one
    /// of a floor's five keys is absent, so partial data is never returned.
    /// </summary>
    public InitialFloorUnitsMaster.Floor[] GetTutorialFloorSettings()
    {
        if (!PlayerPrefs.HasKey(PlayerPrefsTutorialFloor.KEY_IDS))
        {
            return null;
        }

        string[] idTexts = PlayerPrefs.GetString(PlayerPrefsTutorialFloor.KEY_IDS).Split(',');
        IEnumerable<int> ids = idTexts.Select((string str) =>
        {
            int value = 0;
            // Text that is not a number becomes id 0, which then needs saved keys for
            // GameInfo.TutorialFloor0 or the whole result is null; an empty stored list splits
            // into one empty string and takes this path.
            return int.TryParse(str, out value) ? value : 0;
        });

        List<InitialFloorUnitsMaster.Floor> floors = new List<InitialFloorUnitsMaster.Floor>();
        foreach (int id in ids)
        {
            string key = string.Format(PlayerPrefsTutorialFloor.KEY_FORMAT, id);
            if (!PlayerPrefs.HasKey(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_ID)) return null;
            if (!PlayerPrefs.HasKey(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_FLOOR_ID)) return null;
            if (!PlayerPrefs.HasKey(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_X)) return null;
            if (!PlayerPrefs.HasKey(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_Y)) return null;
            if (!PlayerPrefs.HasKey(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_ROTATION)) return null;

            InitialFloorUnitsMaster.Floor floor = new InitialFloorUnitsMaster.Floor();
            floor.id = PlayerPrefs.GetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_ID);
            floor.floor_id = PlayerPrefs.GetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_FLOOR_ID);
            floor.x = PlayerPrefs.GetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_X);
            floor.y = PlayerPrefs.GetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_Y);
            floor.rotation = PlayerPrefs.GetInt(key + PlayerPrefsTutorialFloor.KEY_SUFFIX_ROTATION);
            floors.Add(floor);
        }
        return floors.ToArray();
    }
    #endregion

    #region Menu State
    public bool isNewSkillPoint
    {
        get;
        set;
    }

    public int lastRaidMenuState
    {
        get;
        set;
    }
    #endregion

    #region BossHP
    private int _bossHP;
    public int bossHP
    {
        get
        {
            // Outside MULTIPLAY the getter reports 0 while the setter still stores the value, so a
            // stored HP shows again once battleMode is MULTIPLAY.
            if(battleMode != BattleMode.MULTIPLAY)
            {
                return 0;
            }
            return _bossHP;
        }
        set
        {
            _bossHP = value;
        }
    }
    #endregion

    #region FriendMessage
    public string friendMessageTargetUserId
    {
        get;
        private set;
    }
    public string friendMessageTargetUserName
    {
        get;
        private set;
    }
    public void SetFriendMessageTargetUser(string id, string name)
    {
        this.friendMessageTargetUserId = id;
        this.friendMessageTargetUserName = name;

        // The chat UI may not exist; when it does, it refreshes its friend-message tab text to
        // match the new target.
        if (GlobalChatUITweenController.instance != null)
        {
            // 更新を通知
            GlobalChatUITweenController.instance.SetFriendMessageTabText();
        }
    }
    #endregion

    #region Restriction
    private UsersLogin.Restriction[] restriction;

    public void SetRestriction(UsersLogin.Restriction[] rest)
    {
        restriction = rest;
    }

    public int loginBonusDays
    {
        get;
        private set;
    }

    public void SetLoginBonusDays(int loginBonusDays)
    {
        this.loginBonusDays = loginBonusDays;
    }

    public enum RestrictionType : uint
    {
        Write = 1,
    }

    /// <summary>
    /// A null array means no restrictions. Otherwise returns true if any non-null entry's type
    /// equals the requested value, e.g. Write matches type 1.
    /// </summary>
    public bool GetRestriction(RestrictionType type)
    {
        if (restriction == null)
        {
            //  制限はない
            return false;
        }

        foreach (var r in restriction)
        {
            if (r != null && r.type == (uint)type) return true;
        }
        return false;
    }
    #endregion

    #region coop player num
    /// <summary>
    /// Maps 1 to 4 players to the matching material_drop constant from WorkerMasterData; any other
    /// count, such as 0 or 5, gives -1.
    /// </summary>
    public int GetCoopMaterialMax(int coopPlayerNum)
    {
        switch (coopPlayerNum)
        {
            case 1:
                return (int)WorkerMasterData.instance.constants.material_drop_1;
            case 2:
                return (int)WorkerMasterData.instance.constants.material_drop_2;
            case 3:
                return (int)WorkerMasterData.instance.constants.material_drop_3;
            case 4:
                return (int)WorkerMasterData.instance.constants.material_drop_4;
        }
        return -1;
    }

    /// <summary>
    /// isCoopがfalseでもこれで呼べば自分を含む数を返します
    /// </summary>
    public int GetCoopMaterialMax()
    {
        // Uses numberOfPlayerInStart, which Awake sets to 1, with the same 1-to-4 mapping and -1
        // otherwise.
        switch (numberOfPlayerInStart)
        {
            case 1:
                return (int)WorkerMasterData.instance.constants.material_drop_1;
            case 2:
                return (int)WorkerMasterData.instance.constants.material_drop_2;
            case 3:
                return (int)WorkerMasterData.instance.constants.material_drop_3;
            case 4:
                return (int)WorkerMasterData.instance.constants.material_drop_4;
        }
        return -1;
    }
    #endregion

    #region hp control
    public int GetBalanceID()
    {
        if (isRaid)
        {
            return raidMatchingInfo.mst_balance_coeff_id;
        }
        else
        {
            return matchingInfo.mst_balance_coeff_id;
        }
    }
    /// <summary>
    /// Returns the first unit whose unit_id matches, or the type's default value when none does, as
    /// List.Find does.
    /// </summary>
    public TALDAREN.Network.CommonResponse.SubDescription.UnitInfo GetUnit(int unitID)
    {
        if (isRaid)
        {
            return raidMatchingInfo.unit_list.Find((c) =>
            {
                return c.unit_id == unitID;
            });
        }
        else
        {
            return matchingInfo.unit_list.Find((c) =>
            {
                return c.unit_id == unitID;
            });
        }
    }
    public List<TALDAREN.Network.CommonResponse.SubDescription.UnitInfo> GetUnits()
    {
        if (isRaid)
        {
            return raidMatchingInfo.unit_list;
        }
        else
        {
            return matchingInfo.unit_list;
        }
    }
    #endregion

    #region MATCHING_USER_INFO
    public TALDAREN.Network.CommonResponse.MATCHING_USER_INFO GetMatchingInfo()
    {
        return matchingInfo;
    }
    #endregion

    #region FLOOR
    public List<TALDAREN.Network.CommonResponse.SubDescription.Floor> GetFloors()
    {
        if (isRaid)
        {
            return raidMatchingInfo.floor_list;
        }
        else
        {
            return matchingInfo.floor_list;
        }
    }
    public int GetFloorCount()
    {
        if (isRaid)
        {
            // Two entries of the list are left out of the count, which is clamped at zero; e.g. 5
            // floors give 3 and 1 floor gives 0.
            return Mathf.Max(0, raidMatchingInfo.floor_list.Count - 2);
        }
        else
        {
            return Mathf.Max(0, matchingInfo.floor_list.Count - 2);
        }
    }
    /// <summary>
    /// Raid battles take the skin from the boss info itself, other battles from the matched
    /// player's status.
    /// </summary>
    public uint GetFloorSkinID()
    {
        if (isRaid)
        {
            return raidMatchingInfo.mst_floor_skin_id;
        }
        else
        {
            return matchingInfo.player_status.mst_floor_skin_id;
        }
    }
    #endregion

    #region Worker Unique
    internal void SetWorkerUnique()
    {
        // Runs asynchronously: workerUnique stays unset until the room's unique property appears,
        // so CheckWorkerUnique fails for non-null keys checked before then.
        StartCoroutine(SetWorkerUniqueCoroutine());
    }

    IEnumerator SetWorkerUniqueCoroutine()
    {
        ExitGames.Client.Photon.Hashtable prop = PhotonNetwork.room.customProperties;
        // Polls once per frame on the property table read at the start; the loop ends only when
        // that table holds a unique key.
        while (!prop.ContainsKey("unique"))
        {
            //  入室遅滞で、ルーム情報の更新が遅いケースがあるかもしれないので
            yield return null;
        }
        workerUnique = (string)prop["unique"];
    }

    /// <summary>
    /// Replays always pass. Otherwise the key must equal the room's unique value; until
    /// SetWorkerUnique finishes, workerUnique is null and only a null key matches.
    /// </summary>
    internal bool CheckWorkerUnique(string key)
    {
        var info = GameInfoBrisanix.instance;

        if (info.battleMode == GameInfoBrisanix.BattleMode.REPLAY)
        {
            //  リプレイはworkerUniqueは使われない
            return true;
        }

        if (workerUnique != key)
        {
            return false;
        }
        return true;
    }
    #endregion

    #region Bg Number
    public int GetTitleBgNumber()
    {
        return titleBgNumber;
    }

    /// <summary>
    /// Returns the session value if set, else the saved one, else picks a random number and saves
    /// it; once a value is stored, min and bgNum no longer matter. Random.Range with ints excludes
    /// the upper bound, so min 1 and bgNum 4 yield 1, 2 or 3.
    /// </summary>
    public int SetupTitleBgNumber(int min, int bgNum)
    {
        if (titleBgNumber == -1)
        {
            //  保存されているか
            titleBgNumber = PlayerPrefs.GetInt(PLAYER_PREFS_TITLE_BG_NUMBER, -1);
            if (titleBgNumber == -1)
            {
                //  保存されていないので生成
                int bg = UnityEngine.Random.Range(min, bgNum);

                titleBgNumber = bg;

                //  保存
                PlayerPrefs.SetInt(PLAYER_PREFS_TITLE_BG_NUMBER, titleBgNumber);
                PlayerPrefs.Save();
            }
        }
        return titleBgNumber;
    }
    #endregion
}
