/*
 * Runs the raid matching page. Open puts the leader in member slot 0 and the other players in the
 * next slots, reads the player's deck slot, sets the deck-select state and starts loading the
 * boss. Update ticks the shared timer only while this page is the active one. When the timer's
 * deck-decided event fires or the ready button is clicked, the page switches to the wait state,
 * waits for the other players and then starts the co-op battle; the isReadying flag keeps this
 * from running twice. LoadBossInfo spawns the boss model and turns on its camera, and CloseCommon
 * turns them off again.
 */
using UnityEngine;
using GameServer.Protocol;
using System.Collections;
using TALDAREN;

public class BattleMenuRaidMatchingController : PageControllerBase<BattleMenuRaidMatchingController>
{
    #region member variables.
    private BattleMenuManager battleMenuManager;
    private BattleMenuMatchingController.PageView view = new BattleMenuMatchingController.PageView();
    private RAID_BOSS_INFO currentBossInfo;
    private EnemyGen enemyGen;
    private Camera enemyCamera;
    /// <summary>
    /// Slot 0 holds the leader and the other slots hold the rest in list order. Empty slots stay
    /// null. Open rebuilds the array with ROOM_MEMBER_MAX entries.
    /// </summary>
    private string[] memberUserID;
    /// <summary>
    /// Cycles through 1, 2, 3 in ChangeDeckSlotID.
    /// </summary>
    private int currentDeckSlotID;

    // leave & battle_start_ready flags.
    private bool isLeaving;
    /// <summary>
    /// Set when WaitForOtherPlayers begins and cleared only by Open, so a second ready click or
    /// timer event is ignored.
    /// </summary>
    private bool isReadying;

    // timer.
    private BattleMenuMatchingController.TimeCounter timeCounter;
    #endregion

    #region unity lifecycle methods.
    // ***********************************************************************
    // Unity lifecycle methods.
    // ***********************************************************************
    void Awake()
    {
        timeCounter = new BattleMenuMatchingController.TimeCounter();
        timeCounter.bossDecidedEvent = () =>
        {
        };
        timeCounter.deckDecidedEvent = () =>
        {
            // A timer expiry after the player has already readied must not start a second wait.
            if (isLeaving) { return; }
            if (isReadying) { return; }

            SetActiveForWaitBattleStart();
            StartCoroutine(WaitForOtherPlayers());
        };

    }

    void Update()
    {
        // battleMenuManager stays null until Open runs, and the timer freezes while another page
        // is in front.
        if (battleMenuManager == null || !battleMenuManager.IsActivePageController(this))
        {
            return ;
        }

        timeCounter.Update();

        // When the deck-select countdown has reached 0, the label falls back to the boss-select
        // seconds.
        view.UpdateTimerLabel (timeCounter.remainingDeckSelectSec > 0 ? timeCounter.remainingDeckSelectSec : timeCounter.remainingBossSelectSec);
    }
    #endregion

    #region coroutine methods.
    /// <summary>
    /// レイドボスの情報.
    /// </summary>
    /// <returns>The boss info.</returns>
    private IEnumerator LoadBossInfo ()
    {
        // On success this replaces currentBossInfo. On an error it keeps the value passed to Open.
        yield return StartCoroutine( RaidLoadBossInfoForLeader() );

        if (BattleMenuManager.IsLeader())
        {
            BattleMenuManager.SetDecidedBossForLeader();    // 他のプレイヤーにマスタIDを通知.
        }

        EnemyGen test = FindObjectOfType (typeof(EnemyGen)) as EnemyGen;
        enemyGen = test;
        if (enemyGen != null)
        {
            enemyGen.StartEnemyGen();

            RaidBossSkinMaster skinMaster = null;
            // The skin level comes from the boss master ID and keys raidSkinMaster. With no
            // matching entry no model spawns, but the camera is still enabled.
            int skinLv = Worker.WorkerMasterData.instance.GetRaidSkinLv((int)currentBossInfo.mst_raid_boss_id);
            if (Worker.WorkerMasterData.instance.raidSkinMaster.TryGetValue(skinLv, out skinMaster))
            {
                GameObject prefab = null;
                prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(skinMaster.prefab_name);
                enemyGen.SpawnEnemy(prefab, new Vector3(skinMaster.positionX, skinMaster.positionY, skinMaster.positionZ), enemyGen.initEnemyAngle, Vector3.one, skinLv);
            }

            enemyCamera = TALDAREN.Utility.FindComponentAll<Camera>(GameObject.Find("World"), "RaidBossCamera");
            if (enemyCamera != null)
            {
                enemyCamera.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// レイドボス情報を取ってくる.
    /// </summary>
    /// <returns>The load boss info for leader.</returns>
    private IEnumerator RaidLoadBossInfoForLeader()
    {
        // The loading icon is disposed when the using block exits, which happens after the request
        // coroutine finishes.
        using (new BattleMenuUtility.DisposableLoadingIcon("RaidRequestGetMatchingUserInfo..."))
        {
            yield return StartCoroutine(battleMenuManager.RaidRequestGetMatchingUserInfo((RaidRoomsBossInfo.Response response, AsyncRequestError err) =>
            {
                // On an error the callback leaves both the boss info and the HP display unchanged.
                if (err == AsyncRequestError.NONE)
                {
                    currentBossInfo = response.raid_boss;
                    view.UpdateRaidBossHP(currentBossInfo);
                }
            }));
        }
    }

    /// <summary>
    /// 他のプレイヤーの準備完了を待つ.
    /// </summary>
    /// <returns>The for other players.</returns>
    private IEnumerator WaitForOtherPlayers()
    {
        if (isReadying) { yield break; }
        isReadying = true;

        var waitDialog = new FadeWaitDialog( "Common/BrisanixWaitDialogContainer", TALDAREN.LocalizeManager.Get("BattleMenu_Dialog_009_001") );
        // The dialog runs as its own coroutine and is not awaited, so the wait below starts at
        // once.
        StartCoroutine(DialogManager.instance.Exec(waitDialog));
        yield return StartCoroutine( battleMenuManager.WaitForOtherPlayers(currentDeckSlotID, 0) );
        BrisanixSoundManager.se.Play( Brisanix.SE.ID_464 );
        waitDialog.Close();
        while (waitDialog.isDone == false) yield return null;

        battleMenuManager.CoopBattleStart();
    }

    /// <summary>
    /// A wait dialog drawn on the "Fade" layer instead of the base class's layer.
    /// </summary>
    class FadeWaitDialog : DialogManager.WaitDialog
    {
        public FadeWaitDialog(string prefabName, string message) : base(prefabName, message) {
        }
        public override string layer {
            get { return "Fade";}
        }
    }
    #endregion

    #region actions.
    /// <summary>
    /// メンバー情報をアップデートする.
    /// </summary>
    private void OnUpdateMember()
    {
        ShowMemberInfo(false);
    }

    /// <summary>
    /// デッキスロットIDの変更.
    /// </summary>
    private void ChangeDeckSlotID ()
    {
        // For example, 3 becomes 4 and wraps to 1, while 1 becomes 2. The new value is sent to
        // BattleMenuManager.
        currentDeckSlotID += 1;
        if (currentDeckSlotID > 3) currentDeckSlotID = 1;
        BattleMenuManager.SetDeckSlotID( currentDeckSlotID );
    }
    #endregion

    #region view methods.
    private void ShowMemberInfo (bool isFirst)
    {
        for( int idx = 0; idx < BattleMenuManager.ROOM_MEMBER_MAX; idx ++)
        {
            PhotonPlayer player = BattleMenuManager.GetPlayerFromUserID( memberUserID[idx] );
            // The view takes 1-based slot numbers, and empty slots pass a null user ID.
            view.ShowMemberInfo( idx + 1, player , memberUserID[idx], isFirst, true );
        }
    }

    /// <summary>
    /// 状態をデッキ選択の状態にする.
    /// </summary>
    private void SetActiveForDeckSelect ()
    {
        // The timer reads nextState on its next Update.
        timeCounter.nextState = BattleMenuMatchingController.MainState.DeckSelect;
        view.SetActiveForDeckSelect(false);
    }

    /// <summary>
    /// 状態をバトル開始待ちの状態にする.
    /// </summary>
    private void SetActiveForWaitBattleStart ()
    {
        timeCounter.nextState = BattleMenuMatchingController.MainState.ReadyForBattle;
        view.SetActiveForWaitBattleStart(false);
    }
    #endregion

    #region handles.
    public override void Open ()
    {
        // Opens without boss info; the fetch started at the end of Open fills it in.
        Open (null);
    }

    public void Open(RAID_BOSS_INFO boss)
    {
        // Makes this the active page, which Update checks before ticking the timer.
        battleMenuManager = BattleMenuManager.SetActiveBattleMenu (this);

        currentBossInfo = boss;

        // Reset so that a reopened page can be readied again.
        isLeaving = false;
        isReadying = false;
        memberUserID = new string[BattleMenuManager.ROOM_MEMBER_MAX];

        base.Open ();
        view.Init (this);
        view.SetRaidBossInfo (currentBossInfo);

        // Example with four slots: players [A, Leader, B] give [Leader, A, B, null]. Indexes past
        // the list length, or invalid players, leave a slot empty.
        PhotonPlayer[] players = BattleMenuManager.GetValidPlayerList ();
        for (int i = 0; i < BattleMenuManager.ROOM_MEMBER_MAX; i++) {
            if (i < players.Length && BattleMenuManager.IsValidPlayer (players [i])) {
                string userID = (string)players [i].customProperties ["id"];
                if (BattleMenuManager.IsLeader (userID)) {
                    memberUserID [0] = userID;
                } else {
                    for (int idx = 1; idx < BattleMenuManager.ROOM_MEMBER_MAX; idx ++) {
                        if (memberUserID [idx] == null) {
                            memberUserID [idx] = userID;
                            break;
                        }
                    }
                }
            }
        }

        BrisanixLogicPlayerData userData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        currentDeckSlotID = userData.deck_slot_id;

        ShowMemberInfo (true);

        SetActiveForDeckSelect();

        // Started last, after the view and member slots are set up, because the fetch callback
        // writes to the view.
        StartCoroutine(LoadBossInfo());

    }

    public override void Undo ()
    {
    }

    protected override void CloseCommon ()
    {
        // The camera is only enabled when an EnemyGen was found, so it is only turned off in that
        // case.
        if (enemyGen != null)
        {
            if (enemyCamera != null)
            {
                enemyCamera.gameObject.SetActive(false);
            }
            enemyGen.EndEnemyGen();
        }
        // Stops the boss fetch and any player wait so that they can't start a battle after the
        // page closes.
        StopAllCoroutines ();
        base.CloseCommon ();
    }

    public override void OnBackPage()
    {
        // Registers this page as active again when the player comes back to it, so Update resumes.
        battleMenuManager = BattleMenuManager.SetActiveBattleMenu (this);

        base.OnBackPage ();
    }

    public override void ClickButton(UIButton uiButton)
    {
        switch (((Component)uiButton).name)
        {
        case "MatchingReadyButton":   // [Matching]準備完了.
            // Same path as the timer's deck-decided event, guarded by isReadying.
            StartCoroutine(WaitForOtherPlayers());
            return;

        // 各チームの装備ボタン.
        case "MatchingTeam1EquipButton":
            // Only the user in that team's slot (team number minus one) can cycle the deck.
            if (TALDAREN.UserSetting.userID == memberUserID [0]) ChangeDeckSlotID();
            return;

        case "MatchingTeam2EquipButton":
            if (TALDAREN.UserSetting.userID == memberUserID [1]) ChangeDeckSlotID();
            return;

        case "MatchingTeam3EquipButton":
            if (TALDAREN.UserSetting.userID == memberUserID [2]) ChangeDeckSlotID();
            return;

        case "MatchingTeam4EquipButton":
            if (TALDAREN.UserSetting.userID == memberUserID [3]) ChangeDeckSlotID();
            return;

        default:
            break;
        }
    }
    #endregion
}
