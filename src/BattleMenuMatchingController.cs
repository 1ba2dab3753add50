/*
 * Runs the battle menu's matching page, where the room leader picks an opponent boss and then
 * members choose a deck before the battle starts. On Open, the controller picks a starting phase
 * from leader status and whether the room is a revenge room. It also records the room members and
 * starts coroutines that fetch boss info through BattleMenuManager and wait on dialogs or room
 * notices. A nested TimeCounter runs a countdown for each phase every frame and calls back when
 * boss or deck time runs out, which leads to the same steps as the buttons. The nested PageView
 * does all widget lookups and writes labels, sprites, a floor map and reward totals from the
 * server's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using GameServer;
using GameServer.Protocol;
using TALDAREN.Network;
using TALDAREN.Network.CommonResponse;
using ExitGames.Client.Photon;

/// <summary>
/// Page controller for the matching screen; timer callbacks, button clicks and room notices all end
/// in the SetActiveFor methods or the wait coroutines below.
/// </summary>
public class BattleMenuMatchingController : PageControllerBase<BattleMenuMatchingController>
{
    // フェーズ
    public enum MainState
    {
        /// <summary>
        /// No phase: nothing counts down; used after Reset and before Open picks a phase.
        /// </summary>
        None,
        /// <summary>
        /// Leader choosing the boss; the only state whose countdown raises bossDecidedEvent.
        /// </summary>
        MatchingSelect,
        /// <summary>
        /// Non-leader waiting for the leader; the boss time counts down for display only and raises
        /// no event.
        /// </summary>
        WaitMatchingSelect,
        /// <summary>
        /// Deck choice; entering it replaces the boss countdown with the deck countdown from master
        /// data.
        /// </summary>
        DeckSelect,
        /// <summary>
        /// Waiting for the battle to start; entering it zeroes both countdowns so the timer label
        /// clears.
        /// </summary>
        ReadyForBattle,
    }

    // 時間測定
    public class TimeCounter
    {
        /// <summary>
        /// Holds the current phase; each lambda registered below is that phase's per-frame step,
        /// run through Update.
        /// </summary>
        YmFsm<MainState> fsm = new YmFsm<MainState>();

        public TimeCounter()
        {
            // Starts with no phase and both timers at zero, so nothing counts down or fires until
            // the controller sets nextState.
            this.fsm.nextState = MainState.None;
            this.remainingBossSelectSec = 0;
            this.remainingDeckSelectSec = 0;

            this.fsm.RegisterState(MainState.None, () => { });

            // ボス選択中
            this.fsm.RegisterState(MainState.MatchingSelect, () =>
            {
                // The positive check makes the event fire once: after the value reaches zero or
                // below, nothing decrements, so bossDecidedEvent fires only on the frame it
                // crosses zero. With 30 seconds and 0.02-second frames that is about the 1500th
                // frame. Setting the value positive again rearms it.
                if (0 < this.remainingBossSelectSec)
                {
                    this.remainingBossSelectSec -= Time.deltaTime;
                    if (this.remainingBossSelectSec <= 0)
                    {
                        // Awake assigns this callback; the null check covers a counter used before
                        // that.
                        if (this.bossDecidedEvent != null)
                            this.bossDecidedEvent();
                    }
                }
            });

            // ボス選択中（クライアント用）
            this.fsm.RegisterState(MainState.WaitMatchingSelect, () =>
            {
                // No event here: a client learns the decision from the OnDecidedBoss notice
                // instead.
                if (0 < this.remainingBossSelectSec)
                {
                    this.remainingBossSelectSec -= Time.deltaTime;
                }
            });

            // デッキ選択中
            this.fsm.RegisterState(MainState.DeckSelect, () =>
            {
                // This branch runs only on the update where the fsm reports a change, so the deck
                // time is loaded once per entry and not every frame.
                if (this.fsm.isStateChanged)
                {
                    this.remainingBossSelectSec = 0;
                    // The boss timer is zeroed first because the controller's Update shows the
                    // boss value whenever deck time is not positive; otherwise leftover boss time
                    // would reappear after the deck timer ends.
                    this.remainingDeckSelectSec = Worker.WorkerMasterData.instance.constants.matching_deck_select_second;
                }
                if (0 < this.remainingDeckSelectSec)
                {
                    this.remainingDeckSelectSec -= Time.deltaTime;
                    // Same one-shot crossing rule as the boss countdown: deckDecidedEvent fires
                    // only on the frame the deck time drops to zero or below.
                    if (this.remainingDeckSelectSec <= 0)
                    {
                        if (this.deckDecidedEvent != null)
                            this.deckDecidedEvent();
                    }
                }
            });

            // 待機中
            this.fsm.RegisterState(MainState.ReadyForBattle, () =>
            {
                // Zeroing both timers on entry makes UpdateTimerLabel clear the label during the
                // wait.
                if (this.fsm.isStateChanged)
                {
                    this.remainingBossSelectSec = 0;
                    this.remainingDeckSelectSec = 0;
                }
            });
        }

        /// <summary>
        /// Setter only from outside: only the counter's state steps can invoke these callbacks.
        /// </summary>
        public Action bossDecidedEvent { private get; set; }
        public Action deckDecidedEvent { private get; set; }

        /// <summary>
        /// Forwarded straight to the fsm; apart from the constructor and Reset, only the
        /// controller's SetActiveFor methods write it.
        /// </summary>
        public MainState nextState { get { return this.fsm.nextState; } set { this.fsm.nextState = value; } }

        /// <summary>
        /// Writable from outside so the load coroutines can pause the boss countdown by zeroing it
        /// and restart it after a response.
        /// </summary>
        public float remainingBossSelectSec { get; set; }
        public float remainingDeckSelectSec { get; set; }

        /// <summary>
        /// Called on Open and on close so a reopened page does not inherit a running countdown or
        /// the previous phase.
        /// </summary>
        public void Reset()
        {
            this.remainingBossSelectSec = 0;
            this.remainingDeckSelectSec = 0;
            this.fsm.nextState = MainState.None;
        }

        /// <summary>
        /// Must be called once per frame to advance time; the controller calls it only while this
        /// page is the active controller, so no time passes while another page is shown.
        /// </summary>
        public void Update()
        {
            this.fsm.Update();
        }
    }

    /// <summary>
    /// Set by SetActiveBattleMenu in Open and OnBackPage; while it is null, Update does nothing.
    /// </summary>
    private BattleMenuManager battleMenuManager;
    /// <summary>
    /// Scene PlayerGen used to build the boss character whose max HP is sent when readying; found
    /// once and then cached.
    /// </summary>
    private PlayerGen playerGen;

    private GameInfoBrisanix.BattleMode currentBattleMode = GameInfoBrisanix.BattleMode.MULTIPLAY;

    /// <summary>
    /// Coop re-rolls allowed per opening; Open copies it into remainingMatchingTimes.
    /// </summary>
    const uint matchingTimes = 3;                           // 何回くじを引き直せるか
    /// <summary>
    /// Last non-null boss info shown; WaitForOtherPlayers builds the boss from it, so a successful
    /// load must come before readying.
    /// </summary>
    private TALDAREN.Network.CommonResponse.MATCHING_USER_INFO currentBossInfo;
    private uint remainingMatchingTimes;
    /// <summary>
    /// Room user IDs by display slot: index 0 is the leader and the rest follow in the order found;
    /// null marks an empty slot.
    /// </summary>
    private string[] memberUserID;
    /// <summary>
    /// Deck slot in the range 1 to 3, cycled by the local user's equip button and sent when
    /// readying.
    /// </summary>
    private int currentDeckSlotID;
    /// <summary>
    /// Set by the OnDecidedBoss notice; the leader and client wait coroutines poll it.
    /// </summary>
    private bool isDecidedBoss;
    private bool isLeaving;
    /// <summary>
    /// Lets the ready sequence start only once, even if the deck timer and the Ready button both
    /// trigger it; the timer callbacks also check it.
    /// </summary>
    private bool isReadying;
    /// <summary>
    /// Leader status captured at Open; a member promoted later still cannot re-roll or confirm the
    /// boss, and still reloads on boss-change notices.
    /// </summary>
    private bool isLeaderWhenItsOpen;

    private TimeCounter timeCounter;

    private PageView view = new PageView();

    /// <summary>
    /// The callbacks are wired once per component here, so Open can reset the counter without
    /// wiring them again.
    /// </summary>
    void Awake()
    {
        this.timeCounter = new TimeCounter();
        this.timeCounter.bossDecidedEvent = () =>
        {
            // Skipped while leaving or once readying has begun, so a late timeout cannot restart
            // the boss decision.
            if (this.isLeaving)
                return;
            if (this.isReadying)
                return;
            // A boss timeout takes the same steps as the OK button: mark the boss decided, then
            // show the notice dialog.
            BattleMenuManager.SetDecidedBossForLeader();
            this.StartCoroutine(this.DecidedBossNoticeDialogForLeader());
        };
        this.timeCounter.deckDecidedEvent = () =>
        {
            if (this.isLeaving)
                return;
            if (this.isReadying)
                return;
            // A deck timeout takes the same steps as the Ready button.
            this.SetActiveForWaitBattleStart();
            this.StartCoroutine(this.WaitForOtherPlayers());
        };
    }

    void Update()
    {
        // The countdowns and label freeze while another page controller is active.
        if (this.battleMenuManager == null || !this.battleMenuManager.IsActivePageController(this))
            return;

        this.timeCounter.Update();

        // The deck countdown is shown while it is positive, otherwise the boss countdown; a zero
        // value clears the label.
        this.view.UpdateTimerLabel(0 < this.timeCounter.remainingDeckSelectSec ? this.timeCounter.remainingDeckSelectSec : this.timeCounter.remainingBossSelectSec);
    }

    /// <summary>
    /// Builds the boss character in PlayerGen from the server's player status and ends only when
    /// setup is complete, so callers can read its stats right after yielding to it.
    /// </summary>
    static public IEnumerator WaitMakeBoss(PlayerGen playerGen, TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS playerStatus)
    {
        PlayerGen.EquipmentsDesc ed = CharacterViewHelper.GetEquipmentsDesc(playerStatus);

        List<TALDAREN.Network.CommonResponse.SubDescription.Skills> skillList = new List<TALDAREN.Network.CommonResponse.SubDescription.Skills>();
        // Active skills come first, then passive ones; null entries in either equipment array are
        // dropped.
        foreach (var skill in playerStatus.equipments.askl)
        {
            if (skill != null) skillList.Add(skill);
        }
        foreach (var skill in playerStatus.equipments.pskl)
        {
            if (skill != null) skillList.Add(skill);
        }

        playerGen.SpawnMyPlayer(playerStatus.status.lv, ed, playerStatus.figure, skillList.ToArray(), false);

        // 造り終わってなかったら待つ（スキルセットがパッシブは待たないので）
        while (!playerGen.isCompleteSetup)
        {
            // Checks again once per frame until PlayerGen reports setup complete.
            yield return null;
        }
    }

    /// マップに表示するためのボス情報を読み込み
    IEnumerator LoadBossInfoForLeader(bool isFirst = false)
    {
        // Shows a loading icon for the requests and removes it when the using block exits.
        using (new BattleMenuUtility.DisposableLoadingIcon("RoomsMatchingUserInfo..."))
        {
            // Zeroing the timer pauses the leader's countdown during the requests, so the boss
            // cannot time out while a new one loads.
            this.timeCounter.remainingBossSelectSec = 0;

            // The first load only fetches the boss already matched; each re-roll asks the server
            // for a new match first.
            if (!isFirst)
            {
                yield return this.StartCoroutine(this.battleMenuManager.RequestMatchingForMasterSide());
            }

            yield return this.StartCoroutine(this.battleMenuManager.RequestGetMatchingUserInfo((response, err) =>
            {
                if (err == AsyncRequestError.None)
                {
                    // On an error nothing is shown, and the previous boss stays in
                    // currentBossInfo.
                    this.ShowBossInfo(response);
                }
            }));

            // The full selection time restarts after each load, whether or not the request
            // succeeded, so a re-roll also resets the clock.
            this.timeCounter.remainingBossSelectSec = Worker.WorkerMasterData.instance.constants.matching_boss_select_second;
        }
    }

    /// マップに表示するためのボス情報を読み込み
    IEnumerator LoadBossInfo()
    {
        // Same pause and restart as the leader version but with no new match request; clients and
        // revenge rooms use it to show the boss the leader holds.
        this.timeCounter.remainingBossSelectSec = 0;
        yield return this.StartCoroutine(this.battleMenuManager.RequestGetMatchingUserInfo((response, err) =>
        {
            if (err == AsyncRequestError.None)
            {
                this.ShowBossInfo(response);
            }
        }));
        this.timeCounter.remainingBossSelectSec = Worker.WorkerMasterData.instance.constants.matching_boss_select_second;
    }

    // マスターボスを決定、通知を出して、選択中フェーズへ
    IEnumerator DecidedBossNoticeDialogForLeader()
    {
        // Dialog shown to the leader while the room confirms the decision.
        var waitDialog = new DialogManager.WaitDialog("Common/BrisanixWaitDialogContainer", LocalizeManager.Get("BattleMenu_Dialog_007_001"));
        if (waitDialog != null)
        {
            this.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(waitDialog));

            // The loop ends only when more than one second has passed and the OnDecidedBoss notice
            // has arrived, so the dialog stays up at least that long even if the notice comes at
            // once.
            float waitSec = 0;
            while (waitSec <= 1.0f || !this.isDecidedBoss)
            {
                waitSec += Time.deltaTime;
                yield return null;
            }

            // The dialog is closed and its isDone flag awaited before deck selection appears, so
            // the deck buttons are not shown under a closing dialog.
            waitDialog.Close();
            while (!waitDialog.isDone)
            {
                yield return null;
            }

            // Enters deck selection, which loads the deck countdown on the next counter step.
            this.SetActiveForDeckSelect();
        }
    }

    IEnumerator WaitForDecidedBossForClient()
    {
        var waitDialog = new DialogManager.WaitDialog("Common/BrisanixWaitDialogContainer", LocalizeManager.Get("BattleMenu_Dialog_008_001"));
        if (waitDialog != null)
        {
            this.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(waitDialog));

            // Polled each frame; on disconnect it shows the connection error dialog and stops
            // without entering deck selection.
            while (!this.isDecidedBoss)
            {
                if (!PhotonNetwork.connected)
                {
                    RPCManager.instance.ShowDialog_ConnectionError();
                    yield break;
                }
                yield return null;
            }

            // Reloads after the decision so the client shows the boss actually chosen, not one
            // seen during the leader's re-rolls.
            yield return this.StartCoroutine(this.LoadBossInfo());

            waitDialog.Close();
            while (!waitDialog.isDone)
            {
                yield return null;
            }

            this.SetActiveForDeckSelect();
        }
    }

    // 他プレイヤーの待機
    IEnumerator WaitForOtherPlayers()
    {
        // Only the first call runs; the flag stays set for the rest of this opening, until Open
        // clears it.
        if (this.isReadying)
        {
            yield break;
        }
        this.isReadying = true;

        // Both modes run the same steps: build the boss, read its max HP, send it with the deck
        // slot through the manager's WaitForOtherPlayers, check a quest, then start the battle.
        // They differ in the indicator, the quest ID and the start call.
        if (this.currentBattleMode == GameInfoBrisanix.BattleMode.SINGLEPLAY)
        {
            using (new BattleMenuUtility.DisposableLoadingIcon("WaitForOtherPlayers..."))
            {
                yield return this.StartCoroutine(WaitMakeBoss(this.playerGen, this.currentBossInfo.player_status));

                var characterStatus = this.playerGen.GetCharacterStatus();
                // The max HP comes from the boss just built, so WaitMakeBoss must finish before
                // this call.
                yield return this.StartCoroutine(this.battleMenuManager.WaitForOtherPlayers(this.currentDeckSlotID, characterStatus._MaxHP));

                yield return this.StartCoroutine(SingletonMonoBehaviour<BrisanixQuestManager>.instance.CheckClearQuestCoroutine(SingletonMonoBehaviour<BrisanixQuestManager>.instance.GetCompleteID_QuestType021()));
            }

            this.battleMenuManager.SingleBattleStart();
        }
        else if (this.currentBattleMode == GameInfoBrisanix.BattleMode.MULTIPLAY)
        {
            // Coop shows a wait dialog rather than a loading icon and keeps it up until all the
            // steps below finish.
            var waitDialog = new DialogManager.WaitDialog("Common/BrisanixWaitDialogContainer", LocalizeManager.Get("BattleMenu_Dialog_009_001"));
            this.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(waitDialog));
            yield return this.StartCoroutine(WaitMakeBoss(this.playerGen, this.currentBossInfo.player_status));

            var characterStatus = this.playerGen.GetCharacterStatus();
            yield return this.StartCoroutine(this.battleMenuManager.WaitForOtherPlayers(this.currentDeckSlotID, characterStatus._MaxHP));

            yield return this.StartCoroutine(SingletonMonoBehaviour<BrisanixQuestManager>.instance.CheckClearQuestCoroutine(SingletonMonoBehaviour<BrisanixQuestManager>.instance.GetCompleteID_QuestType019()));

            // The sound plays and the dialog closes only after the manager's wait and the quest
            // check return.
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_464);
            waitDialog.Close();
            while (!waitDialog.isDone)
            {
                yield return null;
            }
            this.battleMenuManager.CoopBattleStart();
        }
    }

    //　メンバー変更通知
    void OnUpdateMember()
    {
        // Refreshes the slots without first-time hiding, so the slot of a recorded member who left
        // stays visible.
        this.ShowMemberInfo(false);
    }

    //　リーダー変更通知
    void OnChangeLeader()
    {
        // A member who becomes leader marks the boss decided at once instead of getting the
        // selection controls, since isLeaderWhenItsOpen stays false for them.
        if (BattleMenuManager.IsLeader())
            BattleMenuManager.SetDecidedBossForLeader();
    }

    //　強敵変更通知
    void OnChangeBoss()
    {
        // Only members who were not leader at Open reload; the opening leader shows each boss from
        // its own loads.
        if (!this.isLeaderWhenItsOpen)
            this.StartCoroutine(this.LoadBossInfo());
    }

    //　強敵決定通知
    void OnDecidedBoss()
    {
        // Unblocks the wait coroutines, and the refresh shows ready marks for recorded members
        // with no valid player.
        this.isDecidedBoss = true;
        this.ShowMemberInfo(false);
    }

    // メンバー情報を表示
    void ShowMemberInfo(bool isFirst)
    {
        // memberUserID must already be filled by Open; view slot numbers are 1-based, so index 0
        // fills the MatchingTeam1 widgets.
        for (var i = 0; i < BattleMenuManager.ROOM_MEMBER_MAX; i++)
        {
            var player = BattleMenuManager.GetPlayerFromUserID(this.memberUserID[i]);
            this.view.ShowMemberInfo(i + 1, player, this.memberUserID[i], isFirst, this.isDecidedBoss);
        }
    }

    void ShowBossInfo(TALDAREN.Network.CommonResponse.MATCHING_USER_INFO info)
    {
        // A null response leaves the previous boss and its display in place.
        if (info == null)
            return;
        this.currentBossInfo = info;
        this.view.SetBossInfo(info, true);
    }

    /// <summary>
    /// Each SetActiveFor method sets the timer phase and the visible buttons together, so the
    /// countdown and the controls stay in step.
    /// </summary>
    void SetActiveForLeader()
    {
        this.timeCounter.nextState = MainState.MatchingSelect;
        view.SetActiveForLeader();
    }

    void SetActiveForClient()
    {
        this.timeCounter.nextState = MainState.WaitMatchingSelect;
        view.SetActiveForClient();
    }

    void SetActiveForDeckSelect()
    {
        this.timeCounter.nextState = MainState.DeckSelect;
        view.SetActiveForDeckSelect();
    }

    void SetActiveForWaitBattleStart()
    {
        this.timeCounter.nextState = MainState.ReadyForBattle;
        view.SetActiveForWaitBattleStart();
    }

    /// <summary>
    /// Single play shows the cost and disables the button when the player's resource is short; coop
    /// shows how many re-rolls are left.
    /// </summary>
    void SetActiveOnMatchingChangeButton()
    {
        if (this.currentBattleMode == GameInfoBrisanix.BattleMode.SINGLEPLAY)
        {
            var userData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
            var cost = BattleMenuManager.GetSingleCost();
            var hasCost = userData.GetResource(cost.type) >= cost.value;
            this.view.ShowMatchingChangeButtonForSingle(cost, hasCost);
        }
        else
        {
            this.view.ShowMatchingChangeButtonForCoop(this.remainingMatchingTimes);
        }
    }

    /// <summary>
    /// スロット入れ替え
    /// </summary>
    void ChangeDeckSlotID()
    {
        // Cycles 1, 2, 3 and back to 1: from 3 the value becomes 4, which is past the limit and
        // wraps to 1; a starting 0 becomes 1.
        this.currentDeckSlotID = this.currentDeckSlotID + 1;
        if (this.currentDeckSlotID > 3)
        {
            this.currentDeckSlotID = 1;
        }
        // The new slot goes to BattleMenuManager; this field's copy is what readying sends.
        BattleMenuManager.SetDeckSlotID(this.currentDeckSlotID);
    }

    public override void Open()
    {
        // Opening without a mode means coop.
        this.Open(GameInfoBrisanix.BattleMode.MULTIPLAY);
    }

    public void Open(GameInfoBrisanix.BattleMode battleMode)
    {
        // Registers this page as the active battle menu, which Update checks before running the
        // timers.
        this.battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);
        this.remainingMatchingTimes = BattleMenuMatchingController.matchingTimes;
        // Clears any countdown and phase left from an earlier opening before the new phase is
        // chosen.
        this.timeCounter.Reset();
        // A fresh array each time, so member IDs from an earlier room are not carried over.
        this.memberUserID = new string[BattleMenuManager.ROOM_MEMBER_MAX];
        this.isDecidedBoss = false;
        this.isLeaving = false;
        this.isReadying = false;
        this.currentBattleMode = battleMode;

        if (this.playerGen == null)
        {
            // The scene lookup runs only on the first Open; later openings reuse the cached
            // reference.
            this.playerGen = GameObject.FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
        }

        base.Open();

        // ボスのView初期化
        view.Init(this);
        // Clears every boss field and the floor map before any load, so the previous boss is not
        // shown while the new request runs.
        view.InitBossInfo();

        // 自分が部屋を作ったリーダーか
        var isRevengeRoom = BattleMenuManager.IsRevengeRoom(PhotonNetwork.room);
        if (BattleMenuManager.IsLeader())
        {
            this.isLeaderWhenItsOpen = true;

            if (!isRevengeRoom)
            {
                this.SetActiveForLeader();
                // First load for the leader, so no new match is requested.
                this.StartCoroutine(this.LoadBossInfoForLeader(true));
            }
            else
            {
                //　リベンジ時はそのまま決定フェーズへ
                this.SetActiveForDeckSelect();
                // The boss is loaded for display only, and the leader marks it decided at once, so
                // no selection countdown or OK press is needed.
                this.StartCoroutine(this.LoadBossInfo());
                BattleMenuManager.SetDecidedBossForLeader();
            }
        }
        else
        {
            this.isLeaderWhenItsOpen = false;

            if (!isRevengeRoom)
            {
                this.SetActiveForClient();
                this.StartCoroutine(this.LoadBossInfo());
                this.StartCoroutine(this.WaitForDecidedBossForClient());
            }
            else
            {
                //　リベンジ時はそのまま決定フェーズへ
                this.SetActiveForDeckSelect();
                this.StartCoroutine(this.LoadBossInfo());
                // Clients in a revenge room get a message dialog instead of the wait-for-leader
                // dialog.
                var messageDialog = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", LocalizeManager.Get("BattleMenu_Dialog_013_001"));
                this.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(messageDialog));
            }
        }
        // Runs after the phase is set so the change button matches the mode and the re-roll count
        // just reset.
        this.SetActiveOnMatchingChangeButton();

        // Builds the slot order: the leader goes to index 0 and each other valid player to the
        // first empty index from 1. Players past ROOM_MEMBER_MAX, invalid players, and non-leaders
        // beyond the free slots are left out.
        var memberArray = BattleMenuManager.GetValidPlayerList();
        for (var i = 0; i < BattleMenuManager.ROOM_MEMBER_MAX; i++)
        {
            if (i < memberArray.Length && BattleMenuManager.IsValidPlayer(memberArray[i]))
            {
                var userid = (string)memberArray[i].customProperties["id"];
                if (BattleMenuManager.IsLeader(userid))
                {
                    this.memberUserID[0] = userid;
                }
                else
                {
                    for (var j = 1; j < BattleMenuManager.ROOM_MEMBER_MAX; j++)
                    {
                        if (this.memberUserID[j] == null)
                        {
                            this.memberUserID[j] = userid;
                            break;
                        }
                    }
                }
            }
        }

        var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        // The deck slot starts from the saved player data, so the equip button cycles from the
        // player's current slot.
        this.currentDeckSlotID = playerData.deck_slot_id;

        // First fill: slots with no valid player are hidden, along with their ready marks.
        this.ShowMemberInfo(true);
    }
    
    /// <summary>
    /// Nothing to undo on this page.
    /// </summary>
    public override void Undo(){ }
    protected override void CloseCommon()
    {
        // Stops the countdown so no timeout callback fires after the page closes.
        this.timeCounter.Reset();
        base.CloseCommon();
    }

    public override void OnBackPage()
    {
        // Registers again on return so Update resumes the timers for this page.
        this.battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);
        base.OnBackPage();
    }

    public override void ClickButton(UIButton uiButton)
    {
        // Dispatches on the clicked widget's name; unknown names do nothing.
        switch (uiButton.name)
        {
            // The back button has no action here.
            case "MatchingBackButton":
                break;
            case "MatchingChangeButton":
                // ボスをくじで取り直し
                if (BattleMenuManager.IsLeader() && this.isLeaderWhenItsOpen)
                {
                    // No re-roll at zero. In coop the counter limits re-rolls, while single play
                    // spends the cost instead and leaves the counter unchanged.
                    if (this.remainingMatchingTimes > 0)
                    {
                        if (this.currentBattleMode == GameInfoBrisanix.BattleMode.SINGLEPLAY)
                        {
                            // 単独のときは残金チェック
                            var cost = BattleMenuManager.GetSingleCost();
                            var userData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
                            var hasCost = userData.GetResource(cost.type) >= cost.value;
                            if (hasCost)
                            {
                                // The cost is paid before the new match is requested; with too
                                // little resource the click does nothing.
                                Singleton<LogicResource>.instance.Pay(cost);
                                this.StartCoroutine(this.LoadBossInfoForLeader());
                            }
                        }
                        else
                        {
                            // The counter drops before the request starts, so a quick second press
                            // sees the new count.
                            this.remainingMatchingTimes--;
                            this.StartCoroutine(this.LoadBossInfoForLeader());
                        }

                        //　変更ボタンの表示切り替え
                        this.SetActiveOnMatchingChangeButton();

                        // Using the last coop re-roll decides the boss at once: starting from 3,
                        // the third press takes the count to 0 and runs the same steps as the OK
                        // button while that new boss is still loading.
                        var isTimeout = this.remainingMatchingTimes <= 0;
                        if (isTimeout)
                        {
                            BattleMenuManager.SetDecidedBossForLeader();
                            this.StartCoroutine(this.DecidedBossNoticeDialogForLeader());
                        }
                    }
                }
                break;
            case "MatchingOkButton":
                // 強敵決定ボタン押下時
                if (BattleMenuManager.IsLeader() && this.isLeaderWhenItsOpen)
                {
                    // Same steps as the boss timeout: mark decided, then show the notice until the
                    // room confirms.
                    BattleMenuManager.SetDecidedBossForLeader();
                    this.StartCoroutine(this.DecidedBossNoticeDialogForLeader());
                }
                break;
            case "MatchingReadyButton":
                // スロット決定時
                this.SetActiveForWaitBattleStart();
                this.StartCoroutine(this.WaitForOtherPlayers());
                break;
            // Each team equip button cycles the deck slot only when that slot belongs to the local
            // user; the four cases differ only in the index.
            case "MatchingTeam1EquipButton":
                // スロット入れ替え
                if (UserSetting.userID == this.memberUserID[0])
                {
                    this.ChangeDeckSlotID();
                }
                break;
            case "MatchingTeam2EquipButton":
                // スロット入れ替え
                if (UserSetting.userID == this.memberUserID[1])
                {
                    this.ChangeDeckSlotID();
                }
                break;
            case "MatchingTeam3EquipButton":
                // スロット入れ替え
                if (UserSetting.userID == this.memberUserID[2])
                {
                    this.ChangeDeckSlotID();
                }
                break;
            case "MatchingTeam4EquipButton":
                // スロット入れ替え
                if (UserSetting.userID == this.memberUserID[3])
                {
                    this.ChangeDeckSlotID();
                }
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Holds widget references found under the page container and writes all of this page's
    /// display; the controller reaches widgets only through it.
    /// </summary>
    public class PageView : PageViewBase
    {
        GameObject pageContainer;
        GameObject leftContainer;
        GameObject rightContainer;
        /// <summary>
        /// Raid boss panel, shown in place of the right container by SetRaidBossInfo.
        /// </summary>
        GameObject raidBossContaier;
        /// <summary>
        /// Countdown label, also reused by SetChallengeStageName.
        /// </summary>
        UILabel compTimerLabel;

        /// <summary>
        /// Floor tile prefab for the boss map, kept across Init calls.
        /// </summary>
        GameObject mapFloorItemPrefab;

        public override void Init(IPageController pageController)
        {
            // Must run before the other view methods, which use these fields.
            this.pageContainer = pageController.pageContainer;
            this.leftContainer = pageContainer.FindChild("MatchingLeftContainer");
            this.rightContainer = pageContainer.FindChild("MatchingRightContainer");
            this.raidBossContaier = pageContainer.FindChild("MatchingRaidBossContainer");
            this.compTimerLabel = pageContainer.FindComponentAll<UILabel>("MatchingTimerLabel");

            if (this.mapFloorItemPrefab == null)
            {
                // Loaded only when not already held, so the resource is loaded once per view.
                this.mapFloorItemPrefab = Resources.Load("Prefabs/UI/BattleMenu/MatchingMapFloorItem") as GameObject;
            }
        }

        public void UpdateTimerLabel(float sec)
        {
            if (this.compTimerLabel == null)
                return;

            if (sec <= 0)
            {
                this.compTimerLabel.text = string.Empty;
            }
            else
            {
                // Shows whole seconds rounded up by adding 1 before truncating: 4.3 shows 5 and
                // 0.2 shows 1, so 1 stays on screen until the time reaches zero.
                var text = LocalizeManager.Get("BattleMenu_005_001", (int)(sec + 1));
                this.compTimerLabel.text = text;
            }
        }

        public void InitBossInfo()
        {
            // Resets to the normal boss panel, hiding the raid panel.
            this.rightContainer.SetActive(true);
            this.raidBossContaier.SetActive(false);

            var pageContainer = this.rightContainer;
            pageContainer.ChangeActive("MatchingBossPlayerFaceSprite", false);
            pageContainer.ChangeActive("MatchingBossPlayerHairSprite", false);
            pageContainer.ChangeLabel("MatchingBossLvLabel", string.Empty);
            pageContainer.ChangeLabel("MatchingBossNameLabel", string.Empty);
            pageContainer.ChangeLabel("MatchingBossGuildLabel", string.Empty);
            pageContainer.ChangeLabel("MatchingBossHonorLabel", string.Empty);
            pageContainer.ChangeLabel("MatchingPrizeHonorPlusLabel", string.Empty);
            pageContainer.ChangeLabel("MatchingPrizeHonorMinusLabel", string.Empty);
            pageContainer.ChangeLabel("MatchingPrizeGoldLabel", string.Empty);
            pageContainer.ChangeLabel("MatchingPrizeManaLabel", string.Empty);
            pageContainer.ChangeLabel("MatchingPrizeIchorLabel", string.Empty);

            var mapBgSprite = pageContainer.FindChild("MatchingMapBgSprite");
            if (mapBgSprite != null)
            {
                // Object.Destroy defers removal to the end of the frame, so the child count and
                // indexes stay stable during this loop and every child is removed.
                for (int i = 0; i < mapBgSprite.transform.childCount; i++)
                {
                    UnityEngine.Object.Destroy(mapBgSprite.transform.GetChild(i).gameObject);
                }
            }

            pageContainer.ChangeActive("MatchingBossBgSprite", false);

            var difficultyRoot = pageContainer.FindChild("DifficultyTextContainer");
            if (difficultyRoot != null)
            {
                difficultyRoot.ChangeLabel("NumberLabel", string.Empty);
                difficultyRoot.ChangeLabel("DifficultyRankLabel", string.Empty);
            }
        }

        /// <summary>
        /// Puts a name in the timer label; a later UpdateTimerLabel call overwrites it.
        /// </summary>
        public void SetChallengeStageName(string name)
        {
            this.compTimerLabel.text = name;
        }

        public void SetBossInfo(TALDAREN.Network.CommonResponse.MATCHING_USER_INFO info, bool isOnlineBattle)
        {
            // The normal boss panel is shown and the raid panel hidden, as in InitBossInfo.
            this.rightContainer.SetActive(true);
            this.raidBossContaier.SetActive(false);

            var pageContainer = this.rightContainer;
            pageContainer.ChangeActive("MatchingBossBgSprite", true);

            var lvLabel = LocalizeManager.Get("BattleMenu_005_004", info.player_status.status.lv);
            pageContainer.ChangeLabel("MatchingBossLvLabel", lvLabel);
            var nameLabel = LocalizeManager.Get("BattleMenu_005_006", info.player_status.name);
            pageContainer.ChangeLabel("MatchingBossNameLabel", nameLabel);
            var honorLabel = LocalizeManager.Get("BattleMenu_005_005", info.player_status.status.honor_point);
            pageContainer.ChangeLabel("MatchingBossHonorLabel", honorLabel);
            var rankSprite = pageContainer.FindComponentAll<UISprite>("MatchingBossRankSprite");
            // The rank sprite is enabled only for online battles, though its league icon is set
            // either way.
            rankSprite.enabled = isOnlineBattle;
            BattleMenuUtility.SetLeagueIcon(pageContainer, "MatchingBossRankSprite", info.player_status.status.league_id);

            pageContainer.ChangeActive("MatchingBossPlayerFaceSprite", true);
            pageContainer.ChangeActive("MatchingBossPlayerHairSprite", true);
            BattleMenuUtility.ChangeFaceIcon(pageContainer, "MatchingBossPlayerFaceSprite", "MatchingBossPlayerHairSprite", info.player_status.figure);

            var weaponMasterId = info.player_status.equipments.wpn_info.id;
            BattleMenuUtility.SetEquipButtonSprite(pageContainer, "MatchingBossEquipSprite", weaponMasterId, null);

            var weaponMaster = Worker.WorkerMasterData.instance.GetEquipmentInfo(weaponMasterId);
            // The attribute icon and level label are set only when the weapon is found in master
            // data; otherwise they keep their earlier values.
            if (weaponMaster != null)
            {
                var attrSpriteName = BrisanixAttributeDesc.attributeSpriteNames[weaponMaster.attr];
                pageContainer.ChangeSprite("PropertySprite", attrSpriteName);
                BattleMenuUtility.SetEquipLvLabel(pageContainer, "LvLabel", (BrisanixEquipmentCategoryType)weaponMaster.equipment_type, info.player_status.equipments.wpn_info.lv, weaponMaster.max_lv, false);
            }

            // These two labels are searched for in the whole page container, not only the right
            // container.
            var numberText = this.pageContainer.FindComponentAll<UILabel>("NumberLabel");
            var rankText = this.pageContainer.FindComponentAll<UILabel>("DifficultyRankLabel");
            BattleMenuUtility.SetCastleDifficultySprite(rankText, numberText, info);

            // Without a guild the guild sprite is hidden, and the guild label keeps its previous
            // text.
            if (info.player_status.guild != null)
            {
                pageContainer.ChangeActive("MatchingBossGuildSprite", true);
                BattleMenuUtility.SetGuildIcon(pageContainer, "MatchingBossGuildSprite", info.player_status.guild.symbol_id);
                var guildLabel = LocalizeManager.Get("BattleMenu_005_007", info.player_status.guild.name);
                pageContainer.ChangeLabel("MatchingBossGuildLabel", guildLabel);
            }
            else
            {
                pageContainer.ChangeActive("MatchingBossGuildSprite", false);
            }

            #region Floor Map
            {
                var mapBgSprite = pageContainer.FindChild("MatchingMapBgSprite");
                if (mapBgSprite != null && this.mapFloorItemPrefab != null)
                {
                    for (int i = 0; i < mapBgSprite.transform.childCount; i++)
                    {
                        UnityEngine.Object.Destroy(mapBgSprite.transform.GetChild(i).gameObject);
                    }

                    // The floor map is a 5 by 5 grid.
                    var gridW = 5;
                    var gridH = 5;

                    // Convert xz coord to (fx, fz) floor index.
                    Func<int, int> filterX = (fx) =>
                    {
                        // Mirrors x: x 0 becomes column 4 and x 4 becomes column 0; z is kept as
                        // is.
                        return gridW - fx - 1;
                    };
                    Func<int, int> filterZ = (fz) =>
                    {
                        return fz;
                    };

                    // Occupancy table indexed as fx + fz * gridW, filled in a first pass so the
                    // second pass can check neighbours. For x 0 and z 2 the index is 4 + 2 * 5 =
                    // 14.
                    bool[] existFloorHash = new bool[((gridW + 1) * (gridH + 1))];
                    foreach (var f in info.floor_list)
                    {
                        var fx = filterX(f.x);
                        var fz = filterZ(f.z);
                        existFloorHash[fx + fz * gridW] = true;
                    }

                    foreach (var f in info.floor_list)
                    {
                        // One tile is created per floor in the list, parented under the map
                        // background.
                        var obj = UnityEngine.Object.Instantiate(this.mapFloorItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                        var layoutItemParam = obj.GetComponent<LayoutItemParam>();

                        var fx = filterX(f.x);
                        var fz = filterZ(f.z);

                        obj.transform.parent = mapBgSprite.gameObject.transform;
                        // Position is the prefab's LayoutItemParam offset plus column or row times
                        // its scale.
                        obj.transform.localPosition = new Vector3(
                            layoutItemParam.offsetX + fx * layoutItemParam.scaleX,
                            layoutItemParam.offsetY + fz * layoutItemParam.scaleY,
                            0);
                        obj.transform.localRotation = Quaternion.identity;
                        // In the door flags that follow, a tile checks only its neighbours at fz +
                        // 1 and fx + 1 within the grid, so each pair of adjacent floors gets one
                        // door, drawn by the tile nearer the origin.
                        obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                        // Door presence flags south-to-north
                        obj.ChangeActive("MatchingMapDoorDSprite", (((fz + 1) < gridH) && existFloorHash[fx + (fz + 1) * gridW]));
                        // Door presence flags west-to-east
                        obj.ChangeActive("MatchingMapDoorRSprite", (((fx + 1) < gridW) && existFloorHash[(fx + 1) + fz * gridW]));

                        // Tiles whose user_floor_id equals this constant are tinted red and all
                        // others white.
                        var CURRENT_USER_FLOOR_ID = 2;
                        // Current cugrent mark.
                        obj.ChangeColor<UISprite>("MatchingMapFloorSprite", (f.user_floor_id == CURRENT_USER_FLOOR_ID) ? Color.red : Color.white);
                    }
                }
            }
            #endregion

            // Rewards are written last, into the same right container.
            ShowBossReward(info);
        }

        public void SetRaidBossInfo(GameServer.Protocol.RAID_BOSS_INFO boss)
        {
            // Raid display swaps the panels the other way from SetBossInfo.
            this.rightContainer.SetActive(false);
            this.raidBossContaier.SetActive(true);

            var container = this.raidBossContaier;
            container.ChangeActive("MatchingBossBgSprite", true);

            RaidMaster master = null;
            // If the raid boss ID is missing from master data, only the background sprite is set
            // and the HP is not updated.
            if (Worker.WorkerMasterData.instance.raidMaster.TryGetValue(boss.mst_raid_boss_id, out master))
            {
                container.ChangeSprite("PropertySprite", BrisanixAttributeDesc.attributeSpriteNames[master.attr]);

                RaidBossSkinMaster skin = null;
                // Icon and name are set only when the skin is found; level and energy are set
                // either way.
                if (Worker.WorkerMasterData.instance.raidSkinMaster.TryGetValue(master.skin_id, out skin))
                {
                    BattleMenuUtility.SetRaidBossLargeIcon(container, "RaidBossSprite", skin);
                    container.ChangeLabel("MatchingBossHdrLabel", LocalizeManager.Get(skin.name));
                }
                container.ChangeLabel("MatchingBossLvLabel", LocalizeManager.Get("Raid_005_002", master.lv));
                container.ChangeLabel("OrbUseLabel", LocalizeManager.Get("Raid_005_008", master.energy));

                this.UpdateRaidBossHP(boss);
            }
        }

        public void UpdateRaidBossHP(GameServer.Protocol.RAID_BOSS_INFO boss)
        {
            var container = this.raidBossContaier;
            // The HP label gets current and max HP as two format arguments.
            container.ChangeLabel("HPLabel", LocalizeManager.Get("Raid_005_005", new ArrayList { boss.hp, boss.max_hp }));
            var progressBar = container.FindComponentAll<UIProgressBar>();
            if (progressBar != null)
            {
                // Float division gives the bar fill: 250 of 1000 HP sets 0.25.
                progressBar.value = (float)boss.hp / (float)boss.max_hp;
            }
        }

        /// <summary>
        /// 報酬表示
        /// </summary>
        public void ShowBossReward(TALDAREN.Network.CommonResponse.MATCHING_USER_INFO info)
        {
            var pageContainer = this.rightContainer;
            var gold = 0;
            var mana = 0;
            var darkMana = 0;

            // Rewards are summed over every unit that has resources; units with null resources add
            // nothing. Two units with 100 and 250 gold show 350.
            foreach (var unit in info.unit_list)
            {
                if (unit.resources != null)
                {
                    gold += unit.resources.gold;
                    mana += unit.resources.mana;
                    darkMana += unit.resources.darkmana;
                }
            }

            // Honor gained and lost are shown as the server sends them.
            var plus = info.win_honor_point;
            var minus = info.lose_honor_point;
            var coef = 1.0f;

            pageContainer.ChangeLabel("MatchingPrizeHonorPlusLabel", LocalizeManager.Get("BattleMenu_005_016", plus));
            pageContainer.ChangeLabel("MatchingPrizeHonorMinusLabel", LocalizeManager.Get("BattleMenu_005_019", minus));
            pageContainer.ChangeLabel("MatchingPrizeGoldLabel", LocalizeManager.Get("BattleMenu_005_017", (int)(gold * coef)));
            pageContainer.ChangeLabel("MatchingPrizeManaLabel", LocalizeManager.Get("BattleMenu_005_018", (int)(mana * coef)));
            // The ichor label is always cleared.
            pageContainer.ChangeLabel("MatchingPrizeIchorLabel", string.Empty);
        }


        /// <summary>
        /// Fills a team slot from local logic player data rather than room properties; isActive
        /// false hides the slot.
        /// </summary>
        public void ShowMemberInfo(int slot, BrisanixLogicPlayerData playerData, bool isActive)
        {
            var pageContainer = this.leftContainer;
            var teamButton = pageContainer.FindChild("MatchingTeam" + slot + "Button");
            if (teamButton == null)
                return;
            teamButton.SetActive(isActive);

            if (isActive)
            {
                // The weapon shown comes from the deck at the player's current deck slot.
                var weapon_slot_id = playerData.brisanixDecks[LogicPlayerData.GetDeckIndex(playerData.deck_slot_id)].user_weapon_id;
                var equipInfo = playerData.brisanixEquipments.GetEquipInfo(weapon_slot_id);

                var lvLabel = LocalizeManager.Get("BattleMenu_005_004", playerData.level);
                teamButton.ChangeLabel("MatchingTeam" + slot + "LvLabel", lvLabel);
                var nameLabel = LocalizeManager.Get("BattleMenu_005_006", playerData.name);
                teamButton.ChangeLabel("MatchingTeam" + slot + "NameLabel", nameLabel);
                // deck_slot_id must be 0 to 3 to index this array; 1 to 3 pick the three set keys
                // and 0 an empty key.
                var nameText = new string[] { string.Empty, "BattleMenu_005_022", "BattleMenu_005_023", "BattleMenu_005_024" }[playerData.deck_slot_id];
                var setLabel = LocalizeManager.Get(nameText);
                teamButton.ChangeLabel("SetLabel" + slot, setLabel);

                var weaponImageName = "MatchingTeam" + slot + "EquipButton";
                var weaponMasterId = equipInfo.id;
                BattleMenuUtility.SetEquipButtonSprite(teamButton, weaponImageName, weaponMasterId, null);
                // In this overload the equip button is always disabled.
                teamButton.ChangeDisabled(weaponImageName, true);
                var weaponMaster = Worker.WorkerMasterData.instance.GetEquipmentInfo(weaponMasterId);
                if (weaponMaster != null)
                {
                    var attrSpriteName = BrisanixAttributeDesc.attributeSpriteNames[weaponMaster.attr];
                    teamButton.ChangeSprite("PropertySprite", attrSpriteName);
                    BattleMenuUtility.SetEquipLvLabel(teamButton, "LvLabel", BrisanixEquipmentCategoryType.WEAPON, equipInfo.lv, weaponMaster.max_lv, false);
                }

                BattleMenuUtility.ChangeFaceIcon(
                    teamButton,
                    "MatchingTeam" + slot + "PlayerFaceSprite",
                    "MatchingTeam" + slot + "PlayerHairSprite",
                    playerData.figure
               );

                // League 0 means no rank icon.
                var isSetRankIcon = (playerData.league_id != 0);
                teamButton.ChangeActive("MatchingTeam" + slot + "RankSprite", isSetRankIcon);
                if (isSetRankIcon)
                {
                    BattleMenuUtility.SetLeagueIcon(teamButton, "MatchingTeam" + slot + "RankSprite", playerData.league_id);
                }
                // Guild presence is decided by the guild ID, while the label uses the guild name.
                if (!string.IsNullOrEmpty(playerData.guildId))
                {
                    pageContainer.ChangeActive("MatchingTeam" + slot + "GuildSprite", true);
                    var guildLabel = LocalizeManager.Get("BattleMenu_005_007", playerData.guildName);
                    pageContainer.ChangeLabel("MatchingTeam" + slot + "GuildLabel", guildLabel);
                    BattleMenuUtility.SetGuildIcon(pageContainer, "MatchingTeam" + slot + "GuildSprite", playerData.guildSymbolId);
                }
                else
                {
                    pageContainer.ChangeActive("MatchingTeam" + slot + "GuildSprite", false);
                }
            }
            // The ready mark is always hidden here.
            teamButton.ChangeActive("OK" + slot + "Sprite", false);

        }

        /// <summary>
        /// Fills a team slot from a room player's custom properties; each property is optional, and
        /// a missing one leaves that widget as it was.
        /// </summary>
        public void ShowMemberInfo(int slot, PhotonPlayer player, string memberUserId, bool isFirst, bool isDecidedBoss)
        {
            var teamButton = this.pageContainer.FindChild("MatchingTeam" + slot + "Button");
            if (teamButton == null)
                return;

            if (player != null && BattleMenuManager.IsValidPlayer(player))
            {
                teamButton.SetActive(true);
                var props = player.customProperties;
                if (props.ContainsKey("lv"))
                {
                    var lvLabel = LocalizeManager.Get("BattleMenu_005_004", props["lv"]);
                    teamButton.ChangeLabel("MatchingTeam" + slot + "LvLabel", lvLabel);
                }
                if (props.ContainsKey("name"))
                {
                    var nameLabel = props["name"].ToString();
                    teamButton.ChangeLabel("MatchingTeam" + slot + "NameLabel", nameLabel);
                }
                if (props.ContainsKey("deck_slot_id"))
                {
                    // The property must hold a boxed int from 0 to 3 to pass the cast and index
                    // the set keys.
                    var nameText = new string[] { string.Empty, "BattleMenu_005_022", "BattleMenu_005_023", "BattleMenu_005_024" }[(int)props["deck_slot_id"]];
                    var setLabel = LocalizeManager.Get(nameText);
                    teamButton.ChangeLabel("SetLabel" + slot, setLabel);
                }
                if (props.ContainsKey("weapon_master_id"))
                {
                    var weaponImageName = "MatchingTeam" + slot + "EquipButton";
                    var weaponMasterId = (int)props["weapon_master_id"];
                    BattleMenuUtility.SetEquipButtonSprite(teamButton, weaponImageName, weaponMasterId, null);
                    // Every equip button except your own is disabled, since cycling your own deck
                    // goes through the click handler.
                    teamButton.ChangeDisabled(weaponImageName, UserSetting.userID == memberUserId);
                    var weaponMaster = Worker.WorkerMasterData.instance.GetEquipmentInfo(weaponMasterId);
                    if (weaponMaster != null)
                    {
                        var attrSpriteName = BrisanixAttributeDesc.attributeSpriteNames[weaponMaster.attr];
                        teamButton.ChangeSprite("PropertySprite", attrSpriteName);
                        // The weapon level falls back to 1 when the property is absent.
                        var weaponEquipLv = props.ContainsKey("weapon_equip_lv") ? (int)props["weapon_equip_lv"] : 1;
                        BattleMenuUtility.SetEquipLvLabel(teamButton, "LvLabel", BrisanixEquipmentCategoryType.WEAPON, weaponEquipLv, weaponMaster.max_lv, false);
                    }
                }

                BattleMenuUtility.ChangeFaceIcon(
                    teamButton,
                    "MatchingTeam" + slot + "PlayerFaceSprite",
                    "MatchingTeam" + slot + "PlayerHairSprite",
                    props
               );
                // Without league_id the rank sprite is hidden and 0 is passed for the icon.
                var isSetRankIcon = props.ContainsKey("league_id");
                teamButton.ChangeActive("MatchingTeam" + slot + "RankSprite", isSetRankIcon);
                BattleMenuUtility.SetLeagueIcon(teamButton, "MatchingTeam" + slot + "RankSprite", isSetRankIcon ? (uint)((int)props["league_id"]) : 0u);
                if (props.ContainsKey("guild_name"))
                {
                    teamButton.ChangeActive("MatchingTeam" + slot + "GuildSprite", true);
                    var guildLabel = LocalizeManager.Get("BattleMenu_005_007", props["guild_name"].ToString());
                    teamButton.ChangeLabel("MatchingTeam" + slot + "GuildLabel", guildLabel);
                    // guild_symbol_id is read whenever guild_name exists, so a player must set
                    // both.
                    BattleMenuUtility.SetGuildIcon(teamButton, "MatchingTeam" + slot + "GuildSprite", (uint)(int)props["guild_symbol_id"]);
                }
                else
                {
                    teamButton.ChangeActive("MatchingTeam" + slot + "GuildSprite", false);
                }
                if (props.ContainsKey("ready_for_battle_start"))
                {
                    // Only the value 1 shows the ready mark; without the property the mark stays
                    // as it was.
                    var isOK = ((int)props["ready_for_battle_start"] == 1);
                    this.pageContainer.ChangeActive("OK" + slot + "Sprite", isOK);
                }
            }
            else
            {
                // 最初だけfalseにする
                if (isFirst)
                {
                    // On the first fill, a slot with no valid player is hidden along with its
                    // ready mark.
                    teamButton.SetActive(false);
                    this.pageContainer.ChangeActive("OK" + slot + "Sprite", false);
                }
                else
                {
                    // Later refreshes keep a recorded member's slot visible even with no valid
                    // player, and show its ready mark once the boss is decided.
                    teamButton.SetActive(memberUserId != null);
                    this.pageContainer.ChangeActive("OK" + slot + "Sprite", (memberUserId != null) && isDecidedBoss);
                }
            }
        }

        /// <summary>
        /// Leader phase: re-roll and OK are shown, orb and ready hidden; the back button is hidden
        /// unless asked for.
        /// </summary>
        public void SetActiveForLeader(bool isEnableBackButton = false)
        {
            this.pageContainer.ChangeActive("MatchingBackButton", isEnableBackButton);
            this.rightContainer.ChangeActive("MatchingChangeButton", true);
            this.rightContainer.ChangeActive("MatchingOkButton", true);
            this.rightContainer.ChangeActive("MatchingOrbButton", false);
            this.rightContainer.ChangeActive("MatchingReadyButton", false);
        }

        /// <summary>
        /// Client phase: all four right-side buttons are hidden while waiting for the leader.
        /// </summary>
        public void SetActiveForClient(bool isEnableBackButton = false)
        {
            this.pageContainer.ChangeActive("MatchingBackButton", isEnableBackButton);
            this.rightContainer.ChangeActive("MatchingChangeButton", false);
            this.rightContainer.ChangeActive("MatchingOkButton", false);
            this.rightContainer.ChangeActive("MatchingOrbButton", false);
            this.rightContainer.ChangeActive("MatchingReadyButton", false);
        }

        /// <summary>
        /// Deck phase: orb and ready are shown, and the boss buttons are hidden.
        /// </summary>
        public void SetActiveForDeckSelect(bool isEnableBackButton = false)
        {
            this.pageContainer.ChangeActive("MatchingBackButton", isEnableBackButton);
            this.rightContainer.ChangeActive("MatchingChangeButton", false);
            this.rightContainer.ChangeActive("MatchingOkButton", false);
            this.rightContainer.ChangeActive("MatchingOrbButton", true);
            this.rightContainer.ChangeActive("MatchingReadyButton", true);
        }

        /// <summary>
        /// Same button set as deck selection; a second Ready press is absorbed by the controller's
        /// isReadying flag.
        /// </summary>
        public void SetActiveForWaitBattleStart(bool isEnableBackButton = false)
        {
            this.pageContainer.ChangeActive("MatchingBackButton", isEnableBackButton);
            this.rightContainer.ChangeActive("MatchingChangeButton", false);
            this.rightContainer.ChangeActive("MatchingOkButton", false);
            this.rightContainer.ChangeActive("MatchingOrbButton", true);
            this.rightContainer.ChangeActive("MatchingReadyButton", true);
        }

        /// <summary>
        /// 変更ボタンの表示（マルチ）
        /// </summary>
        public void ShowMatchingChangeButtonForCoop(uint remainingMatchingTimes)
        {
            // Coop layout: the count label replaces the cost icon and value.
            var changeButton = this.rightContainer.FindChild("MatchingChangeButton");
            if (changeButton != null)
            {
                changeButton.ChangeActive("GoldIconSprite", false);
                changeButton.ChangeActive("GoldValueLabel", false);
                changeButton.ChangeActive("MatchingChangeLabel", true);
                changeButton.ChangeActive("MatchingChange2Label", false);
                changeButton.ChangeActive("MatchingChangeNumberLabel", true);
                changeButton.ChangeLabel("MatchingChangeLabel", LocalizeManager.Get("BattleMenu_005_008"));
                changeButton.ChangeLabel("MatchingChangeNumberLabel", LocalizeManager.Get("BattleMenu_005_020", remainingMatchingTimes));
                var button = changeButton.GetComponent<UIButton>();
                if (button != null)
                {
                    // At zero re-rolls the button stays visible but is disabled.
                    button.isEnabled = remainingMatchingTimes != 0;
                }
            }
        }

        /// <summary>
        /// 変更ボタンの表示（シングル）
        ///     料金がかかる場合は表示しておく
        ///     シングルプレイ時にしか使わない表示。
        /// </summary>
        public void ShowMatchingChangeButtonForSingle(Cost cost, bool hasCost)
        {
            // Single-play layout: the cost icon and value replace the re-roll count.
            var changeButton = this.rightContainer.FindChild("MatchingChangeButton");
            if (changeButton != null)
            {
                changeButton.ChangeActive("GoldIconSprite", true);
                changeButton.ChangeActive("GoldValueLabel", true);
                changeButton.ChangeActive("MatchingChangeLabel", false);
                changeButton.ChangeActive("MatchingChange2Label", true);
                changeButton.ChangeActive("MatchingChangeNumberLabel", false);
                changeButton.ChangeLabel("GoldValueLabel", LocalizeManager.Get("BattleMenu_005_021", string.Empty));
                changeButton.ChangeLabel("MatchingChange2Label", LocalizeManager.Get("BattleMenu_005_008"));
                changeButton.ChangeLabel("GoldValueLabel", LocalizeManager.Get("BattleMenu_005_021", cost.value));
                changeButton.ChangeLabel("MatchingChange2Label", LocalizeManager.Get("BattleMenu_005_008"));
                // Red cost text and a disabled button when the player cannot pay.
                changeButton.ChangeColor<UILabel>("GoldValueLabel", hasCost ? Color.white : Color.red);
                var button = changeButton.GetComponent<UIButton>();
                if (button != null)
                {
                    button.isEnabled = hasCost;
                }
            }
        }
    }
}
