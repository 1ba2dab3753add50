/*
 * Runs the end-of-battle result screen. Show (single or multi) or RaidShow turns the server
 * response into a list of per-player entries, moves the chosen player's character in front of a
 * dedicated result camera and fills labels for level, guild, rewards and dropped materials. The
 * material reveal is a chain of coroutines held back by materialEffectStartFlag, which only
 * SetMaterialEffectStartFlag or MaterialEffectStart opens; a tap during the reveal stops the chain
 * and replays the end state at once. The arrow buttons cycle through the entries and refill the
 * screen without effects. The OK button's controller runs EndResultCoroutine or
 * RaidEndResultCoroutine, which may play material fly-out tweens, waits for waitTweenCount to
 * reach zero through SubWaitCount, then calls ResultEnd once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using TALDAREN;

using static GameServer.Protocol.COMMON.BATTLE.RESULT;

/// <summary>
/// Scene singleton for the result screen; Init must run before the screen is filled because it
/// wires the OK and arrow buttons that the later coroutines depend on.
/// </summary>
public class ResultUIContainer : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the first instance; any later instance destroys its own GameObject.
    /// </summary>
    public static ResultUIContainer instance;

    /// <summary>
    /// Root of the result UI; its activeSelf is the guard in Show and RaidShow, so a second call
    /// while it is active only re-runs Init.
    /// </summary>
    public GameObject resultUI;
    public GameObject resultContainer;
    /// <summary>
    /// Instantiated under each obtained material sprite while effects play;
    /// TierChangeResourceAnimation activates as many of its children as the material's tier.
    /// </summary>
    public GameObject tierEffectPrefab;
    /// <summary>
    /// Optional effect attached once to each character the first time BeginResultCamera sets it up;
    /// null skips it.
    /// </summary>
    public GameObject auraEffectPrefab;
    /// <summary>
    /// Raid-only victory banner, activated by RaidVictoryLogo and SetRaidWin.
    /// </summary>
    public GameObject victoryEffectContainer;

    /// <summary>
    /// Seconds between moving a character off-camera and the Invoke that puts it back at playerPos.
    /// </summary>
    private const float PlayerFrameInTime = 1.0f;

    /// <summary>
    /// Write-only; forwards the star count to rankCounter.
    /// </summary>
    public int rank
    {
        set
        {
            rankCounter.rank = value;
        }
    }

    /// <summary>
    /// Write-only; formats the percentage through a localized string, and Show caps the value at
    /// 100 before it gets here.
    /// </summary>
    public int rankComplete
    {
        set {
            rankCounter.complete = LocalizeManager.Get("BattleResult_001_003", value);
        }
    }

    [SerializeField]
    ResultRankCounter rankCounter;

    /// <summary>
    /// Picked through SetResultType; SetResultLogo maps PERFECT, WIN, VICTORY, CLEAR and LOSE to
    /// child sprites, while TIMEUP and NONE show no logo.
    /// </summary>
    public enum Result
    {
        PERFECT = 0,
        WIN,
        CLEAR,
        LOSE,
        TIMEUP,
        VICTORY,
        NONE,
    }

    /// <summary>
    /// Starts as PERFECT, the zero value, so that logo is shown if SetResultType is never called
    /// before the logo delay runs out.
    /// </summary>
    private Result resultType;

    /// <summary>
    /// Hidden in Start and shown only after the material phase ends; its ResultEndButton_Controller
    /// receives the end coroutine in Init.
    /// </summary>
    [SerializeField]
    private UIButton okButton;
    /// <summary>
    /// Found in Init under the triangle sprites and possibly null; ResultEnd disables them so no
    /// switch happens after the screen ends.
    /// </summary>
    private UIButton leftButton;
    private UIButton rightButton;

    private BrisanixLevelUpDialog levelUpDialog;

    /// <summary>
    /// Cached WaitForSeconds objects reused across yields: 0.2 s between materials, 0.15 s after
    /// each gained pouch.
    /// </summary>
    private WaitForSeconds TierEffectTime = new WaitForSeconds(0.2f);
    private WaitForSeconds pouchEffectAfterTime = new WaitForSeconds(0.15f);

    /// <summary>
    /// 0.1 s stagger between fly-out slots; the sound delay stays a float because PlaySE builds its
    /// own WaitForSeconds from it.
    /// </summary>
    private WaitForSeconds afterEffectTime = new WaitForSeconds(0.1f);
    private float afterEffectTimeSE = 0.2f;

    /// <summary>
    /// In multi play the local user's entry is added first, so index 0 and the first view are the
    /// local player when found; single play holds just that one entry.
    /// </summary>
    private List<CoopResultElement> coopResults = new List<CoopResultElement>();

    /// <summary>
    /// Gate that MaterialEffectCoroutine (when playing effects), ChangeResourceAnimation,
    /// RaidMaterialAfterCoroutine and RaidVictoryLogo spin on each frame; only
    /// SetMaterialEffectStartFlag changes it.
    /// </summary>
    private bool materialEffectStartFlag = false;

    /// <summary>
    /// Player count passed to GetCoopMaterialMax to decide how many normal slots InitShowMaterial
    /// opens.
    /// </summary>
    private int resultPlayerNum;

    public Camera resultCamera;
    private bool isWin;
    /// <summary>
    /// Shared by the coop and raid arrow handlers; it indexes coopResults or raidResults, depending
    /// on the mode.
    /// </summary>
    private int currentPlayerViewIndex = 0;

    /// <summary>
    /// One container per drop category. The sprite lists are filled once by SetupSprite;
    /// materialList is cleared and refilled each time another player is shown.
    /// </summary>
    private ResultMaterialContainerInfo normalMaterialContainer = new ResultMaterialContainerInfo();
    private ResultMaterialContainerInfo bossMaterialContainer = new ResultMaterialContainerInfo();
    private ResultMaterialContainerInfo mvpMaterialContainer = new ResultMaterialContainerInfo();
    private ResultMaterialContainerInfo specialMaterialContainer = new ResultMaterialContainerInfo();

    /// <summary>
    /// Pairs one server result row with the character it belongs to; isInitilized records that
    /// BeginResultCamera has already done its one-time setup on that character.
    /// </summary>
    public class CoopResultElement
    {
        public GameServer.Protocol.COMMON.BATTLE.RESULT.ELEMENTS result;
        public PlayerCtrl playerCtrl;
        public bool isInitilized;
        public bool isLeader;
        public CoopResultElement() { }
        public CoopResultElement(GameServer.Protocol.COMMON.BATTLE.RESULT.ELEMENTS _result, PlayerCtrl _playerCtrl, bool _isLeader)
        {
            result = _result;
            playerCtrl = _playerCtrl;
            isInitilized = false;
            isLeader = _isLeader;
        }
    };

    /// <summary>
    /// Raid counterpart of CoopResultElement, holding a raid result row instead.
    /// </summary>
    public class RaidCoopResultElement
    {
        public GameServer.Protocol.RaidAttackResult.UserResultResponse result;
        public PlayerCtrl playerCtrl;
        public bool isInitilized;
        public bool isLeader;
        public RaidCoopResultElement() { }
        public RaidCoopResultElement(GameServer.Protocol.RaidAttackResult.UserResultResponse _result, PlayerCtrl _playerCtrl, bool _isLeader)
        {
            result = _result;
            playerCtrl = _playerCtrl;
            isInitilized = false;
            isLeader = _isLeader;
        }
    };

    /// <summary>
    /// battleStartPouchNum is what the pouch label shows and counts down in UpdatePouchNum;
    /// skipPouchNum is the final count after gained pouches are removed. With pouch_num 5 and two
    /// gained special materials, the label starts at 5, the two pouch effects take it to 4 and 3,
    /// and skipPouchNum is 3.
    /// </summary>
    private uint battleStartPouchNum;
    private uint skipPouchNum;
    private UILabel pouchLabel;
    /// <summary>
    /// Every UITweener on the pouch label, restarted from the beginning each time a pouch is
    /// counted.
    /// </summary>
    private UITweener[] pouchTweener;

    /// <summary>
    /// Kept so MaterialEffectCtrlCoroutine can stop the running reveal on a tap; the skip window is
    /// open from the start of the material phase until MaterialEffectCoroutine finishes.
    /// </summary>
    private IEnumerator materialEffectCoroutine = null;
    private IEnumerator tierMaterialEffectCoroutine = null;
    private bool isMaterialEffectSkipEnabled = false;

    /// <summary>
    /// Rotation carried from one displayed character to the next through playerView, and
    /// overwritten once with the first character's camera-facing rotation.
    /// </summary>
    private Quaternion playerRotate = Quaternion.identity;
    /// <summary>
    /// Ends as the color of the last base sprite SetupSprite scanned; InitShowMaterial restores
    /// empty slots to it after MaterialEffect has turned base sprites white.
    /// </summary>
    private Color backUpNullMaterial = new Color();

    /// <summary>
    /// Makes ResultEnd run its body only once; Awake clears it.
    /// </summary>
    private bool isEnd = false;

    // 掘り出し物用
    private bool isMultiPlayer;
    /// <summary>
    /// isMultiResult means the response held more than one user, which gives the MVP slot one place
    /// instead of none; isMultiPlayer controls whether the switch arrows appear.
    /// </summary>
    private bool isMultiResult;

    /// <summary>
    /// The drop area for the current mode, one of the "Challenge", "Coop" or "RaidBoss" children;
    /// set before the Init*Info methods search under it.
    /// </summary>
    private Transform materialContainer;

    /// <summary>
    /// Keeps the level-up dialog to one showing per screen, even when the local player is viewed
    /// again through the arrows.
    /// </summary>
    private bool isShowLevelUpDialog = false;

	/// <summary>
	/// Raised by SetTweenPosAndPlay by one per slot (not per tween) and lowered through
	/// SubWaitCount; EndResultCoroutine waits until it is zero.
	/// </summary>
	[System.NonSerialized]
	public int waitTweenCount = 0;

	CoopResultElement currentViewPlayer = null;

	/// <summary>
	/// World position of the camera's "CharacterPos" child; the frame-out position is 1000 units
	/// above it, so characters wait out of view.
	/// </summary>
	Vector3 playerPos;
	Vector3 playerPosFrameOut;

    /// <summary>
    /// Rotation helper shared with the manipulate-area button that Start installs, so dragging
    /// turns whichever character is displayed.
    /// </summary>
    ResultPlayerView playerView;
    /// <summary>
    /// The look-at-camera turn is done only for the first character set up; later characters take
    /// the stored playerRotate.
    /// </summary>
    private bool isInitilizedRotate = false;
    /// <summary>
    /// tier stays 0 when the item has no forging-material entry, which activates no tier children
    /// and plays no tier sound.
    /// </summary>
    public class ResultMaterialInfo
    {
        public GameServer.Protocol.BattleMaterial material;
        public string spriteName;
        public int tier;
    };
    /// <summary>
    /// MaterialEffect, InitShowMaterial and the fly-out getters index materialSprites, baseSprites,
    /// afterEffectTweenContainer and materialList with the same i, so slot i lines up only while
    /// every slot holds exactly one material sprite under its tween chain.
    /// </summary>
    public class ResultMaterialContainerInfo
    {
        public CommonDefine.MaterialCategoryType dropType;
        public Transform container;
        public Transform materialContainer;
        public List<ResultMaterialInfo> materialList = new List<ResultMaterialInfo>();
        public List<UISprite> materialSprites = new List<UISprite>();
        public List<UISprite> shadowSprites = new List<UISprite>();
        public List<UISprite> baseSprites = new List<UISprite>();
        public List<UISprite> dentSprites = new List<UISprite>();
        public List<TweenAfterEffect> afterEffectTweenContainer = new List<TweenAfterEffect>();
        public List<Transform> pouchList = new List<Transform>();
        public List<TweenAfterEffect> pouchAfterEffectTweenContainer = new List<TweenAfterEffect>();
    };
    /// <summary>
    /// x is a slot's first child and y is x's first child; their tweens are enabled together to
    /// move the slot along two axes.
    /// </summary>
    public class TweenAfterEffect
    {
        public Transform x;
        public Transform y;
    };

    #region レイド
    /// <summary>
    /// Copied from GameInfoBrisanix in Start and used by Init to choose the raid end coroutine and
    /// arrow handlers.
    /// </summary>
    [System.NonSerialized]
    public bool isRaid = false;
    /// <summary>
    /// Stored by ShowResultRaid before its null checks so SetRaidWin can look up the boss name
    /// later.
    /// </summary>
    GameServer.Protocol.RAID_BOSS_INFO raidBossInfo;
    private List<RaidCoopResultElement> raidResults = new List<RaidCoopResultElement>();
    RaidCoopResultElement raidCurrentViewPlayer = null;
    /// <summary>
    /// Set by both end coroutines; afterwards the arrow handlers return without switching.
    /// </summary>
    bool isEndCoroutine = false;

    bool isVictoryEffectComplate = false;

    /// <summary>
    /// Turns true at the end of SetRaidWin, once the victory tweens have been started.
    /// </summary>
    [System.NonSerialized]
    public bool raidVictoryLogoInitComplate = false;
    #endregion

    /// <summary>
    /// Keeps only the first instance; a duplicate destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        isEnd = false;
    }

    /// <summary>
    /// Reads the raid flag, hides OK and caches the pouch label, which must exist because its
    /// tweeners are read without a null check.
    /// </summary>
    void Start()
    {
        isRaid = GameInfoBrisanix.instance.isRaid;
        okButton.gameObject.SetActive(false);

        pouchLabel = Utility.FindComponentAll<UILabel>(gameObject, "PouchesLabel");
        pouchTweener = pouchLabel.GetComponents<UITweener>();

        NGUIBridge.ChangeActive(gameObject, "CharacterSwitchContainer", false);
        
        // FindChild searches the camera's direct children only, so "CharacterPos" must sit right
        // under the camera object.
        playerPos = resultCamera.gameObject.transform.FindChild("CharacterPos").position;
        playerPosFrameOut = playerPos + new Vector3(0, 1000, 0);


        playerView = new ResultPlayerView();

        // Swaps the plain button on "CharacterManipulateButton" for a ManipulateAreaButton bound
        // to playerView; either lookup may fail and then nothing is bound.
        var mani_button = Utility.FindComponentAll<UIButton>(gameObject, "CharacterManipulateButton");
        if (mani_button != null)
        {
            var slide_button = mani_button.gameObject.ReplaceComponent<UIButton, CharacterViewHelper.ManipulateAreaButton>(mani_button);
            if (slide_button != null)
            {
                slide_button.Setup(playerView);
            }
        }
    }

    /// <summary>
    /// Runs on every Show and RaidShow. The end coroutine object is only created here; its body
    /// runs when the button controller starts it.
    /// </summary>
    void Init()
    {
        ResultEndButton_Controller eb = okButton.GetComponent<ResultEndButton_Controller>();
        // ボタンアクション
        if (isRaid)
            eb.effectCoroutine = RaidEndResultCoroutine();
        else
            eb.effectCoroutine = EndResultCoroutine();
        // Also handed over as a plain callback so the controller can end the screen directly.
        eb.endResult = ResultEnd;

        // The triangle containers are used without a null check, so they must exist; only the
        // buttons inside them may be missing.
        Transform leftButtonTrans = Utility.FindComponentAll<Transform>(gameObject, "Triangle_L_Sprite");
        leftButton = leftButtonTrans.GetComponentInChildren<UIButton>();
        if (leftButton != null)
        {
            // EventDelegate.Set replaces the onClick list instead of adding to it, so repeated
            // Init calls do not stack handlers.
            if (isRaid == false)
                EventDelegate.Set(leftButton.onClick, PrevPlayerViewEvent);
            else
                EventDelegate.Set(leftButton.onClick, RaidPrevPlayerViewEvent);
        }

        Transform rightButtonTrans = Utility.FindComponentAll<Transform>(gameObject, "Triangle_R_Sprite");
        rightButton = rightButtonTrans.GetComponentInChildren<UIButton>();
        if (rightButton != null)
        {
            if (isRaid == false)
                EventDelegate.Set(rightButton.onClick, NextPlayerViewEvent);
            else
                EventDelegate.Set(rightButton.onClick, RaidNextPlayerViewEvent);
        }
    }

    void Update()
    {

    }

    // Single
    public void Show(int star, float rate, string mvpID, GameServer.Protocol.AttackResult.Response results, bool isWin)
    {
		// Called before the guard so the buttons are wired even on repeated calls; everything else
		// runs only while resultUI is still inactive.
		Init ();

        if (!resultUI.activeSelf)
        {
            //サーバ通信終わったら表示
            resultUI.SetActive(true);
            
            // Used only to read causeOfDeath in the single-player branch.
            PlayerCtrl myPlayerCtrl = BattleSceneCtrl.instance.myPlayer.GetComponent<PlayerCtrl>();
            
            this.isWin = isWin;

            if (!GameInfoBrisanix.instance.matchingInfo.is_multi)
            {
                if (results != null)
                {
                    // Single play always uses the first result row and one player for slot sizing.
                    resultPlayerNum = 1;
                    ShowResultSingle(mvpID, results.user_results[0]);
                }
                else BattleSceneCtrl.instance.EndGameClientSide();


                // A self-inflicted death shows rank 0, 0 % and the retired state; otherwise the
                // score is floored to a percentage and capped, e.g. rate 0.756 gives 75 and 1.2
                // gives 120, which becomes 100.
                if (myPlayerCtrl.causeOfDeath != PlayerCtrl.CauseOfDeath.Self)
                {
                    rank = star;
                    int rateTemp = Mathf.FloorToInt(rate * 100);
                    if (rateTemp > 100) rateTemp = 100;
                    rankComplete = rateTemp;
                }
                else
                {
                    rank = 0;
                    rankComplete = 0;
                    rankCounter.Retired();
                }
            }
            // Multi
            else if (GameInfoBrisanix.instance.matchingInfo.is_multi)
            {
                // A replay sizes slots by the number of result rows; a live battle uses the player
                // count at battle start, which may differ from the rows that came back.
                if (results != null)
                {
                    // 計算用のprotocolは参加人数を送って来るので1人ずつ計算するようにします
                    if (GameInfoBrisanix.instance.IsReplay())
                    {
                        resultPlayerNum = results.user_results.Length;
                    }
                    else
                    {
                        resultPlayerNum = GameInfoBrisanix.instance.numberOfPlayerInStart;
                    }

                    ShowResultMulti(mvpID, results.user_results);
                }
                else
                {
                    BattleSceneCtrl.instance.EndGameClientSide();
                }

                // Multi play shows star and percentage whatever the cause of death, and still does
                // so when results is null and the game has already been ended client side.
                rank = star;
                int rateTemp = Mathf.FloorToInt(rate * 100);
                if (rateTemp > 100) rateTemp = 100;
                rankComplete = rateTemp;
            }

            // Puts replay playback back to 1x speed while the result screen runs.
            if (GameInfoBrisanix.instance.IsReplay() && ReplayLogReader.instance != null)
            {
                ReplayLogReader.instance.speedState = ReplayLogReader.ReplaySpeedState.x1;
                ReplayLogReader.instance.playSpeed = 1.0f;
            }
        }
    }


    // Raid
    public void RaidShow(GameServer.Protocol.RaidAttackResult.Response results, bool _isWin )
    {
		// Same flow as Show for raids; results is read without a null check, so it must not be
		// null here.
		Init ();

        if (!resultUI.activeSelf)
        {
            //サーバ通信終わったら表示
            resultUI.SetActive(true);

            isWin = _isWin;
            
            if (GameInfoBrisanix.instance.IsReplay())
            {
                resultPlayerNum = results.user_results.Length;
            }
            else
            {
                resultPlayerNum = GameInfoBrisanix.instance.numberOfPlayerInStart;
            }

            // Sets isWin first because ShowResultRaid chooses the fanfare or the plain result BGM
            // from it.
            ShowResultRaid(results);
            if (GameInfoBrisanix.instance.IsReplay() && ReplayLogReader.instance != null)
            {
                ReplayLogReader.instance.speedState = ReplayLogReader.ReplaySpeedState.x1;
                ReplayLogReader.instance.playSpeed = 1.0f;
            }
        }
    }

    private void ShowResultSingle(string mvpID, ELEMENTS userResult)
    {
        // The single entry always uses the local player's PlayerCtrl, whatever user_id the row
        // carries.
        CoopResultElement tempCoopResult = new CoopResultElement(userResult, BattleSceneCtrl.instance.myPlayerCtrl, GameInfoBrisanix.instance.IsLeader(userResult.user_id));
        coopResults.Add(tempCoopResult);

        resultContainer.SetActive(true);
        // The character is placed before the drop area is chosen, so the camera is live while the
        // materials are set up.
        BeginResultCamera(coopResults[0],isWin);

        Transform tempTransform = Utility.FindComponentAll<Transform>(resultContainer, "DropMaterialContainer");
        // materialContainer must be set before InitChallengeInfo, which searches beneath it.
        materialContainer = Utility.FindComponentAll<Transform>(tempTransform.gameObject, "Challenge");
        NGUIBridge.ChangeActive(tempTransform.gameObject, "RaidBoss", false);
        NGUIBridge.ChangeActive(tempTransform.gameObject, "Coop", false);
        NGUIBridge.ChangeActive(tempTransform.gameObject, "Challenge", true);

        InitChallengeInfo();

        // The logo coroutine runs alongside the material phase started below.
        StartCoroutine(PlayResultEffectCoro());

        SetRank();

        // Plays effects, not coop, no arrows and no MVP slot, so only the boss container is
        // filled.
        StartCoroutine(SetResultIndex(coopResults[0], true, false, false, false));
    }

    private void ShowResultMulti(string mvpID, ELEMENTS[] userResults)
    {
        // Returns with nothing shown when the player list or the results are missing.
        var allPlayers = BattleSceneCtrl.instance.GetPlayerList();
        if (allPlayers == null) return;
        if (userResults == null) return;

        CoopResultElement tempCoopResult = new CoopResultElement();
        for (int i = 0; i < userResults.Length; ++i)
        {
            // First pass: puts the local user's entry first so the screen opens on that player.
            if (userResults[i].user_id == UserSetting.userID)
            {
                PlayerCtrl playerCtrl = BattleSceneCtrl.instance.GetPlayerFromUserID(userResults[i].user_id);
                // When the local character is missing the pass stops and no local entry is added,
                // so index 0 becomes another player.
                if (playerCtrl == null) break;
                tempCoopResult.result = userResults[i];
                tempCoopResult.playerCtrl = playerCtrl;
                tempCoopResult.isLeader = GameInfoBrisanix.instance.IsLeader(userResults[i].user_id);
                coopResults.Add(tempCoopResult);
            }
        }
        
        // Second pass: adds every other user whose id matches a character's ownerUserId, in
        // response order; users with no character in the scene get no entry.
        for (int i = 0; i < userResults.Length; ++i)
        {
            for (int j = 0; j < allPlayers.Count; ++j)
            {
                if (userResults[i].user_id != UserSetting.userID && userResults[i].user_id == allPlayers[j].ownerUserId)
                {
                    CoopResultElement tempCoopPlayerResult =
                        new CoopResultElement(userResults[i], allPlayers[j],GameInfoBrisanix.instance.IsLeader(userResults[i].user_id));
                    coopResults.Add(tempCoopPlayerResult);
                }
            }
        }
        
        resultContainer.SetActive(true);
        BeginResultCamera(coopResults[0], isWin);

        Transform tempTransform = Utility.FindComponentAll<Transform>(resultContainer, "DropMaterialContainer");
        materialContainer = Utility.FindComponentAll<Transform>(tempTransform.gameObject, "Coop");
        NGUIBridge.ChangeActive(tempTransform.gameObject, "Coop", true);
        NGUIBridge.ChangeActive(tempTransform.gameObject, "Challenge", false);
        NGUIBridge.ChangeActive(tempTransform.gameObject, "RaidBoss", false);

        InitCoopInfo();

        StartCoroutine(PlayResultEffectCoro());

        SetRank();

        // isMultiPlayer counts entries that found a character, isMultiResult counts response rows;
        // with three rows but one character found, the arrows stay hidden while the MVP slot still
        // opens.
        StartCoroutine(SetResultIndex(coopResults[0], true, true, (coopResults.Count > 1),(userResults.Length > 1)));
    }
    
    #region Raid

    /// <summary>
    /// Builds raidResults with the same two passes as ShowResultMulti, then lays out the raid boss
    /// panel in place of materials.
    /// </summary>
    private void ShowResultRaid(GameServer.Protocol.RaidAttackResult.Response result )
    {
        var allPlayers = BattleSceneCtrl.instance.GetPlayerList();
        var userResults = result.user_results;
        raidBossInfo = result.raid_boss;
        if (allPlayers == null) return;
        if (userResults == null) return;

        RaidCoopResultElement tempCoopResult = new RaidCoopResultElement();
        for (int i = 0; i < userResults.Length; ++i)
        {
            if (userResults[i].user_id == UserSetting.userID)
            {
                PlayerCtrl playerCtrl = BattleSceneCtrl.instance.GetPlayerFromUserID(userResults[i].user_id);
                if (playerCtrl == null) break;
                tempCoopResult.result = userResults[i];
                tempCoopResult.playerCtrl = playerCtrl;
                tempCoopResult.isLeader = GameInfoBrisanix.instance.IsLeader(userResults[i].user_id);
                raidResults.Add(tempCoopResult);
            }
        }

        for (int i = 0; i < userResults.Length; ++i)
        {
            for (int j = 0; j < allPlayers.Count; ++j)
            {
                if (userResults[i].user_id != UserSetting.userID && userResults[i].user_id == allPlayers[j].ownerUserId)
                {
                    RaidCoopResultElement tempCoopPlayerResult =
                        new RaidCoopResultElement(userResults[i], allPlayers[j], GameInfoBrisanix.instance.IsLeader(userResults[i].user_id));
                    raidResults.Add(tempCoopPlayerResult);
                }
            }
        }
        resultContainer.SetActive(true);
        RaidBeginResultCamera(raidResults[0], isWin);

        // Raids hide the normal reward block, the level-up label, the rank label and the rank
        // counter, and show the contribution points instead.
        NGUIBridge.ChangeActive(resultContainer, "Normal", false);
        NGUIBridge.ChangeActive(resultContainer, "ResultLvUpLabel", false);
        NGUIBridge.ChangeActive(resultUI, "ResultRankLabel", false);
        // レイドではバトルバリューを表示しない
        rankCounter.gameObject.SetActive(false);
        Transform tempTransform = Utility.FindComponentAll<Transform>(resultContainer, "DropMaterialContainer");
        materialContainer = Utility.FindComponentAll<Transform>(tempTransform.gameObject, "RaidBoss");
        NGUIBridge.ChangeActive(tempTransform.gameObject, "Coop", false);
        NGUIBridge.ChangeActive(tempTransform.gameObject, "Challenge", false);
        NGUIBridge.ChangeActive(tempTransform.gameObject, "RaidBoss", true);
        NGUIBridge.ChangeActive(resultContainer, "RaidContributionPt", true);

        // Master rows are looked up by boss id and then by that row's skin id.
        RaidMaster raidMaster = Worker.WorkerMasterData.instance.raidMaster[result.raid_boss.mst_raid_boss_id];
        RaidBossSkinMaster raidBossSkinMaster = Worker.WorkerMasterData.instance.raidSkinMaster[raidMaster.skin_id];

        UISlider hpValue = materialContainer.GetComponentInChildren<UISlider>();
        UILabel raidLvLabel = Utility.FindComponentAll<UILabel>(materialContainer.gameObject, "RaidBossLvLabel");
        UILabel raidBossDestroyRateLabel = Utility.FindComponentAll<UILabel>(materialContainer.gameObject, "DestroyRateLabel");
        UISprite raidBossIcon = Utility.FindComponentAll<UISprite>(materialContainer.gameObject, "RaidBossIconSprite");
        UISprite raidBossElementSprite = Utility.FindComponentAll<UISprite>(materialContainer.gameObject, "RaidBossElementSprite");

        // The casts make this a float division: hp 2500 of max 10000 gives a slider value of 0.25.
        hpValue.value = (float)result.raid_boss.hp / (float)result.raid_boss.max_hp;
        raidLvLabel.text = LocalizeManager.Get("Raid_020_002", raidMaster.lv);
        raidBossDestroyRateLabel.text = LocalizeManager.Get("Raid_020_003", new ArrayList { result.raid_boss.hp, result.raid_boss.max_hp });
        BattleMenuUtility.SetRaidBossSmallIcon(raidBossIcon, raidBossSkinMaster);
        raidBossElementSprite.spriteName = CommonDefine.EquipAttrSpriteNames[raidMaster.attr];

        StartCoroutine(PlayResultEffectCoro());

        // A win hands the music to RaidVictoryLogo, which waits for the start gate; a loss
        // switches to the result BGM right away.
        if (isWin)
            StartCoroutine(RaidVictoryLogo());
        else
        {
            BrisanixSoundManager.bgm.Stop();
            BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG14_RaidResult);
        }
        // Shows the first entry; RaidSetResultIndex receives whether that entry is the local user
        // as its playEffect argument.
        StartCoroutine(RaidSetResultIndex(raidResults[0], CheckMine(raidResults[0].result.user_id), (raidResults.Count > 1), (userResults.Length > 1)));
    }
    #endregion

    /// <summary>
    /// Fills the screen for one entry, then runs the material phase. It runs first with playEffect
    /// true and again with false on every arrow press: labels, then material lists and slot reset,
    /// then pouch count, then the stored reveal coroutine, then MaterialAfterCoroutine.
    /// </summary>
    private IEnumerator SetResultIndex(CoopResultElement userElement,
                                       bool playEffect,
                                       bool isCoopPlay,
                                       bool _isMultiPlayer,
                                       bool _isMultiResult)
    {
        var userInfo = userElement.result;
        currentViewPlayer = userElement;
        isMultiPlayer = _isMultiPlayer;
        isMultiResult = _isMultiResult;

        // ユーザー共通情報
        // Icon
        BattleMenuUtility.ChangeFaceIcon(resultContainer, "ItemFaceSprite", "ItemHairSprite", userInfo.figure);
        
        NGUIBridge.ChangeLabel(resultContainer, "ResultLvLabel", LocalizeManager.Get("BattleResult_001_008", userInfo.lv));
        if (userInfo.level_up)
        {
            NGUIBridge.ChangeActive(resultContainer, "ResultLvUpLabel", true);
        }
        else
        {
            NGUIBridge.ChangeActive(resultContainer, "ResultLvUpLabel", false);
        }
        // The leader icon appears only in coop play.
        if (userElement.isLeader && isCoopPlay)
        {
            NGUIBridge.ChangeActive(resultContainer, "Sprite - icon_Leader", true);
        }
        else
        {
            NGUIBridge.ChangeActive(resultContainer, "Sprite - icon_Leader", false);
        }
        NGUIBridge.ChangeLabel(resultContainer, "ResultNameLabel", LocalizeManager.Get("BattleResult_001_004", userInfo.name));

        // ギルド情報
        if (userInfo.guild != null && string.IsNullOrEmpty(userInfo.guild.name) == false)
        {
            NGUIBridge.ChangeActive(resultContainer, "Sprite - icon_guild", true);

            // Add 2014/07/16 guild symbol
            BattleMenuUtility.SetGuildIcon(resultContainer, "Sprite - icon_guild", userInfo.guild.symbol_id);

            NGUIBridge.ChangeLabel(resultContainer, "ResultGuildLabel", LocalizeManager.Get("BattleResult_001_005", userInfo.guild.name));
        }
        else
        {
            NGUIBridge.ChangeActive(resultContainer, "Sprite - icon_guild", false);
        }

        // 情報

        Transform honorTransform = Utility.FindComponentAll<Transform>(resultContainer, "Sprite - icon_honor");
        if (honorTransform != null)
        {
            NGUIBridge.ChangeLabel(honorTransform.gameObject, "counter", LocalizeManager.Get("BattleResult_001_010", userInfo.gets.honor_point));
        }
        Transform goldTransform = Utility.FindComponentAll<Transform>(resultContainer, "Sprite - icon_gold");
        if (goldTransform != null)
        {
            NGUIBridge.ChangeLabel(goldTransform.gameObject, "counter", LocalizeManager.Get("BattleResult_001_011", userInfo.gets.gold));
            // The gold and mana light animations wait for the material start gate before they
            // play.
            if (userInfo.gets.gold > 0)
            {
                StartCoroutine(ChangeResourceAnimation(goldTransform.gameObject, "LightSprite"));
            }
        }
        Transform manaTransform = Utility.FindComponentAll<Transform>(resultContainer, "Sprite - icon_mana");
        if (manaTransform != null)
        {
            NGUIBridge.ChangeLabel(manaTransform.gameObject, "counter", LocalizeManager.Get("BattleResult_001_012", userInfo.gets.mana));
            if (userInfo.gets.mana > 0)
            {
                StartCoroutine(ChangeResourceAnimation(manaTransform.gameObject, "LightSprite"));
            }
        }

        Transform expTransform = Utility.FindComponentAll<Transform>(resultContainer, "Sprite - icon_EXP");
        NGUIBridge.ChangeLabel(expTransform.gameObject, "ResultExpLabel", LocalizeManager.Get("BattleResult_001_022"));
        NGUIBridge.ChangeLabel(expTransform.gameObject, "counter", LocalizeManager.Get("BattleResult_001_006", userInfo.gets.exp));
        // The boost message shows only for a ratio above 1, e.g. 1.5.
        NGUIBridge.ChangeActive(expTransform.gameObject, "ExpBoostMsg", userInfo.gets.exp_ratio > 1f);

        // MVP
        if (userInfo.is_mvp)
        {
            NGUIBridge.ChangeActive(resultContainer, "DropMaterialBaseSpriteLabelMVP", false);
            NGUIBridge.ChangeActive(resultContainer, "MVPLabel", true);
        }
        else
        {
            NGUIBridge.ChangeActive(resultContainer, "DropMaterialBaseSpriteLabelMVP", true);
            NGUIBridge.ChangeActive(resultContainer, "MVPLabel", false);
        }

        if (isWin)
        {
            NGUIBridge.ChangeActive(materialContainer.gameObject, "DropMaterialBaseSpriteLabelBoss", false);
            NGUIBridge.ChangeActive(materialContainer.gameObject, "BossLabel", true);
        }
        else
        {
            NGUIBridge.ChangeActive(materialContainer.gameObject, "DropMaterialBaseSpriteLabelBoss", true);
            NGUIBridge.ChangeActive(materialContainer.gameObject, "BossLabel", false);
        }

        // アイテム入手情報
        BattleMenuUtility.SetLeagueIcon(resultContainer, "Sprite - icon_league", userInfo.league_id);

        // Coop refreshes all four containers. Challenge fills only the boss list and hides the
        // boss container once the stage has been cleared.
        if (isCoopPlay)
        {
            InitCoopMaterialListEachPlayer(userInfo.gets.materials);
            InitShowMaterial(normalMaterialContainer, isCoopPlay);
            InitShowMaterial(bossMaterialContainer, isCoopPlay);
            InitShowMaterial(mvpMaterialContainer, isCoopPlay);
            InitShowMaterial(specialMaterialContainer, isCoopPlay);
        }
        else
        {
            InitChallengeMaterialList(userInfo.gets.materials);
            if (GameInfoBrisanix.instance.challengeStageCleared == false)
            {
                InitShowMaterial(bossMaterialContainer, false);
            }
            else
            {
                bossMaterialContainer.container.gameObject.SetActive(false);
            }
        }

        if( isCoopPlay )
        {
            // ポーチ処理
            bool pouchVisible = (CheckMine(userElement.result.user_id) && (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.CHALLANGE));

			// On the effect pass the label starts at the full pouch_num and counts down as pouches
			// are revealed, while skipPouchNum already holds the final value, never going below
			// zero.
			if(playEffect)
			{
				battleStartPouchNum = userInfo.pouch_num;
				skipPouchNum = battleStartPouchNum;

				// ポーチ取得できている数分を表示数から減らす
				for (int i = 0; i < specialMaterialContainer.materialList.Count; ++i)
				{
					if (specialMaterialContainer.materialList[i].material.is_get)
					{
						if (skipPouchNum > 0)
						{
							skipPouchNum--;
						}
					}
				}
			}
			else
			{
				// Without effects the label goes straight to the final count: pouch_num minus the
				// number of gained special materials.
				battleStartPouchNum = userInfo.pouch_num;
				// ポーチ取得できている数分を表示数から減らす
				for (int i = 0; i < specialMaterialContainer.materialList.Count; ++i)
				{
					if (specialMaterialContainer.materialList[i].material.is_get)
					{
						battleStartPouchNum--;
					}
				}
			}
			
			
			                                 
            NGUIBridge.ChangeActive(resultContainer, "PouchContainer", pouchVisible);
            NGUIBridge.ChangeLabel(resultContainer, "PouchesLabel", LocalizeManager.Get("BattleResult_001_026", battleStartPouchNum));
        }

        // Stored so a tap can stop it; the skip window opens right before the reveal starts.
        materialEffectCoroutine = MaterialEffectCoroutine(playEffect);
        isMaterialEffectSkipEnabled = true;
        yield return StartCoroutine(materialEffectCoroutine);

        // skipPouchNum is only computed on the effect pass, so this step writes that first value
        // on every later pass too.
        yield return StartCoroutine(MaterialAfterCoroutine());
    }

    #region Raid
    
    /// <summary>
    /// Raid version: fills the labels and the contribution and damage values, with no material
    /// lists or reveal, then waits for the start gate.
    /// </summary>
    private IEnumerator RaidSetResultIndex(RaidCoopResultElement userElement,
                                           bool playEffect,
                                           bool _isMultiPlayer,
                                           bool _isMultiResult)
    {
        var userInfo = userElement.result;
        raidCurrentViewPlayer = userElement;
        isMultiPlayer = _isMultiPlayer;
        isMultiResult = _isMultiResult;

        BattleMenuUtility.ChangeFaceIcon(resultContainer, "ItemFaceSprite", "ItemHairSprite", userInfo.figure); // Add 2014/09/25 figure

        NGUIBridge.ChangeLabel(resultContainer, "ResultLvLabel", LocalizeManager.Get("BattleResult_001_008", userInfo.lv));
        // Unlike SetResultIndex, the leader icon here depends only on the entry's leader flag.
        NGUIBridge.ChangeActive(resultContainer, "Sprite - icon_Leader", userElement.isLeader);
        NGUIBridge.ChangeLabel(resultContainer, "ResultNameLabel", LocalizeManager.Get("BattleResult_001_004", userInfo.name));
        if (userInfo.guild != null && string.IsNullOrEmpty(userInfo.guild.name) == false)
        {
            NGUIBridge.ChangeActive(resultContainer, "Sprite - icon_guild", true);

            // Add 2014/07/16 guild symbol
            BattleMenuUtility.SetGuildIcon(resultContainer, "Sprite - icon_guild", userInfo.guild.symbol_id);

            NGUIBridge.ChangeLabel(resultContainer, "ResultGuildLabel", LocalizeManager.Get("BattleResult_001_005", userInfo.guild.name));
        }
        else
        {
            NGUIBridge.ChangeActive(resultContainer, "Sprite - icon_guild", false);
        }

        BattleMenuUtility.SetLeagueIcon(resultContainer, "Sprite - icon_league", userInfo.league_id);

        UILabel pointLabel = Utility.FindComponentAll<UILabel>(resultContainer, "ContributionPtValueLabel");
        pointLabel.text = LocalizeManager.Get("Raid_022_003", userElement.result.rank_point);

        // 与えたダメージの表示
        UILabel raidBossDamageLabel = Utility.FindComponentAll<UILabel>(materialContainer.gameObject, "DamageLabel");
        // The sign is flipped for display: a stored -1200 is shown as 1200.
        string damageText = LocalizeManager.Get("Raid_020_004", Convert.ToInt32(userElement.result.damage * -1));
        raidBossDamageLabel.text = damageText;

        yield return StartCoroutine(RaidMaterialAfterCoroutine());
    }
    #endregion

    /// <summary>
    /// Runs after the reveal, from SetResultIndex or from the skip handler: the level-up dialog may
    /// hold it, then OK appears, the arrows follow isMultiPlayer, and "YOU" marks the local user.
    /// </summary>
    private IEnumerator MaterialAfterCoroutine()
    {
        yield return StartCoroutine(ShowLevelUpDialog(currentViewPlayer.result));
        okButton.gameObject.SetActive(true);

        NGUIBridge.ChangeActive(gameObject, "CharacterSwitchContainer", isMultiPlayer);
        if (isMultiPlayer && CheckMine(currentViewPlayer.result.user_id))
        {
            NGUIBridge.ChangeActive(gameObject, "YOU_Sprite", true);
        }
        else
        {
            NGUIBridge.ChangeActive(gameObject, "YOU_Sprite", false);
        }

        WritePouchNum(skipPouchNum);
    }

    #region Raid
    /// <summary>
    /// Waits for the start gate, since raids have no reveal to wait on, then shows OK, the arrows
    /// and the "YOU" marker.
    /// </summary>
    private IEnumerator RaidMaterialAfterCoroutine()
    {
        while (!materialEffectStartFlag)
        {
            yield return null;
        }
        okButton.gameObject.SetActive(true);

        NGUIBridge.ChangeActive(gameObject, "CharacterSwitchContainer", isMultiPlayer);
        if (isMultiPlayer && CheckMine(raidCurrentViewPlayer.result.user_id))
        {
            NGUIBridge.ChangeActive(gameObject, "YOU_Sprite", true);
        }
        else
        {
            NGUIBridge.ChangeActive(gameObject, "YOU_Sprite", false);
        }
    }
    #endregion

    /// <summary>
    /// Normal, boss and special share "DropMaterialBaseSprite01"; normal and boss sit under its
    /// upper row and special under its lower row, while MVP uses "DropMaterialBaseSprite02". The
    /// boss container gets no dents.
    /// </summary>
    private void InitCoopInfo()
    {
        normalMaterialContainer.container = Utility.FindComponentAll<Transform>(materialContainer.gameObject, "DropMaterialBaseSprite01");
        bossMaterialContainer.container = Utility.FindComponentAll<Transform>(materialContainer.gameObject, "DropMaterialBaseSprite01");
        mvpMaterialContainer.container = Utility.FindComponentAll<Transform>(materialContainer.gameObject, "DropMaterialBaseSprite02");
        specialMaterialContainer.container = Utility.FindComponentAll<Transform>(materialContainer.gameObject, "DropMaterialBaseSprite01");

        normalMaterialContainer.dropType = CommonDefine.MaterialCategoryType.NORMAL;
        bossMaterialContainer.dropType = CommonDefine.MaterialCategoryType.BOSS;
        mvpMaterialContainer.dropType = CommonDefine.MaterialCategoryType.MVP;
        specialMaterialContainer.dropType = CommonDefine.MaterialCategoryType.SPECIAL;

        Transform tempNormalMaterialContainer = Utility.FindComponentAll<Transform>(Utility.FindComponentAll<Transform>(materialContainer.gameObject, "DropMaterialBaseSprite01").gameObject, "MaterialContainerUpper");
        normalMaterialContainer.materialContainer = Utility.FindComponentAll<Transform>(tempNormalMaterialContainer.gameObject, "NormalMaterials");
        bossMaterialContainer.materialContainer = Utility.FindComponentAll<Transform>(tempNormalMaterialContainer.gameObject, "BossMaterial");
        mvpMaterialContainer.materialContainer = Utility.FindComponentAll<Transform>(mvpMaterialContainer.container.gameObject, "MaterialContainerUpper");
        specialMaterialContainer.materialContainer = Utility.FindComponentAll<Transform>(specialMaterialContainer.container.gameObject, "MaterialContainerLower");

        Transform tempDentContainer = Utility.FindComponentAll<Transform>(Utility.FindComponentAll<Transform>(materialContainer.gameObject, "DropMaterialBaseSprite01").gameObject, "DentContainer");
        Transform tempMvpDentContainer = Utility.FindComponentAll<Transform>(Utility.FindComponentAll<Transform>(materialContainer.gameObject, "DropMaterialBaseSprite02").gameObject, "DentContainer");

        // Dent sprites are gathered per row so InitShowMaterial can hide the dent under each
        // opened slot.
        GetDent(normalMaterialContainer.dentSprites, tempDentContainer.gameObject, "Upper");
        GetDent(specialMaterialContainer.dentSprites, tempDentContainer.gameObject, "Lower");
        GetDent(mvpMaterialContainer.dentSprites, tempMvpDentContainer.gameObject, "Upper");

        // SetupSprite and the pouch loop below append to the lists, so each run adds to what
        // earlier runs collected.
        SetupSprite(normalMaterialContainer);
        SetupSprite(bossMaterialContainer);
        SetupSprite(mvpMaterialContainer);
        SetupSprite(specialMaterialContainer);

        Transform pouchContainer = Utility.FindComponentAll<Transform>(materialContainer.gameObject, "PouchMovingContainer").FindChild("Lower");
        // Each pouch slot yields its X child, X's first child as Y, and Y's first child as the
        // pouch; pouchList index i pairs with special material i.
        for (int i = 0; i < pouchContainer.childCount; ++i)
        {
            Transform pouchSlot = pouchContainer.GetChild(i);
            TweenAfterEffect tweenAfterEffect = new TweenAfterEffect();

            Transform transformX = pouchSlot.transform.GetChild(0);
            Transform transformY = transformX.GetChild(0);
            tweenAfterEffect.x = transformX;
            tweenAfterEffect.y = transformY;

            specialMaterialContainer.pouchList.Add(transformY.GetChild(0));
            specialMaterialContainer.pouchAfterEffectTweenContainer.Add(tweenAfterEffect);
        }
    }
    /// <summary>
    /// Adds the UISprite of every direct child of the named node; a child without one adds a null
    /// entry.
    /// </summary>
    private void GetDent(List<UISprite> list, GameObject parent, string childName)
    {
        Transform dentContainer = Utility.FindComponentAll<Transform>(parent, childName);
        for (int i = 0; i < dentContainer.childCount; ++i)
        {
            list.Add(dentContainer.GetChild(i).GetComponent<UISprite>());
        }
    }

    /// <summary>
    /// Sorts the materials by drop_type into the four containers, keeping response order inside
    /// each, so slot i shows the i-th material of that type. Ids missing from the shop master and
    /// unknown drop types are left out.
    /// </summary>
    private void InitCoopMaterialListEachPlayer(GameServer.Protocol.BattleMaterial[] materials)
    {
        normalMaterialContainer.materialList.Clear();
        bossMaterialContainer.materialList.Clear();
        mvpMaterialContainer.materialList.Clear();
        specialMaterialContainer.materialList.Clear();

        if (materials != null)
        {
            foreach (var material in materials)
            {
                if (Worker.WorkerMasterData.instance.shopItemMaster.ContainsKey((int)material.id))
                {
                    ResultMaterialInfo resultMaterialInfo = new ResultMaterialInfo();

                    ShopItem itemMaster = Worker.WorkerMasterData.instance.shopItemMaster[(int)material.id];
                    resultMaterialInfo.material = material;
                    resultMaterialInfo.spriteName = itemMaster.sprite;
                    if (Worker.WorkerMasterData.instance.forgingMaterialMaster.ContainsKey((int)material.id))
                    {
                        int tier = Worker.WorkerMasterData.instance.forgingMaterialMaster[(int)material.id].tier;
                        resultMaterialInfo.tier = tier;
                    }

                    // dorp_typeで格納先を分ける
                    switch (material.drop_type)
                    {
                        case (int)CommonDefine.MaterialCategoryType.NORMAL:
                            normalMaterialContainer.materialList.Add(resultMaterialInfo);
                            break;
                        case (int)CommonDefine.MaterialCategoryType.BOSS:
                            bossMaterialContainer.materialList.Add(resultMaterialInfo);
                            break;
                        case (int)CommonDefine.MaterialCategoryType.MVP:
                            mvpMaterialContainer.materialList.Add(resultMaterialInfo);
                            break;
                        case (int)CommonDefine.MaterialCategoryType.SPECIAL:
                            specialMaterialContainer.materialList.Add(resultMaterialInfo);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Challenge uses only the boss container, under "DropMaterialBaseSprite02", with no dents or
    /// pouches.
    /// </summary>
    private void InitChallengeInfo()
    {
        bossMaterialContainer.container = Utility.FindComponentAll<Transform>(materialContainer.gameObject, "DropMaterialBaseSprite02");
        bossMaterialContainer.dropType = CommonDefine.MaterialCategoryType.BOSS;
        bossMaterialContainer.materialContainer = Utility.FindComponentAll<Transform>(bossMaterialContainer.container.gameObject, "MaterialContainer");

        SetupSprite(bossMaterialContainer);
    }
    /// <summary>
    /// Every known material goes into the boss list, whatever its drop_type.
    /// </summary>
    private void InitChallengeMaterialList(GameServer.Protocol.BattleMaterial[] materials)
    {
        bossMaterialContainer.materialList.Clear();
        if (materials != null)
        {
            foreach (var material in materials)
            {
                if (Worker.WorkerMasterData.instance.shopItemMaster.ContainsKey((int)material.id))
                {
                    ResultMaterialInfo resultMaterialInfo = new ResultMaterialInfo();

                    ShopItem itemMaster = Worker.WorkerMasterData.instance.shopItemMaster[(int)material.id];
                    resultMaterialInfo.material = material;
                    resultMaterialInfo.spriteName = itemMaster.sprite;

                    if (Worker.WorkerMasterData.instance.forgingMaterialMaster.ContainsKey((int)material.id))
                    {
                        int tier = Worker.WorkerMasterData.instance.forgingMaterialMaster[(int)material.id].tier;
                        resultMaterialInfo.tier = tier;
                    }

                    bossMaterialContainer.materialList.Add(resultMaterialInfo);
                }
            }
        }
    }

    /// <summary>
    /// Walks the hierarchy in four levels: shadow sprites are direct children of materialContainer,
    /// base sprites are their children, each base sprite's first child and grandchild form the
    /// tween pair, and the grandchild's children are the material sprites. Each base sprite needs a
    /// child with a child of its own.
    /// </summary>
    private void SetupSprite(ResultMaterialContainerInfo info)
    {
        // Set Effect Container
        for (int i = 0; i < info.materialContainer.childCount; ++i)
        {
            UISprite tempSprite = info.materialContainer.GetChild(i).GetComponent<UISprite>();
            if (tempSprite != null)
            {
                info.shadowSprites.Add(tempSprite);
            }
        }
        foreach (UISprite shadow in info.shadowSprites)
        {
            for (int i = 0; i < shadow.transform.childCount; ++i)
            {
                UISprite tempSprite = shadow.transform.GetChild(i).GetComponent<UISprite>();
                if (tempSprite != null)
                {
                    info.baseSprites.Add(tempSprite);
                    // After the loops this holds the last base sprite color found, which
                    // InitShowMaterial uses for empty slots.
                    if (backUpNullMaterial != tempSprite.color)
                    {
                        backUpNullMaterial = tempSprite.color;
                    }
                }
            }
        }
        foreach (var baseSprite in info.baseSprites)
        {
            TweenAfterEffect tweenAfterEffect = new TweenAfterEffect();

            Transform transformX = baseSprite.transform.GetChild(0);
            Transform transformY = transformX.GetChild(0);
            tweenAfterEffect.x = transformX;
            tweenAfterEffect.y = transformY;

            info.afterEffectTweenContainer.Add(tweenAfterEffect);
        }
        foreach (var tween in info.afterEffectTweenContainer)
        {
            Transform afterEffectContainer = tween.y;
            for (int i = 0; i < afterEffectContainer.transform.childCount; ++i)
            {
                UISprite tempSprite = afterEffectContainer.transform.GetChild(i).GetComponent<UISprite>();
                if (tempSprite != null)
                {
                    info.materialSprites.Add(tempSprite);
                }
            }
        }
    }

    // 再利用時表示初期化関数
    private void InitShowMaterial(ResultMaterialContainerInfo info, bool isCoop)
    {
        // Resets a container for a new player: dents on, shadows and material sprites off; then
        // opens slots, restores their base color, hides the dents under them and assigns the
        // sprite names, leaving the material sprites hidden until MaterialEffect.
        if (info == null)
        {
            return;
        }

        // Dent番号をはっきりさせたかったので後回し
        for (int i = 0; i < info.dentSprites.Count; ++i)
        {
            info.dentSprites[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < info.shadowSprites.Count; ++i)
        {
            info.shadowSprites[i].gameObject.SetActive(false);
        }

        // 設置上限数
        int coopMaterialMax = Worker.WorkerMasterData.instance.GetCoopMaterialMax(isCoop, resultPlayerNum);

        for (int i = 0; i < info.materialSprites.Count; ++i)
        {
            info.materialSprites[i].gameObject.SetActive(false);
        }
        // imageの切り替え
        int containerMaxNum = 0;
        bool DentVisible = false;

        // Slot counts: NORMAL opens the master's maximum, e.g. 4 slots hide 4 dents; SPECIAL opens
        // one slot per pouch material; BOSS opens 1 and leaves dents alone; MVP opens 1 only when
        // several users returned, else 0.
        switch (info.dropType)
        {
            case CommonDefine.MaterialCategoryType.NORMAL:
                containerMaxNum = coopMaterialMax;
                DentVisible = true;
                break;

            case CommonDefine.MaterialCategoryType.SPECIAL:
                containerMaxNum = info.materialList.Count;
                DentVisible = true;

                break;

            case CommonDefine.MaterialCategoryType.BOSS:
                containerMaxNum = 1;

                break;

            case CommonDefine.MaterialCategoryType.MVP:
                if (isMultiResult)
                {
                    containerMaxNum = 1;
                }
                else
                {
                    containerMaxNum = 0;
                }
                DentVisible = true;
                break;

            default:
                break;

        }

        for (int i = 0; i < containerMaxNum; ++i)
        {
            info.shadowSprites[i].gameObject.SetActive(true);
            info.baseSprites[i].color = backUpNullMaterial;
            info.baseSprites[i].enabled = true;

            if (DentVisible)
            {
                info.dentSprites[i].gameObject.SetActive(false);
            }
        }

        // Only the names are set here; MaterialEffect activates the sprites one by one.
        for (int i = 0; i < info.materialList.Count; ++i)
        {
            info.materialSprites[i].spriteName = info.materialList[i].spriteName;
        }

        // Pouches start hidden; PouchEffect turns each on only if it was gained.
        for (int i = 0; i < info.pouchList.Count; i++)
        {
            info.pouchList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With effects it waits for the start gate and starts the tap watcher; then the containers
    /// play in the fixed order normal, boss, MVP, special, each stored so a tap can stop the one
    /// running. Without effects there is no gate, no watcher and no timed wait.
    /// </summary>
    private IEnumerator MaterialEffectCoroutine(bool isPlayEffect)
    {
        if (isPlayEffect)
        {
            while (!materialEffectStartFlag)
            {
                yield return null;
            }

            StartCoroutine(MaterialEffectCtrlCoroutine());
        }

        // １回目のTierEffect
        tierMaterialEffectCoroutine = MaterialEffect(normalMaterialContainer, isPlayEffect);
        yield return StartCoroutine(tierMaterialEffectCoroutine);

        // 2回目のTierEffect
        tierMaterialEffectCoroutine = MaterialEffect(bossMaterialContainer, isPlayEffect);
        yield return StartCoroutine(tierMaterialEffectCoroutine);

        // 掘り出し物のTierEffect
        tierMaterialEffectCoroutine = MaterialEffect(mvpMaterialContainer, isPlayEffect);
        yield return StartCoroutine(tierMaterialEffectCoroutine);

        // ポーチTierEffect
        tierMaterialEffectCoroutine = MaterialEffect(specialMaterialContainer, isPlayEffect);
        yield return StartCoroutine(tierMaterialEffectCoroutine);

        // Closes the skip window, so a tap after the reveal has finished does nothing.
        isMaterialEffectSkipEnabled = false;
    }

    /// <summary>
    /// For each listed material: shows the sprite (after the pouch step for SPECIAL), hides the
    /// base and resets its color, then either whitens the item and plays its tier effect, or dims
    /// it to its TweenAlpha target. Each item is followed by a 0.2 s wait only when effects play,
    /// so three items take 0.6 s.
    /// </summary>
    private IEnumerator MaterialEffect(ResultMaterialContainerInfo info, bool isPlayEffect)
    {
        for (int i = 0; i < info.materialList.Count; ++i)
        {
            GameObject spriteGameObject = info.materialSprites[i].gameObject;
            UISprite sprite = info.materialSprites[i];
            UISprite baseSprite = info.baseSprites[i];

            spriteGameObject.SetActive(true);
            if (info.dropType == CommonDefine.MaterialCategoryType.SPECIAL)
            {
                Transform pouch = info.pouchList[i];
                yield return StartCoroutine(PouchEffect(isPlayEffect, pouch, info.materialList[i].material.is_get));
            }

            sprite.enabled = true;
            baseSprite.enabled = false;
            baseSprite.color = Color.white; // 一旦戻す

            // endResultに伴うマテリアルのaa > 白にする
            if (info.materialList[i].material.is_get)
            {
                sprite.color = Color.white;
                // ティア背景の処理をする
                if (isPlayEffect)
                {
                    TierChangeResourceAnimation(spriteGameObject, info.materialList[i].tier);
                }
                else
                {
                    // When skipping, a gained item gets no tier effect and its scale tween is
                    // stopped where it stands.
                    TweenScale scale = spriteGameObject.GetComponent<TweenScale>();
                    scale.enabled = false;
                    continue;
                }
            }
            else
            {
                TweenAlpha alpha = sprite.GetComponent<TweenAlpha>();
                TweenScale scale = spriteGameObject.GetComponent<TweenScale>();
                scale.enabled = false;
                // The dimmed look is applied at once from TweenAlpha.to, so it shows without the
                // alpha tween running.
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha.to);
                alpha.enabled = false;

                if (!isPlayEffect)
                {
                    continue;
                }
            }
            yield return TierEffectTime;
        }
    }
    /// <summary>
    /// Shows the pouch only when gained. When skipping, its position and scale tweens are stopped
    /// and the pouch is snapped to a tween's end position; when playing, the label counts down, a
    /// sound plays and 0.15 s pass. A missing pouch only plays the sound.
    /// </summary>
    private IEnumerator PouchEffect(bool isPlayEffect, Transform pouch, bool isGet)
    {
        if (pouch != null)
        {
            pouch.gameObject.SetActive(isGet);
            if (isGet && !isPlayEffect)
            {
                TweenPosition[] posTweens = pouch.GetComponentsInChildren<TweenPosition>();
                if (posTweens != null)
                {
                    foreach (var tweenPos in posTweens)
                    {
                        tweenPos.enabled = false;
                        // With several position tweens the pouch ends at the last one's "to"
                        // value.
                        pouch.localPosition = tweenPos.to;
                    }
                }

                TweenScale[] scaleTweens = pouch.GetComponentsInChildren<TweenScale>();
                if (scaleTweens != null)
                {
                    foreach (var tweenScale in scaleTweens)
                    {
                        tweenScale.enabled = false;
                    }
                }
            }

        }
        if (isGet)
        {
            if (isPlayEffect)
            {
                UpdatePouchNum();
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_468);
                yield return pouchEffectAfterTime;
            }
        }
        else
        {
            if (isPlayEffect)
            {
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_469);
            }
        }
    }
    /// <summary>
    /// Hides the UI and the result camera; lists and flags keep their values.
    /// </summary>
    public void Hide()
    {
        if (resultUI.activeSelf)
        {
            resultUI.SetActive(false);
        }

        resultCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plain string match against the logged-in user id.
    /// </summary>
    private bool CheckMine(string userID)
    {
        if (userID == UserSetting.userID)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shown only outside replays, once per screen, and only for the local user after a level up.
    /// Orbs are orb_base_count times the level gain, e.g. 3 per level from 10 to 12 gives 6; skill
    /// points are the difference of the two total_skill_point values, e.g. 40 minus 30 gives 10.
    /// </summary>
    IEnumerator ShowLevelUpDialog(ELEMENTS userInfo)
    {
        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY)
        {
            yield break;
        }
        // リザルトダイアログ終了後にレベル開放の表示が出ないことが有るので対応しました
        if (isShowLevelUpDialog)
        {
            yield break;
        }

        // 自分のレベルが上がっていた時にレベルアップダイアログを見せるようにする
        if (CheckMine(userInfo.user_id) && userInfo.level_up)
        {
            CharacterStatus status = BattleSceneCtrl.instance.myPlayer.GetComponent<CharacterStatus>();
            int nowLevel = status.level;
            int nextLevel = (int)userInfo.lv;
            // The gain is the new level minus the level on the character's status, e.g. 12 - 10 =
            // 2.
            int diff = (int)userInfo.lv - status.level;

            // UserLevelMasterからレベルを取ってくる。
            UserLevelMaster nowLevelInfo = null;
            UserLevelMaster nextLevelInfo = null;

            if (Worker.WorkerMasterData.instance.userLevelMaster.ContainsKey(nowLevel))
            {
                nowLevelInfo = Worker.WorkerMasterData.instance.userLevelMaster[nowLevel];
            }
            // A missing master row for the new level ends the coroutine without a dialog.
            if (Worker.WorkerMasterData.instance.userLevelMaster.ContainsKey(nextLevel))
            {
                nextLevelInfo = Worker.WorkerMasterData.instance.userLevelMaster[nextLevel];
            }
            else
            {
                yield break;
            }

            // 取得オーブ数を求める
            string getOrbCount = (Worker.WorkerMasterData.instance.constants.orb_base_count * diff).ToString();
            // 取得スキルポイントの計算
            string getSkillPoint = (nextLevelInfo.total_skill_point - nowLevelInfo.total_skill_point).ToString();

            // The dialog waits until the wipe transition is no longer active.
            while (WipeCtrl.instance.IsActive())
            {
                yield return null;
            }
            levelUpDialog = new BrisanixLevelUpDialog(nowLevelInfo, nextLevelInfo, getOrbCount, getSkillPoint);

            BattleSEPlayer.instance.SEPlay(1455);

            // Set before the dialog opens so a later pass cannot show it a second time.
            isShowLevelUpDialog = true;
            yield return StartCoroutine(DialogManager.instance.Exec(levelUpDialog, false, (btn) =>
            {
            }));
        }
    }

    IEnumerator ShowEffect()
    {
        yield break;
    }

    private void SetRank()
    {
        rankCounter.gameObject.SetActive(true);
    }

    /// <summary>
    /// Waits for the start gate, then turns on the named light child and its TweenAlpha; FindChild
    /// looks only among direct children.
    /// </summary>
    private IEnumerator ChangeResourceAnimation(GameObject root, string lightSpriteName)
    {
        while (!materialEffectStartFlag)
        {
            yield return null;
        }

        if (root != null)
        {
            Transform tempTransform = root.transform.FindChild(lightSpriteName);
            if (tempTransform != null)
            {
                tempTransform.gameObject.SetActive(true);
                TweenAlpha tweenAlpha = tempTransform.GetComponent<TweenAlpha>();
                if (tweenAlpha != null)
                {
                    tweenAlpha.enabled = true;
                }
            }
        }
    }
    /// <summary>
    /// Adds a fresh copy of the tier prefab under the sprite and turns on its first tier children,
    /// e.g. tier 3 turns on children 0, 1 and 2. Tiers 1 to 3 share one sound, 4 and 5 each have
    /// their own, and 0 stays silent.
    /// </summary>
    private void TierChangeResourceAnimation(GameObject root, int tier)
    {
        if (root != null)
        {
            var immitationTier = (GameObject)Instantiate(tierEffectPrefab);
            immitationTier.transform.parent = root.transform;
            immitationTier.transform.localPosition = Vector3.zero;
            immitationTier.transform.localScale = Vector3.one;
            // 削除はTweenScale
            List<Transform> tempTransforms = new List<Transform>();
            for (int i = 0; i < immitationTier.transform.childCount; ++i)
            {
                tempTransforms.Add(immitationTier.transform.GetChild(i));
            }

            if (tempTransforms != null)
            {
                for (int i = 0; i < tier; ++i)
                {
                    tempTransforms[i].gameObject.SetActive(true);
                }
            }

            // SEをここの判定処理に含める
            switch (tier)
            {
                case 1:
                case 2:
                case 3:
                    BrisanixSoundManager.se.Play(Brisanix.SE.ID_465);
                    break;
                case 4:
                    BrisanixSoundManager.se.Play(Brisanix.SE.ID_466);
                    break;
                case 5:
                    BrisanixSoundManager.se.Play(Brisanix.SE.ID_467);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Opens or closes the gate that all waiting material and raid coroutines poll.
    /// </summary>
    public void SetMaterialEffectStartFlag(bool flag)
    {
        materialEffectStartFlag = flag;
    }
    /// <summary>
    /// Opens the gate after the given number of seconds.
    /// </summary>
    public IEnumerator MaterialEffectStart(float time)
    {
        yield return new WaitForSeconds(time);
        SetMaterialEffectStartFlag(true);
    }

    // リザルトに遷移したらカメラに自分が映る
    private void BeginResultCamera(CoopResultElement playerElement, bool isWin)
    {
        // Parks the character out of view, gives it the previous rotation through playerView,
        // plays the result motion and schedules PlayerFrameIn. The first time a given entry is
        // shown it also turns off movement, network sync, controller, flash and conditions, adds
        // the aura and moves its renderers to the GUI layer.
        if (resultCamera != null)
        {
            resultCamera.gameObject.SetActive(true);

			GameObject player = playerElement.playerCtrl.gameObject;
            if (player == null) return;

            // カメラに映らないところに飛ばす
			player.transform.position = playerPosFrameOut;

            // Read before SetViewObject, so the new character takes the angle the previous one was
            // left at.
            playerRotate = playerView.GetRotate();

			// 回転処理実装
			playerView.SetViewObject( player );
			playerView.WriteRotate(playerRotate);

			player.SetActive(true);

            // ユーザー状態に戻す
            Arm arm = player.GetComponentInChildren<Arm>();
            CharacterStatus status = player.gameObject.GetComponent<CharacterStatus>();
            CommonDefine.Gender gender = status.gender;
            arm.SetResultMotion(gender, isWin);

			// ポジション位置を少し遅らせる
			if (IsInvoking("PlayerFrameIn"))
				CancelInvoke( "PlayerFrameIn" );

			// Invoke finds the method by name, so renaming PlayerFrameIn stops this call from
			// working without any error.
			Invoke("PlayerFrameIn", PlayerFrameInTime);

            // Later visits to the same entry skip the one-time setup below.
            if (playerElement.isInitilized == true)
            {
                return;
            }
            else
            {
                MonoBehaviour behaviour;

                //移動処理無効
                behaviour = player.gameObject.GetComponent<CharacterMove>();
                behaviour.enabled = false;

                status.combo = 0;

                // 赤点滅を消す
                HitFlash hitFlash = player.GetComponent<HitFlash>();
                hitFlash.Revert();
                
                if (isInitilizedRotate == false)
                {
                    player.transform.LookAt(resultCamera.gameObject.transform.position);
                    // Zeroing the x and z parts after LookAt keeps only the turn around the
                    // vertical axis.
                    player.transform.localRotation = new Quaternion(0f, player.transform.localRotation.y, 0f, player.transform.localRotation.w);

                    // 回転をかけた初期回転の保存
                    playerRotate = player.transform.localRotation;

                    isInitilizedRotate = true;
                }

                CharacterController tempController = player.GetComponent<CharacterController>();
                if (tempController != null)
                {
                    tempController.enabled = false;
                }

                NetMoveRPC tempRPC = player.GetComponent<NetMoveRPC>();
                if (tempRPC != null)
                {
                    tempRPC.enabled = false;
                }

                CharaAnimation tempAnimate = player.GetComponent<CharaAnimation>();
                if (tempAnimate != null)
                {
                    tempAnimate.AppealStop();
                }

                status.CanselConditionAll();

                if (auraEffectPrefab != null)
                {
                    GameObject gameObject = (GameObject)Instantiate(auraEffectPrefab, Vector3.zero, Quaternion.identity);
                    gameObject.transform.parent = player.transform;
                    gameObject.transform.localPosition = Vector3.zero;
                }

                // ステージに一切レイヤーが干渉しないG.U.Iレイヤーにレイヤー変更する
                Renderer[] renderers = player.GetComponentsInChildren<Renderer>();
                foreach (var renderer in renderers)
                {
                    // Every renderer moves to the "GUI" layer, so the character draws only for
                    // cameras that render that layer.
                    renderer.gameObject.layer = LayerMask.NameToLayer("GUI");
                }

                playerElement.isInitilized = true;
            }
        }
    }

    #region Raid
    private void RaidBeginResultCamera(RaidCoopResultElement playerElement, bool isWin)
    {
        // Same steps as BeginResultCamera, except the result motion always uses the winning pose
        // and the delayed call is RaidPlayerFrameIn.
        if (resultCamera != null)
        {
            resultCamera.gameObject.SetActive(true);
            
            GameObject player = playerElement.playerCtrl.gameObject;
            if (player == null) return;

            player.transform.position = playerPosFrameOut;

            playerRotate = playerView.GetRotate();

            playerView.SetViewObject( player );
            playerView.WriteRotate(playerRotate);

            player.SetActive(true);

            // ユーザー状態に戻す
            Arm arm = player.GetComponentInChildren<Arm>();
            CharacterStatus status = player.gameObject.GetComponent<CharacterStatus>();
            CommonDefine.Gender gender = status.gender;
            arm.SetResultMotion(gender, true);

            // ポジション位置を少し遅らせる
            if (IsInvoking("RaidPlayerFrameIn"))
                CancelInvoke("RaidPlayerFrameIn");

            Invoke("RaidPlayerFrameIn", PlayerFrameInTime);

            if (playerElement.isInitilized == true)
            {
                return;
            }
            else
            {
                MonoBehaviour behaviour;

                //移動処理無効
                behaviour = player.gameObject.GetComponent<CharacterMove>();
                behaviour.enabled = false;

                status.combo = 0;

                // 赤点滅を消す
                HitFlash hitFlash = player.GetComponent<HitFlash>();
                hitFlash.Revert();

                if (isInitilizedRotate == false)
                {
                    player.transform.LookAt(resultCamera.gameObject.transform.position);
                    player.transform.localRotation = new Quaternion(0f, player.transform.localRotation.y, 0f, player.transform.localRotation.w);

                    // 回転をかけた初期回転の保存
                    playerRotate = player.transform.localRotation;

                    isInitilizedRotate = true;
                }

                CharacterController tempController = player.GetComponent<CharacterController>();
                if (tempController != null)
                {
                    tempController.enabled = false;
                }

                NetMoveRPC tempRPC = player.GetComponent<NetMoveRPC>();
                if (tempRPC != null)
                {
                    tempRPC.enabled = false;
                }

                CharaAnimation tempAnimate = player.GetComponent<CharaAnimation>();
                if (tempAnimate != null)
                {
                    tempAnimate.AppealStop();
                }

                status.CanselConditionAll();

                if (auraEffectPrefab != null)
                {
                    GameObject gameObject = (GameObject)Instantiate(auraEffectPrefab, Vector3.zero, Quaternion.identity);
                    gameObject.transform.parent = player.transform;
                    gameObject.transform.localPosition = Vector3.zero;
                }

                // ステージに一切レイヤーが干渉しないG.U.Iレイヤーにレイヤー変更する
                Renderer[] renderers = player.GetComponentsInChildren<Renderer>();
                foreach (var renderer in renderers)
                {
                    renderer.gameObject.layer = LayerMask.NameToLayer("GUI");
                }

                playerElement.isInitilized = true;
            }
        }
    }
    #endregion

    private void NextPlayerViewEvent()
    {
        // Does nothing once an end coroutine has begun.
        if( isEndCoroutine )
        {
            return;
        }
        // Hides the current character, then wraps the index: with 3 entries, 2 moves on to 0.
        coopResults[currentPlayerViewIndex].playerCtrl.gameObject.SetActive(false);
        currentPlayerViewIndex++;
        if (currentPlayerViewIndex >= coopResults.Count)
        {
            currentPlayerViewIndex = 0;
        }
        BeginResultCamera(coopResults[currentPlayerViewIndex],isWin);
        // Refills without effects; coop and both multi flags are passed as true.
        StartCoroutine(
            SetResultIndex(coopResults[currentPlayerViewIndex], 
                            false,
                            true,
                            true,
                            true));
    }
    private void PrevPlayerViewEvent()
    {
        if( isEndCoroutine )
        {
            return;
        }
        // Wraps backwards: from 0 the index goes to Count - 1.
        coopResults[currentPlayerViewIndex].playerCtrl.gameObject.SetActive(false);
        currentPlayerViewIndex--;
        if (currentPlayerViewIndex < 0)
        {
            currentPlayerViewIndex = coopResults.Count - 1;
        }
        BeginResultCamera(coopResults[currentPlayerViewIndex],isWin);
        StartCoroutine(
            SetResultIndex(coopResults[currentPlayerViewIndex],
                            false,
                            true,
                            true,
                            true));
    }

    #region Raid
    private void RaidNextPlayerViewEvent()
    {
        if (isEndCoroutine)
        {
            return;
        }
        // Raid version of the forward switch, cycling raidResults with the shared index.
        raidResults[currentPlayerViewIndex].playerCtrl.gameObject.SetActive(false);
        currentPlayerViewIndex++;
        if (currentPlayerViewIndex >= raidResults.Count)
        {
            currentPlayerViewIndex = 0;
        }
        RaidBeginResultCamera(raidResults[currentPlayerViewIndex], isWin);
        StartCoroutine(
            RaidSetResultIndex(raidResults[currentPlayerViewIndex],
                            false,
                            true,
                            true));
    }
    private void RaidPrevPlayerViewEvent()
    {
        if (isEndCoroutine)
        {
            return;
        }
        // Raid version of the backward switch, wrapping from 0 to the last raid entry.
        raidResults[currentPlayerViewIndex].playerCtrl.gameObject.SetActive(false);
        currentPlayerViewIndex--;
        if (currentPlayerViewIndex < 0)
        {
            currentPlayerViewIndex = raidResults.Count - 1;
        }
        RaidBeginResultCamera(raidResults[currentPlayerViewIndex], isWin);
        StartCoroutine(
            RaidSetResultIndex(raidResults[currentPlayerViewIndex],
                            false,
                            true,
                            true));
    }

    /// <summary>
    /// Locks the arrows, then ends at once for replays and the defence tutorial, and for any mode
    /// other than the attack tutorial while someone else's result is on screen. Otherwise it plays
    /// the fly-out tweens, waits for every counted slot to report back, then ends.
    /// </summary>
    public IEnumerator EndResultCoroutine()
    {
        isEndCoroutine = true;

        // チュートリアルの時は自分以外の表示を消すのと、ポーチの動きが無いので取りあえずアニメーションを無理やり入れる
        if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY ||
            GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE)
        {
            ResultEnd();
            yield break;
        }
        else if (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK && !CheckMine(currentViewPlayer.result.user_id))
        {
            ResultEnd();
            yield break;
        }

        yield return StartCoroutine(MaterialTween());

        // endResultのトゥイン
        while (waitTweenCount > 0)
        {
            yield return null;
        }
        ResultEnd();
        yield break;
    }
    /// <summary>
    /// Raids have no fly-out; the screen ends right away.
    /// </summary>
    public IEnumerator RaidEndResultCoroutine()
    {
        isEndCoroutine = true;

        ResultEnd();

        yield break;
    }
    #endregion

    /// <summary>
    /// Lets other input trigger the OK button's own OnClick, but only while the button is active.
    /// </summary>
    public void OnClickOKButton()
    {
        if (okButton != null)
        {
            if (NGUITools.GetActive(okButton))
            {
                okButton.SendMessage("OnClick");
            }
        }
    }

    /// <summary>
    /// Guarded by isEnd, so the buttons are disabled and EndGameClientSide is called only once.
    /// </summary>
    private void ResultEnd()
    {
        if (!isEnd)
        {
            isEnd = true;
            okButton.enabled = false;

            if (rightButton != null)
            {
                rightButton.enabled = false;
            }

            if (leftButton != null)
            {
                leftButton.enabled = false;
            }

            BattleSceneCtrl.instance.EndGameClientSide();
        }
    }

    // afterEffectエフェクト管理
    private IEnumerator MaterialTween()
    {
        // Normal and boss slots form one sequence and special slots with their pouches another,
        // both started together; the MVP slots start only after both have finished.
        bool isNormalMaterialEnd = false;
        bool isSpecialMaterialEnd = false;
        bool isMvpMaterialEnd = false;

        List<Transform> normalMaterialListX = new List<Transform>();
        List<Transform> normalMaterialListY = new List<Transform>();

        normalMaterialListX.AddRange(GetAfterEffectX(normalMaterialContainer).ToArray());
        normalMaterialListY.AddRange(GetAfterEffectY(normalMaterialContainer).ToArray());
        normalMaterialListX.AddRange(GetAfterEffectX(bossMaterialContainer).ToArray());
        normalMaterialListY.AddRange(GetAfterEffectY(bossMaterialContainer).ToArray());

        StartCoroutine(SetTweenPosAndPlay(normalMaterialListX, normalMaterialListY,
            () =>
            {
                isNormalMaterialEnd = true;
            }));

        StartCoroutine(SetTweenPosAndPlay(GetAfterEffectX(specialMaterialContainer), GetAfterEffectY(specialMaterialContainer),
            GetPouchAfterEffectX(specialMaterialContainer), GetPouchAfterEffectY(specialMaterialContainer),
            () =>
            {
                isSpecialMaterialEnd = true;
            }));

        while (!isNormalMaterialEnd || !isSpecialMaterialEnd)
        {
            yield return null;
        }

        StartCoroutine(SetTweenPosAndPlay(GetAfterEffectX(mvpMaterialContainer), GetAfterEffectY(mvpMaterialContainer),
            () =>
            {
                isMvpMaterialEnd = true;
            }));

        while (!isMvpMaterialEnd)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Picks the x transform of every gained material, e.g. is_get flags true, false, true give
    /// slots 0 and 2.
    /// </summary>
    private List<Transform> GetAfterEffectX(ResultMaterialContainerInfo info)
    {
        List<Transform> tempTransforms = new List<Transform>();

        for (int i = 0; i < info.materialList.Count; ++i)
        {
            if (info.materialList[i].material.is_get)
            {
                tempTransforms.Add(info.afterEffectTweenContainer[i].x);
            }
        }

        return tempTransforms;
    }
    /// <summary>
    /// Same selection as GetAfterEffectX, returning the y transforms.
    /// </summary>
    private List<Transform> GetAfterEffectY(ResultMaterialContainerInfo info)
    {
        List<Transform> tempTransforms = new List<Transform>();

        for (int i = 0; i < info.materialList.Count; ++i)
        {
            if (info.materialList[i].material.is_get)
            {
                if (info.materialList[i].material.is_get)
                {
                    tempTransforms.Add(info.afterEffectTweenContainer[i].y);
                }
            }
        }

        return tempTransforms;
    }
    /// <summary>
    /// Same selection over the pouch tween pairs, so pouch i follows special material i.
    /// </summary>
    private List<Transform> GetPouchAfterEffectX(ResultMaterialContainerInfo info)
    {
        List<Transform> tempTransforms = new List<Transform>();

        for (int i = 0; i < info.materialList.Count; ++i)
        {
            if (info.materialList[i].material.is_get)
            {
                tempTransforms.Add(info.pouchAfterEffectTweenContainer[i].x);
            }
        }

        return tempTransforms;
    }
    private List<Transform> GetPouchAfterEffectY(ResultMaterialContainerInfo info)
    {
        List<Transform> tempTransforms = new List<Transform>();

        for (int i = 0; i < info.materialList.Count; ++i)
        {
            if (info.materialList[i].material.is_get)
            {
                if (info.materialList[i].material.is_get)
                {
                    tempTransforms.Add(info.pouchAfterEffectTweenContainer[i].y);
                }
            }
        }

        return tempTransforms;
    }

    /// <summary>
    /// Unequal lists end at once with nothing played. Otherwise the slot count is added to
    /// waitTweenCount, and each pair starts its tweens with a sound 0.2 s later, spaced 0.1 s
    /// apart: four slots take about 0.4 s.
    /// </summary>
    private IEnumerator SetTweenPosAndPlay(List<Transform> x, List<Transform> y, Action endAction)
    {
        if (x.Count != y.Count)
        {
            endAction();
            yield break;
        }

        waitTweenCount += x.Count;

        for (int i = 0; i < x.Count; ++i)
        {
            PlayTweenAfterEffect(x[i]);
            PlayTweenAfterEffect(y[i]);
            StartCoroutine(PlaySE(afterEffectTimeSE, Brisanix.SE.ID_470));
            yield return afterEffectTime;
        }

        endAction();
    }
    /// <summary>
    /// Pouch variant: the pouch lists come from the same is_get filter over the same materialList,
    /// so they match x and y in length.
    /// </summary>
    private IEnumerator SetTweenPosAndPlay(List<Transform> x, List<Transform> y, List<Transform> pouchX, List<Transform> pouchY, Action endAction)
    {
        if (x.Count != y.Count)
        {
            endAction();
            yield break;
        }

        waitTweenCount += x.Count;

        for (int i = 0; i < x.Count; ++i)
        {
            PlayTweenAfterEffect(x[i]);
            PlayTweenAfterEffect(y[i]);
            PlayTweenAfterEffect(pouchX[i]);
            PlayTweenAfterEffect(pouchY[i]);
            StartCoroutine(PlaySE(afterEffectTimeSE, Brisanix.SE.ID_470));
            yield return afterEffectTime;

        }

        endAction();
    }

    /// <summary>
    /// Plays the sound after a delay without holding up the caller.
    /// </summary>
    private IEnumerator PlaySE(float waitTime, Brisanix.SE se)
    {
        yield return new WaitForSeconds(waitTime);
        BrisanixSoundManager.se.Play(se);
    }

    /// <summary>
    /// Enables every UITweener on the object, which starts them in NGUI; objects inactive in the
    /// hierarchy are left as they are.
    /// </summary>
    private void PlayTweenAfterEffect(Transform obj)
    {
        if (obj.gameObject.activeInHierarchy)
        {
            var tweens = obj.GetComponents<UITweener>();
            foreach (var tween in tweens)
            {
                if (tween != null)
                {
                    tween.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Counts one pouch down, never below zero, updates the label and restarts its tweens from the
    /// beginning.
    /// </summary>
    private void UpdatePouchNum()
    {
        if (battleStartPouchNum > 0)
        {
            battleStartPouchNum--;
        }

        pouchLabel.text = LocalizeManager.Get("BattleResult_001_026", battleStartPouchNum);
        if (pouchTweener == null) return;
        foreach (var tweener in pouchTweener)
        {
            if (tweener != null)
            {
                tweener.ResetToBeginning();
                tweener.enabled = true;
            }
        }
    }

    /// <summary>
    /// Sets the count and label directly, with no tween.
    /// </summary>
    private void WritePouchNum(uint pouch)
    {
        battleStartPouchNum = pouch;

        pouchLabel.text = LocalizeManager.Get("BattleResult_001_026", battleStartPouchNum);
    }

    /// <summary>
    /// Polls every frame. While the skip window is open, a touch or left click stops the reveal,
    /// clears the handles and closes the window, then replays everything with effects off and runs
    /// MaterialAfterCoroutine. It ends after the first such input; touchCount also counts touches
    /// still held from earlier.
    /// </summary>
    private IEnumerator MaterialEffectCtrlCoroutine()
    {
        while (true)
        {
            if (isMaterialEffectSkipEnabled)
            {
                if (Input.touchCount > 0 || Input.GetMouseButtonDown(0) == true)
                {
                    if (materialEffectCoroutine != null)
                    {
                        StopCoroutine(materialEffectCoroutine);

                        if (tierMaterialEffectCoroutine != null)
                        {
                            StopCoroutine(tierMaterialEffectCoroutine);
                        }

                        materialEffectCoroutine = null;
                        tierMaterialEffectCoroutine = null;
                        isMaterialEffectSkipEnabled = false;
                        yield return StartCoroutine(MaterialEffectCoroutine(false));

                        yield return StartCoroutine(MaterialAfterCoroutine());
                    }
                    yield break;
                }
            }
            yield return null;
        }
    }

	/// <summary>
	/// Called by Invoke one second after placement; it moves whichever entry is being viewed at
	/// that time, which SetResultIndex has updated by then.
	/// </summary>
	private void PlayerFrameIn()
	{
		if( currentViewPlayer != null ){
			currentViewPlayer.playerCtrl.transform.position = playerPos;
		}
    }

    #region Raid
    /// <summary>
    /// Raid version of PlayerFrameIn, using raidCurrentViewPlayer.
    /// </summary>
    private void RaidPlayerFrameIn()
    {
        if (raidCurrentViewPlayer != null)
        {
            raidCurrentViewPlayer.playerCtrl.transform.position = playerPos;
        }
    }
    #endregion

	/// <summary>
	/// Called from outside as each fly-out finishes; it never takes the count below zero.
	/// </summary>
	public void SubWaitCount()
	{
		if( waitTweenCount > 0 )
			waitTweenCount--;
	}

    // リザルトエフェクト
    private IEnumerator PlayResultEffectCoro()
    {
        // Waits while panel tag 1 stays locked, then 1.5 s more, before showing the logo.
        while (WipeCtrl.instance.CheckPanelTagLocked(1))
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        SetResultLogo();
    }

    /// <summary>
    /// Waits for the start gate, shows the banner, plays the fanfare and polls until it ends, then
    /// starts the result BGM.
    /// </summary>
    private IEnumerator RaidVictoryLogo()
    {
        while (!materialEffectStartFlag)
        {
            yield return null;
        }

        SetRaidWin();

        victoryEffectContainer.SetActive(true);

		BrisanixSoundManager.bgm.Stop();
		BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG16_RaidFanfare);

		while(BrisanixSoundManager.bgm.IsPlayingCueID(Brisanix.BGM.BG16_RaidFanfare))
		{
			yield return null;
		}

		BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG14_RaidResult);
    }

    /// <summary>
    /// Fills the boss name only when both master lookups succeed. Input and GUI interaction are
    /// blocked while every tween, inactive ones included, replays from the start, and are unblocked
    /// when the tween with the longest duration plus delay finishes: 1.0 + 0 wins over 0.5 + 0.2.
    /// </summary>
    private void SetRaidWin()
    {
        UILabel raidNameLabel = Utility.FindComponentAll<UILabel>(victoryEffectContainer, "Label");
        UILabel victoryLabel = Utility.FindComponentAll<UILabel>(victoryEffectContainer, "Label2");

        RaidMaster raidMas;
        RaidBossSkinMaster raidSkinMas;
        if (Worker.WorkerMasterData.instance.raidMaster.TryGetValue(raidBossInfo.mst_raid_boss_id, out raidMas) &&
            Worker.WorkerMasterData.instance.raidSkinMaster.TryGetValue(raidMas.skin_id, out raidSkinMas))
        {
            raidNameLabel.text = LocalizeManager.Get("Raid_021_001", raidMas.lv) + " " +
                LocalizeManager.Get(raidSkinMas.name);

            victoryLabel.text = LocalizeManager.Get("Raid_023_001");
        }

        // アクション中は入力をブロックさせたいので
        int handle = BrisanixGameSystemManager.instance.DisableInput();
        int GUIhandle = BrisanixGameSystemManager.instance.DisableGUIInteraction();

        victoryEffectContainer.SetActive(true);

        UITweener[] tweeners = victoryEffectContainer.GetComponentsInChildren<UITweener>(true);
        float maxTime = 0.0f;
        UITweener lastCallTween = null;

        foreach (UITweener tween in tweeners)
        {
            tween.ResetToBeginning();
            tween.PlayForward();

            if (maxTime < (tween.duration + tween.delay))
            {
                maxTime = tween.duration + tween.delay;
                lastCallTween = tween;
            }
        }

        // Set replaces the tween's onFinished list, so only the unblock callback runs there.
        EventDelegate.Set(lastCallTween.onFinished, (() =>
        {
            // 終了と共に解除する
            BrisanixGameSystemManager.instance.EnableInput(handle);
            BrisanixGameSystemManager.instance.EnableGUIInteraction(GUIhandle);
        }));

        raidVictoryLogoInitComplate = true;
    }

    #region Sprite
    /// <summary>
    /// 表示をOnにする
    /// </summary>
    private void SetResultLogo()
    {
        // Finds the child sprite named for resultType and turns it on; TIMEUP and NONE leave every
        // logo hidden.
        Transform container = Utility.FindComponentAll<Transform>(gameObject, "ResultSpriteContainer");
        GameObject sprite = null;

        switch (resultType)
        {
            case Result.PERFECT:
                sprite = Utility.FindComponentAll<Transform>(container.gameObject, "Perfect").gameObject;
                break;

            case Result.WIN:
                sprite = Utility.FindComponentAll<Transform>(container.gameObject, "Win").gameObject;
                break;

            case Result.VICTORY:
                sprite = Utility.FindComponentAll<Transform>(container.gameObject, "Victory").gameObject;
                break;

            case Result.CLEAR:
                sprite = Utility.FindComponentAll<Transform>(container.gameObject, "Clear").gameObject;
                break;

            case Result.LOSE:
                sprite = Utility.FindComponentAll<Transform>(container.gameObject, "Lose").gameObject;
                break;

            case Result.TIMEUP:
                break;

            default:
                break;
        }

        if (sprite == null)
        {
            return;
        }

        sprite.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Has to be called before PlayResultEffectCoro's wait (at least 1.5 s after Show) runs out, or
    /// the logo follows the previous or default value.
    /// </summary>
    public void SetResultType(Result type)
    {
        resultType = type;
    }
}
