/*
 * Runs one battle scene as a single Photon-networked controller. Awake links sibling components
 * and turns on multi-touch, and Start launches the Exec setup coroutine and, outside replays, the
 * GameRule loop. Exec picks a loader by mode that loads floors, navigation, monster preloads and
 * boss bonuses, waits for instantiation, then fades in and asks the master for the countdown.
 * After CountStartClientSide sets battleSceneStart, Update and GameRule run the live battle, and
 * results pass through the result RPCs into ResultCoroutine or RaidResultCoroutine and then a
 * scene change. Per-floor registries of players, targets, colliders and view-culled objects serve
 * other gameplay code.
 */
using UnityEngine;
using Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using TALDAREN;
using TALDAREN.Network;
using Worker;
using Newtonsoft.Json;


public partial class BattleSceneCtrl : Photon.MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance destroys its own component, so one controller
    /// serves the scene. Several methods here reach shared state through this field rather than
    /// this.
    /// </summary>
    public static BattleSceneCtrl instance;

    #region チュートリアル ###########################################################
    /// <summary>
    /// CheckIsBuild returns these as offsetY. It picks one by the unit type of the focused
    /// building, so each building kind gets its own vertical camera shift during tutorial focus.
    /// </summary>
    private const float TutorialCameraOffset_BrisanixStone = -1.0f;
    private const float TutorialCameraOffset_Mana = -1.5f;
    private const float TutorialCameraOffset_Gold = -1.5f;
    private const float TutorialCameraOffset_Summon = -2.0f;

	/// <summary>
	/// Events a tutorial talk step can wait for before it advances. Each TalkData carries one value
	/// in waitFor, and None means the step does not wait on any event.
	/// </summary>
	public enum TutorialWaitFor
	{
		None,					//なし
        Move,					//移動
        Attack,					//攻撃
        Skill,					//スキル
		BattleStart,			//バトル開始時
        ShutDoor,				//ドアを閉めた瞬間
        ArriveFloor,			//床に到着した時
        GenerateBoss,			//ボスの生成が開始された時
		EmergenceBoss,			//ボスの生成完了時
        BattleBoss,				//ボスと戦闘を開始する時
        DefeatBoss,				//ボスを倒した時
        Tap,					//画面がタップされたら
        BeginGenerateMonster,	//召喚の扉(モンスター出現)が仕掛けられた時
        EndGenerateMonster,     //召喚の扉(モンスター出現)が消滅した時
        BattleEnd               //バトル終了時
	};

    public enum TalkCursor
    {
        None,
        Arrow,
        Slide,
        Tap,
        Tip
    }

    /// <summary>
    /// Controls whether a talk step suspends the battle timer, resumes it, or leaves it alone
    /// (None).
    /// </summary>
    public enum TutorialStopTime
    {
        None,
        SuspendTimer,
        ResumeTimer
    }

    public enum TutorialScreenPosition
    {
        None,
        Top,
        Center,
        Left,
        Right,
        Bottom,
        LeftBottom,
        RightBottom,
        LeftTop,
        RightTop
    }

    /// <summary>
    /// One tutorial talk step. It bundles the text, the transforms to highlight and to point the
    /// cursor at, how the step ends (event or delay), the cursor style, a widget name, a floor id
    /// and the window's screen position.
    /// </summary>
    private struct TalkData
    {
        public TalkWindowPlayer.Talk talk;
        public List<Transform> focus;
        public List<Transform> cursorFocus;
        public TutorialPlayer.ArrowType arrowType;
        public TutorialStopTime stopTime;
        public TutorialWaitFor waitFor;
        public float waitSecond;
        public float tipWaitSecond;
        public TalkCursor cursor;
        public string widget;
        public int floorID;
        public TutorialScreenPosition screenPosition;
    }

    /// <summary>
    /// Exec waits on this flag after it starts TutorialBattle in TUTORIAL_ATTACK mode. The tutorial
    /// coroutine must set it, or the deferred start banner and TutorialAttackChecker never start.
    /// </summary>
    private bool tutorialBattleReady;
    /// <summary>
    /// Kept so that ResultCoroutine can stop the scripted tutorial coroutine when a tutorial attack
    /// battle ends.
    /// </summary>
    IEnumerator tutorialBattleCoroutine;
    private bool isMagicPotionVisibled;

    /// <summary>
    /// Converts worldPosition into t's local space, then shifts it beside the target by arrow type.
    /// Left adds width on x. Right subtracts width on x and adds height on y. Other types return
    /// the raw local point. With width 40, height 20 and local point (100, 50), Left gives (140,
    /// 50) and Right gives (60, 70).
    /// </summary>
    Vector3 AdjustArrowPosition(Transform t, TutorialPlayer.ArrowType arrowType, float width, float height, Vector3 worldPosition)
    {
        Vector3 localPosition = t.InverseTransformPoint(worldPosition);
        switch (arrowType)
        {
            case TutorialPlayer.ArrowType.Left:
                localPosition.x += width;
                break;
            case TutorialPlayer.ArrowType.Right:
                localPosition.x -= width;
                localPosition.y += height;
                break;
            default:
                break;
        }
        return localPosition;
    }

    #endregion ##############################################################################################
    #region ゲームルール ###################################################################################

    /// <summary>
    /// For each focused transform that has an EnemyUnitCtrl, shows the attention frame mapped to
    /// its unitType in the switch. Transforms without the component, or with an unlisted type, show
    /// nothing, and several matches show several frames in list order.
    /// </summary>
    private void CheckBuildType(TutorialPlayer tp, List<Transform> list)
    {
        list.ForEach(new Action<Transform>((Transform a) => {
            EnemyUnitCtrl eu = a.GetComponent<EnemyUnitCtrl>();
            if (eu != null) {
                switch (eu.unitType) {
                    case 100001:
                        tp.ShowAttentionFrame(TutorialPlayer.AttentionFrameType.Battle_BrisanixStone);
                        break;
                    case 201001:
                        tp.ShowAttentionFrame(TutorialPlayer.AttentionFrameType.Battle_GoldVault);
                        break;
                    case 201002:
                        tp.ShowAttentionFrame(TutorialPlayer.AttentionFrameType.Battle_ManaVault);
                        break;
                    case 300001:
                        tp.ShowAttentionFrame(TutorialPlayer.AttentionFrameType.Battle_SummoningPortal);
                        break;
                }
            }
        }));
    }

    /// <summary>
    /// Returns true only when every transform in the list has an EnemyUnitCtrl, so an empty list
    /// also returns true (0 == 0). offsetY comes from the last listed unit with a known type and
    /// stays 0 when none match. For units of type 201001 then 300001 it ends as
    /// TutorialCameraOffset_Summon.
    /// </summary>
    private bool CheckIsBuild(List<Transform> list, out float offsetY)
    {
        offsetY = 0.0f;
        int cnt = 0;
        foreach (var a in list) {
            EnemyUnitCtrl eu = a.GetComponent<EnemyUnitCtrl>();
            if (eu != null) {
                cnt += 1;
                switch (eu.unitType) {
                    case 100001:
                        offsetY = TutorialCameraOffset_BrisanixStone;
                        break;
                    case 201001:
                        offsetY = TutorialCameraOffset_Gold;
                        break;
                    case 201002:
                        offsetY = TutorialCameraOffset_Mana;
                        break;
                    case 300001:
                        offsetY = TutorialCameraOffset_Summon;
                        break;
                }
            }
        }

        return list.Count == cnt;
    }

    #endregion
    #region
    /// <summary>
    /// True while the battle is live. CountStartClientSide sets it, and Exec also sets it directly
    /// for TUTORIAL_DEFENCE; the result and end-game paths clear it. Update, GameRule, LateUpdate's
    /// first check, KeepAliveCoroutine and the back-button handler all depend on it.
    /// </summary>
    public bool battleSceneStart
    {
        get;
        private set;
    }

    /// <summary>
    /// Exposes resultVisibleFlag. It turns true once a result window is shown, or when
    /// EndGameCoroutine leaves for the edit room.
    /// </summary>
    public bool IsResutlVisible
    {
        get { return resultVisibleFlag; }
    }

    /// <summary>
    /// Set when a result arrives, either locally or by RPC. Exec checks it after fading in and
    /// stops early, so a result that lands during loading skips the start banner and the countdown
    /// request.
    /// </summary>
    public bool resultPanelClientSideRecv
    {
        get;
        private set;
    }

    #endregion #######################################################################################

    #region プレイヤーリスト関連

    /// <summary>
    /// Appends with no duplicate check, so each player must be registered once. Insertion order is
    /// the index used by the index getters below and the order in which CalcMVP compares players.
    /// </summary>
    public void AddPlayerToPlayerList(int viewID, PlayerCtrl playerCtrl) {
        PlayerListElem elem = new PlayerListElem();

        elem.viewID = viewID;
        elem.playerCtrl = playerCtrl;

        playerList.Add(elem);
    }

    private class PlayerListElem
    {
        public int viewID;
        public PlayerCtrl playerCtrl;
    }

    private List<PlayerListElem> playerList = new List<PlayerListElem>();

    /// <summary>
    /// Returns the first registered player whose onFloor equals floorId, searching in registration
    /// order, or null when no player is on that floor.
    /// </summary>
    public PlayerCtrl SearchPlayer(int floorId)
    {
        var elem = playerList.Find(c => c.playerCtrl.onFloor == floorId);
        return elem != null ? elem.playerCtrl : null;
    }

    /// <summary>
    /// Collects every player whose onFloor matches, in registration order. When nobody is on the
    /// floor the result is an empty array.
    /// </summary>
    public PlayerCtrl[] SearchPlayerAll(int floorId)
    {
        var all = playerList.FindAll(c => c.playerCtrl.onFloor == floorId);
        if (all == null) {
            return null;
        }

        var list = new List<PlayerCtrl>();
        foreach (var a in all) {
            list.Add(a.playerCtrl);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Convert.ToInt32 throws on non-numeric text and maps a null string to 0, so a null floorId
    /// searches floor 0.
    /// </summary>
    public PlayerCtrl SearchPlayer(string floorId)
    {
        return SearchPlayer(Convert.ToInt32(floorId));
    }

    /// <summary>
    /// Removes only the first entry whose controller matches. The break also ends the index loop
    /// before RemoveAt's shift could make it skip an element.
    /// </summary>
    public void RemovePlayerFromPlayerList(PlayerCtrl playerCtrl) {
        for (int i = 0; i < playerList.Count; i++) {
            PlayerListElem elem = playerList[i];
            if (elem != null && elem.playerCtrl == playerCtrl) {
                playerList.RemoveAt(i);
                break;
            }
        }
    }

    public void RemovePlayerFromPlayerList(int viewID) {
        for (int i = 0; i < playerList.Count; i++) {
            PlayerListElem elem = playerList[i];
            if (elem != null && elem.viewID == viewID) {
                playerList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// An index at or past the end of the list returns -1 rather than throwing.
    /// </summary>
    public int GetPlayerViewIDFromPlayerList(int idx)
    {
        if (playerList.Count <= idx)
        {
            return -1;
        }

        return playerList[idx].viewID;
    }

    /// <summary>
    /// An index at or past the end of the list returns null rather than throwing.
    /// </summary>
    public PlayerCtrl GetPlayerCtrlFromPlayerList(int idx)
    {
        if (playerList.Count <= idx)
        {
            return null;
        }

        return playerList[idx].playerCtrl;


    }

    public int GetPlayerListNum()
    {
        return playerList.Count;
    }

    /// <summary>
    /// Builds a fresh list on each call, so callers may change it without touching playerList.
    /// </summary>
    public List<PlayerCtrl> GetPlayerList()
    {
        List<PlayerCtrl> list = new List<PlayerCtrl>();

        foreach (PlayerListElem elem in playerList)
        {
            list.Add(elem.playerCtrl);
        }

        return list;
    }

    //ユニークなIdを用いてプレイヤーを探索
    public PlayerCtrl GetPlayerFromUserID(string userID)
    {
        // Compares ownerUserId by string equality and returns the first match in registration
        // order. Returns null when no registered controller has that id.
        foreach (PlayerListElem elem in playerList)
        {
            if (elem.playerCtrl.ownerUserId == userID)
            {
                return elem.playerCtrl;
            }
        }

        return null;
    }

    #endregion

    #region カウントダウン表示 コルーチン関連

    /// <summary>
    /// The countdown shown to the player. CountStartClientSide sets it up and resumes it, and the
    /// result coroutines pause it. GameRule, ResultCoroutine and ShowResultWindow read
    /// remainSeconds &lt;= 0 as time-up.
    /// </summary>
    public BattleRemainTimeCounter battleTimeCounter;
    static readonly float RPCCountTime = 1.0f;

    #endregion

    #region フィールドゲット系

    /// <summary>
    /// Set when a result sequence begins. AddDynamicObstacle also polls it, so it stops waiting for
    /// navigation once the battle is over.
    /// </summary>
    public bool is_timeup
    {
        get;
        private set;
    }

    #endregion

	#region フィールドゲット系

	internal Vector3 spawnPosition
	{
		get;
		private set;
	}

	#endregion

	#region 壊せる物の数

	public int breakableObjectNum
	{
		get;
		private set;
	}

	#endregion

	#region フィールドゲット系


    //バトルのモードを取得する関数
    public GameInfoBrisanix.BattleMode getBattleMode
    {
        get
        {
            return this.battleMode;
        }
    }

    #endregion
	#region フィールドゲット系

	/// <summary>
	/// Local play sets this from the material_drop_0 constant, or zero in CHALLANGE and
	/// TUTORIAL_ATTACK. Networked play receives it from the master's InstantiateCompleteClientSide
	/// RPC.
	/// </summary>
	public int maxMaterials
	{
		get;
		private set;
	}

    internal BattlePlayerSettings playerSetting;

	#endregion

    #region バトルの初期設定関数

    /// <summary>
    /// Handle returned by DisableInput in Awake. OnDestroy passes it back to EnableInput unless the
    /// application is quitting.
    /// </summary>
    public int disableInputHandle = -1;

    /// <summary>
    /// Keeps one instance: a later component destroys itself. It then caches sibling and child
    /// components, links BattlePlayerSettings back to this controller, and blocks input until setup
    /// re-enables it.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

        this.summoningManager = this.GetComponent<SummoningPortalManager>();
        this.effectContainer = this.GetComponentInChildren<EffectCacheContainer>();
        this.floorMap = this.GetComponentInChildren<BattleFloorMap>();
        this.floorGateCtrl = this.GetComponentInChildren<FloorGateCtrl>();
        playerSetting = this.GetComponentInChildren<BattlePlayerSettings>();

        playerSetting.sceneCtrl = this;

        disableInputHandle = BrisanixGameSystemManager.instance.DisableInput(-1);

        NGUIBridge.CacheMainPanel();
        // Every UICamera under the "UIRoot"-tagged object and under "BrisanixSystemManagers" gets
        // multi-touch turned on. The previous allowMultiTouch value is saved in cameralist so
        // OnDestroy can restore it.
        cameralist = new List<MultiTouch>();
        {
            if (cameralist != null) {
                var uiroot = GameObject.FindGameObjectWithTag("UIRoot");
                if (uiroot != null) {
                    var cams = uiroot.GetComponentsInChildren<UICamera>(true);
                    foreach (var c in cams) {
                        var mt = new MultiTouch();
                        mt.camera = c;
                        mt.flag = c.allowMultiTouch;

                        cameralist.Add(mt);
                        c.allowMultiTouch = true;
                    }
                }
                // SetUpdateAnchors and UpdateAnchors walk nguiRoot, so they require a
                // "UIRoot"-tagged object in the scene.
                nguiRoot = uiroot;
                uiroot = GameObject.Find("BrisanixSystemManagers");
                if (uiroot != null) {
                    var cams = uiroot.GetComponentsInChildren<UICamera>(true);
                    foreach (var c in cams) {
                        var mt = new MultiTouch();
                        mt.camera = c;
                        mt.flag = c.allowMultiTouch;

                        cameralist.Add(mt);
                        c.allowMultiTouch = true;
                    }
                }
                brisanixSystemManagers = uiroot;
            }
        }
        resultVisibleFlag = false;
        resultPanelClientSideRecv = false;
    }

    /// <summary>
    /// Without a Photon connection, Start shows a connection error and returns before any battle
    /// coroutine starts. Otherwise it resets trap and passive-skill singletons left from earlier
    /// battles, starts Exec, and starts GameRule only for live play, because replay outcomes come
    /// from the log.
    /// </summary>
    private void Start()
    {
        this.loadedMatchingInfo = false;

        effectContainer.Initialize();

        SingletonMonoBehaviour<DialogManager>.instance.InitializeDialogForTitle();

        if (!PhotonNetwork.connected) {
            RPCManager.RPCShowDialog_ConnectionError();
            return;
        }

        if (GlowSymbolTrapManager.instance != null) {
            GlowSymbolTrapManager.instance.Reset();
        }
        if (PhoenixPassiveSkillManager.instance != null)
        {
            PhoenixPassiveSkillManager.instance.Reset();
        }
        if (BehemothPassiveSkillManager.instance != null)
        {
            BehemothPassiveSkillManager.instance.Reset();
        }
        if (LightDragonPassiveSkillManager.instance != null)
        {
            LightDragonPassiveSkillManager.instance.Reset();
        }

        battleMode = GameInfoBrisanix.instance.menuBattleMode;

        // StartCoroutine runs Exec immediately up to its first yield. Anything Exec reaches before
        // then must not rely on the lists created further down in Start.
        StartCoroutine(Exec());
        if (!GameInfoBrisanix.instance.IsReplay()) {
            StartCoroutine(GameRule());
        }

        this.dummyList = new List<DummyInfo>();
        this.targetableUnits = new List<EnemyUnitCtrl>();
        this.rankingUnits = new List<EnemyUnitCtrl>();
        this.trapUnits = new List<TrapBase>();
        this.setBonusParameter = false;
        this.showingBattleInterruptDialog = false;
        this.disableBattleInterruptDialog = false;

        this.gameFinished = false;
        this.is_timeup = false;
        this.isWin = false;

        // Anchors are set to update only on start. Update then calls UpdateAnchors itself when the
        // screen size changes, instead of every UIRect updating each frame.
        SetUpdateAnchors(UIRect.AnchorUpdate.OnStart);

        screenWidth = Screen.width;
        screenHeight = Screen.height;

        MvpUIVisible(false);

        // Perspective mode switches the main camera out of orthographic and makes the cloud layer
        // large and non-orthographic to match.
        if(GameInfoBrisanix.instance.perspectiveMode){
            Camera.main.orthographic = false;
            Cloud cloud = Cloud.instance;
            if(cloud != null){
                cloud.transform.localScale = new Vector3(150, 150, 150);
                cloud.orthographic = false;
            }
        }
    }

    #endregion

	#region マップ・フロア設置関係

	public UnityEngine.GameObject myPlayer;
	public  CharacterStatus myPlayerStatus;
	public  Transform soundListenerTransform;
    public PlayerCtrl myPlayerCtrl;

    public PhotonView myPlayerPhotonView;

    public string playerPrefabName;
    public string companionPrefabName;

	private Font font;
	public GameObject gameOutEffect;
    
	private int battleTimeLimit;

    public bool SkillChecker;

    public string[] gatePrefabPath;

    public bool gridView;
    #endregion
    #region replay

    private bool resultVisibleFlag;

    private bool replayError;

    #endregion replay

    #region 敵を倒した数によってボスの強さ変更(Level up bonus)
    bool isBossParamSetupComplate = false;

    #endregion
    #region Update

    private int screenWidth;
    private int screenHeight;
    private GameObject nguiRoot;
    private GameObject brisanixSystemManagers;
    private float calcMVPTimerCount;
    private bool initMVPFlag;
    private PlayerCtrl mvpPlayer;
    private bool checkViewStart;
    private Vector3 prevPosition;
    private bool debugEnable;
    private Camera mainCamera;

    /// <summary>
    /// While the battle is live, bonus parameters are applied once, on the first frame after Exec
    /// marks boss parameters ready. TESTPLAY and CHALLANGE pass local = true, so unit HP is
    /// rescaled too. In battles with more than one user that are not raids, MVP is recalculated
    /// every calcMVPTime seconds. The back button and screen-size check run every frame.
    /// </summary>
    private void Update()
    {
        if (battleSceneStart)
        {
            if (setBonusParameter == false)
            {
                if (isBossParamSetupComplate)
                {
                    this.SetupBonusParamUnitEnemyTrap();

                    if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TESTPLAY || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.CHALLANGE)
                    {
                        this.SetupBonusParamUnit(true);
                    }
                    else
                    {
                        this.SetupBonusParamUnit(false);
                    }
                    setBonusParameter = true;
                }
            }

            if (GameInfoBrisanix.instance.GetUserNum() > 1 && !GameInfoBrisanix.instance.isRaid) {
                calcMVPTimerCount += Time.deltaTime;
                // The counter resets to 0 instead of subtracting the period, so leftover time is
                // dropped. With a calcMVPTime of 1.0 at 60 fps, CalcMVP runs about every 60
                // frames.
                if (calcMVPTimerCount >= BattleParams.instance.calcMVPTime) {
                    calcMVPTimerCount = 0;
                    CalcMVP();
                }
            }
        }

        ControlAndroidBackButton();

        // Caching the size means anchors are recomputed only on a frame where width or height
        // actually changed.
        if (Screen.width != screenWidth || Screen.height != screenHeight)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;

            UpdateAnchors();
        }
    }

    /// <summary>
    /// Refreshes mainCamera whenever Camera.main changes, so CheckView projects with the current
    /// camera. Screen culling starts only once myPlayer exists and the battle has started.
    /// checkViewStart latches, so later clearing battleSceneStart does not stop culling.
    /// </summary>
    private void LateUpdate()
    {
        if(mainCamera != Camera.main)
        {
            mainCamera = Camera.main;
        }

        if (null == myPlayer) {
            return;
        }
        if (!checkViewStart) {
            if (!battleSceneStart) {
                return;
            }
            checkViewStart = true;
        }

        if(this.checkViewScreenObjectList != null && this.checkViewScreenObjectList.Count > 0)
        {
            // An index of 0 with the full count checks every screen object on every frame.
            this.CheckViewScreenObject(this.checkViewScreenObjectList, 0, this.checkViewScreenObjectList.Count);
        }

    }

    // 画面サイズの変更に合わせての処理
    public void SetUpdateAnchors(UIRect.AnchorUpdate anchorUpdate) {
        // Applies the given anchor update mode to every UIRect under nguiRoot, including inactive
        // ones.
        foreach (UIRect rect in nguiRoot.GetComponentsInChildren<UIRect>(true))
            rect.updateAnchors = anchorUpdate;
    }

    /// <summary>
    /// Forces every UIRect under nguiRoot, including inactive ones, to recompute its anchors right
    /// now.
    /// </summary>
    public void UpdateAnchors()
    {
        foreach (UIRect rect in nguiRoot.GetComponentsInChildren<UIRect>(true))
            rect.UpdateAnchors();
    }

    /// <summary>
    /// Scans both doors of every floor, skips missing or inactive ones, and keeps the closest by
    /// squared distance, which orders the same as true distance without a square root. Returns
    /// false with door null when no active door exists.
    /// </summary>
    private bool SearchNearestShutDoor(Vector3 position, out GameObject door)
    {
        bool ret = false;
        float distance = float.MaxValue;
        door = null;

        Dictionary<int, BattleFloorInfo> dict = floorMap.battleFloorInfo;
        foreach (KeyValuePair<int, BattleFloorInfo> paire in dict)
        {
            BattleFloorInfo.Door[] doors = { paire.Value.lDoor, paire.Value.rDoor };
            foreach (BattleFloorInfo.Door item in doors)
            {
                if (!item.obj || !item.obj.GetActive())
                    continue;
				
                float length = (position - item.obj.transform.position).sqrMagnitude;
                if (length < distance)
                {
                    door = item.obj;
                    ret = true;
                    distance = length;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the BossCtrl of the first "Boss"-tagged object that has one, in the order
    /// FindGameObjectsWithTag yields them, or null.
    /// </summary>
    private BossCtrl SearchBoss()
    {
        GameObject[] go = GameObject.FindGameObjectsWithTag("Boss");
        foreach(GameObject o in go)
        {
            BossCtrl c = o.GetComponent<BossCtrl>();
            if(c) return c;
        }

        return null;
    }

    /// <summary>
    /// Returns the first portal from GetSummoningPortals(1) that is a BrisanixStoneCtrl, or null
    /// when none is.
    /// </summary>
    private BrisanixStoneCtrl SearchBrisanixStone()
    {
        BrisanixStoneCtrl stoneCtrl = null;
        foreach (SummoningPortalCtrl ctrl in this.summoningManager.GetSummoningPortals(1))
        {
            if ((stoneCtrl = ctrl as BrisanixStoneCtrl) != null)
            {
                break;
            }
        }
        return stoneCtrl;
    }

    /// <summary>
    /// Walks the counts from RemainMonsterList and, for each, the portals GetSummoningPortals
    /// returns. It returns the first portal that is not a BrisanixStoneCtrl, and null when only
    /// stones or no portals remain.
    /// </summary>
    private SummoningPortalCtrl SearchSummonPortal()
    {
        List<int> list = this.summoningManager.RemainMonsterList();
        foreach (int count in list)
        {
            foreach (SummoningPortalCtrl c in this.summoningManager.GetSummoningPortals(count))
            {
                BrisanixStoneCtrl stone = c as BrisanixStoneCtrl;
                if (stone == null)
                {
                    return c;
                }
            }
        }
        return null;
    }

    #endregion

    public UILabel debugMessage;
    public int targetableUnitNum;

	public BattleFloorMap floorMap;
    public FloorGateCtrl floorGateCtrl;
    public SummoningPortalManager summoningManager;

    public bool bossKilled;

    public BattleSceneResources battleResources = new BattleSceneResources();
    public string resultGoldIcon;
    public string resultManaIcon;
    public string resultDarkManaIcon;

    public EffectCacheContainer effectContainer;

	#region チュートリアルのモンスター監視

    private bool bossGenerated;
    private bool bossKilledFlag;

    /// <summary>
    /// チュートリアルで
    /// </summary>
    /// <param name="ec"></param>
    void TutorialOnGenerated(EnemyCtrl ec) {
        if (ec.isBoss) {
            bossGenerated = true; // ボスが出現したら次へ進むためのフラグをオン
        }
        else {
            ec.SetIdle(true); // オブリメ装置とターゲットを出現時点でロックしておく
        }
    }
    /// <summary>
    /// Only a boss death raises bossKilledFlag; all other deaths are ignored.
    /// </summary>
    void TutorialOnKilled(EnemyCtrl ec) {
        if (ec.isBoss) {
            bossKilledFlag = true;
        }
    }

	#endregion

	#region バトル

    /// <summary>
    /// The ReplayLogReader component that the replay loaders add. EndGameCoroutine calls
    /// ForceComplete on it when leaving a REPLAY.
    /// </summary>
    private ReplayLogReader replayRealder = null;

    private GameInfoBrisanix.BattleMode battleMode;

    public bool loadedMatchingInfo;

    /// <summary>
    /// Start creates these lists. SetupBonusParamUnitEnemyTrap updates targetableUnits and
    /// trapUnits, and SetupBonusParamUnit scales every unit in allUnits.
    /// </summary>
    public List<EnemyUnitCtrl> targetableUnits;
    public List<EnemyUnitCtrl> rankingUnits;
    public List<TrapBase> trapUnits;
    public List<EnemyUnitCtrl> allUnits;

    private int readyCount;

    /// <summary>
    /// Main setup sequence. It fades out audio, runs the loader for the mode, starts battle music,
    /// builds boss passives and bonuses outside raids, and sets isBossParamSetupComplate so Update
    /// may apply them. It then waits on IsExecReady and points the camera, fades in, shows the
    /// start banner unless a result already arrived, waits out the start effect, and asks the
    /// master client for the countdown.
    /// </summary>
    private IEnumerator Exec()
    {
        Stopwatch sw = new Stopwatch();
        long setupElapsedMs = 0;
        sw.Start();

        GameInfoBrisanix.instance.SetWorkerUnique();
        SingletonMonoBehaviour<BattleUIControler>.instance.Setup();
        PadInputController.instance.SetInputEnable(PadInputController.InputEnable.None);
        BrisanixGameLoad loader = GameInfoBrisanix.instance.gameLoadInstance;

        BrisanixSoundManager.bgm.FadeoutAll();
        {
            // The ambient cue is faded out before loading. Later it is stopped only if it is still
            // fading, then played again if nothing plays it, so the battle keeps a single running
            // instance.
            int ambientHandle = BrisanixSoundManager.se.GetHandle(Brisanix.SE.ID_258);
            if (ambientHandle > 0 && !BrisanixSoundManager.se.IsFadeout(ambientHandle)) {
                BrisanixSoundManager.se.Fadeout(ambientHandle);
            }
        }

        AcidCannonCtrl.Initialize();
        summoningManager.Initialize();

        debugMessage.text = "Login....";
        loader.battleMode = true;
        SingletonMonoBehaviour<BrisanixSoundManager>.instance.SetupAssetBundle();

        if (GameInfoBrisanix.instance.IsReplay()) {
            if (!GameInfoBrisanix.instance.isRaid) {
                yield return StartCoroutine(ExecReplay());
            } else {
                yield return StartCoroutine(ExecRaidReplay());
            }
            // A replay log that failed has already shown its dialog. Stopping here leaves the
            // battle unstarted until that dialog ends the game.
            if (replayError) {
                yield break;
            }
            // Replays build the passive dictionary after loading and multiplayer builds it before
            // its loader. Local play relies on the null check after IsExecReady.
            CreateMonstaerPassiveDictionary();
            debugMessage.text = string.Empty;
        } else {
            if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.MULTIPLAY) {
                CreateMonstaerPassiveDictionary();
                if (!GameInfoBrisanix.instance.isRaid) {
                    yield return StartCoroutine(ExecMultiPlay());
                } else {
                    yield return StartCoroutine(ExecRaidPlay());
                }
            } else {
                yield return StartCoroutine(ExecLocalPlay());
            }
            debugMessage.text = string.Empty;
        }

        BattleRankWatcher.instance.Setup();

        BrisanixSoundManager.bgm.Stop();
        if (GameInfoBrisanix.instance.isRaid) {
            BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG17_RaidBattle);
        } else if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.MULTIPLAY) {
            BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG05_Battle02);
        } else {
            BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG04_Battle01);
        }
        {
            int ambientHandle = BrisanixSoundManager.se.GetHandle(Brisanix.SE.ID_258);
            if (ambientHandle > 0 && BrisanixSoundManager.se.IsFadeout(ambientHandle)) {
                BrisanixSoundManager.se.Stop(ambientHandle);
            }
        }
        if (!BrisanixSoundManager.se.IsPlayingCueID(Brisanix.SE.ID_258)) {
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_258);
        }

        // Raids skip this step, so bossPassive and bossBonusParameter stay null there and
        // GetBossBonusParameter returns 0.
        if (!GameInfoBrisanix.instance.isRaid) {
            CreateBossPassive();
            CreateBossBonusParam();
        }
        isBossParamSetupComplate = true;

        setupElapsedMs = sw.ElapsedMilliseconds;
        // Polled once per frame until the asset preload and instantiation are both complete.
        while (!IsExecReady(sw, setupElapsedMs)) {
            yield return null;
        }
        yield return null;

        summoningManager.UpdateMonsterList();
        if (monsterPassivesEachPortal == null) {
            CreateMonstaerPassiveDictionary();
        }

        // Replays skip this; their loaders call floorMap.StartCamera instead.
        if (!GameInfoBrisanix.instance.IsReplay()) {
            Camera.main.SendMessage("SetLookTarget", myPlayer.transform);
        }
        yield return null;

        WipeCtrl.instance.HideLoadingIndicator();
        WipeCtrl.instance.HideLoadingTips();
        WipeCtrl.instance.FadeIn(BattleParams.instance.FadeSpeed, 1);

        // If a result arrived during loading, the start banner, the input enable and the countdown
        // request are all skipped.
        if (resultPanelClientSideRecv) {
            yield break;
        }

        // TUTORIAL_ATTACK keeps input off and the timer suspended. Its start banner comes later,
        // after TutorialBattle reports ready.
        if (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
            CreateBattleUI(BattleUIType.START, BattleUIDestroyTime);
            PadInputController.instance.SetInputEnable(PadInputController.InputEnable.All);
        } else {
            PadInputController.instance.SetInputEnable(PadInputController.InputEnable.None);
            battleTimeCounter.Suspend();
        }

        // StartReplayRecording is deferred through DelayCallbackCoroutine and only acts in REPLAY
        // and TUTORIAL_DEFENCE.
        StartCoroutine(GameInfoBrisanix.instance.DelayCallbackCoroutine(() => {
            StartReplayRecording();
        }));

        // 開始演出の間待つ(レイドではカメラの距離を変更する)
        float startWait = BattleUIDestroyTime / 2.2f;
        // With BattleUIDestroyTime at 5.0, startWait begins near 2.27 s. In raids the camera zoom
        // starts once 1.0 s or less remains, so it plays during the tail of the start effect.
        while (startWait > 0.0f) {
            startWait -= Time.deltaTime;
            if (startWait <= CameraDistanceStartTime && GameInfoBrisanix.instance.isRaid) {
                if (GameInfoBrisanix.instance.perspectiveMode) {
                    StartCoroutine(PersCameraExec());
                } else {
                    StartCoroutine(OrthoCameraExec());
                }
            }
            yield return null;
        }

        // Every client asks the master. CountRequestMasterSide answers only while battleTimeLimit
        // is 0, so the first request fixes the limit for everyone.
        RPCManager.RPC(photonView, "CountRequestMasterSide", PhotonTargets.MasterClient, TALDAREN.UserSetting.userID);

        // TUTORIAL_DEFENCE is marked started here without waiting for the countdown RPC.
        if (battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
            battleSceneStart = true;
        }
        sw.Stop();

        // Tutorial attack runs the scripted TutorialBattle. Exec waits for its tutorialBattleReady
        // flag, then shows the deferred banner and starts TutorialAttackChecker.
        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
            tutorialBattleCoroutine = TutorialBattle();
            StartCoroutine(tutorialBattleCoroutine);
            while (!tutorialBattleReady) {
                yield return null;
            }
            CreateBattleUI(BattleUIType.START, BattleUIDestroyTime);
            StartCoroutine(TutorialAttackChecker());
        }
    }

    /// <summary>
    /// Ready means the asset preload has finished and isInstantiateComplete is true. Local and
    /// replay loaders set that flag directly, while networked play gets it from
    /// InstantiateCompleteClientSide. When it first reports ready, it starts the command-pack and
    /// navigation checker coroutines, which Exec does not wait on.
    /// </summary>
    private bool IsExecReady(Stopwatch sw, long setupElapsedMs)
    {
        if (!AssetsManager.instance.preLoadComplete) {
            return false;
        }
        if (readyCount == 0) {
            readyCount = 2;
        }
        if (!isInstantiateComplete) {
            return false;
        }
        if (readyCount == 2) {
            readyCount = 0;
        }

        StartCoroutine(CommandPackEndChecker());
        StartCoroutine(NavigationEndChecker());
        return true;
    }

    private IEnumerator CommandPackEndChecker()
    {
        if (!EnemyAI.EnemyAIJson.logicPackCreateCompleted) {
            yield return null;
        }
    }

    /// <summary>
    /// Yields frame by frame until NavigationManager reports done, and ends at once when there is
    /// no NavigationManager.
    /// </summary>
    private IEnumerator NavigationEndChecker()
    {
        if (NavigationManager.instance != null) {
            while (!NavigationManager.instance.IsDone) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Single-device loader. It waits for player status, fetches its own room matching info in
    /// TESTPLAY, and sends a challenge-start request without waiting in CHALLANGE and
    /// TUTORIAL_ATTACK. It then preloads monsters, builds floors, waits for navigation, lays out
    /// the grid, and spawns the player and any companions before flagging instantiation complete.
    /// </summary>
    private IEnumerator ExecLocalPlay()
    {
        bool isDone = false;

        debugMessage.text = "Loading Player Status...";
        var request = new GameServer.Protocol.PlayersTargetStatus.Request();
        request.target_user_id = TALDAREN.UserSetting.userID;
        BrisanixServiceManager.service.gsConnection.PlayersTargetStatus(request,
            (GameServer.Protocol.PlayersTargetStatus.Response response, AsyncRequestError err) => {
                BattlePlayerStatus.instance.Setup(response);
                // isDone is set whatever err holds, so loading continues once any response
                // arrives.
                isDone = true;
            }
        );
        while (!isDone) {
            yield return null;
        }

        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TESTPLAY) {
            BrisanixServiceManager.service.gsConnection.RoomsMyself(new GameServer.Protocol.RoomsMyself.Request(),
                (GameServer.Protocol.RoomsMyself.Response response, AsyncRequestError err) => {
                    GameInfoBrisanix.instance.matchingInfo = response;
                }
            );
            // Two waits, each polled once per frame: first for the response to be stored, then for
            // its unit_list to be filled.
            while (GameInfoBrisanix.instance.matchingInfo == null) {
                yield return null;
            }
            while (GameInfoBrisanix.instance.matchingInfo.unit_list == null) {
                yield return null;
            }
        }

        // The request's callback is empty, so the battle never waits on the challenge-start
        // response.
        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.CHALLANGE || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
            debugMessage.text = "Send ChallengeStage Start....";
            var requests = new GameServer.Protocol.UserChallengeStagesStart.Request();
            requests.stage_id = GameInfoBrisanix.instance.challengeStageID;
            BrisanixServiceManager.service.gsConnection.UserChallengeStageStart(requests,
                (GameServer.Protocol.UserChallengeStagesStart.Response responce, AsyncRequestError err) => {
                }
            );
        }

        TALDAREN.Network.CommonResponse.MATCHING_USER_INFO matching = GameInfoBrisanix.instance.matchingInfo;

        debugMessage.text = "Setup Map...";
        debugMessage.text = "Preloading....";
        // Preloading is requested before floors are built, so loading overlaps floor setup;
        // IsExecReady later waits for it to finish.
        PreLoading(matching.unit_list);
        loadedMatchingInfo = true;

        SetupFloor(matching.floor_list);
        // The grid is laid out only after NavigationManager exists and reports that it is done.
        while (NavigationManager.instance == null || !NavigationManager.instance.IsDone) {
            yield return null;
        }
        SetupFloorGrid(matching);

        debugMessage.text = "Spawn Player....";
        playerSetting.SpawnMyPlayer();

        // Tutorial attack spawns one scripted companion from master-data JSON. Otherwise
        // companionBotCount copies of the local player are spawned with a bot suffix: a count of 2
        // gives names ending "(bot0)" and "(bot1)".
        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
            string json = WorkerMasterData.instance.tutorial.tilki_target_player_status;
            TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS responseMessage = JsonConvert.DeserializeObject<TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS>(json);
            playerSetting.SpawnCompanion(LocalizeManager.Get(responseMessage.name), responseMessage.equipments, responseMessage.figure, responseMessage.status.lv, 0);
        } else if (GameInfoBrisanix.instance.companionBotCount > 0) {
            TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS target_player = BattlePlayerStatus.instance.playerStatus;
            for (int i = 0; i < GameInfoBrisanix.instance.companionBotCount; i++) {
                playerSetting.SpawnCompanion(target_player.name + "(bot" + i.ToString() + ")", target_player.equipments, target_player.figure, target_player.status.lv, target_player.status.exp);
            }
        }

        debugMessage.text = "Spawn Units....";
        BattleGardenLoader.instance.SetStorageUnitList(matching);

        // CHALLANGE and TUTORIAL_ATTACK override the constant with zero, so those modes cap
        // material drops at none.
        maxMaterials = Convert.ToInt32(WorkerMasterData.instance.constants.material_drop_0);
        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.CHALLANGE || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
            maxMaterials = 0;
        }

        // Local play has no master to confirm instantiation, so it sets the completion flag itself
        // for IsExecReady.
        isInstantiateComplete = true;
        debugMessage.text = "Ready....";
    }

    /// <summary>
    /// Networked loader. It does status, floors, navigation, grid and preload like local play, but
    /// it spawns no player here. It clears isInstantiateComplete and publishes ready = 1 in its
    /// Photon custom properties; the master's InstantiateCompleteClientSide RPC later sets
    /// completion and spawns the player.
    /// </summary>
    private IEnumerator ExecMultiPlay()
    {
        bool isDone = false;

        debugMessage.text = "Loading Player Status...";
        var request = new GameServer.Protocol.PlayersTargetStatus.Request();
        request.target_user_id = TALDAREN.UserSetting.userID;
        BrisanixServiceManager.service.gsConnection.PlayersTargetStatus(request,
            (GameServer.Protocol.PlayersTargetStatus.Response response, AsyncRequestError err) => {
                BattlePlayerStatus.instance.Setup(response);
                isDone = true;
            }
        );
        while (!isDone) {
            yield return null;
        }

        debugMessage.text = "Setup Map...";
        SetupFloor(GameInfoBrisanix.instance.matchingInfo.floor_list);
        while (NavigationManager.instance == null || !NavigationManager.instance.IsDone) {
            yield return null;
        }
        SetupFloorGrid(GameInfoBrisanix.instance.matchingInfo);

        debugMessage.text = "Preloading....";
        PreLoading(GameInfoBrisanix.instance.matchingInfo.unit_list);
        loadedMatchingInfo = true;

        // Cleared so that IsExecReady keeps Exec waiting until the master's RPC arrives.
        isInstantiateComplete = false;

        debugMessage.text = "Waiting Other Player....";
        // The player's custom-property table is edited and written back with
        // SetPlayerCustomProperties, which is how other clients see this client's readiness.
        ExitGames.Client.Photon.Hashtable prop = PhotonNetwork.player.customProperties;
        prop["ready"] = 1;
        PhotonNetwork.SetPlayerCustomProperties(prop);

        debugMessage.text = "Ready....";
    }

    /// <summary>
    /// Raid counterpart of ExecMultiPlay. It takes floors from GetFloors and the grid from
    /// raidMatchingInfo, builds the boss state tables when syncroState is non-zero, and initialises
    /// the raid UI before signalling ready.
    /// </summary>
    private IEnumerator ExecRaidPlay()
    {
        bool isDone = false;

        debugMessage.text = "Loading Player Status...";
        var request = new GameServer.Protocol.PlayersTargetStatus.Request();
        request.target_user_id = TALDAREN.UserSetting.userID;
        BrisanixServiceManager.service.gsConnection.PlayersTargetStatus(request,
            (GameServer.Protocol.PlayersTargetStatus.Response response, AsyncRequestError err) => {
                BattlePlayerStatus.instance.Setup(response);
                isDone = true;
            }
        );
        while (!isDone) {
            yield return null;
        }

        debugMessage.text = "Setup Map...";
        SetupFloor(GameInfoBrisanix.instance.GetFloors());
        while (NavigationManager.instance == null || !NavigationManager.instance.IsDone) {
            yield return null;
        }
        SetupFloorGrid(GameInfoBrisanix.instance.raidMatchingInfo);
        if (GameInfoBrisanix.instance.syncroState != 0) {
            SetupSyncroState(GameInfoBrisanix.instance.raidMatchingInfo);
        }

        debugMessage.text = "Preloading....";
        PreLoading(GameInfoBrisanix.instance.raidMatchingInfo.unit_list);
        loadedMatchingInfo = true;

        PadInputController.instance.InitRaidUI();

        isInstantiateComplete = false;

        debugMessage.text = "Waiting Other Player....";
        ExitGames.Client.Photon.Hashtable prop = PhotonNetwork.player.customProperties;
        prop["ready"] = 1;
        PhotonNetwork.SetPlayerCustomProperties(prop);

        debugMessage.text = "Ready....";
    }

    /// <summary>
    /// Adds a ReplayLogReader and loads the log, over the network as "&lt;roomID&gt;.gz" under
    /// replayContainerUrl in REPLAY, or from a bundled resource in TUTORIAL_DEFENCE. An unplayable
    /// or unready log sets replayError and shows a dialog. Otherwise it rebuilds the map, preloads,
    /// builds floors, computes the time limit itself and marks instantiation complete.
    /// </summary>
    private IEnumerator ExecReplay()
    {
        debugMessage.text = "Loading Replay Logs...";
        replayRealder = gameObject.AddComponent<ReplayLogReader>();

        GameInfoBrisanix info = GameInfoBrisanix.instance;
        string url = string.Empty;
        GameInfoBrisanix.BattleMode mode = GameInfoBrisanix.instance.battleMode;
        info.isRaid = false;

        if (mode == GameInfoBrisanix.BattleMode.REPLAY) {
            url = System.IO.Path.Combine(info.replayContainerUrl, info.replayRoomID + ".gz");
            yield return StartCoroutine(replayRealder.LoadfromNetwork(url));
        } else if (mode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
            yield return StartCoroutine(replayRealder.LoadfromResources("Tutorial/tutorial_defence"));
        }

        if (!replayRealder.IsReplayableLog() || !replayRealder.isReady) {
            replayError = true;
            yield return StartCoroutine(ShowDialog_UnReplayableLog());
            yield break;
        }

        replayRealder.InitializeMap();

        TALDAREN.Network.CommonResponse.MATCHING_USER_INFO match = GameInfoBrisanix.instance.matchingInfo;

        debugMessage.text = "Preloading....";
        PreLoading(match.unit_list);
        loadedMatchingInfo = true;

        debugMessage.text = "Setup Map...";
        SetupFloor(match.floor_list);
        while (NavigationManager.instance == null || !NavigationManager.instance.IsDone) {
            yield return null;
        }
        SetupFloorGrid(match);

        // The limit is battle_second plus battle_second_add per floor, with a negative floor count
        // clamped to 0. Replays compute it here because no countdown RPC sets it; ResultCoroutine
        // compares the log's in-game time against it.
        int floors = GameInfoBrisanix.instance.GetFloorCount();
        if (floors < 0) {
            floors = 0;
        }
        ConstantsMaster constants = WorkerMasterData.instance.constants;
        battleTimeLimit = Convert.ToInt32(constants.battle_second + constants.battle_second_add * floors);

        // Replays start the floor camera here, because Exec does not point the camera at a player
        // in replays.
        floorMap.StartCamera(Camera.main);

        isInstantiateComplete = true;

        // Holds for about half a second of frame time before control returns to Exec.
        float fadewait = 0.0f;
        while (fadewait < 0.5f) {
            fadewait += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Raid counterpart of ExecReplay. It sets isRaid true, uses raidMatchingInfo for units, floors
    /// and grid, builds the boss state tables when syncroState is non-zero, and initialises the
    /// raid UI.
    /// </summary>
    private IEnumerator ExecRaidReplay()
    {
        debugMessage.text = "Loading Replay Logs...";
        replayRealder = gameObject.AddComponent<ReplayLogReader>();

        GameInfoBrisanix info = GameInfoBrisanix.instance;
        string url = string.Empty;
        GameInfoBrisanix.BattleMode mode = GameInfoBrisanix.instance.battleMode;
        info.isRaid = true;

        if (mode == GameInfoBrisanix.BattleMode.REPLAY) {
            url = System.IO.Path.Combine(info.replayContainerUrl, info.replayRoomID + ".gz");
            yield return StartCoroutine(replayRealder.LoadfromNetwork(url));
        } else if (mode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
            yield return StartCoroutine(replayRealder.LoadfromResources("Tutorial/tutorial_defence"));
        }

        if (!replayRealder.IsReplayableLog() || !replayRealder.isReady) {
            replayError = true;
            yield return StartCoroutine(ShowDialog_UnReplayableLog());
            yield break;
        }

        replayRealder.InitializeMap();

        GameServer.Protocol.RAID_ROOM_BOSS_INFO match = GameInfoBrisanix.instance.raidMatchingInfo;

        debugMessage.text = "Preloading....";
        PreLoading(match.unit_list);
        loadedMatchingInfo = true;

        debugMessage.text = "Setup Map...";
        SetupFloor(match.floor_list);
        while (NavigationManager.instance == null || !NavigationManager.instance.IsDone) {
            yield return null;
        }
        SetupFloorGrid(match);
        if (GameInfoBrisanix.instance.syncroState != 0) {
            SetupSyncroState(match);
        }

        int floors = GameInfoBrisanix.instance.GetFloorCount();
        ConstantsMaster constants = WorkerMasterData.instance.constants;
        battleTimeLimit = Convert.ToInt32(constants.battle_second + constants.battle_second_add * floors);

        floorMap.StartCamera(Camera.main);

        PadInputController.instance.InitRaidUI();

        isInstantiateComplete = true;

        float fadewait = 0.0f;
        while (fadewait < 0.5f) {
            fadewait += Time.deltaTime;
            yield return null;
        }
    }

    #endregion バトル

    #region レイド開始時のカメラ演出

    /// <summary>
    /// In raids the zoom starts when CameraDistanceStartTime (1.0 s) of the start wait remains. It
    /// lerps for CameraDistanceLerpTime (0.8 s) toward orthographic size 6 or perspective distance
    /// 70.
    /// </summary>
    private const float CameraDistanceStartTime = 1.0f;
    private const float CameraDistanceLerpTime = 0.8f;
    private const float OrthoCameraDistance = 6.0f;
    private const float PersCameraDistance = 70.0f;

    /// <summary>
    /// Interpolates orthographicSize linearly from its current value toward OrthoCameraDistance.
    /// targetSize holds the difference: from size 4 it is 2, so at timer 0.4 (rate 0.5) the size is
    /// 5, and near 0.8 s it reaches 6.
    /// </summary>
    private IEnumerator OrthoCameraExec()
    {
        float timer = 0.0f;
        float rate = 0.0f;
        float defaultSize = mainCamera.orthographicSize;
        float targetSize = OrthoCameraDistance - defaultSize;
        while (timer <= CameraDistanceLerpTime) {
            timer += Time.deltaTime;
            rate = timer / CameraDistanceLerpTime;
            mainCamera.orthographicSize = defaultSize + rate * targetSize;
            yield return null;
        }
    }

    /// <summary>
    /// Applies the same lerp to QuaterViewCamera.distance toward PersCameraDistance. From 50 the
    /// difference is 20, so halfway the distance is 60.
    /// </summary>
    private IEnumerator PersCameraExec()
    {
        float timer = 0.0f;
        float rate = 0.0f;
        QuaterViewCamera quaterViewCamera = mainCamera.GetComponent<QuaterViewCamera>();
        float defaultView = quaterViewCamera.distance;
        float targetView = PersCameraDistance - defaultView;
        while (timer <= CameraDistanceLerpTime) {
            timer += Time.deltaTime;
            rate = timer / CameraDistanceLerpTime;
            quaterViewCamera.distance = defaultView + rate * targetView;
            yield return null;
        }
    }

    #endregion

    #region 各モンスターパッシブ
    public Dictionary<int, MonsterPassive> monsterPassivesEachMonster;

    /// <summary>
    /// 各ユニットが設置しているモンスターのパッシブを管理するMapのMapのListです。
    /// key => unit_id
    /// value => Dictionary<monster_id, List<MonsterPassive>>
    ///     key => monster_id
    ///     value => <List<MonsterPassive>>
    /// </summary>
    public Dictionary<int, Dictionary<int, List<MonsterPassive>>> monsterPassivesEachPortal;

    /// <summary>
    /// 装備しているパッシブスキルをミックスしたボス側のパッシブです。
    /// リストのインデックスは CommonDefine.PassiveSkillType に定義されている値をインデックスとして
    /// 使ってください。
    /// </summary>
    /// <returns></returns>
    public float[] bossPassive;

    #endregion 各モンスターパッシブ

    /// <summary>
    /// 召喚中のモンスターのパッシブをDictionaryに作ります。
    /// </summary>
    private void CreateMonstaerPassiveDictionary()
    {
        // ポータルごとのパッシブ格納場所
        monsterPassivesEachPortal = new Dictionary<int, Dictionary<int, List<MonsterPassive>>>();

        // 召喚中だったモンスターを取得
        List<TALDAREN.Network.CommonResponse.SubDescription.UnitInfo> unitList = GameInfoBrisanix.instance.GetUnits();
        // Rebuilt from scratch on every call. Units whose monsters is null get no entry, so
        // lookups must check ContainsKey or use TryGetValue.
        foreach (TALDAREN.Network.CommonResponse.SubDescription.UnitInfo unit in unitList)
        {
            if (unit.monsters != null)
            {
                foreach (TALDAREN.Network.CommonResponse.SubDescription.Monster monster in unit.monsters)
                {
                    if (!monsterPassivesEachPortal.ContainsKey(unit.unit_id))
                    {
                        monsterPassivesEachPortal[unit.unit_id] = new Dictionary<int, List<MonsterPassive>>();
                    }

                    if (!monsterPassivesEachPortal[unit.unit_id].ContainsKey(monster.monster_id))
                    {
                        monsterPassivesEachPortal[unit.unit_id][monster.monster_id] = new List<MonsterPassive>();
                    }

                    // Adds one MonsterPassive per summoned copy. A monster entry with num 3 adds
                    // three separately created passives under that unit and monster, and num 0
                    // leaves an empty list.
                    for (int i = 0; i < monster.num; i++)
                    {
                        MonsterPassive monsterPassive = MonsterPassive.Create(monster.monster_id);
                        monsterPassivesEachPortal[unit.unit_id][monster.monster_id].Add(monsterPassive);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 装備しているパッシブスキルをミックスしてボスが持つパッシブとして設定します。
    /// </summary>
    private void CreateBossPassive()
    {
        // パッシブのミックス結果格納場所を用意
        bossPassive = new float[40];

        // ミックスに使うSkill情報をリスト化
        int weaponID = GameInfoBrisanix.instance.matchingInfo.player_status.equipments.wpn_info.id;
        // weaponCategory stays -1 when the weapon id is not in the master data. Exclusive skills
        // then survive the filter only if their own job_type is -1.
        int weaponCategory = -1;
        if(Worker.WorkerMasterData.instance.weaponMaster.ContainsKey(weaponID)){
            WeaponMaster wm = Worker.WorkerMasterData.instance.weaponMaster[weaponID];
            weaponCategory = wm.job_type;
        }
        // Each equipped passive-skill id must exist in skillMaster, because the dictionary indexer
        // throws otherwise. The filter keeps passive-type skills and drops exclusive ones whose
        // job_type differs from the weapon's category.
        SkillMaster[] skilllist = Array.FindAll(Array.ConvertAll(GameInfoBrisanix.instance.matchingInfo.player_status.equipments.pskl,
            (s) => Worker.WorkerMasterData.instance.skillMaster[s.id]),
            (s) => s.skill_type == BrisanixSkillType.Passive && !(s.passive_skill.exclusive == true && s.job_type != weaponCategory));

        // パッシブのミックス
        foreach (SkillMaster skill in skilllist)
        {
            CommonDefine.PassiveSkillType type = (CommonDefine.PassiveSkillType)skill.passive_skill.type;
            float value = skill.passive_skill.value;

            // The listed types are player-side and contribute nothing to the boss. Every other
            // type is summed at its enum index, so two skills of one type with 0.1 and 0.05 give
            // 0.15. A type index must stay below the 40 allocated slots.
            switch (type)
            {
                // プレイヤーパッシブはボス側に適用しない
                case CommonDefine.PassiveSkillType.AttackUp:
                case CommonDefine.PassiveSkillType.DefenseUp:
                case CommonDefine.PassiveSkillType.MaxHpUp:
                case CommonDefine.PassiveSkillType.MaxMpUp:
                case CommonDefine.PassiveSkillType.AttackAttributeUp:
                case CommonDefine.PassiveSkillType.DefenceAttribiteUp:
                case CommonDefine.PassiveSkillType.DyingAttackUp:
                case CommonDefine.PassiveSkillType.DyingDefenseUp:
                case CommonDefine.PassiveSkillType.CondisionEvasionUp:
                case CommonDefine.PassiveSkillType.RecoverUp:
                case CommonDefine.PassiveSkillType.CoolTimeDown:
                    break;

                default:
                    bossPassive[(int)type] += value;
                    break;
            }
        }
    }

    /// <summary>
    /// 装備からボス側のボーナスパラメータを作ります。
    /// </summary>
    private void CreateBossBonusParam()
    {
        // 変数初期化
        bossBonusParameter = new float[345];

        // 装備情報
        TALDAREN.Network.CommonResponse.SubDescription.Equipments equipment = GameInfoBrisanix.instance.matchingInfo.player_status.equipments;

        // 武器
        SetBonusParameter(equipment.wpn_info.bonus_params);
        // 頭
        SetBonusParameter(equipment.hlm_info.bonus_params);
        // 体
        SetBonusParameter(equipment.bda_info.bonus_params);
        // 足
        SetBonusParameter(equipment.bts_info.bonus_params);
        // 手
        SetBonusParameter(equipment.glv_info.bonus_params);
        // アクセサリ
        SetBonusParameter(equipment.acs_info.bonus_params);
    }

    #region リプレイ用

    /// <summary>
    /// Only REPLAY and TUTORIAL_DEFENCE get past the check. It starts log playback and, when
    /// recording is enabled and supported, starts screen recording one deferred callback later.
    /// </summary>
    private void StartReplayRecording()
    {
        if (this.battleMode != GameInfoBrisanix.BattleMode.REPLAY && this.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
            return;
        }

        //開始処理
        ReplayLogReader.instance.Play();

        // EveryPlay が対応していて、記録する設定になっているとき
        if (GameInfoBrisanix.instance.replayRecording && BrisanixEveryPlayController.IsRecordingSupported) {
            StartCoroutine(
                GameInfoBrisanix.instance.DelayCallbackCoroutine(
                    () => {
                        BrisanixEveryPlayController.StartRecording();
                    }
                )
            );
        }
    }

    #endregion

    #region プレロード

    /// <summary>
    /// マッチング設定された召喚モンスター情報をもとにプレロードを呼び出す関数
    /// AssetsManager.instance.preLoadList にパスを追加してから
    /// プレロードを呼び出すまでの処理を行います
    /// </summary>
    /// <param name="unit_list"></param>
    private void PreLoading(List<TALDAREN.Network.CommonResponse.SubDescription.UnitInfo> unit_list)
    {

        // 戦闘が開始される前のプリロード処理
        AssetsManager.instance.PreLoadReset();

        // preLoadList is AssetsManager's own list, just cleared by PreLoadReset, so paths added
        // here feed PreLoadCache directly.
        List<string> preLoadList = AssetsManager.instance.preLoadList;
        foreach (TALDAREN.Network.CommonResponse.SubDescription.UnitInfo unit_info in unit_list)
        {
            if (unit_info.monsters == null)
            {
                continue;
            }

            foreach (TALDAREN.Network.CommonResponse.SubDescription.Monster monster in unit_info.monsters)
            {
                string pathToPrefab = String.Empty;

            
                Dictionary<int, MonsterMaster> monsterMaster = Worker.WorkerMasterData.instance.monsterMaster;
                // Monster levels are 1-based. Level 3 reads level_info[2] and yields
                // "MonsterModels/<prefab>_03_prefab", with {1:00} padding the level to two digits.
                // A level beyond the table length, or an unknown monster id, adds no path.
                int idx = monster.lv - 1;
                if (monsterMaster.ContainsKey(monster.monster_id) && monsterMaster[monster.monster_id].level_info.Length > idx)
                {
                    pathToPrefab = String.Format("MonsterModels/{0}_{1:00}_prefab", monsterMaster[monster.monster_id].level_info[idx].prefab, monster.lv);
                    preLoadList.Add(pathToPrefab);
                }
            }
        }

        preLoadList.Sort();

        // Runs as a coroutine. Exec sees completion through AssetsManager.instance.preLoadComplete
        // inside IsExecReady.
        StartCoroutine(AssetsManager.instance.PreLoadCache());
    }

    #endregion

    #region マップ設置

    /// <summary>
    /// SetupSyncroState builds both fields. A stateTable slot is null when its chosen table name
    /// matched no table data.
    /// </summary>
    public SyncroStateSetting stateSetting;
    public SyncroStateTable[] stateTable;

    /// <summary>
    /// The static list holds floor skin models and animated floor objects for culling. The screen
    /// list holds objects that LateUpdate tests against the camera every frame.
    /// </summary>
    private List<CheckViewObjectInfo> checkViewStaticObjectList;
    private List<CheckViewObjectInfo> checkViewScreenObjectList;

    /// <summary>
    /// Initialises and fills the floor map, copies its spawn position, and builds walls, hidden
    /// objects and torches. It starts door-portal registration when navigation has a grid. Culling
    /// entries for floors are built before animated objects, because EnumCheckViewFloorObject looks
    /// up each floor's root entry.
    /// </summary>
    private void SetupFloor(List<TALDAREN.Network.CommonResponse.SubDescription.Floor> floor_list)
    {
        floorMap.Initialize(7, 7);
        floorMap.Setup(floor_list);
        spawnPosition = floorMap.spawnPosition;
        floorMap.BuildWall();
        floorMap.SetupHideObjects();
        floorMap.SetupTorch();

        // Door portals are registered only when NavigationManager exists and already has grid
        // cells.
        if (NavigationManager.instance && NavigationManager.instance.GridCount > 0)
        {
            StartCoroutine(AddDynamicObstacle());
        }

        checkViewStaticObjectList = new List<CheckViewObjectInfo>();
        checkViewScreenObjectList = new List<CheckViewObjectInfo>();
        this.EnumCheckViewFloor(this.checkViewStaticObjectList);
        this.EnumCheckViewFloorObject("AnimatedTextureUV", this.checkViewStaticObjectList);

		// The summoning manager's callbacks keep enemyList in step, adding and removing each
		// summoned monster under its floor id.
		this.summoningManager.onAddMonster     = (int floorID, EnemyCtrl ec) => { this.AddUnitToDictionary(floorID, ec.gameObject, this.enemyList); };
        this.summoningManager.onRemoveMonster  = (int floorID, EnemyCtrl ec) => { this.RemoveUnitToDictionary(floorID, ec.gameObject, this.enemyList); };
    }

    private void SetupFloorGrid(TALDAREN.Network.CommonResponse.MATCHING_USER_INFO matching)
    {
        floorMap.SetupFloorGrid(matching);
    }

    private void SetupFloorGrid(GameServer.Protocol.RAID_ROOM_BOSS_INFO matching)
    {
        floorMap.SetupFloorGrid(matching);
    }

    /// <summary>
    /// Converts the raid boss AI table master into SyncroState data: settings plus the state
    /// tables. It picks the table set whose level range holds the boss level, resolves "extends"
    /// inheritance, and builds one SyncroStateTable per chosen name. A missing raid or AI-table
    /// entry returns early, leaving stateSetting and stateTable unchanged.
    /// </summary>
    private void SetupSyncroState(GameServer.Protocol.RAID_ROOM_BOSS_INFO matching)
    {

        SyncroState.StaticInitalize();

        RaidMaster raidMaster = null;
        if (!WorkerMasterData.instance.raidMaster.TryGetValue(matching.raid_boss.mst_raid_boss_id, out raidMaster))
        {
            return;
        }
        

        uint aiid = raidMaster.ai_table_id;
        uint lv = (uint)raidMaster.lv;
        
        RaidBossAITable aiTableMaster = null;
        if (!WorkerMasterData.instance.raidBossAITable.TryGetValue(aiid, out aiTableMaster))
        {
            return;
        }
        
        // Nested arrays that are null in the master stay null rather than becoming empty, so
        // consumers must null-check command, table_change, target_score and score. motion_set is
        // converted without a null check, so the master must supply it.
        SyncroStateSettingData settingData = 
            new SyncroStateSettingData
            {
                command = aiTableMaster.command == null ? null :
                    Array.ConvertAll(aiTableMaster.command, c => new SyncroStateSettingData.Command { name = c.name, action = c.action, motion = c.motion, time = c.time }),

                motionSetting = Array.ConvertAll(aiTableMaster.motion_set, m => new SyncroStateSettingData.MotionSetting {
                    id = m.id, extends = m.extends,
                    motion = m.motion == null ? null :
                        Array.ConvertAll(m.motion, mm => new SyncroStateSettingData.Motion { id = mm.id, kind = mm.kind, motion = mm.motion, condition = mm.condition, speed = mm.speed })
                }),

                state_table_change = aiTableMaster.table_change == null ? null :
                    Array.ConvertAll(aiTableMaster.table_change, c => new SyncroStateSettingData.StateTableChange { minLv = c.minLv, maxLv = c.maxLv, state_table = c.state_table }),

                targetScore = aiTableMaster.target_score == null ? null :
                    Array.ConvertAll(aiTableMaster.target_score, s => new SyncroStateSettingData.TargetScore
                    {
                        name = s.name,
                        extends = s.extends,
                        score = s.score == null ? null :
                            Array.ConvertAll(s.score, sc => new SyncroStateSettingData.TargetScoreParameter()
                            {
                                param  = sc.param,
                                min    = sc.min,
                                max    = sc.max,
                                weight = sc.weight
                            })
                    }),
            };

        SyncroStateData[] data = aiTableMaster.table == null ? null :
            Array.ConvertAll(aiTableMaster.table, ai => new SyncroStateData
            {
                id = ai.name,
                extends = ai.extends,
                state = ai.state == null ? null :
                    Array.ConvertAll(ai.state, s => new SyncroStateData.State
                    {
                        name = s.name,
                        extends = s.extends,
                        branch = s.branch == null ? null :
                            Array.ConvertAll(s.branch, b => new SyncroStateData.Branch {
                                target = b.target,
                                condition = b.condition == null ? null : Array.ConvertAll(b.condition, c => {
                                    
                                    // Conditions arrive as a flat token array: a condition id
                                    // followed by as many parameter tokens as its factory's
                                    // ParameterCount. For ["A", "x", "B"], where A takes one
                                    // parameter and B none, this yields A("x") and B(). The outer
                                    // index then skips the consumed parameters.
                                    List<SyncroStateData.Condition> l = new List<SyncroStateData.Condition>();
                                    for(int i = 0; i < c.Length; i += 1){
                                        string[] splits = c[i].Split(':');
                                        // The factory is looked up by the text before the first
                                        // ':' of the token, while the stored condition id keeps
                                        // the whole token.
                                        string id = splits[0];
                                        int extraNum = SyncroState.GetConditionFactory(id).ParameterCount();
                                        string[] parameter = new string[extraNum];
                                        for(int j = 0; j < extraNum; j += 1){
                                            parameter[j] = c[i + j + 1];
                                        }
                                        l.Add(new SyncroStateData.Condition{id=c[i], parameter = parameter});
                                        i += extraNum;
                                    }
                                    return l.ToArray();
                                })
                            }),
                        interrupt = s.interrupt == null ? null :
                            Array.ConvertAll(s.interrupt, b => new SyncroStateData.Branch
                            {
                                target = b.target,
                                condition = b.condition == null ? null : Array.ConvertAll(b.condition, c =>
                                {

                                    // Interrupt conditions use the same flat layout, but the
                                    // factory is looked up by the whole token.
                                    List<SyncroStateData.Condition> l = new List<SyncroStateData.Condition>();
                                    for (int i = 0; i < c.Length; i += 1)
                                    {
                                        int extraNum = SyncroState.GetConditionFactory(c[i]).ParameterCount();
                                        string[] parameter = new string[extraNum];
                                        for (int j = 0; j < extraNum; j += 1)
                                        {
                                            parameter[j] = c[i + j + 1];
                                        }
                                        l.Add(new SyncroStateData.Condition { id = c[i], parameter = parameter });
                                        i += extraNum;
                                    }
                                    return l.ToArray();
                                })
                            }),
                        enter  = s.enter  == null ? null : Array.ConvertAll(s.enter,  e => new SyncroStateData.Action {command = e.command, parameter = e.parameter}),
                        leave  = s.leave  == null ? null : Array.ConvertAll(s.leave,  e => new SyncroStateData.Action {command = e.command, parameter = e.parameter}),
                        action = s.action == null ? null : Array.ConvertAll(s.action, e => new SyncroStateData.Action {command = e.command, parameter = e.parameter}),
                    })
            });
        // stateSetting is assigned even when the code below returns early because no table set can
        // be chosen.
        stateSetting = new SyncroStateSetting(settingData);

        // Without table_change entries no state table set can be chosen.
        if (settingData.state_table_change == null) {
            return;
        }

        // Takes the first range with minLv <= lv <= maxLv. A level outside every range falls back
        // to the last entry, so lv 55 with ranges 1–20 and 21–50 uses the 21–50 set.
        SyncroStateSettingData.StateTableChange tables =
            Array.Find(settingData.state_table_change, s => s.minLv <= lv && lv <= s.maxLv);
        if (tables == null) {
            tables = settingData.state_table_change[settingData.state_table_change.Length - 1];
        }

        SyncroStateTable.Extends<SyncroStateData> tableExtends = new SyncroStateTable.Extends<SyncroStateData>();
        
        {
            List<string> undefinedTable = new List<string>();
            Array.ForEach(settingData.state_table_change,
                s => Array.ForEach(
                    s.state_table,
                    table_name =>
                    {
                        SyncroStateData d = Array.Find(data, table => table.id == table_name);
                        if (d == null)
                        {
                            undefinedTable.Add(table_name);
                        }
                    }
                )
            );
        }
        

        // Registers every table under its id and parent name. The merge callback joins a table's
        // states with another's through SyncroStateTable.Combine, ordering by state name.
        Array.ForEach(data,
            d => {
                tableExtends.Add(
                    d.id, d.extends, d,
                    (sa, sb) => {
                        sa.state = SyncroStateTable.Combine(sa.state, sb.state, (sat, sbt) => sat.name.CompareTo(sbt.name));
                    });
            }
        );
        
        // Any master table name not yet in the dictionary is defined directly, so Settle can
        // resolve every name's inheritance.
        Array.ForEach(aiTableMaster.table,
            t => {
                if (!tableExtends.dict.ContainsKey(t.name))
                {
                    tableExtends.Define(t.name, Array.Find(data, d => d.id == t.name));
                }
            }
        );

        tableExtends.Settle();

        // Maps each chosen table name to its data, or to null when no table has that id. Null
        // entries stay null in stateTable and get no setting.
        SyncroStateData[] newState = Array.ConvertAll(tables.state_table, s => Array.Find(data, d => d.id == s));

        stateTable = Array.ConvertAll(newState, s => s == null ? null : new SyncroStateTable(s));
        Array.ForEach(stateTable, s =>
        {
            if (s != null)
            {
                s.SetSetting(stateSetting);
            }
        });

    }

    /// <summary>
    /// フロア上のオブジェクト(AnimtedTextureUVの持つオブジェクト)を取得しリストに登録していきます。
    /// </summary>
    /// <param name="list"></param>
    /// <param name="name"></param>
    private void EnumCheckViewFloorObject(string name, List<CheckViewObjectInfo> list)
    {
        // Requires EnumCheckViewFloor to have run first, because each floor's root entry is
        // fetched from checkViewStaticObjectList. Objects found under a floor go into that root
        // entry's child list.
        Dictionary<int, BattleFloorInfo> dict = this.floorMap.battleFloorInfo;
        foreach (KeyValuePair<int, BattleFloorInfo> paire in dict)
        {
            if (!paire.Value.obj)
                continue;

            int floorID = paire.Key;
            CheckViewObjectInfo floorInfo = this.GetFloorCheckViewObjectInfo(floorID);
            foreach (Transform t in paire.Value.obj.transform)
            {
                this.EnumCheckViewFloorObject(floorID, t.gameObject, floorInfo, name, floorInfo.child);
            }
        }
    }

    /// <summary>
    /// Walks the hierarchy recursively. A descendant with the named component becomes an entry
    /// whose renderers drive its visibility, and its own matches nest under it. Descendants without
    /// the component are walked through and pass on the nearest enclosing entry. An entry with no
    /// visible renderer is hidden one frame later.
    /// </summary>
    private void EnumCheckViewFloorObject(int floorID, GameObject root, CheckViewObjectInfo parent, string name, List<CheckViewObjectInfo> list)
    {
        foreach (Transform t in root.transform)
        {
            //コンポーネントを取得
            Component c = t.gameObject.GetComponent(name);

            CheckViewObjectInfo child = null;
            //もし既定のコンポーネントがあった場合
            if (c != null)
            {
                child = new CheckViewObjectInfo()
                {
                    enable = true,
                    obj = null,
                    t = t,
                    visible = true,
                    parent = parent,
                    child = new List<CheckViewObjectInfo>(),
                    list = list,
                };
                child.components = new Behaviour[] { c as Behaviour };
                child.SetRenderer(c.gameObject.GetComponentsInChildren<Renderer>());
                if(child.counter.visibleCount == 0)
                    this.StartCoroutine(child.DelayedInvisible());
                list.Add(child);
            }

            this.EnumCheckViewFloorObject(floorID, t.gameObject, child != null ? child : parent, name, child != null ? child.child : parent.child);
        }
    }

    /// <summary>
    /// Adds one root entry (parent null) for each direct child of a floor object that
    /// FloorSkinUtility identifies as a skin model for the floor's skin id.
    /// GetFloorCheckViewObjectInfo later returns these entries.
    /// </summary>
    private void EnumCheckViewFloor(List<CheckViewObjectInfo> list)
    {
        Dictionary<int, BattleFloorInfo> dict = this.floorMap.battleFloorInfo;
        foreach (KeyValuePair<int, BattleFloorInfo> paire in dict)
        {
            if (paire.Value.obj == null)
                continue;

            int floorID = paire.Key;
            foreach (Transform t in paire.Value.obj.transform)
            {
                if (FloorSkinUtility.IsFloorSkinModel(paire.Value.mst_skin_id, t.name))
                {
                    var info = new CheckViewObjectInfo()
                    {
                        floorID = floorID,
                        enable = true,
                        obj = null,
                        t = t,
                        visible = true,
                        list = list,
                        child = new List<CheckViewObjectInfo>(),
                        parent = null,
                    };
                    list.Add(info);
                }
            }
        }
    }

    private void EnumRemoveCheckViewFloorObject(GameObject root, string name, List<CheckViewObjectInfo> list)
    {
        foreach (Transform t in root.transform)
        {
            //コンポーネントを取得
            Component c = t.gameObject.GetComponent(name);

            //もし既定のコンポーネントがあった場合
            if (c != null)
            {
                var info = list.Find(item => item.obj == root);
                list.Remove(info);
            }

            this.EnumRemoveCheckViewFloorObject(t.gameObject, name, list);
        }
    }

    /// <summary>
    /// Linear search for the floor's first root entry. Returns null when none was enumerated, which
    /// AddCheckViewFloorObject treats as having no parent.
    /// </summary>
    public CheckViewObjectInfo GetFloorCheckViewObjectInfo(int floorID)
    {
        foreach (CheckViewObjectInfo info in this.checkViewStaticObjectList)
        {
            if (info.parent == null && info.floorID == floorID)
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a culling entry for one object; a floorID of -1 means no floor parent. Behaviours of
    /// the given types under componentRoot are toggled with visibility, and renderers under
    /// visibleObject feed its counter. The entry joins the floor entry's children only when that
    /// floor entry exists; otherwise it comes back unattached with list null.
    /// </summary>
    public CheckViewObjectInfo AddCheckViewFloorObject(int floorID, Transform rootTransform, GameObject visibleObject, GameObject componentRoot, Action<CheckViewObjectInfo, bool> action, params Type[] component)
    {
        CheckViewObjectInfo parent = (floorID != -1 ? instance.GetFloorCheckViewObjectInfo(floorID) : null);
        CheckViewObjectInfo info = new CheckViewObjectInfo
        {
            floorID = floorID,
            enable = true,
            obj = null,
            t = rootTransform,
            visible = (visibleObject != null ? visibleObject.activeSelf : false),
            parent = parent,
            child = new List<CheckViewObjectInfo>(),
            action = action,
        };

        if (componentRoot != null && component != null)
        {
            var list = new List<Behaviour>();
            foreach (Type c in component)
            {
                list.AddRange(Array.ConvertAll(componentRoot.GetComponentsInChildren(c), _ => _ as Behaviour));
            }
            info.components = list.ToArray();
        }

        if (visibleObject != null)
        {
            info.SetRenderer(visibleObject.GetComponentsInChildren<Renderer>());
            if (info.counter.visibleCount == 0)
            {
                StartCoroutine(info.DelayedInvisible());
            }
        }

        if (parent != null)
        {
            parent.child.Add(info);
            info.list = parent.child;
        }

        return info;
    }

    /// <summary>
    /// Screen entries toggle visibleObject itself with SetActive, so visibleObject must not be
    /// null. They join checkViewScreenObjectList and are tested every LateUpdate.
    /// </summary>
    public CheckViewObjectInfo AddCheckViewScreenObject(Transform rootTransform, GameObject visibleObject, Action<CheckViewObjectInfo, bool> action)
    {
        CheckViewObjectInfo info = new CheckViewObjectInfo
        {
            enable = true,
            obj = visibleObject,
            t = rootTransform,
            visible = visibleObject.activeSelf,
            parent = null,
            child = new List<CheckViewObjectInfo>(),
            list = this.checkViewScreenObjectList,
            action = action,
        };

        this.checkViewScreenObjectList.Add(info);

        return info;
        
    }

    /// <summary>
    /// Checks count entries starting at index, wrapping with modulo, and returns where the next
    /// batch should begin. With 10 entries, index 8 and count 4, it checks 8, 9, 0 and 1 and
    /// returns 2. An empty list would divide by zero, so LateUpdate checks Count first.
    /// </summary>
    private int CheckViewScreenObject(List<CheckViewObjectInfo> list, int index, int count)
    {
        for (int i = 0; i < count; i++)
        {
            CheckViewObjectInfo info = list[(index + i) % list.Count];
            if (info.obj == null || !info.enable)
                continue;

            this.CheckViewScreenObject(info, true);
        }

        return (index + count) % list.Count;
    }

    /// <summary>
    /// Projects to viewport space, where 0–1 covers the screen, and accepts points up to mergin
    /// beyond each side, with an extra 0.25 band above and below. With a mergin of 0.125, x may run
    /// from -0.125 to 1.125 and y from -0.375 to 1.375.
    /// </summary>
    public bool CheckView(Vector3 position, float mergin)
    {
        Vector3 pos = mainCamera.WorldToViewportPoint(position);
        return !(pos.x < -mergin || 1f + mergin < pos.x || pos.y < -0.25 - mergin || 1.25f + mergin < pos.y);
    }


    /// <summary>
    /// Hides the entry when it is out of view or its parent is hidden, and shows it when it is in
    /// view. Children are visited only while the parent is in view, so children of an off-screen
    /// parent keep their last state. The result is always true.
    /// </summary>
    private bool CheckViewScreenObject(CheckViewObjectInfo info, bool visible)
    {
        if (!visible || !CheckView(info.t.position, 0.125f))
        {
            if (info.visible)
                info.Invisible();
        }
        else
        {
            if (!info.visible)
                info.Visible();
            foreach (CheckViewObjectInfo c in info.child)
            {
                this.CheckViewScreenObject(c, info.visible);
            }
        }

        return true;
    }

    public void UpdateFloorGrid(int floorID, int floorX, int floorZ, int state)
    {
        floorMap.UpdateFloorGrid(floorID, floorX, floorZ, state);
    }

    /// <summary>
    /// Waits until navigation is done, giving up if time runs out first. For each floor door with a
    /// collision object, it registers a navigation portal on the door's parent with one thin box on
    /// either side. It also adds the door collider to that floor's dynamic list for its layer, so
    /// floor raycasts and overlap queries include it.
    /// </summary>
    private IEnumerator AddDynamicObstacle()
    {
        while (false == NavigationManager.instance.IsDone && false == is_timeup)
            yield return null;
        if (is_timeup)
            yield break;
        //ここのFloorのつながりを全てDynamicObstacleに入れていく
        Dictionary<int, BattleFloorInfo> dict = floorMap.battleFloorInfo;
        foreach (var paire in dict)
        {
            int floorID = paire.Key;
            var floorCollider = BattleSceneCtrl.instance.GetOrAddColliderDictionary(floorID);
            GameObject RShutterDoor = paire.Value.rDoor.colision;
            GameObject LShutterDoor = paire.Value.lDoor.colision;
            if(LShutterDoor != null){
                // Left-door boxes are 6 wide, 4 tall and 0.5 deep, centred 2 below the door and 1
                // unit toward −z and +z. Right-door boxes swap width and depth and are offset
                // along x instead.
                Bounds rightBounds = new Bounds (LShutterDoor.transform.position + new Vector3(0.0f, -2.0f, -1.0f), new Vector3(6.0f, 4.0f, 0.5f));
                Bounds leftBounds = new Bounds (LShutterDoor.transform.position + new Vector3(0.0f, -2.0f, 1.0f), new Vector3(6.0f, 4.0f, 0.5f));
                NavigationManager.instance.AddPortal(paire.Value.lDoor.obj.transform.parent.gameObject, rightBounds, leftBounds);

                var collider = BattleSceneCtrl.instance.GetOrAddDynamicColliderList(floorCollider, LShutterDoor.layer);
                collider.Add(LShutterDoor.GetComponent<Collider>());

            }
            if(RShutterDoor != null){
                Bounds upBounds = new Bounds (RShutterDoor.transform.position + new Vector3(-1.0f, -2.0f, 0.0f), new Vector3(0.5f, 4.0f, 6.0f));
                Bounds downBounds = new Bounds (RShutterDoor.transform.position + new Vector3(1.0f, -2.0f, 0.0f), new Vector3(0.5f, 4.0f, 6.0f));
                NavigationManager.instance.AddPortal(paire.Value.rDoor.obj.transform.parent.gameObject, upBounds, downBounds);

                var collider = BattleSceneCtrl.instance.GetOrAddDynamicColliderList(floorCollider, RShutterDoor.layer);
                collider.Add(RShutterDoor.GetComponent<Collider>());
            }
        }
    }

    public void ChangeFloorHideObject(int inRoomID, int hideID)
    {
        floorMap.ChangeFloorHideObject(inRoomID, hideID);
    }

	#endregion マップ設置

	#region シーン遷移
	public bool isInstantiateComplete
	{
		get;
		private set;
	}

	/// <summary>
	/// After 0.1 s, a non-raid multiplayer battle goes through the raid lottery; other modes just
	/// fade out. Recording is finalised next. Tutorials set the tutorial state and load the
	/// tutorial scene; every other mode marks the result visible, force-completes a replay log, and
	/// loads the edit room behind the loading tips.
	/// </summary>
	private IEnumerator EndGameCoroutine()
	{
        yield return new WaitForSeconds(0.1f);

		if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.MULTIPLAY && !GameInfoBrisanix.instance.isRaid) {
			yield return StartCoroutine(LotRaid());
		} else {
			yield return StartCoroutine(FinalizeGameCoroutine());
		}
        yield return StartCoroutine(FinalizeRecording());

        if ((GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE ||
            GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)) {
            GameInfoBrisanix.instance.currentTutorialState = GameInfoBrisanix.TutorialState.NChapter5_FinishBattle;
            WipeCtrl.instance.ShowLoadingTips(Scene.Tutorial);
            BrisanixSceneChangeManager.instance.LoadLevel(Scene.Tutorial);
        }
        else {
            resultVisibleFlag = true;
            if (this.battleMode == GameInfoBrisanix.BattleMode.REPLAY) {
                replayRealder.ForceComplete();
            }
            WipeCtrl.instance.ShowLoadingTips(Scene.EditRoom, () => BrisanixSceneChangeManager.instance.LoadLevel(Scene.EditRoom));
        }
	}

	/// <summary>
	/// Asks the server whether a raid was created. If one was, it plays story 20001 and waits until
	/// the finish callback restores the basic BGM and fades out, or until setup fails. If none was
	/// created, it falls back to FinalizeGameCoroutine. Either callback must set finish, or the
	/// loop waits forever.
	/// </summary>
	private IEnumerator LotRaid()
	{
		bool finish = false;
		bool isCreated = false;
		GameServer.Protocol.RaidLot.Request request = new GameServer.Protocol.RaidLot.Request();
		request.room_id = GameInfoBrisanix.instance.roomID;
		BrisanixServiceManager.service.gsConnection.RaidLot(request, (GameServer.Protocol.RaidLot.Response response, AsyncRequestError err) => {
			finish = true;
			isCreated = response.is_created;
		});
		while (false == finish) {
			yield return null;
		}

		finish = false;
		if (isCreated) {
			yield return StartCoroutine(StoryController.instance.SetupCoroutine(20001, false, (isSuccess) => {
				if (!isSuccess) {
					finish = true;
					return;
				}

				StoryController.instance.finishEventCallback = () => {
					if (BrisanixSoundManager.bgm.IsPlayingCueID(Brisanix.BGM.BG02_Basic) == false) {
						BrisanixSoundManager.bgm.FadeoutAll();
						BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG02_Basic);
					}

					WipeCtrl.instance.FadeOut(BattleParams.instance.FadeSpeed, 1);
					finish = true;
				};
				ResultUIContainer.instance.Hide();
				StoryController.instance.Open();
			}));
			while (false == finish) {
				yield return null;
			}
		} else {
			yield return StartCoroutine(FinalizeGameCoroutine());
		}
	}

	/// <summary>
	/// Starts the fade-out, clears the static target-circle references on the magnet and lightning
	/// towers, and waits until the fade-out ends.
	/// </summary>
	private IEnumerator FinalizeGameCoroutine()
	{
		WipeCtrl.instance.HideLoadingIndicator();
		WipeCtrl.instance.FadeOut(BattleParams.instance.FadeSpeed, 1);

		MagnetTowerCtrl.instanceEffectTargetCircle = null;
		LightningTowerCtrl.instanceEffectTargetCircle = null;

		while(WipeCtrl.instance.IsFadeingOut()){
			yield return null;
		}
	}

    /// <summary>
    /// Acts only when recording is supported and active. It tags the recording with rank and score,
    /// where a completion of 87.6 becomes 88 through RoundToInt, then waits for the stop callback.
    /// </summary>
    private IEnumerator FinalizeRecording()
    {
        bool stopped = false;

        if (!BrisanixEveryPlayController.IsRecordingSupported) {
            yield break;
        }

        // EveryPlay が作動中ならば
        if (Everyplay.IsRecording()) {
            // 録画スクラブバーにランクとスコアのマーカーを追加
            Everyplay.SetMetadata("Rank", BattleRankWatcher.instance.rank);
            Everyplay.SetMetadata("Score", Mathf.RoundToInt(BattleRankWatcher.instance.complete));
            // EveryPlay を停止する
            BrisanixEveryPlayController.StopRecording(
                () => {
                    stopped = true;
                }
            );

			while (!stopped) {
				yield return null;
			}
        }
    }

    #endregion

    #region 通信エラーの時

    private bool disableBattleInterruptDialog;

    /// <summary>
    /// Disables every registered player, one per frame. Visible players get the game-out effect,
    /// and each player has all conditions cancelled, its status icon hidden and its object
    /// deactivated. It uses a live enumerator, so playerList must not change until it finishes.
    /// </summary>
    public IEnumerator DisabledPlayer()
    {
        PlayerListElem elem = null;

        List<PlayerListElem>.Enumerator enmr;
        enmr = playerList.GetEnumerator();
        while (enmr.MoveNext()) {
            elem = enmr.Current;
            //すべてのプレイヤーの行動を禁止
            if (gameOutEffect != null && elem.playerCtrl.gameObject.activeSelf) {
                Instantiate(gameOutEffect, elem.playerCtrl.transform.localPosition, Quaternion.identity);
            }

            elem.playerCtrl.status.CanselConditionAll();
            elem.playerCtrl.statusIcon.SetActive(false);
            elem.playerCtrl.gameObject.SetActive(false);

            yield return null;
        }
    }

	#endregion

    #region リザルト処理

    /// <summary>
    /// The raw win flag behind the result screen. ShowResultWindow and RaidShowResultWindow read
    /// it, and ShowResultWindow flips it for the owner's side where that applies.
    /// </summary>
    public bool resultWin;

    //@SP
    public void ResultPanelSinglePlay(bool win)
    {
        // Ends the live battle locally and runs the result sequence with the current rank.
        // Completion is passed as a 0–1 rate (75 becomes 0.75), with no server response attached.
        this.battleSceneStart = false;
        resultPanelClientSideRecv = true;
        BattleRankWatcher watcher = BattleRankWatcher.instance;
        StartCoroutine(ResultCoroutine(win, null, watcher.rank, watcher.complete / 100f, ""));
    }

    /// <summary>
    /// Shared result sequence. It pauses the timer, marks time-up, blocks interrupts, clears the
    /// player's appeal, effects and spectators, and disables players, then shows a banner. After
    /// the banner wait and fade-out it branches by mode to send the result, end the game or show
    /// the result window. It then waits for resultVisibleFlag before fading back in.
    /// </summary>
    private IEnumerator ResultCoroutine(bool win, GameServer.Protocol.AttackResult.Response result, int star, float rate, string mvpID)
	{
		battleTimeCounter.Pause();

		this.is_timeup = true;
		this.disableBattleInterruptDialog = true;

		if (myPlayer != null) {
			CharaAnimation charaAnimation = myPlayer.GetComponent<CharaAnimation>();
			if (charaAnimation != null && charaAnimation.IsAppeal() == true) {
				charaAnimation.AppealStop();
			}

			StatusEffect effect = myPlayer.GetComponent<StatusEffect>();
			if(effect != null){
				effect.DeleteAll();
			}
		}

		{
			List<DeadAudienceCtrl> ac = DeadAudienceCtrl.audiences;
			if (ac != null) {
				// ToArray takes a snapshot, so the shared list is not iterated while its objects
				// are destroyed; the list is then cleared.
				foreach (DeadAudienceCtrl a in ac.ToArray()) {
					DestroyImmediate(a.gameObject);
				}
				ac.Clear();
			}
		}

		if (myPlayer != null) {
			yield return StartCoroutine(BattleSceneCtrl.instance.DisabledPlayer());
		}

		yield return null;

        if(battleInterruptDialog != null){
            battleInterruptDialog.Close();
        }

        // ownerSideWin flips win for TUTORIAL_DEFENCE and for a replay whose matching_user_id is
        // the local user; && binds tighter than ||, so those two replay checks form one clause.
        // Replaying your own record with win true gives ownerSideWin false and the LOSE banner.
        bool ownerSideWin;
        if(GameInfoBrisanix.instance.isRaid){
            ownerSideWin = win;
        }else if(GameInfoBrisanix.instance.IsReplay() && GameInfoBrisanix.instance.matchingInfo.matching_user_id == TALDAREN.UserSetting.userID ||
                GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
            ownerSideWin = !win;
        } else {
            ownerSideWin = win;
        }
        isWin = ownerSideWin;

		if (win) {
			BrisanixSoundManager.bgm.Stop();
			BrisanixSoundManager.bgm.Play(Brisanix.BGM.ID_012);

            if (ownerSideWin) {
                CreateBattleUI(BattleUIType.CLEAR, BattleUIDestroyTime);
            }
            else {
                CreateBattleUI(BattleUIType.LOSE, BattleUIDestroyTime);
            }
		} else if(GameInfoBrisanix.instance.IsReplay()){
            if (ReplayLogReader.instance.inGameTime >= this.battleTimeLimit) {
                CreateBattleUI(BattleUIType.TIMEUP, BattleUIDestroyTime);
            } else if (!ownerSideWin) {
                CreateBattleUI(BattleUIType.LOSE, BattleUIDestroyTime);
            } else {
                CreateBattleUI(BattleUIType.WIN, BattleUIDestroyTime);
            }
        }
        else if (battleTimeCounter.remainSeconds <= 0) {
            if (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
                CreateBattleUI(BattleUIType.TIMEUP, BattleUIDestroyTime);
            }
        }else if(!ownerSideWin){
			CreateBattleUI(BattleUIType.LOSE, BattleUIDestroyTime);
		}
		else{
			CreateBattleUI(BattleUIType.WIN, BattleUIDestroyTime);
		}

		{
			int ambientHandle = BrisanixSoundManager.se.GetHandle(Brisanix.SE.ID_258);
			if (ambientHandle > 0) {
				BrisanixSoundManager.se.Fadeout(ambientHandle);
			}
		}

		yield return new WaitForSeconds(BattleUIResultWaitTime);

        WipeCtrl.instance.ShowLoadingTips(Scene.Result);
		yield return StartCoroutine(FadeOutCoroutine());

		// TESTPLAY goes straight to the end sequence, with no server result and no result window.
		if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TESTPLAY) {
			StartCoroutine(EndGameCoroutine());
			yield break;
		}

		if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.SINGLEPLAY) {
		} else if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.CHALLANGE) {
			resultWin = win;
			// Sends the stage result. SendResultChallengeStage shows the window from the server's
			// response, which later sets resultVisibleFlag.
			SendResultChallengeStage(GameInfoBrisanix.instance.challengeStageID, star, rate);
        } else if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
            StartCoroutine(EndGameCoroutine());
        } else if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
            // Stops the scripted tutorial and hides its overlay before sending the stage result.
            StopCoroutine(tutorialBattleCoroutine);

            GameObject tutorialFirst = TALDAREN.Utility.FindChild(TALDAREN.NGUIBridge.FrontPanel, "TutorialFirstContainer");
            if (tutorialFirst != null) {
                tutorialFirst.SetActive(false);
            }

            resultWin = win;
            SendResultChallengeStage(GameInfoBrisanix.instance.challengeStageID, star, rate);

        } else if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY) {
			resultWin = win;
			ShowResultWindow(star, rate, mvpID, result);
			SingletonMonoBehaviour<BattleUIControler>.instance.UIHide();
		} else {
			resultWin = win;
			this.battleSceneStart = false;
			ShowResultWindow(star, rate, mvpID, result);
		}

		yield return new WaitForSeconds(1.0f);

		// ShowResultWindow or EndGameCoroutine sets this flag, possibly from a server callback
		// some frames later; the fade-in waits for it.
		while(false == resultVisibleFlag){
			yield return null;
		}
		WipeCtrl.instance.HideLoadingIndicator();
        WipeCtrl.instance.HideLoadingTips();
		WipeCtrl.instance.FadeIn(BattleParams.instance.FadeSpeed, 1);

		yield return new WaitForSeconds(BattleParams.instance.FadeSpeed);
        StartCoroutine(ResultUIContainer.instance.MaterialEffectStart(1.0f));

        showingBattleInterruptDialog = false;
        // Destroys any object named "Canvas" and undoes and closes a still-open interrupt dialog,
        // so nothing from the battle stays over the result.
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
            GameObject.Destroy(canvas);
        if (battleInterruptDialog != null)
        {
            battleInterruptDialog.Undo();
            battleInterruptDialog.Close();
        }

    }

    /// <summary>
    /// Raid version of the result sequence. It runs the same shutdown steps and shows CLEAR on a
    /// win, otherwise TIMEUP or LOSE, then shows RaidShowResultWindow. A win starts the material
    /// effect at once and skips the fade once the victory logo is initialised; a loss starts it
    /// after FadeSpeed seconds.
    /// </summary>
    private IEnumerator RaidResultCoroutine(bool win, GameServer.Protocol.RaidAttackResult.Response result)
	{
		battleTimeCounter.Pause();

		is_timeup = true;
		this.disableBattleInterruptDialog = true;

		if (myPlayer != null) {
			CharaAnimation charaAnimation = myPlayer.GetComponent<CharaAnimation>();
			if (charaAnimation != null && charaAnimation.IsAppeal() == true) {
				charaAnimation.AppealStop();
			}

			StatusEffect effect = myPlayer.GetComponent<StatusEffect>();
			if(effect != null){
				effect.DeleteAll();
			}
		}

		{
			List<DeadAudienceCtrl> ac = DeadAudienceCtrl.audiences;
			if (ac != null) {
				foreach (DeadAudienceCtrl a in ac.ToArray()) {
					DestroyImmediate(a.gameObject);
				}
				ac.Clear();
			}
		}

		if (myPlayer != null) {
			yield return StartCoroutine(BattleSceneCtrl.instance.DisabledPlayer());
		}

		yield return null;

        if(battleInterruptDialog != null){
            battleInterruptDialog.Close();
        }

		isWin = win;
		if (win) {
			BrisanixSoundManager.bgm.Stop();
			BrisanixSoundManager.bgm.Play(Brisanix.BGM.ID_012);

			CreateBattleUI(BattleUIType.CLEAR, BattleUIDestroyTime);
		} else if (GameInfoBrisanix.instance.IsReplay()) {
		    if (ReplayLogReader.instance.inGameTime >= battleTimeLimit) {
		        CreateBattleUI(BattleUIType.TIMEUP, BattleUIDestroyTime);
            } else {
                CreateBattleUI(BattleUIType.LOSE, BattleUIDestroyTime);
            }
		}
		else if(battleTimeCounter.remainSeconds <= 0){
			CreateBattleUI(BattleUIType.TIMEUP, BattleUIDestroyTime);
		}
		else{
			CreateBattleUI(BattleUIType.LOSE, BattleUIDestroyTime);
		}

		{
			int ambientHandle = BrisanixSoundManager.se.GetHandle(Brisanix.SE.ID_258);
			if (ambientHandle > 0) {
				BrisanixSoundManager.se.Fadeout(ambientHandle);
			}
		}

		yield return new WaitForSeconds(BattleUIResultWaitTime);

        WipeCtrl.instance.ShowLoadingTips(Scene.Result);
        yield return StartCoroutine(FadeOutCoroutine());

		resultWin = win;
		RaidShowResultWindow(result);

		if(GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY){
			SingletonMonoBehaviour<BattleUIControler>.instance.UIHide();
		}else{
			this.battleSceneStart = false;
		}


        yield return new WaitForSeconds(1.0f);

		while(false == resultVisibleFlag){
			yield return null;
		}

		WipeCtrl.instance.HideLoadingIndicator();
        WipeCtrl.instance.HideLoadingTips();
		if (resultWin) {
			WipeCtrl.instance.FadeIn(BattleParams.instance.FadeSpeed, 1);
			StartCoroutine(ResultUIContainer.instance.MaterialEffectStart(0.0f));
			while(false == ResultUIContainer.instance.raidVictoryLogoInitComplate){
				yield return null;
			}
			WipeCtrl.instance.FadeSkip();
		} else {
			WipeCtrl.instance.FadeIn(BattleParams.instance.FadeSpeed, 1);
			yield return new WaitForSeconds(BattleParams.instance.FadeSpeed);
			StartCoroutine(ResultUIContainer.instance.MaterialEffectStart(1.0f));
		}

        showingBattleInterruptDialog = false;
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
            GameObject.Destroy(canvas);
        if (battleInterruptDialog != null)
        {
            battleInterruptDialog.Undo();
            battleInterruptDialog.Close();
        }
    }

    #endregion

    #region 結果送信リクエスト

    /// <summary>
    /// Shows the loading indicator, starts a fade-out and waits until it finishes.
    /// </summary>
    private IEnumerator FadeOutCoroutine(){
		//黒フェードアウト
		WipeCtrl.instance.ShowLoadingIndicator();
		WipeCtrl.instance.FadeOut(BattleParams.instance.FadeSpeed, 1);

		//フェードアウト完了待ち
		while (WipeCtrl.instance.IsFadeingOut())
			yield return null;
	}

	/// <summary>
	/// Fills the request for the local user only. A self-caused death zeroes rewards, exp, rate,
	/// stars and the boss flag; otherwise they come from battleResources and BattleRankWatcher.
	/// is_win comes from gameFinished, set by ArrivedGateMasterSide, not from any win parameter.
	/// </summary>
	private void SetAttackResultRequset(GameServer.Protocol.AttackResult.Request request)
	{
		PlayerCtrl playerControl = myPlayer.GetComponent<PlayerCtrl>();

		var resultUsers = new List<GameServer.Protocol.AttackResult.UserResult>();
		GameServer.Protocol.AttackResult.UserResult userResult = new GameServer.Protocol.AttackResult.UserResult();
		userResult.user_id = TALDAREN.UserSetting.userID;

        if (playerControl.causeOfDeath != PlayerCtrl.CauseOfDeath.Self) {
            request.deprive_units = battleResources.GetRewards().ToArray();
            userResult.exp = battleResources.playerExp;
            request.rate = BattleRankWatcher.instance.complete;
            request.star_num = BattleRankWatcher.instance.rank;
            request.defeated_boss = this.bossKilled;
        }
        else {
            request.deprive_units = new TALDAREN.Network.CommonResponse.DEPRIVE_UNIT[] { };
            userResult.exp = 0;
            request.rate = 0.0f;
            request.star_num = 0;
            request.defeated_boss = false;
        }

        resultUsers.Add(userResult);
        request.is_win = this.gameFinished;
        request.user_results = resultUsers.ToArray();
	}

	//@SP
	private void SendResultChallengeStage(uint stageId, int star, float rate)
	{
        // Outside TUTORIAL_ATTACK the request goes to the server and the window shows its
        // response. Tutorial attack builds a local response instead, from the gold, mana and
        // dark-mana counters, one fixed material, the player's figure and the saved name decoded
        // from base64.
        if (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
            // 挑戦モード
            var request = new GameServer.Protocol.UserChallengeStagesResult.Request();

            request.stage_id = stageId;

            SetAttackResultRequset(request);

            BrisanixServiceManager.service.gsConnection.UserChallengeStagesResult(request,
                (GameServer.Protocol.UserChallengeStagesResult.Response response, AsyncRequestError err) => {
                    this.battleSceneStart = false;
                    ShowResultWindow(star, rate, string.Empty, response);
                }
            );
        }
        else {
            
            TALDAREN.Network.CommonResponse.SubDescription.Figure fig = BattlePlayerStatus.instance.playerStatus.figure;
            var resp = new GameServer.Protocol.AttackResult.Response
            {
                user_results = new GameServer.Protocol.COMMON.BATTLE.RESULT.ELEMENTS[] {
                    new GameServer.Protocol.COMMON.BATTLE.RESULT.ELEMENTS {
                        user_id = "0",
                        name = UserSetting.FromBase64(UnityEngine.PlayerPrefs.GetString(CharacterEditController.PLAYER_PREFS_KEY_NAME)),
                        lv = 1,
                        level_up = false,
                        gets = new GameServer.Protocol.COMMON.BATTLE.RESULT.GETS {
                            gold = (uint)(BattleResourceCounterUIManager.instance.goldCounter.count),
                            mana = (uint)(BattleResourceCounterUIManager.instance.manaCounter.count),
                            darkmana = (uint)(BattleResourceCounterUIManager.instance.darkManaCounter.count),
                            materials = new GameServer.Protocol.BattleMaterial[] { new GameServer.Protocol.BattleMaterial(2101, true, 1) }
                        },
                        figure = new GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE {
                            face_type = (uint)fig.face_type,
                            hair_color = (uint)fig.hair_color,
                            hair_type = (uint)fig.hair_type,
                            sex = (uint)fig.sex,
                            skin_color = (uint)fig.skin_color
                        },

                        weapon_id = 0,
                        league_id = 0,
                        is_mvp = false,
                        orb = 1,
                    }
                }
            };

            this.battleSceneStart = false;
            ShowResultWindow(star, rate, string.Empty, resp);
        }
    }

    /// <summary>
    /// Shows an empty result window with zero stars, zero rate and no response.
    /// </summary>
    public void ResultCallback(AsyncRequestError err) {
        this.battleSceneStart = false;
        ShowResultWindow(0, 0.0f, string.Empty, null);
    }

	#endregion

	#region 結果表示

    /// <summary>
    /// 結果を表示する
    /// </summary>
    /// <param name="star">最大3 単位なし</param>
    /// <param name="rate">最大100 単位%</param>
    /// <param name="mvpID"></param>
    /// <param name="results"></param>
    private void ShowResultWindow(int star, float rate, string mvpID, GameServer.Protocol.AttackResult.Response results = null)
	{
        // The conditional operator binds loosest, so this reads ((replay && own record) ||
        // TUTORIAL_DEFENCE) ? !resultWin : resultWin.
        bool winner =
            GameInfoBrisanix.instance.IsReplay() && GameInfoBrisanix.instance.matchingInfo.matching_user_id == TALDAREN.UserSetting.userID ||
            GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE
            ? !resultWin : resultWin;
		ResultUIContainer resultContainer = ResultUIContainer.instance;

        // With resultWin set, the star count picks the type: 3 PERFECT, 2 WIN, 1 CLEAR. Any other
        // count leaves the earlier type in place. A flipped winner shows LOSE with the losing BGM.
        if (resultWin) {

            Brisanix.BGM bgmCue;
			if (winner) {
                bgmCue = Brisanix.BGM.BG08_Win;
				if (star == 3) {
                    resultContainer.SetResultType(ResultUIContainer.Result.PERFECT);
				} else if (star == 2) {
                    resultContainer.SetResultType(ResultUIContainer.Result.WIN);
				} else if (star == 1) {
                    resultContainer.SetResultType(ResultUIContainer.Result.CLEAR);
				}
			} else {
                resultContainer.SetResultType(ResultUIContainer.Result.LOSE);
                bgmCue = Brisanix.BGM.BG09_Lose;
			}

			BrisanixSoundManager.bgm.Stop();
			BrisanixSoundManager.bgm.Play(bgmCue);

        } else {

            // Without resultWin the MVP id is cleared. Every branch below picks LOSE or WIN from
            // winner alone, and the time checks only separate the paths.
            mvpID = String.Empty;

            Brisanix.BGM bgmCue;
			if(GameInfoBrisanix.instance.IsReplay()){
			    if (ReplayLogReader.instance.inGameTime >= this.battleTimeLimit) {
                    if (!winner) {
                        resultContainer.SetResultType(ResultUIContainer.Result.LOSE);
                        bgmCue = Brisanix.BGM.BG09_Lose;
                    } else {
                        resultContainer.SetResultType(ResultUIContainer.Result.WIN);
                        bgmCue = Brisanix.BGM.BG08_Win;
                    }
                } else if (!winner) {
                    resultContainer.SetResultType(ResultUIContainer.Result.LOSE);
                    bgmCue = Brisanix.BGM.BG09_Lose;
                } else {
                    resultContainer.SetResultType(ResultUIContainer.Result.WIN);
                    bgmCue = Brisanix.BGM.BG08_Win;
                }
            }
            else if (battleTimeCounter.remainSeconds <= 0) {
                if (!winner) {
                    resultContainer.SetResultType(ResultUIContainer.Result.LOSE);
                    bgmCue = Brisanix.BGM.BG09_Lose;
				} else {
                    resultContainer.SetResultType(ResultUIContainer.Result.WIN);
                    bgmCue = Brisanix.BGM.BG08_Win;
                }

			}else if(!winner){
				resultContainer.SetResultType(ResultUIContainer.Result.LOSE);
                bgmCue = Brisanix.BGM.BG09_Lose;
            }
			else{
				resultContainer.SetResultType(ResultUIContainer.Result.WIN);
                bgmCue = Brisanix.BGM.BG08_Win;
            }

            BrisanixSoundManager.bgm.Stop();
            BrisanixSoundManager.bgm.Play(bgmCue);
        }

        resultContainer.Show(star, rate, mvpID, results, resultWin);

        SingletonMonoBehaviour<BattleUIControler>.instance.UIHide();

		// Once the window is up, it disconnects from Photon unless the game is offline or already
		// disconnected.
		resultVisibleFlag = true;
        if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
        	PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Shows VICTORY when resultWin is set and NONE otherwise, then marks the result visible and
    /// disconnects.
    /// </summary>
    private void RaidShowResultWindow(GameServer.Protocol.RaidAttackResult.Response results = null)
	{

		ResultUIContainer resultContainer = ResultUIContainer.instance;
		if (resultWin) {
			resultContainer.SetResultType(ResultUIContainer.Result.VICTORY);
		} else {
			resultContainer.SetResultType(ResultUIContainer.Result.NONE);
		}

		resultContainer.RaidShow(results, resultWin);

		SingletonMonoBehaviour<BattleUIControler>.instance.UIHide();

		resultVisibleFlag = true;
        if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
        	PhotonNetwork.Disconnect();
	}

    #region BrisanixStone破壊時
    // ゲーム終了処理 RPCで各端末でゲーム終了処理を開始する
    private void OnBossKilled() {
        // Only the master acts. OthersBuffered delivers EndGameClientSide to current and
        // later-joining clients but not the sender, so the master also calls it directly.
        if (PhotonNetwork.isMasterClient) {
            bossKilled = true;
            RPCManager.RPC(photonView, "EndGameClientSide", PhotonTargets.OthersBuffered);
            // マスター自身の処理 対戦終了
            EndGameClientSide();
        }
    }

    #endregion

    /// <summary>
    /// Polls every frame. While the battle is live, the master ends it as a loss when every player
    /// is in the "DiedEnd" state, sending the result to other clients and running it locally.
    /// Outside MULTIPLAY and TUTORIAL_ATTACK, a timer at or below zero also ends it as a loss.
    /// Either case ends the loop.
    /// </summary>
    private IEnumerator GameRule()
    {
        while (true) {
            if (battleSceneStart) {
                //生存しているプレイヤーがいるかどうか
                if (PhotonNetwork.isMasterClient) {
                    var playerAlive =
							PlayerCtrl.GetPlayerList().FindAll(c => {
                                                                    // Keeps players for whom IsState("DiedEnd") is not
                                                                    // true, so an empty result means every player has
                                                                    // reached that state.
                                                                    bool myFlag = true;
                                                                    return (c.IsState("DiedEnd") != myFlag);
			});

                    //残っていない場合			
                    if (playerAlive == null || playerAlive.Count == 0) {
                        // Other clients receive win false, the current rank, completion as a 0–1
                        // rate, an empty MVP id and no packed result.
                        RPCManager.RPC(photonView, "ResultPanelClientSide", PhotonTargets.Others, false, BattleRankWatcher.instance.rank, BattleRankWatcher.instance.complete / 100f, "", null);
                        ResultPanelSinglePlay(false);
                        yield break;
                    }
                }
                // リアルタイムバトルルール以外では、時間切れで負け
                if (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.MULTIPLAY && GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK && battleTimeCounter.remainSeconds <= 0) {
                    ResultPanelSinglePlay(false);
                    yield break;
                }
            }
            yield return null;
        }
    }

    #endregion ゲーム中の処理

    #region OnDestroy

    private List<MultiTouch> cameralist;

    /// <summary>
    /// A UI camera and the allowMultiTouch value it had before Awake forced the flag on.
    /// </summary>
    private class MultiTouch
    {
        public bool flag;
        public UICamera camera;
    }

    /// <summary>
    /// ArrivedGateMasterSide sets this once; it blocks repeat gate arrivals and becomes the
    /// request's is_win.
    /// </summary>
    public bool gameFinished
    {
        get;
        private set;
    }

    /// <summary>
    /// The owner-side outcome computed in the result coroutines.
    /// </summary>
    public bool isWin
    {
        get;
        private set;
    }

    /// <summary>
    /// Clears Photon views and disconnects, re-enables input unless the application is quitting,
    /// stops sound effects, and restores every UI camera's saved multi-touch flag.
    /// </summary>
    private void OnDestroy()
    {
        PhotonNetwork.ResetPhotonViewList();
        PhotonNetwork.Disconnect();

        if(!GameInfoBrisanix.instance.applicationQuitProcess) {
            BrisanixGameSystemManager.instance.EnableInput(disableInputHandle);
        }

        BrisanixSoundManager.se.Stop();

        if(cameralist != null) 
        {
            foreach (var t in cameralist) 
            {
                t.camera.allowMultiTouch = t.flag;
            }

			cameralist.Clear ();
        }
    }

    #endregion

    #region OnPhotonPlayerDisconnected
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {

    }
    #endregion

    #region 戦闘中断ダイアログ

    /// <summary>
    /// True while the interrupt or unreplayable-log dialog is open. ShowDialog_BattleInterrupt
    /// returns early while it is set, and ForcePlayState loops while it holds.
    /// </summary>
    public bool showingBattleInterruptDialog
    {
		get;
		private set;
	}

    public TALDAREN.DialogManager.DialogBase battleInterruptDialog;

    /// <summary>
    /// Ignored while a dialog is already showing, or once a result sequence has disabled
    /// interrupts.
    /// </summary>
    public void ShowDialog_BattleInterrupt()
    {
        if (showingBattleInterruptDialog || disableBattleInterruptDialog) {
            return;
        }

        showingBattleInterruptDialog = true;

        StartCoroutine(ForcePlayState());
        StartCoroutine(BattleInterruptBackProcess());
    }

    /// <summary>
    /// Picks dialog texts by mode. REPLAY and TESTPLAY end on one confirmation, while other modes
    /// ask again and end through Killme. Cancelling at either step clears
    /// showingBattleInterruptDialog; ending through EndGameClientSide or Killme leaves it set.
    /// </summary>
    public IEnumerator BattleInterruptBackProcess()
    {
        string titleKey = String.Empty;
        string messageKey = String.Empty;
        bool reconfirmation = false;
        
        switch (battleMode) {
            // リプレイ再生のとき
            case GameInfoBrisanix.BattleMode.REPLAY:
                titleKey = "Replay_004_001";
                messageKey = "Replay_004_002";
                reconfirmation = false;
                break;

            // テスト再生のとき
            case GameInfoBrisanix.BattleMode.TESTPLAY:
                titleKey = "cancel__001_004";
                messageKey = "cancel__001_005";
                reconfirmation = false;
                break;

            // それ以外のとき(対人, チャレンジミッション)
            default:
                titleKey = "cancel__001_001";
                messageKey = "cancel__001_002";
                reconfirmation = true;
                break;
        }

        bool cancel = false;
        string title = LocalizeManager.Get(titleKey);
        string message = LocalizeManager.Get(messageKey);
        this.battleInterruptDialog = new BrisanixYesNoDialogS(title, message);
        bool openCheckDialog = false;
        
        yield return StartCoroutine(
            SingletonMonoBehaviour<DialogManager>.instance.Exec(
                battleInterruptDialog,
                false, 
                (i) => {
                    switch (i)
                    {
                        case "OKButton":
                            if (!reconfirmation) {
                                EndGameClientSide();
                            }
                            else {
                                openCheckDialog = true;
                            }
                            break;
                        default:
                            cancel = true;
                            break;
                    }
                    battleInterruptDialog = null;
                }
            )
        );

        if (openCheckDialog) {
            messageKey = "cancel__001_003";

            message = LocalizeManager.Get(messageKey);
            this.battleInterruptDialog = new BrisanixYesNoDialogS(title, message);

            yield return StartCoroutine(
                SingletonMonoBehaviour<DialogManager>.instance.Exec(
                    battleInterruptDialog,
                    false, 
                    (i) => {
                        switch (i)
                        {
                            case "OKButton":
                                Killme();
                                break;
                            default:
                                cancel = true;
                                break;
                        }
                        battleInterruptDialog = null;
                    }
                )
            );
        }
        
        if (cancel) {
            showingBattleInterruptDialog = false;
        }
    }

    /// <summary>
    /// In replays, this keeps the replay UI in play state every frame while the dialog is up. The
    /// do-while runs at least once even if the flag is already clear.
    /// </summary>
    protected IEnumerator ForcePlayState()
    {
        if (GameInfoBrisanix.instance.IsReplay()) {
            do {
                ReplayUIContainer.instance.ForcePlayState();
                yield return null;
            } while (showingBattleInterruptDialog);
        }
    }

    /// <summary>
    /// 死亡を擬似的に発生させ、ゲームを終了する
    /// </summary>
    public void Killme()
    {
        // Zeroes HP, forces death, resets the three resource counters to 0 and records a
        // retirement in the rank watcher. Nothing happens when myPlayer is null.
        if (this.myPlayer != null) {
            PlayerCtrl p = this.myPlayer.GetComponent<PlayerCtrl>();
            p.status._HP = 0;
            p.ForceDie();
            BattleResourceCounterUIManager.instance.goldCounter.ResetCounter(0);
            BattleResourceCounterUIManager.instance.manaCounter.ResetCounter(0);
            BattleResourceCounterUIManager.instance.darkManaCounter.ResetCounter(0);
            BattleRankWatcher.instance.Retire();
        }
    }

	#endregion

	#region 戦闘途中の通信エラー

	public void ShowDialog_CommunicationErrorBattle()
    {
        StartCoroutine(CommunicationErrorBattleBackProcess());
    }

    /// <summary>
    /// Pauses the game, hides the battle UI and shows a reboot dialog. A button that belongs to the
    /// dialog restores time scale and the mode's view state, then ends the game. The pause is
    /// lifted on any button.
    /// </summary>
    public IEnumerator CommunicationErrorBattleBackProcess()
    {
		string title = TALDAREN.LocalizeManager.Get("CommunicationError_TITLE");
		string message = TALDAREN.LocalizeManager.Get("CommunicationError_BATTLE");
		string retrymsg = TALDAREN.LocalizeManager.Get("Button_Txt_001");
        DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, retrymsg, false);

        // ポーズ
        BrisanixGameSystemManager.PauseCtrl.Pause();
        PadInputController.instance.SetViewState(BattleUIContainer.ViewMode.ALL_HIDE);

        yield return StartCoroutine(
            SingletonMonoBehaviour<DialogManager>.instance.Exec(
                dialog, 
                false,
                (button) => {
                    if (SingletonMonoBehaviour<DialogManager>.instance.IsButtonNameInDialog(button))
                    {
                        Time.timeScale = 1.0f;

                        // The view defaults to the test view. MULTIPLAY and TUTORIAL_ATTACK map to
                        // the multiplayer view and SINGLEPLAY to the solo view.
                        BattleUIContainer.ViewMode view = BattleUIContainer.ViewMode.IN_BATTLE_TEST;
                        if (battleMode == GameInfoBrisanix.BattleMode.MULTIPLAY) {
                            view = BattleUIContainer.ViewMode.IN_BATTLE_MULTI;
                        }
                        if (battleMode == GameInfoBrisanix.BattleMode.SINGLEPLAY) {
                            view = BattleUIContainer.ViewMode.IN_BATTLE_SOLO;
                        }
                        if (battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
                            view = BattleUIContainer.ViewMode.IN_BATTLE_MULTI;
                        }
                        PadInputController.instance.SetViewState(view);

                        EndGameClientSide();
                    }

                    BrisanixGameSystemManager.PauseCtrl.Play();
                }
            )
        );
    }

    #endregion

    #region 接続時の通信エラー

    public void ShowDialog_ConnectionError()
    {
        StartCoroutine(ConnectionErrorBackProcess());
    }

    /// <summary>
    /// Registers itself as the interrupt dialog so the back button can undo it. Any button then
    /// clears that state and ends the game.
    /// </summary>
    private IEnumerator ShowDialog_UnReplayableLog()
    {
        BrisanixConfirmDialog_SystemLow dialog = new BrisanixConfirmDialog_SystemLow();

        dialog.title = LocalizeManager.Get("Replay_006_001");
        dialog.message = LocalizeManager.Get("Replay_006_002");

        // ボタンUIを隠す
        SingletonMonoBehaviour<BattleUIControler>.instance.UIHide();
        battleInterruptDialog = dialog;
        showingBattleInterruptDialog = true;

        yield return StartCoroutine(
            SingletonMonoBehaviour<DialogManager>.instance.Exec(
                dialog,
                false,
                (btn) => {
                    battleInterruptDialog = null;
                    showingBattleInterruptDialog = false;
                    EndGameClientSide();
                }
            )
        );
    }

    /// <summary>
    /// Same pause-and-dialog flow as the battle error, but a dialog button returns to the title
    /// scene.
    /// </summary>
    public IEnumerator ConnectionErrorBackProcess()
    {
		string title = TALDAREN.LocalizeManager.Get("ConnectionError_TITLE");
		string message = TALDAREN.LocalizeManager.Get("CommunicationError_BATTLE");
        string retrymsg = TALDAREN.LocalizeManager.Get("Button_Txt_001");
        DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, retrymsg, false);

        // ボタンUIを隠す
        SingletonMonoBehaviour<BattleUIControler>.instance.UIHide();

        // ポーズ
        BrisanixGameSystemManager.PauseCtrl.Pause();

        yield return StartCoroutine(
            SingletonMonoBehaviour<DialogManager>.instance.Exec(
                dialog,
                false, 
                (button) => {
                    if (SingletonMonoBehaviour<DialogManager>.instance.IsButtonNameInDialog(button))
                    {
                        BrisanixSceneChangeManager.instance.LoadLevel(Scene.Title);
                    }

                    BrisanixGameSystemManager.PauseCtrl.Play();
                }
            )
        );
    }

    #endregion

    #region ダミー

    /// <summary>
    /// Created in Start; the methods below treat a null list as empty.
    /// </summary>
    public List<DummyInfo> dummyList;

    public class DummyInfo
    {
        public int floorId;
        public GameObject obj;

        public DummyInfo(int floorId, GameObject obj)
        {
            this.floorId = floorId;
            this.obj = obj;
        }
    }

    /// <summary>
    /// Returns the new entry's index at insertion time, or -1 before the list exists. Later
    /// removals shift positions, so the index is only valid until then.
    /// </summary>
    public int AddDummy(int floorId, GameObject obj)
    {
        int idx = -1;
        if(this.dummyList !=  null)
        {
            idx = this.dummyList.Count;
            DummyInfo dum = new DummyInfo(floorId, obj);
            this.dummyList.Add(dum);
            return idx;
        }
        return -1;
    }

    /// <summary>
    /// Removes at most one entry: the last one matching both floor and object.
    /// </summary>
    public void RemoveDummy(int floorId, GameObject obj)
    {
        if(dummyList !=  null)
        {
            DummyInfo dum = null;
            foreach(DummyInfo info in dummyList)
            {
                if(info.floorId == floorId && info.obj == obj)
                {
                    dum = info;
                }
            }
            if(dum != null)
            {
                this.dummyList.Remove(dum);
            }
        }
    }

    /// <summary>
    /// Returns the object of the first entry on the floor, or null.
    /// </summary>
    public GameObject CheckDummy(int floorId)
    {
        if(this.dummyList !=  null)
        {
            foreach(DummyInfo info in dummyList)
            {
                if(info.floorId == floorId)
                {
                    return info.obj;
                }
            }
        }
        return null;
    }

    public List<DummyInfo> GetDummy()
    {
        return this.dummyList;
    }

    #endregion

    #region バトル中Bonus

    /// <summary>
    /// Summed equipment bonuses, where bonus type n is stored at slot n − 1. CreateBossBonusParam
    /// allocates it, so it stays null in raids.
    /// </summary>
    private float[] bossBonusParameter;
    /// <summary>
    /// Reset in Start and set by Update, so bonuses are applied exactly once per battle.
    /// </summary>
    private bool setBonusParameter;

    /// <summary>
    /// 装備のボーナスパラメータをボス側に加算する
    /// </summary>
    /// <param name="equipment"></param>
    public void SetBonusParameter(TALDAREN.Network.CommonResponse.SubDescription.BonusParam[] equipment)
    {
        // Skips type 0 and adds type n into slot n − 1, so two pieces with a type-3 bonus of 5
        // give slot 2 a value of 10. Before CreateBossBonusParam allocates the array, calls change
        // nothing.
        if (equipment != null && bossBonusParameter != null) {
            foreach (TALDAREN.Network.CommonResponse.SubDescription.BonusParam param in equipment) {
                // typeが0の場合はスルー
                if (param.type == 0) continue;

                // アイコン0に対応する配列要素は0番目
                bossBonusParameter[param.type - 1] += param.value;
            }
        }
    }

    /// <summary>
    /// ボス側のBonusParameterを返します
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetBossBonusParameter(CommonDefine.BonusParam type)
    {
        // Returns 0 when the array is absent; otherwise reads slot type − 1, mirroring
        // SetBonusParameter.
        if (bossBonusParameter != null) {
            // アイコン0に対応する配列要素は0番目
                return bossBonusParameter[(int)type - 1];
        } else {
            return 0f;
        }
    }

    // ユニットとトラップにボーナスパラメータを反映する
    private void SetupBonusParamUnitEnemyTrap()
    {
        // ユニットをステータスを更新する
        foreach (EnemyUnitCtrl eu in instance.targetableUnits)
        {
            // Re-runs StatusSetup on each targetable unit. It then gives every trap its bonus
            // activation time, adds the trap attack bonus to power as an int with the fraction
            // dropped, and sets the bonus condition duration.
            eu.StatusSetup();
        }

		foreach (TrapBase t in instance.trapUnits) {
			t.bonusActivateTime = GetBossBonusParameter(CommonDefine.BonusParam.TrapCircleTimeUp);
            t.status._Power += (int)GetBossBonusParameter(CommonDefine.BonusParam.TrapAttackUp);
            t.SetBonusParamEffectTime(GetBossBonusParameter(CommonDefine.BonusParam.TrapConditionTimeUp));
        }
    }

    /// <summary>
    /// 全ユニットにバランス係数を反映する
    /// </summary>
    /// <param name="local"></param>
    private void SetupBonusParamUnit(bool local)
    {
        // For each unit, when the basic balance entry exists, it adds the mode's entry (or an
        // empty one) and scales stats by 1 + coefficient, by the first of the strengthen,
        // production or defence flags. HP is scaled and refilled only when local, including the
        // AllUnitMaxHpUp bonus: MaxHP 1000 with coefficient 0.2 and bonus 0.1 becomes 1300.
        // Defence units also scale power and gain critical rate.
        int bid = instance.GetBalanceCoefficientBasicId();
        foreach (EnemyUnitCtrl eu in allUnits) {
            // バランス状態
            if (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(bid)) {
                BalanceCoefficientMaster bm = Worker.WorkerMasterData.instance.balanceCoefficientMaster[bid];
                BalanceCoefficientMaster sub;
                int id = GameInfoBrisanix.instance.GetBalanceID();
                if (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(id)) {
                    sub = Worker.WorkerMasterData.instance.balanceCoefficientMaster[id];
                }
                else {
                    sub = new BalanceCoefficientMaster();
                }
                bm = bm + sub;

                float maxhp_raid = instance.GetBossBonusParameter(CommonDefine.BonusParam.AllUnitMaxHpUp);

                if (eu.status.strengthenUnit) {
                    if (local) {
                        eu.status._MaxHP = ((eu.status._MaxHP * (bm.maxhp_strength_building + 1.0f + maxhp_raid))).ToInt();
                        eu.status._HP = eu.status._MaxHP;
                    }
                    eu.status._defence = ((eu.status._defence * (bm.def_strength_building + 1.0f))).ToInt();
                }
                else if (eu.status.productionUnit) {
                    if (local) {
                        eu.status._MaxHP = ((eu.status._MaxHP * (bm.maxhp_product_building + 1.0f + maxhp_raid))).ToInt();
                        eu.status._HP = eu.status._MaxHP;
                    }
                    eu.status._defence = ((eu.status._defence * (bm.def_product_building + 1.0f))).ToInt();
                }
                else if (eu.status.defenseUnit) {
                    if (local) {
                        eu.status._MaxHP = ((eu.status._MaxHP * (bm.maxhp_defence_building + 1.0f + maxhp_raid))).ToInt();
                        eu.status._HP = eu.status._MaxHP;
                    }
                    eu.status._Power = ((eu.status._Power * (bm.pow_defence_building + 1.0f))).ToInt();
                    eu.status._defence = ((eu.status._defence * (bm.def_defence_building + 1.0f))).ToInt();
                    eu.status.criticalRate += bm.critical_defence_building;
                }
            }
            
            // リザルト画面に表示する耐久力も補正込みに
            if(local)
                battleResources.WriteResourceElementHP(eu.GetUnitID(), eu.status._MaxHP);
        }
    }

    #endregion

    #region バトル勝敗演出Prefab

    /// <summary>
    /// Banners are destroyed after 5 s, and ResultCoroutine waits 3 s after the result banner
    /// before fading out.
    /// </summary>
    private static readonly float BattleUIDestroyTime = 5.0f;
    private static readonly float BattleUIResultWaitTime = 3.0f;

    public GameObject gameStartPrefab;
    public GameObject gameClearPrefab;
    public GameObject battleClearPrefab;
    public GameObject gameLosePrefab;
    public GameObject gameWinPrefab;
    public GameObject gameTimeupPrefab;

    GameObject uiRoot;
    GameObject uiFrontPanel;

    public enum BattleUIType {
        START,
        CLEAR,
        BATTLECLEAR,
        LOSE,
        WIN,
        TIMEUP,
    }

    private enum RewardResourceType {
        GOLD,
        MANA,
        DARKMANA,
    }

    /// <summary>
    /// Finds the UI root and its front panel on first use. START goes under the root and every
    /// other type under the front panel, and each instance is destroyed after destroyTime. LOSE and
    /// TIMEUP also play a sound, and an unset prefab shows nothing.
    /// </summary>
    public void CreateBattleUI(BattleUIType type, float destroyTime) {

        GameObject instancePrefab = null;
        bool underRoot = true;

        if (uiRoot == null) {
            uiRoot = GameObject.Find("UI Root (2D)");
        }
        if (uiFrontPanel == null) {
            uiFrontPanel = uiRoot.transform.FindChild("2000_FrontPanel").gameObject;
        }

        switch (type) {
            case BattleUIType.START:
                instancePrefab = gameStartPrefab;
                underRoot = true;
                break;
            case BattleUIType.CLEAR:
                instancePrefab = gameClearPrefab;
                underRoot = false;
                break;
            case BattleUIType.BATTLECLEAR:
                instancePrefab = battleClearPrefab;
                underRoot = false;
                break;
            case BattleUIType.LOSE:
				BrisanixSoundManager.se.Play(Brisanix.SE.ID_242);
                instancePrefab = gameLosePrefab;
                underRoot = false;
                break;
            case BattleUIType.WIN:
                instancePrefab = gameWinPrefab;
                underRoot = false;
                break;
            case BattleUIType.TIMEUP:
				BrisanixSoundManager.se.Play(Brisanix.SE.ID_242);
				instancePrefab = gameTimeupPrefab;
                underRoot = false;
                break;
        }

        if (instancePrefab != null) {
            if (underRoot) {
                Destroy(NGUITools.AddChild(uiRoot, instancePrefab), destroyTime);
            }
            else {
                Destroy(NGUITools.AddChild(uiFrontPanel, instancePrefab), destroyTime);
            }
        }
    }

    #endregion

    #region KeepAlive管理

    private const int keepAliveTime = 10;

    /// <summary>
    /// Every 10 s it sends a keep-alive when the network is reachable, ignoring the reply. It
    /// restarts itself by name while the battle is live, and after battleSceneStart turns false the
    /// chain ends after the pending wait.
    /// </summary>
    private IEnumerator KeepAliveCoroutine()
    {
        yield return new WaitForSeconds(keepAliveTime);

        if(Application.internetReachability != NetworkReachability.NotReachable){
            BrisanixServiceManager.service.gsConnection.RoomsKeepAlive(new GameServer.Protocol.RoomsKeepAlive.Request(), (response, err)=>{
            });
        }

        if (battleSceneStart) {
            StartCoroutine("KeepAliveCoroutine");
        }
    }

    #endregion

    #region 戦闘開始のバランス係数

    /// <summary>
    /// MULTIPLAY and REPLAY use the starting player count, and SINGLEPLAY and TESTPLAY use 1.
    /// Challenge, the tutorials and any other mode use 0.
    /// </summary>
    public int GetBalanceCoefficientBasicId()
    {
        int id = 0;
        switch (battleMode) {
            case GameInfoBrisanix.BattleMode.MULTIPLAY:
            case GameInfoBrisanix.BattleMode.REPLAY:
                id = GameInfoBrisanix.instance.numberOfPlayerInStart;
                break;
            case GameInfoBrisanix.BattleMode.SINGLEPLAY:
            case GameInfoBrisanix.BattleMode.TESTPLAY:
                id = 1;
                break;
            case GameInfoBrisanix.BattleMode.CHALLANGE:
            case GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE:
            case GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK:
                id = 0;
                break;
        }
        return id;
    }

    #endregion

    #region 戦闘画面：ダイアログ汎用ハンドラ

    /// <summary>
    /// Acts on Escape release. With results shown, it presses the result OK button when GUI input
    /// is enabled and no dialog is up, or undoes a visible dialog. In battle it opens or undoes the
    /// interrupt dialog: in replays, in live play once the battle UI is initialised outside the
    /// multiplayer view and tutorial attack, or while the dialog is already open. Tutorial defence
    /// never opens it.
    /// </summary>
    void ControlAndroidBackButton()
    {
        if(Input.GetKeyUp(KeyCode.Escape)){

            if(resultVisibleFlag){
                if(BrisanixGameSystemManager.instance.IsGUIInputEnabled() && !SingletonMonoBehaviour<DialogManager>.instance.isDialogVisible){
                    ResultUIContainer.instance.OnClickOKButton();
                }else if (SingletonMonoBehaviour<DialogManager>.instance.isDialogVisible){
                    TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.UndoActiveDialog();
                }
            }else{
                bool onBattleState = false;
                if(showingBattleInterruptDialog){
                    onBattleState = true;
                }else if (battleSceneStart && battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
                    // チュートリアルタワー防衛の時は中止にしない
                    if (GameInfoBrisanix.instance.IsReplay()) {
                        onBattleState = true;
                    }else if(PadInputController.instance != null && PadInputController.instance.battleUIViewModeInitialized
                        && PadInputController.instance.GetViewState() != BattleUIContainer.ViewMode.IN_BATTLE_MULTI
                        && battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK){
                        onBattleState = true;
                    }
                }

                if (onBattleState) {
                    if (!showingBattleInterruptDialog) {
                        ShowDialog_BattleInterrupt();
                    } else {
                        if(battleInterruptDialog != null)
                            battleInterruptDialog.Undo();
                    }
                }
            }
        }
    }

    
    #endregion

    #region Targettable 関数群

    /// <summary>
    /// Called after the registries are updated, so listeners see the unit already added or removed.
    /// </summary>
    public OnAddTargetableUnit onAddTargetableUnit;
    public OnRemoveTargetableUnit onRemoveTargetableUnit;

    public delegate void OnAddTargetableUnit(EnemyUnitCtrl unit);
    public delegate void OnRemoveTargetableUnit(EnemyUnitCtrl unit);

    /// <summary>
    /// TargetableUnitsにあるUnitはすべて探索対象になります
    /// 探索する対象一覧を管理してるリストに追加する
    /// </summary>
    /// <param name="unit"></param>
    public void AddTargetableUnit(EnemyUnitCtrl unit, CharacterStatus status = null)
    {
        // Keeps three registries in step: the flat list, per-floor TargetCacheInfo in unitList,
        // and per-floor controllers in unitCtrlList. The floor is read at add time and again at
        // removal, so a unit should be removed before its floor id changes.
        targetableUnits.Add(unit);
        {
            AddUnitToDictionary(unit.GetFloorID(), unit.gameObject, unitList, status);


            var list = this.GetOrAddTargetableUnitList(unit.GetFloorID());
            list.Add(unit);
        }
        if (this.onAddTargetableUnit != null)
            this.onAddTargetableUnit(unit);
    }

    /// <summary>
    /// 探索する対象一覧を管理してるリストから外す
    /// </summary>
    /// <param name="unit"></param>
    public void RemoveTargetableUnit(EnemyUnitCtrl unit)
    {
        // Mirrors AddTargetableUnit using the unit's current floor id. Entries absent from any
        // registry are silently skipped.
        targetableUnits.Remove(unit);
        {
            RemoveUnitToDictionary(unit.GetFloorID(), unit.gameObject, unitList);

            List<EnemyUnitCtrl> list;
            if (this.unitCtrlList.TryGetValue(unit.GetFloorID(), out list))
            {
                list.Remove(unit);
            }
        }
        if (this.onRemoveTargetableUnit != null)
            this.onRemoveTargetableUnit(unit);
    }

    public bool ContainTargetableUnit(EnemyUnitCtrl unit)
    {
        return targetableUnits.Contains(unit);
    }
    #endregion

    #region Ranking 関数群

    /// <summary>
    /// RankingUnitsにあるUnitはRankingに影響が出る
    /// Rankingに影響を及ぼすUnitを管理するリストに追加する
    /// </summary>
    /// <param name="unit"></param>
    public void AddRankingUnit(EnemyUnitCtrl unit)
    {
        // No duplicate check is made; RemoveRankingUnit removes only the first occurrence.
        rankingUnits.Add(unit);
    }

    /// <summary>
    /// Rankingに影響を及ぼすUnitを管理するリストから削除する
    /// </summary>
    /// <param name="unit"></param>
    public void RemoveRankingUnit(EnemyUnitCtrl unit)
    {
        rankingUnits.Remove(unit);
    }

    public bool ContainRankingUnit(EnemyUnitCtrl unit)
    {
        return rankingUnits.Contains(unit);
    }

    #endregion

    #region 位置情報DictionaryKeyData
    // キー値 = フロアID

    public Dictionary<int, List<TargetCacheInfo>> unitList = new Dictionary<int, List<TargetCacheInfo>>();

    // キー値 = フロアID
    public Dictionary<int, List<TargetCacheInfo>> enemyList = new Dictionary<int, List<TargetCacheInfo>>();

    // キー値 = フロアID
    public Dictionary<int, List<EnemyUnitCtrl>> unitCtrlList = new Dictionary<int, List<EnemyUnitCtrl>>();

    /// <summary>
    /// Creates the floor's controller list on demand, so callers can always add to the returned
    /// list.
    /// </summary>
    public List<EnemyUnitCtrl> GetOrAddTargetableUnitList(int floorID)
    {
        List<EnemyUnitCtrl> list;
        if (!this.unitCtrlList.TryGetValue(floorID, out list))
        {
            list = new List<EnemyUnitCtrl>();
            this.unitCtrlList.Add(floorID, list);
        }

        return list;
    }

    /// <summary>
    /// sqrLength starts at float.MaxValue, so any measured distance replaces it. status falls back
    /// to the object's own CharacterStatus when none is passed.
    /// </summary>
    private void AddUnitToDictionary(int floorID, GameObject obj, Dictionary<int, List<TargetCacheInfo>> dic, CharacterStatus status = null)
    {
        var list = this.GetOrAddTargetCacheInfoList(dic, floorID);
        list.Add(new TargetCacheInfo() { obj = obj, status = status != null ? status : obj.GetComponent<CharacterStatus>(), floorID = floorID, sqrLength = float.MaxValue });
    }

    /// <summary>
    /// Creates the per-floor list on demand in the given dictionary, so callers can always add to
    /// the result.
    /// </summary>
    public List<TargetCacheInfo> GetOrAddTargetCacheInfoList(Dictionary<int, List<TargetCacheInfo>> dic, int floorID)
    {
        List<TargetCacheInfo> list = null;
        if (!dic.TryGetValue(floorID, out list))
        {
            list = new List<TargetCacheInfo>();
            dic.Add(floorID, list);
        }

        return list;
    }

    /// <summary>
    /// Removes the first entry for the object on that floor. Unknown floors or objects are ignored.
    /// </summary>
    private void RemoveUnitToDictionary(int floorID, GameObject obj, Dictionary<int, List<TargetCacheInfo>> dic)
    {
        List<TargetCacheInfo> list = null;
        if (dic.TryGetValue(floorID, out list))
        {
            int idx = list.FindIndex(e => e.obj == obj);
            if (idx != -1)
            {
                list.RemoveAt(idx);
            }
        }
    }

    #endregion

	#region Collider

    /// <summary>
    /// Sorts all colliders under the floor, inactive ones included, into Default, Obstacle and
    /// Ground by layer and drops the rest. Each bucket becomes that layer's static set; an empty
    /// bucket leaves the layer's static data as it was.
    /// </summary>
    public void AddFloorCollider(int floorID, GameObject floor)
    {
        int[] layers = new int[] { LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Obstacle"), LayerMask.NameToLayer("Ground"), };
        List<Collider>[] cols = new List<Collider>[layers.Length];
        for (int i = 0; i < layers.Length; ++i) {
            cols[i] = new List<Collider>();
        }
        
        var all = floor.GetComponentsInChildren<Collider>(true);
        {
            Collider c;
            foreach (var a in all) {
                c = a;
				
                int index = Array.FindIndex(layers, l => l == c.gameObject.layer);
                if(index == -1)
                {
                    continue;
                }

                cols[index].Add(c);
            }
        }

        var collider = this.GetOrAddColliderDictionary(floorID);

        for (int i = 0; i < layers.Length; ++i) {
            this.SetStaticColliderList(collider, layers[i], cols[i]);
        }
    }

    /// <summary>
    /// Maps floor id to layer to collider info. Entries are created lazily by the GetOrAdd helpers.
    /// </summary>
    private Dictionary<int, Dictionary<int, ColliderInfo>> FloorCollider = new Dictionary<int, Dictionary<int, ColliderInfo>>();

    public Dictionary<int, ColliderInfo> GetOrAddColliderDictionary(int floorID)
    {
        Dictionary<int, ColliderInfo> dic = null;
        if (!this.FloorCollider.TryGetValue(floorID, out dic))
        {
            dic = new Dictionary<int, ColliderInfo>();
            this.FloorCollider.Add(floorID, dic);
        }

        return dic;
    }

    public List<Collider> GetOrAddDynamicColliderList(Dictionary<int, ColliderInfo> dic, int layer)
    {
        ColliderInfo info = this.GetOrAddFloorCollider(dic, layer);
        return info.dynamicCols;
    }

    public ColliderInfo GetOrAddFloorCollider(Dictionary<int, ColliderInfo> dic, int layer)
    {
        ColliderInfo info;
        if (!dic.TryGetValue(layer, out info))
        {
            info = new ColliderInfo { dynamicCols = new List<Collider>() };
            dic.Add(layer, info);
        }

        return info;
    }

    /// <summary>
    /// Replaces the layer's static colliders and recomputes their combined bounds. The bounds start
    /// inverted (min +∞, max −∞), so the first Min/Max yields exactly the first collider's bounds.
    /// Each collider's bounds are captured once here and are not refreshed afterwards.
    /// </summary>
    public void SetStaticColliderList(Dictionary<int, ColliderInfo> dic, int layer, List<Collider> cols)
    {
        var info = this.GetOrAddFloorCollider(dic, layer);
        if (cols.Count > 0)
        {
            info.staticCols = new List<StaticCollider>();
            info.staticBounds.SetMinMax(new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), new Vector3(float.MinValue, float.MinValue, float.MinValue));
            foreach (var c in cols)
            {
                StaticCollider a = new StaticCollider { collider = c, bounds = c.bounds };
                info.staticBounds.SetMinMax(Vector3.Min(info.staticBounds.min, a.bounds.min), Vector3.Max(info.staticBounds.max, a.bounds.max));
                info.staticCols.Add(a);
            }
        }
    }

    public void AddDynamicColliderList(Dictionary<int, ColliderInfo> dic, int layer, List<Collider> cols)
    {
        ColliderInfo info = this.GetOrAddFloorCollider(dic, layer);
        info.dynamicCols.AddRange(cols);
    }

    /// <summary>
    /// Ignores unknown layers and removes the first occurrence of each given collider.
    /// </summary>
    public void RemoveDynamicColliderList(Dictionary<int, ColliderInfo> dic, int layer, List<Collider> cols)
    {
        ColliderInfo info;
        if (dic.TryGetValue(layer, out info))
        {
            foreach (var c in cols)
            {
                info.dynamicCols.Remove(c);
            }
        }
    }

    /// <summary>
    /// Walks 32 bits, doubling layer each step, and adds layer i's info for every set bit i; mask 5
    /// (binary 101) gives layers 0 and 2. Because it uses GetOrAdd, querying a mask creates empty
    /// entries for layers not seen before.
    /// </summary>
    public List<ColliderInfo> GetFloorColliderInfo(Dictionary<int, ColliderInfo> dic, int layerMask)
    {
        List<ColliderInfo> result = new List<ColliderInfo>();
        
        int layer = 1;
        for (int i = 0; i < 32; ++i)
        {
            if((layerMask & layer) != 0)
            {
                var info = this.GetOrAddFloorCollider(dic, i);
                result.Add(info);
            }
            layer += layer;
        }

        return result;
    }

    /// <summary>
    /// Tries each enabled, active collider against every ray, pairing ray[i] with distance[i], so
    /// both arrays need equal length. The first hit returns true with that hit.
    /// </summary>
    public bool RayCastToFloorAny(IEnumerable<Collider> list, Ray[] ray, out RaycastHit hit, float[] distance) {
        hit = new RaycastHit();
        foreach (var c in list)
        {
            for (int i = 0; i < ray.Length; ++i)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (c.Raycast(ray[i], out hit, distance[i]))
                {
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Skips a layer's static colliders when the ray misses their combined bounds or meets them
    /// beyond distance; dynamic colliders are tested directly. The first hit returns true, with
    /// static colliders tested before dynamic ones in each layer.
    /// </summary>
    public bool RayCastToFloorAny(List<ColliderInfo> list, Ray ray, out RaycastHit hit, float distance)
    {
        hit = new RaycastHit();

        foreach(var info in list)
        {
            if (info.staticCols != null && info.staticCols.Count > 0)
            {
                float boundsDistance = 0.0f;
                if (info.staticBounds.IntersectRay(ray, out boundsDistance) && boundsDistance <= distance)
                {
                    foreach (var c in info.staticCols)
                    {
                        if (!c.collider.enabled || !c.collider.gameObject.activeInHierarchy)
                        {
                            continue;
                        }
                        if (c.collider.Raycast(ray, out hit, distance))
                        {
                            return true;
                        }
                    }
                }
            }

            if (info.dynamicCols != null && info.dynamicCols.Count > 0)
            {
                foreach (var c in info.dynamicCols)
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (c.Raycast(ray, out hit, distance))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public bool RayCastToFloorAny(List<ColliderInfo> list, Ray[] ray, out RaycastHit hit, float[] distance, GameObject ignoreObject = null)
    {
        hit = new RaycastHit();

        foreach (var info in list)
        {
            if (info.staticCols != null && info.staticCols.Count > 0)
            {
                float boundsDistance = 0.0f;
                int index = 0;
                // Per-ray prefilter against the combined static bounds. The non-short-circuit &
                // evaluates IntersectRay before the distance test reads boundsDistance, and
                // index++ keeps distance aligned with ray.
                var flags = Array.ConvertAll(ray, r => info.staticBounds.IntersectRay(r, out boundsDistance) & boundsDistance <= distance[index++]);
                foreach (var c in info.staticCols)
                {
                    if (!c.collider.enabled || !c.collider.gameObject.activeInHierarchy)
                    {
                        continue;
                    }

                    for (int i = 0; i < flags.Length; ++i)
                    {
                        if (!flags[i])
                        {
                            continue;
                        }

                        // Each static collider also checks its own cached bounds for the ray
                        // before the exact Raycast.
                        if (c.bounds.IntersectRay(ray[i], out boundsDistance) && boundsDistance <= distance[i])
                        {
                            if (c.collider.Raycast(ray[i], out hit, distance[i]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            if (info.dynamicCols != null && info.dynamicCols.Count > 0)
            {
                float boundsDistance = 0.0f;
                foreach (var c in info.dynamicCols)
                {
                    if (c == null)
                    {
                        continue;
                    }
                    if (!c.enabled || !c.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    // ignoreObject filters only dynamic colliders; static colliders are never
                    // excluded by it.
                    if (ignoreObject == c.gameObject)
                    {
                        continue;
                    }

                    for (int i = 0; i < ray.Length; ++i)
                    {
                        if (c.bounds.IntersectRay(ray[i], out boundsDistance) && boundsDistance <= distance[i])
                        {
                            if (c.Raycast(ray[i], out hit, distance[i]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same filtering as the multi-ray RayCastToFloorAny but collects every hit instead of
    /// stopping at the first. One collider hit by two rays yields two entries.
    /// </summary>
    public List<RaycastHit> RayCastToFloorAll(List<ColliderInfo> list, Ray[] ray, float[] distance, GameObject ignoreObject = null)
    {
        List<RaycastHit> result = new List<RaycastHit>();
        RaycastHit hit;
        hit = new RaycastHit();

        foreach (var info in list)
        {
            if (info.staticCols != null && info.staticCols.Count > 0)
            {
                float boundsDistance = 0.0f;
                int index = 0;
                var flags = Array.ConvertAll(ray, r => info.staticBounds.IntersectRay(r, out boundsDistance) & boundsDistance <= distance[index++]);
                foreach (var c in info.staticCols)
                {
                    if (!c.collider.enabled || !c.collider.gameObject.activeInHierarchy)
                    {
                        continue;
                    }

                    for (int i = 0; i < flags.Length; ++i)
                    {
                        if (!flags[i])
                        {
                            continue;
                        }

                        if (c.bounds.IntersectRay(ray[i], out boundsDistance) && boundsDistance <= distance[i])
                        {
                            if (c.collider.Raycast(ray[i], out hit, distance[i]))
                            {
                                result.Add(hit);
                            }
                        }
                    }
                }
            }

            if (info.dynamicCols != null && info.dynamicCols.Count > 0)
            {
                float boundsDistance = 0.0f;
                foreach (var c in info.dynamicCols)
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (ignoreObject == c.gameObject)
                    {
                        continue;
                    }

                    for (int i = 0; i < ray.Length; ++i)
                    {
                        if (c.bounds.IntersectRay(ray[i], out boundsDistance) && boundsDistance <= distance[i])
                        {
                            if (c.Raycast(ray[i], out hit, distance[i]))
                            {
                                result.Add(hit);
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Overlap query by bounds. It keeps enabled, active colliders whose bounds lie within radius
    /// of position, comparing squared values (radius 2 against 4). The whole static set is skipped
    /// when its combined bounds are farther away. Because it tests bounds, a collider may be
    /// returned even though its actual shape lies outside the radius.
    /// </summary>
    public Collider[] GetCollider(List<ColliderInfo> list, Vector3 position, float radius)
    {
        var sqrRadius = radius * radius;
        List<Collider> result = new List<Collider>();
        foreach (var info in list)
        {
            if (info.staticCols != null && info.staticCols.Count > 0)
            {
                if (info.staticBounds.SqrDistance(position) > sqrRadius)
                {
                    continue;
                }

                foreach (var c in info.staticCols)
                {
                    if (!c.collider.enabled || !c.collider.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (c.bounds.SqrDistance(position) <= sqrRadius)
                    {
                        result.Add(c.collider);
                    }
                }
            }

            if (info.dynamicCols != null && info.dynamicCols.Count > 0)
            {
                foreach (var c in info.dynamicCols)
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (c.bounds.SqrDistance(position) <= sqrRadius)
                    {
                        result.Add(c);
                    }
                }
            }

        }

        return result.ToArray();
    }

    /// <summary>
    /// Colliders for one floor and layer: a static set with cached combined bounds, plus a dynamic
    /// list tested directly.
    /// </summary>
    public class ColliderInfo
    {
        public Bounds staticBounds;
        public List<StaticCollider> staticCols;
        public List<Collider> dynamicCols;
    }

    /// <summary>
    /// 検索するリストの構造体です
    /// </summary>
    public class TargetCacheInfo
    {
        public GameObject obj;

        public CharacterStatus status;

        public int floorID;

        public float sqrLength;

        /// <summary>
        /// Alive means a status exists, is not marked died, and has _np_HP above zero.
        /// </summary>
        public bool IsAlive()
        {
            return (( status != null ) && ! status.died && status._np_HP > 0);
        }
    }

    public class StaticCollider
    {
        public Bounds bounds;
        public Collider collider;
    }

    #endregion Collider

    #region 画面内表示チェック

    /// <summary>
    /// One culling entry. visible records the last state applied, and list is the collection the
    /// entry sits in, so Remove, Enable and Disable can update that collection.
    /// </summary>
    public class CheckViewObjectInfo
    {
        public int visibleCount;
        public int rendererCount;
        public int floorID;
        public bool enable;
        public GameObject obj;
        public Transform t;
        public Behaviour[] components;
        public Renderer[] renderer;
        public bool visible;
        public CheckViewObjectInfo parent;
        public List<CheckViewObjectInfo> child;
        public Action<CheckViewObjectInfo, bool> action;
        public List<CheckViewObjectInfo> list;
        public VisibleCheck.Counter counter;

        /// <summary>
        /// Acts only while enabled, so a second call does nothing. Enable adds again without a
        /// duplicate check, so pair it with Disable or Remove.
        /// </summary>
        public void Remove()
        {
            if (enable) {
                enable = false;
                list.Remove(this);
            }
        }

        public void Enable()
        {
            enable = true;
            list.Add(this);
        }

        public void Disable()
        {
            enable = false;
            list.Remove(this);
        }

        /// <summary>
        /// Ignored while the entry is disabled. It toggles the tracked behaviours, activates or
        /// deactivates obj, records the state and passes it to action.
        /// </summary>
        public void SetVisible(bool enable)
        {
            if (!this.enable) {
                return;
            }

            if (components != null) {
                foreach (Behaviour c in components) {
                    if (c != null) {
                        c.enabled = enable;
                    }
                }
            }

            if (obj != null) {
                obj.SetActive(enable);
            }

            visible = enable;
            if (action != null) {
                action(this, enable);
            }
        }

        public void Visible()
        {
            SetVisible(true);
        }

        public void Invisible()
        {
            SetVisible(false);
        }

        /// <summary>
        /// Reconciles with the shared counter: hides when no renderer is visible and shows when any
        /// is.
        /// </summary>
        public void CheckRender()
        {
            if (visible && counter.visibleCount == 0) {
                Invisible();
            } else if (!visible && counter.visibleCount > 0) {
                Visible();
            }
        }

        /// <summary>
        /// Adds a VisibleCheck to each renderer, all sharing one counter, and subscribes SetVisible
        /// to their onVisible. The counter is seeded with how many renderers are visible right now.
        /// </summary>
        public void SetRenderer(Renderer[] renderers)
        {
            counter = new VisibleCheck.Counter();
            renderer = renderers;
            foreach (Renderer r in renderers) {
                VisibleCheck check = r.gameObject.AddComponent<VisibleCheck>();
                check.counter = counter;
                check.onVisible += SetVisible;
                if (r.isVisible) {
                    visibleCount++;
                }
            }
            rendererCount = renderers.Length;
            counter.visibleCount = visibleCount;
            counter.rendererCount = rendererCount;
        }

        /// <summary>
        /// Waits one frame so renderer visibility can update, then hides the entry if no renderer
        /// is visible yet.
        /// </summary>
        public IEnumerator DelayedInvisible()
        {
            yield return null;
            if (counter.visibleCount == 0) {
                SetVisible(false);
            }
        }
    }

    #endregion

    #region Oblime関連処理

    //---------------------------------------------------------------------------Mvp処理
    public void CalcMVP() {
        // Keeps mvpPlayer between calls and replaces it with anyone holding more mvpPoint. On a
        // tie, the player with the lower SearchMine index wins: a current MVP at 120 points and
        // index 2 yields to another player at 120 and index 0. The MVP UI shows only when the
        // local player is MVP and someone has scored since the start, which initMVPFlag latches.
        if (playerList == null) return;
        foreach (var elem in playerList) {
            if (elem == null || elem.playerCtrl == null) continue;
            
			if (!initMVPFlag && elem.playerCtrl.status.mvpPoint > 0) {
				initMVPFlag = true;
			}

            if (mvpPlayer == null) {
                mvpPlayer = elem.playerCtrl;
            } else if (mvpPlayer != elem.playerCtrl){
                if (mvpPlayer.status.mvpPoint < elem.playerCtrl.status.mvpPoint) {
                    mvpPlayer = elem.playerCtrl;
                } else if (mvpPlayer.status.mvpPoint == elem.playerCtrl.status.mvpPoint) {
                    int mvpIndex = GameInfoBrisanix.instance.SearchMine(mvpPlayer.ownerUserId);
                    int playerIndex = GameInfoBrisanix.instance.SearchMine(elem.playerCtrl.ownerUserId);
                    
                    if (mvpIndex > playerIndex) {
                        mvpPlayer = elem.playerCtrl;
                    }
                }
            }
        }

        if (mvpPlayer != null && mvpPlayer.gameObject == myPlayer && initMVPFlag) {
            MvpUIVisible(true);
        } else {
            MvpUIVisible(false);
        }
    }

    private void MvpUIVisible(bool visible) {
        PadInputController.instance.SetMVP(visible);
    }

    #endregion

    #region RPC

    /// <summary>
    /// The master sends this once everyone is instantiated. It sets the material cap and the
    /// completion flag, which releases Exec's IsExecReady wait, and outside replays it spawns the
    /// own player and companion bots.
    /// </summary>
    [PunRPC]
    public void InstantiateCompleteClientSide(int time, int materials)
    {
        maxMaterials = materials;
        isInstantiateComplete = true;

        if (!GameInfoBrisanix.instance.IsReplay()) {
            playerSetting.SpawnMyPlayer();
            if (GameInfoBrisanix.instance.companionBotCount > 0) {
                TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS target_player = BattlePlayerStatus.instance.playerStatus;
                for (int i = 0; i < GameInfoBrisanix.instance.companionBotCount; i++) {
                    playerSetting.SpawnCompanion(target_player.name + "(bot" + i.ToString() + ")", target_player.equipments, target_player.figure, target_player.status.lv, target_player.status.exp);
                }
            }
        }
    }

    /// <summary>
    /// The first request computes the limit, and later ones return because battleTimeLimit is then
    /// non-zero. AllBuffered sends the limit and the master's server time to every client, the
    /// master included, and to later joiners. With battle_second 180, battle_second_add 30 and 2
    /// floors, the limit is 240.
    /// </summary>
    [PunRPC]
    public void CountRequestMasterSide(string userid)
    {
        if (battleTimeLimit != 0) {
            return;
        }

        int floors = GameInfoBrisanix.instance.GetFloorCount();
        if (floors < 0) {
            floors = 0;
        }
        ConstantsMaster constants = WorkerMasterData.instance.constants;
        int limit = Convert.ToInt32(constants.battle_second + constants.battle_second_add * floors);
        battleTimeLimit = limit;

        RPCManager.RPC(photonView, "CountStartClientSide", PhotonTargets.AllBuffered, limit, PhotonNetwork.serverTime);
    }

    [PunRPC]
    public void CountStartClientSide(int second, int serverTime)
    {
        // Marks the battle started on every client. REPLAY and both tutorials return before the
        // timer, keeping their own limit or a suspended timer.
        battleSceneStart = true;

        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY) {
            return;
        }
        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK) {
            return;
        }
        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE) {
            return;
        }

        // 通信の遅延分を差し引く
        int delay = (PhotonNetwork.serverTime - serverTime) / 1000;
        battleTimeLimit = second - delay;
        battleTimeCounter.Setup(battleTimeLimit);
        battleTimeCounter.Resume();
    }

    /// <summary>
    /// Clears the game lists, starts the end sequence, restores normal time scale and marks the
    /// battle over. WaitForSeconds in that sequence runs on scaled time, so a paused scale would
    /// stall it.
    /// </summary>
    [PunRPC]
    public void EndGameClientSide()
    {
        GameInfoBrisanix.instance.RemoveAllList();
        StartCoroutine(EndGameCoroutine());
        Time.timeScale = 1.0f;
        battleSceneStart = false;
    }

    /// <summary>
    /// The first arrival wins: it sets gameFinished and shows a win result, and later calls return
    /// at once.
    /// </summary>
    [PunRPC]
    private void ArrivedGateMasterSide(int playerID)
    {
        if (gameFinished) {
            return;
        }

        gameFinished = true;
        ResultPanelSinglePlay(true);
    }

    [PunRPC]
    private void ChangeSceneClient()
    {
    }

    /// <summary>
    /// Receives the result from the master. It stops further outgoing RPCs and restores time scale,
    /// then decompresses resultinfo from gzip JSON into an AttackResult response when present. A
    /// null resultinfo leaves the result null before ResultCoroutine runs.
    /// </summary>
    [PunRPC]
    public void ResultPanelClientSide(bool win, int star, float rate, string mvpID, byte[] resultinfo)
    {
        battleSceneStart = false;
        resultPanelClientSideRecv = true;
        string json = string.Empty;
        Time.timeScale = 1.0f;
        RPCManager.instance.enableOutgoingRPC = false;

        GameServer.Protocol.AttackResult.Response result = null;
        if (resultinfo != null) {
            json = GZipManager.DecompressString(resultinfo);
            result = JsonUtility.FromJson<GameServer.Protocol.AttackResult.Response>(json);
        }

        StartCoroutine(ResultCoroutine(win, result, star, rate, mvpID));
    }

    /// <summary>
    /// Raid counterpart. It decompresses a RaidAttackResult response the same way, then runs
    /// RaidResultCoroutine.
    /// </summary>
    [PunRPC]
    public void RaidResultPanelClientSide(bool win, byte[] resultinfo)
    {
        battleSceneStart = false;
        resultPanelClientSideRecv = true;
        string json = string.Empty;
        Time.timeScale = 1.0f;
        RPCManager.instance.enableOutgoingRPC = false;

        GameServer.Protocol.RaidAttackResult.Response result = null;
        if (resultinfo != null) {
            json = GZipManager.DecompressString(resultinfo);
            result = JsonUtility.FromJson<GameServer.Protocol.RaidAttackResult.Response>(json);
        }

        StartCoroutine(RaidResultCoroutine(win, result));
    }

    [PunRPC]
    public void CheckResult(int numAllUnits, int numDestroyedUnits, int numAllMonsters, int numKilledMonsters, int numKillClientSideCall)
    {
    }

    #endregion

}
