/*
 * Drives a replay page that lists the player's battle logs in a defense tab and an attack tab,
 * shows one log in a detail panel, and starts replays or revenge rooms from them. WaitOpen fetches
 * the log response once and keeps it in masterLogs, and both tabs and the detail panel draw from
 * that same response. Unread state is tracked locally in hasOpenedType and hasReadLogList and the
 * player's new-log counter. It is sent to the server in one batch by SendReadLog, which runs
 * before every path that leaves the page (close, back, replay, revenge room, profile, visit).
 * Server calls are coroutines that poll a flag set by the connection's callback, so callers simply
 * yield on them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using UnityEngine;

/// <summary>
/// The replay handlers call GetComponent&lt;GoBattleButton&gt;() on this object, and this attribute
/// makes Unity add that component alongside the controller.
/// </summary>
[RequireComponent(typeof(GoBattleButton))]
public class ReplayController : PageControllerBase<ReplayController>
{
    /// <summary>
    /// Picks which list tab is showing. It is also copied into the shared game info as the replay
    /// type when a replay starts.
    /// </summary>
    public enum Type
    {
        Defense,
        Attack,
    }

    /// <summary>
    /// Set only by OpenAttackLogPanel and OpenDefenseLogPanel. Undo uses it to return from the
    /// detail panel to the list it was opened from.
    /// </summary>
    private Type type { get; set; }
    /// <summary>
    /// The whole server response, holding both defense_logs and attack_logs plus container_url. It
    /// is not cleared in Open, so after one successful fetch later opens reuse it; it is only set
    /// back to null when a fetch fails.
    /// </summary>
    private BattleLogsList.Response masterLogs = null;
    /// <summary>
    /// Invitable-user list for private revenge rooms. Open resets it, so it is fetched at most once
    /// per page visit, unless the fetch returns null.
    /// </summary>
    private RoomsPrivateUsers.Response privateUsersCache = null;
    private UIButtonsAsTab topTab = new UIButtonsAsTab();
    /// <summary>
    /// Only the presence of a key matters. SendReadLog marks every unread log of a tab as read if
    /// that tab was shown with data, and the whole set is cleared only after a successful read
    /// request.
    /// </summary>
    private Dictionary<Type, bool> hasOpenedType = new Dictionary<Type, bool>();
    /// <summary>
    /// Logs waiting to be reported as read, keyed by room_id so a log queued twice is sent once.
    /// </summary>
    private Dictionary<string, BattleLogsList.BATTLE_LOG> hasReadLogList = new Dictionary<string, BattleLogsList.BATTLE_LOG>();

    /// <summary>
    /// Child containers found under pageContainer on each Open. CloseAllPanel toggles them, so they
    /// must be assigned before any panel method runs.
    /// </summary>
    private GameObject defPanel;
    private GameObject attPanel;
    private GameObject defInPanel;
    private GameObject backButton;
    /// <summary>
    /// Loaded from Resources on first Open only, then reused.
    /// </summary>
    GameObject listItemPrefab = null;
    GameObject defInUserPrefab = null;

    public override void Open()
    {
        base.Open();
        // Clears per-visit state so a new visit refetches invitable users and starts with no
        // pending read reports.
        privateUsersCache = null;
        hasReadLogList.Clear();
        if (listItemPrefab == null)
            listItemPrefab = Resources.Load("Prefabs/UI/Replay/ReplayListButton") as GameObject;
        if (defInUserPrefab == null)
            defInUserPrefab = Resources.Load("Prefabs/UI/Replay/ReplayDefInListButton") as GameObject;

        defPanel = pageContainer.FindChild("ReplayDefContainer");
        attPanel = pageContainer.FindChild("ReplayAttContainer");
        defInPanel = pageContainer.FindChild("ReplayDefInContainer");
        backButton = pageContainer.FindChild("LobbyBackButton");

        // Both tab badges start hidden; ShowBadge sets them again once a list has been drawn.
        pageContainer.ChangeActive("TagAttUnreadSprite", false);
        pageContainer.ChangeActive("TagDefUnreadSprite", false);

        backButton.SetActive(false);
        // CloseAllPanel only deactivates the panels, so list items built on an earlier visit stay
        // in their grids and ShowLogList reuses them.
        CloseAllPanel();
        // Tab order is defense, attack, guild. ClickButton passes every clicked button to
        // topTab.SelectTab before acting on it.
        topTab.Setup(new List<UIButton> { 
            pageContainer.FindComponentAll<UIButton>("TagDefLogButton"),
            pageContainer.FindComponentAll<UIButton>("TagAttLogBuuton"),
            pageContainer.FindComponentAll<UIButton>("TagGuildLogBuuton"),
        });

        var tagContainer = pageContainer.FindChild("ReplayTagContainer");
        var replayRecCheck = tagContainer.FindComponentAll<UIToggle>("Background");
        // The toggle is optional in the layout; without it the recording setting is left
        // untouched.
        if (replayRecCheck != null) {
            // When the device cannot record, the setting is forced off, the checkbox is disabled
            // and hidden, and its label is replaced with a localized message.
            if (!BrisanixEveryPlayController.IsRecordingSupported) {
                replayRecCheck.value = false;
                replayRecCheck.enabled = false;
                GameInfoBrisanix.instance.SetReplayRecording(false);
                replayRecCheck.gameObject.SetActive(false);
                tagContainer.ChangeLabel("CheckBoxLabel", LocalizeManager.Get("Replay_002_019"));
            } else {
                // The checkbox mirrors the stored recording preference each time the page opens.
                replayRecCheck.value = GameInfoBrisanix.instance.replayRecording;
                replayRecCheck.enabled = true;
                // The handler is added only while onChange has no valid delegate, so repeated
                // Opens don't stack duplicate handlers on the same toggle.
                if (!EventDelegate.IsValid(replayRecCheck.onChange)) {
                    EventDelegate.Set(replayRecCheck.onChange, () => {
                        bool value = replayRecCheck.value;
                        // Support is checked again when the value changes, so the preference is
                        // only stored while recording is possible.
                        if (BrisanixEveryPlayController.IsRecordingSupported) {
                            GameInfoBrisanix.instance.SetReplayRecording(value);
                        }
                    });
                }
            }
        }
        // The log fetch and the first panel happen asynchronously, after Open returns.
        StartCoroutine(WaitOpen());
    }

    /// <summary>
    /// Handles the back action. A visible back button means the detail panel is showing, so it goes
    /// back to the list for the current type without leaving the page. Otherwise pending read
    /// reports are sent and the base page undo runs afterwards.
    /// </summary>
    public override void Undo()
    {
        if (backButton.GetActive())
        {
            switch (type)
            {
                case Type.Defense:
                    OpenDefenseLogPanel(masterLogs);
                    break;
                case Type.Attack:
                    OpenAttackLogPanel(masterLogs);
                    break;
            }
        }
        else
        {
            // The base undo runs in the callback, and that callback is invoked whether or not the
            // read request succeeded.
            StartCoroutine(SendReadLog(() => {
                base.Undo();
            }));
        }
    }

    /// <summary>
    /// Wraps the friend request coroutine so the static popup callback can start it on this
    /// controller.
    /// </summary>
    private void FriendsApply(string userId, string userName)
    {
        StartCoroutine(FriendController.instance.WaitRequestFriendsApply(userId, userName));
    }

    /// <summary>
    /// Shows the attack tab using the already fetched response; with a null response only the empty
    /// panel is shown.
    /// </summary>
    void OpenAttackLogPanel(BattleLogsList.Response info)
    {
        CloseAllPanel();
        type = Type.Attack;
        attPanel.SetActive(true);
        // The back button is only for the detail panel, so list views hide it.
        backButton.SetActive(false);

        // 防御ログは必ず最初に取得している。なので要求する必要はない。
        if (info != null)
        {
            // Recording the tab as opened means SendReadLog will later report all its unread logs
            // as read.
            hasOpenedType[Type.Attack] = true;
            ShowLogList(attPanel, listItemPrefab, info.attack_logs, true);
        }
    }

    /// <summary>
    /// Same flow as the attack tab but with defense_logs. WaitOpen calls this first after the
    /// fetch.
    /// </summary>
    void OpenDefenseLogPanel(BattleLogsList.Response info)
    {
        CloseAllPanel();
        type = Type.Defense;
        defPanel.SetActive(true);
        backButton.SetActive(false);

        if (info != null)
        {
            hasOpenedType[Type.Defense] = true;
            ShowLogList(defPanel, listItemPrefab, info.defense_logs, false);
        }
    }

    /// <summary>
    /// Hides all three panels, so exactly one is visible after any Open*Panel call.
    /// </summary>
    void CloseAllPanel()
    {
        defPanel.SetActive(false);
        attPanel.SetActive(false);
        defInPanel.SetActive(false);
    }

    /// <summary>
    /// Replaces the list with the detail panel for one log and shows the back button that Undo
    /// relies on. Opening an unread log queues it for the read report and drops the local new-log
    /// counter by one right away.
    /// </summary>
    void OpenLogDetailPanel(BattleLogsList.BATTLE_LOG logInfo, bool isAttackSide)
    {
        CloseAllPanel();
        defInPanel.SetActive(true);
        backButton.SetActive(true);

        // 未読情報を更新する。
        if (!logInfo.is_read)
        {
            // Setting is_read here means SendReadLog's loops skip this log later, so the counter
            // is decremented only once for it.
            hasReadLogList[logInfo.room_id] = logInfo;
            logInfo.is_read = true;
            // battle log count decrease.
            var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
            // The counter is clamped at zero; a value of 0 stays 0.
            if (playerData.battle_log_new_amount > 0) playerData.battle_log_new_amount--;
        }

        // The detail prefab fills the attacker grid inside defInPanel.
        ShowLogDetailPanel(defInPanel, defInUserPrefab, logInfo, isAttackSide);

        // リプレイボタン
        var replayButton = defInPanel.FindComponentAll<UIButton>("ReplayButton");
        if (replayButton)
        {
            // A replay is offered only when the log's proto_ver equals the integer form of the
            // running bundle version; any other log hides the button.
            if (logInfo.proto_ver == ApplicationVersion.ToInt(BuildInfomation.bundleVersion))
            {
                EventDelegate.Set(replayButton.onClick, () =>
                {
                    var goBattle = GetComponent<GoBattleButton>();
                    if (goBattle)
                    {
                        // The replay target comes from the shared response's container_url plus
                        // this log's room_id, which is written into both replayRoomID and roomID.
                        GameInfoBrisanix.instance.replayContainerUrl = masterLogs.container_url;
                        GameInfoBrisanix.instance.replayRoomID = logInfo.room_id;
                        GameInfoBrisanix.instance.roomID = logInfo.room_id;
                        GameInfoBrisanix.instance.replayType = type;
                        GameInfoBrisanix.instance.isRaid = false;
                        // Read reports go out before the replay starts, because the replay leaves
                        // this page.
                        StartCoroutine(SendReadLog(() =>
                        {
                            StartCoroutine(GoReplay(goBattle));
                        }));
                    }
                });
            }
            else
            {
                // Hidden, not just disabled, so old logs show no replay option.
                replayButton.gameObject.SetActive(false);
            }
        }

        // 仕返しボタン
        var revengeButton = defInPanel.FindComponentAll<UIButton>("RevengeButton");
        // The detail panel uses the same revenge-button rules as the list rows.
        SetupRevengeButton(revengeButton, logInfo);
    }

    /// <summary>
    /// Runs the revenge flow for one log: find the attacking leader, check orbs and shield, ask
    /// public or private, for private pick invitees, then request the room. Any cancel or missing
    /// prerequisite ends the coroutine with no request sent. On success the button shows the
    /// in-preparation state and the room page opens. Known target errors show a dialog naming the
    /// leader, and any other failure shows the common network error dialog.
    /// </summary>
    public IEnumerator CreateRevengeRoom(UIButton revengeButton, BattleLogsList.BATTLE_LOG revengeRoom)
    {
        BattleLogsList.BATTLE_LOGS_USER leader = null;
        // The first attacker flagged is_leader is the revenge target. A log with no leader ends
        // the flow silently.
        foreach (var player in revengeRoom.attack_users)
        {
            if (player.is_leader)
            {
                leader = player;
                break;
            }
        }
        if (leader == null)
            yield break;
        var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        // 所持しているオーブが1個以上あること。
        if (playerData.orb_num == 0)
        {
            yield return StartCoroutine(BattleMenuUtility.NotEnoughOrbDialog());
            yield break;
        }

        // Shield ok...
        bool isShieldOk = true;
        // The shield dialog runs only when the player currently has a shield. A negative answer
        // sets isShieldOk to false and stops the flow.
        if (BattleMenuManager.HasShield())
        {
            yield return StartCoroutine(BattleMenuUtility.ShieldConfirmDialog((isOk) => { isShieldOk = isOk; }));
        }
        if (!isShieldOk) 
        {
            yield break;
        }

        // フレンド・ギルドルーム確認ダイアログ表示
        bool? isFriendRoom = null;
        // isFriendRoom stays null if the dialog closes by any button other than the two create
        // buttons. inviteUsers stays null for a public room and is passed as null to the create
        // request.
        string[] inviteUsers = null;
        var isFriendDialog = new RevengeDialog();
        yield return SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.StartCoroutine(
                    SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(isFriendDialog, false, (buttonName) =>
        {
            switch (buttonName)
            {
                case "CreateRoomButton":
                    isFriendRoom = false;
                    break;
                case "CreatePrivateButton":
                    isFriendRoom = true;
                    break;
            }
        }));
        // Null means the dialog was dismissed without choosing, so nothing is created.
        if (isFriendRoom == null)
            yield break;

        if (isFriendRoom.Value)
        {
            // The cache avoids a second server call when the player retries revenge during the
            // same visit.
            if (privateUsersCache == null)
            {
                BrisanixGameSystemManager.instance.StartLoadSpinner(true);
                // 招待可能ユーザー一覧の取得
                yield return StartCoroutine(RequestPrivateUsers((response, err) =>
                {
                    // The response is stored whatever the error value. A null response leaves the
                    // cache null and the flow ends below.
                    privateUsersCache = response;
                }));
                BrisanixGameSystemManager.instance.StopLoadSpinner();
            }

            // フレンド・ギルドルーム用の招待可能リストを作成
            if (privateUsersCache != null)
            {
                // Capacity is set to the full list size because either list may hold every member.
                var friendList = new List<USER_STATUS_BY_LIST_WITH_TYPE>(privateUsersCache.list.Count);
                var guildMembers = new List<USER_STATUS_BY_LIST_WITH_TYPE>(privateUsersCache.list.Count);

                for (var i = 0; i < privateUsersCache.list.Count; i++)
                {
                    var member = privateUsersCache.list[i];
                    // A member who is both friend and guild member is added to both lists.
                    if (member.is_friend)
                    {
                        friendList.Add(member);
                    }
                    if (member.is_guild)
                    {
                        guildMembers.Add(member);
                    }
                }

                // 招待相手選択パネルの表示
                SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.oneTimeBeforePageController = this;
                // The invite panel is told to return to this page, and receives the revenge log
                // along with the two candidate lists.
                SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.Open(friendList, guildMembers, revengeRoom);

                // Polls one frame at a time until the invite panel closes.
                while (SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.isOpen)
                {
                    yield return null;
                }

                // isCreateRoom separates confirm from cancel. The selected IDs are copied out
                // before ResetSelectedUsers clears them for the next use.
                if (SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.isCreateRoom)
                {
                    inviteUsers = SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.selectedUserIds.ToArray();
                    SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.ResetSelectedUsers();
                }
                else
                {
                    yield break; // キャンセルならここで処理終了
                }
            }
            else
            {
                yield break;
            }
        }

        // 部屋生成リクエスト(ボタン押せないようにしてくれる)
        var battleMenuManager = BattleMenuManager.GetInstance();
        bool isSuccess = false;
        var revengeTargetError = RoomsCreate.RevengeTargetErrorStatus.None;
        // The callback reports both a success flag and a reason code. The code stays None when the
        // failure has no specific reason.
        yield return StartCoroutine(battleMenuManager.CreateRevengeRoom(inviteUsers, revengeRoom, (bool result, RoomsCreate.RevengeTargetErrorStatus errorCode) =>
        {
            isSuccess = result;
            revengeTargetError = errorCode;
        }));

        // Success changes revenge_status locally to 2 and redraws the button, so it shows the
        // in-preparation label without refetching the logs.
        if (isSuccess)
        {
            // 仕返しを実行してたらローカルでボタンを変更しておく
            revengeRoom.revenge_status = 2; // 仕返し準備中
            SetupRevengeButton(revengeButton, revengeRoom);

            // 部屋生成に成功したら部屋画面へ移動
            yield return StartCoroutine(SingletonMonoBehaviour<ReplayController>.instance.SendReadLog(() =>
            {
                // The battle menu opens first, then the room page, which is set to return to this
                // controller.
                BattleMenuUtility.OnOpenBattleMenu();
                SingletonMonoBehaviour<BattleMenuRoomController>.instance.oneTimeBeforePageController = this;
                SingletonMonoBehaviour<BattleMenuRoomController>.instance.Open();
            }));
        }
        else if (revengeTargetError != RoomsCreate.RevengeTargetErrorStatus.None) // 失敗の理由がわかる場合
        {
            // 理由を表示して終わり
            BrisanixConfirmDialogS errorDialog = null;
            switch (revengeTargetError)
            {
                case RoomsCreate.RevengeTargetErrorStatus.UnderAttack:
                    // Each known reason uses the same title key and a message key formatted with
                    // the leader's name.
                    errorDialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Replay_008_001"), LocalizeManager.Get("Replay_008_003", leader.name));
                    break;
                case RoomsCreate.RevengeTargetErrorStatus.HasShield:
                    errorDialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Replay_008_001"), LocalizeManager.Get("Replay_008_004", leader.name));
                    break;
                case RoomsCreate.RevengeTargetErrorStatus.OnPlay:
                    errorDialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Replay_008_001"), LocalizeManager.Get("Replay_008_002", leader.name));
                    break;
            }

            // A reason code other than the three handled ones leaves errorDialog null, so no
            // dialog is shown.
            if (errorDialog != null)
            {
                yield return StartCoroutine(
                    SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(errorDialog, false, (buttonName) => { }));
            }
        }
        else
        {
            // 失敗してたら
            // ボタンの表示をリロードする
            revengeRoom.revenge_status = 2; // 仕返し準備中
            SetupRevengeButton(revengeButton, revengeRoom);
            // This branch also sets the in-preparation status and redraws the button before the
            // generic network error dialog.
            yield return StartCoroutine(BattleMenuManager.ConfirmCommonNetworkErrorDialog(() => { }));
        }
    }

    /// <summary>
    /// Fills a tab's grid from logs and wires each row's buttons. Rows are built only when the grid
    /// is empty. Later calls reuse the existing children in order and just refresh the NEW mark,
    /// the buttons and the icon mode, pairing child i with logs[i].
    /// </summary>
    void ShowLogList(GameObject container, GameObject listItemPrefab, BattleLogsList.BATTLE_LOG[] logs, bool isAttackSide)
    {
        var compGrid = container.FindComponentAll<UIGrid>();
        var scrollView = container.FindComponentAll<UIScrollView>();
        
        List<GameObject> listItemCache = null;
        // An empty grid means this tab has not been built since the controller was created, or it
        // had no logs.
        if (compGrid.transform.childCount == 0)
        {
            listItemCache = MakeLogList(listItemPrefab, logs, isAttackSide, compGrid);
        }
        else
        {
            // Reuses the rows built before, which keeps per-row components such as popup makers
            // from earlier calls.
            listItemCache = compGrid.GetChildList().ConvertAll(child => child.gameObject);
        }

        // The tab's empty-state background shows when there are no rows. For example, zero defense
        // logs shows DefSubstituteBgSprite.
        container.ChangeActive(isAttackSide ? "AttSubstituteBgSprite" : "DefSubstituteBgSprite", listItemCache.Count == 0);

        // The scroll position resets on every display, including when the rows are reused.
        scrollView.ResetPositionPlus(compGrid);

        for (int i = 0; i < listItemCache.Count; i++)
        {
            var listItem = listItemCache[i];
            var logInfo = logs[i];
            // Each row captures its own flag, so toggling one row's icons leaves the others alone.
            var isShowWeapon = false;

            // NEWマーク
            listItem.ChangeActive("NewSprite", !logInfo.is_read);
            
            var changeButton = listItem.FindComponentAll<UIButton>("ChangeBuuton");
            if (changeButton != null)
            {
                // Each click flips between face icons and weapon icons. An attack row has one
                // opponent icon slot, and a defense row has one slot per attacker.
                EventDelegate.Set(changeButton.onClick, () => {
                    isShowWeapon = !isShowWeapon;
                    ChangeFaceOrWeaponIcon(listItem, isAttackSide, isAttackSide ? 1 : logInfo.attack_users.Length, isShowWeapon);
                });
            }
            // Every display starts in face mode, even if the row was left showing weapons.
            ChangeFaceOrWeaponIcon(listItem, isAttackSide, isAttackSide ? 1 : logInfo.attack_users.Length, false);

            var detailButton = listItem.FindComponentAll<UIButton>("DetailButton");
            if (detailButton != null)
            {
                EventDelegate.Set(detailButton.onClick, () =>
                {
                    OpenLogDetailPanel(logInfo, isAttackSide);
                });
            }
            var replayButton = listItem.FindComponentAll<UIButton>("ReplayButton");
            if (replayButton != null)
            {
                if (logInfo.proto_ver == ApplicationVersion.ToInt(BuildInfomation.bundleVersion))
                {
                    replayButton.gameObject.SetActive(true);
                    // The replay setup matches the one in OpenLogDetailPanel: store the target,
                    // send read reports, then run GoReplay.
                    EventDelegate.Set(replayButton.onClick, () =>
                    {
                        var goBattle = GetComponent<GoBattleButton>();
                        if (goBattle)
                        {
                            GameInfoBrisanix.instance.replayContainerUrl = masterLogs.container_url;
                            GameInfoBrisanix.instance.replayRoomID = logInfo.room_id;
                            GameInfoBrisanix.instance.roomID = logInfo.room_id;
                            GameInfoBrisanix.instance.replayType = type;
                            GameInfoBrisanix.instance.isRaid = false;
                            StartCoroutine(SendReadLog(() => {
                                StartCoroutine(GoReplay(goBattle));
                            }));

                        }
                    });
                }
                else
                {
                    replayButton.gameObject.SetActive(false);
                }
            }

            // 仕返しボタン
            var revengeButton = listItem.FindComponentAll<UIButton>("RevengeButton");
            // This call runs on reused rows as well, so a status changed locally, such as 2 after
            // a revenge, is redrawn.
            SetupRevengeButton(revengeButton, logInfo);
        }

        // Called after every list display so the defense badge count follows the latest local read
        // state.
        ShowBadge();
    }

    /// <summary>
    /// Shows the revenge button according to revenge_status. Status 0 hides it. Status 2 and 3 show
    /// fixed labels, and 3 also turns off the button sprite and switches to the second label. Only
    /// status 1 sets a click handler that starts CreateRevengeRoom. Any other non-zero value shows
    /// the button without touching its labels.
    /// </summary>
    void SetupRevengeButton(UIButton revengeButton, BattleLogsList.BATTLE_LOG logInfo)
    {
        // Rows or panels without a revenge button are skipped.
        if (revengeButton == null) return;

        var isEnableRevengeButton = (logInfo.revenge_status != 0);
        revengeButton.gameObject.SetActive(isEnableRevengeButton);
        // Whether the button is marked disabled is passed to ChangeDisabled as the check
        // revenge_status == 1.
        NGUIBridge.ChangeDisabled(revengeButton.gameObject, logInfo.revenge_status == 1);
        var sprite = revengeButton.GetComponent<UISprite>();
        var revengeLabel = revengeButton.gameObject.FindComponentAll<UILabel>("RevengeLabel");
        var revengedLabel = revengeButton.gameObject.FindComponentAll<UILabel>("RevengedLabel");
        if (logInfo.revenge_status == 2) // 仕返し準備中
        {
            sprite.enabled = true;
            revengeLabel.gameObject.SetActive(true);
            revengedLabel.gameObject.SetActive(false);
            revengeLabel.text = LocalizeManager.Get("Replay_002_021"); // 仕返し準備中
        }
        else if (logInfo.revenge_status == 3) // 仕返し済み
        {
            sprite.enabled = false;
            revengeLabel.gameObject.SetActive(false);
            revengedLabel.gameObject.SetActive(true);
            revengedLabel.text = LocalizeManager.Get("Replay_002_022"); // 仕返し済
        }
        else if (logInfo.revenge_status == 1) // 仕返し
        {
            sprite.enabled = true;
            revengeLabel.gameObject.SetActive(true);
            revengedLabel.gameObject.SetActive(false);
            revengeLabel.text = LocalizeManager.Get("Replay_002_020"); // 仕返し
            // EventDelegate.Set replaces any earlier handler, so reusing a row doesn't queue up
            // duplicate revenge starts.
            EventDelegate.Set(revengeButton.onClick, () =>
            {
                StartCoroutine(CreateRevengeRoom(revengeButton, logInfo));
            });
        }
    }

    /// <summary>
    /// Rebuilds the grid from scratch, one prefab child per log, in the same order as logs. It
    /// returns the new children so ShowLogList can index them alongside logs.
    /// </summary>
    static List<GameObject> MakeLogList(GameObject listItemPrefab, BattleLogsList.BATTLE_LOG[] logs, bool isAttackSide, UIGrid compGrid)
    {
        // Old children are destroyed first, so a rebuild never mixes new and old rows.
        compGrid.DestroyGridChildren();

        var listItemCache = new List<GameObject>();
        foreach (var logInfo in logs)
        {
            var listItem = compGrid.gameObject.AddChild(listItemPrefab);
            MakeLogItem(listItem, logInfo, isAttackSide);

            listItemCache.Add(listItem);
        }

        return listItemCache;
    }

    /// <summary>
    /// Draws one list row: the opponent icons, win or lose, elapsed time, destruction stars and
    /// rate, resources gained, and the NEW mark. On the attack side the opponent is the single
    /// defender; on the defense side the attackers are sorted leader first and fill up to four icon
    /// slots.
    /// </summary>
    static void MakeLogItem(GameObject listItem, BattleLogsList.BATTLE_LOG logInfo, bool isAttackSide)
    {
        var isSelfForcus = false;
        // Holds the users whose icons are drawn. On the attack side it holds exactly one defender.
        var playerCounts = new List<BattleLogsList.BATTLE_LOGS_USER>(4);
        GameObject iconContainer = null;

        if (isAttackSide)
        {
            // 攻撃側表示
            playerCounts.Add(logInfo.defense_user);
            iconContainer = listItem.FindChild("AtkIconObject");
            listItem.ChangeActive("DefIconObject", false);
        }
        else
        {
            // 防衛側表示
            playerCounts.AddRange(logInfo.attack_users);
            // StableSortBy moves the leader first and keeps everyone else in their original order,
            // so attackers [A, B(leader), C] become [B, A, C].
            playerCounts = playerCounts.StableSortBy(u => u.is_leader ? 0 : 1);
            iconContainer = listItem.FindChild("DefIconObject");
            listItem.ChangeActive("AtkIconObject", false);
        }
        iconContainer.SetActive(true);

        // アイコン群描画
        for (int i = 0; i < (isAttackSide ? 1 : 4); i++)
        {
            // Slots are named Player1Sprite to Player4Sprite. The first missing slot ends the
            // loop, so a prefab with fewer slots just draws fewer users.
            var playerContainer = iconContainer.FindChild("Player" + (i + 1) + "Sprite");
            if (playerContainer == null)
            {
                break;
            }

            if (i < playerCounts.Count)
            {
                // isSelfForcus is a local that stays false, so filled slots show their face
                // children here.
                playerContainer.ChangeChildrenActive(!isSelfForcus);
                var user = playerCounts[i];
                // The name label and league icon come from the first user in the sorted list,
                // which is the leader on the defense side.
                if (i == 0)
                {
                    listItem.ChangeLabel("Player1Label", LocalizeManager.Get("Replay_002_001", user.name));
                    BattleMenuUtility.SetLeagueIcon(listItem, "LeagueSprite", user.league_id);
                }

                ChangeFaceIcon(playerContainer, "PlayerFaceSprite", "PlayerHairSprite", user);
                playerContainer.ChangeLabel("HonorPointValueLabel", LocalizeManager.Get("Replay_003_011", user.lv));

                var equipSprite = iconContainer.FindChild("Equip" + (i + 1) + "Sprite");
                if (equipSprite != null)
                {
                    equipSprite.SetActive(isSelfForcus);
                }

                // 装備变更按钮的图标
                BattleMenuUtility.SetEquipButtonSprite(iconContainer, "Equip" + (i + 1) + "Sprite", (int)user.weapon_id);

                // The element icon is set only when the weapon_id has equipment master data;
                // otherwise the slot keeps whatever element sprite it had.
                EquipmentDescMaster masterData = Worker.WorkerMasterData.instance.GetEquipmentInfo((int)user.weapon_id);
                if (masterData != null)
                {
                    iconContainer.ChangeSprite("Element" + (i + 1) + "Sprite", BrisanixAttributeDesc.attributeSpriteNames[masterData.attr]);
                }

                // Each icon slot gets its own popup, so tapping an attacker opens that user's
                // actions.
                AddGuildPlayerRemarkPopup(playerContainer, user);
            }
            else
            {
                // Empty slots hide their children. For example, three attackers leave
                // Player4Sprite empty.
                playerContainer.ChangeChildrenActive(false);
            }
        }

        // 勝ち負け描画
        var isWin = isAttackSide ? logInfo.is_attack_win : !logInfo.is_attack_win;
        // isWin is from the local player's point of view: the attack flag as-is on the attack
        // side, inverted on the defense side.
        PrintWinLoseSprite(listItem, "WinBgSprite", "LoseBgSprite", isWin);

        // 戦闘時間
        PrintTimeLabel(listItem, "CountValueLabel", logInfo.battled_at);

        // 破壊率
        PrintDestroyRate(listItem, new []{"Lv1Sprite", "Lv2Sprite", "Lv3Sprite" }, "DestroyValueLabel", logInfo);
        
        // 破壊ポイント取得量
        var getResource = new BattleLogsList.BATTLE_LOGS_GETS();
        // On the attack side the row shows the local player's own gains, found by matching
        // UserSetting.userID among the attackers. If none matches, the freshly constructed gets
        // object is shown.
        if (isAttackSide)
        {
            // 攻撃側は自分の取得量
            foreach (var user in logInfo.attack_users)
            {
                if (UserSetting.userID == user.user_id)
                {
                    getResource = user.gets;
                    break;
                }
            }
        }
        else
        {
            // 防衛側は相手の取得量
            getResource = logInfo.defense_user.gets;
        }
        // All four amounts use a signed format. For example, honor 150 shows "+150", -20 shows
        // "-20", and 0 shows "0".
        PrintGetResources(listItem, "DefHonorPointValueLabel", "Item1Label", "Item2Label", "Item3Label", getResource);

        // NEWマーク
        listItem.ChangeActive("NewSprite", !logInfo.is_read);

        // 顔アイコン
        ChangeFaceOrWeaponIcon(listItem, isAttackSide, playerCounts.Count, false);
    }

    /// <summary>
    /// Switches a row between face and weapon icons. Slot i is active only when i &lt; playerNum
    /// and it is in the chosen mode. For example, a defense row with playerNum 3 in face mode shows
    /// Player1 to Player3 and hides every Equip sprite and Player4.
    /// </summary>
    static void ChangeFaceOrWeaponIcon(GameObject listItem, bool isAttackSide, int playerNum, bool isShowWeapon)
    {
        var iconContainer = listItem.FindChild(isAttackSide ? "AtkIconObject" : "DefIconObject");
        for (var i = 0; i < (isAttackSide ? 1 : 4); i++)
        {
            var playerContainer = iconContainer.FindChild("Player" + (i + 1) + "Sprite");
            if (playerContainer != null)
            {
                // Hides a slot's children both for users beyond playerNum and while weapons are
                // shown.
                playerContainer.ChangeChildrenActive(i < playerNum && !isShowWeapon);
            }

            var equipSprite = iconContainer.FindChild("Equip" + (i + 1) + "Sprite");
            if (equipSprite != null)
            {
                equipSprite.SetActive(i < playerNum && isShowWeapon);
            }
        }
    }

    /// <summary>
    /// 詳細描画(防衛側のみ)
    /// </summary>
    void ShowLogDetailPanel(GameObject container, GameObject listItemPrefab, BattleLogsList.BATTLE_LOG logInfo, bool isAttackSide)
    {
        // The empty-state background is always hidden, because a detail panel always has one log
        // to show.
        container.ChangeActive("DefInSubstituteBgSprite", false);

        // The defender panel uses defense_user whichever tab the log came from; isAttackSide is
        // not used for drawing here.
        var defatt1 = logInfo.defense_user;

        // 防御側（俺）
        var playerPanel = container.FindChild("InDefBg1Sprite");
        playerPanel.ChangeLabel("Player1NameLabel", LocalizeManager.Get("Replay_003_009", defatt1.name));
        ChangeFaceIcon(playerPanel, "Player1FaceSprite", "Player1HairSprite", defatt1);
        playerPanel.ChangeLabel("HonorPointValue2Label", LocalizeManager.Get("Replay_003_011", defatt1.lv));
        BattleMenuUtility.SetLeagueIcon(playerPanel, "Player1LeagueSprite", defatt1.league_id);
        PrintTimeLabel(playerPanel, "TimeValueLabel", logInfo.battled_at);
        // The honor label written by PrintGetResources is overwritten on the next line with the
        // total honor and the signed change, so only that second text is shown.
        PrintGetResources(playerPanel, "HonorPointValue1Label", "Item1Label", "Item2Label", "Item3Label", defatt1.gets);
        playerPanel.ChangeLabel("HonorPointValue1Label", LocalizeManager.Get("Replay_003_012", defatt1.honor_point, defatt1.gets.honor_point.ToString("+#;-#;0")));
        // A user without a guild has the guild icon hidden. The guild name label is not touched in
        // that case.
        if (defatt1.guild != null)
        {
            playerPanel.ChangeActive("Player1GuildSprite", true);
            BattleMenuUtility.SetGuildIcon(playerPanel, "Player1GuildSprite", defatt1.guild.symbol_id);
            playerPanel.ChangeLabel("Player1GuildNameLabel", LocalizeManager.Get("Replay_002_023", defatt1.guild.name));
        }
        else
        {
            playerPanel.ChangeActive("Player1GuildSprite", false);
        }
        AddGuildPlayerRemarkPopup(playerPanel, defatt1);

        // 勝ち負け描画
        PrintWinLoseSprite(container, "Win1Sprite", "Lose1Sprite", logInfo.is_attack_win);
        PrintWinLoseSprite(container, "Win2Sprite", "Lose2Sprite", !logInfo.is_attack_win);

        // 破壊率
        PrintDestroyRate(container, new[] { "Lv1Sprite", "Lv2Sprite", "Lv3Sprite" }, "DestroyValueLabel", logInfo);

        // 攻撃側（相手）
        var scrollView = container.FindComponentAll<UIScrollView>("+100_Scroll View");
        var compGrid = container.FindComponentAll<UIGrid>("ReplayDefInGrid");

        if (compGrid != null)
        {
            // The attacker grid is rebuilt every time the detail panel opens, because each log has
            // its own attackers.
            compGrid.DestroyGridChildren();

            var attackGone = new List<BattleLogsList.BATTLE_LOGS_USER>(logInfo.attack_users);
            // Leader first, others in original order, as in the list rows.
            attackGone = attackGone.StableSortBy(u => u.is_leader ? 0 : 1);
            foreach (var user in attackGone)
            {
                var listItem = compGrid.gameObject.AddChild(listItemPrefab);
                
                listItem.ChangeLabel("Player1NameLabel", LocalizeManager.Get("Replay_003_009", user.name));
                ChangeFaceIcon(listItem, "PlayerFaceSprite", "PlayerHairSprite", user);
                listItem.ChangeLabel("HonorPointValue2Label", LocalizeManager.Get("Replay_003_011", user.lv));
                BattleMenuUtility.SetLeagueIcon(listItem, "Player1LeagueSprite", user.league_id);
                PrintGetResources(listItem, "HonorPointValue1Label", "Item1ValueLabel", "Item2ValueLabel", "Item3ValueLabel", user.gets);
                listItem.ChangeLabel("HonorPointValue1Label", LocalizeManager.Get("Replay_003_012", user.honor_point, user.gets.honor_point.ToString("+#;-#;0")));
                listItem.ChangeActive("LeaderSprite", user.is_leader);
                // The MVP mark shows only when the attack won, even if the user is flagged is_mvp.
                listItem.ChangeActive("MvpSprite", user.is_mvp && logInfo.is_attack_win);
                if (user.guild != null)
                {
                    listItem.ChangeActive("ItemGuildSprite", true);
                    BattleMenuUtility.SetGuildIcon(listItem, "ItemGuildSprite", user.guild.symbol_id);
                    listItem.ChangeLabel("ItemGuildNameLabel", LocalizeManager.Get("Replay_002_023", user.guild.name));
                }
                else
                {
                    listItem.ChangeActive("ItemGuildSprite", false);
                }

                AddGuildPlayerRemarkPopup(listItem, user);
            }

            // Position resets after the children are added so the scroll view covers the new rows.
            scrollView.ResetPositionPlus(compGrid);
        }

        var revengeButton = container.FindComponentAll<UIButton>("RevengeButton");
        SetupRevengeButton(revengeButton, logInfo);
    }

    /// <summary>
    /// Sets up the tap popup for one user on a container. It reuses an existing popup maker so
    /// repeat calls on reused rows don't add duplicates, and it removes the maker for the local
    /// player. The container's collider is enabled only when a popup exists, so taps on the
    /// player's own entry do nothing.
    /// </summary>
    static void AddGuildPlayerRemarkPopup(GameObject container, BattleLogsList.BATTLE_LOGS_USER user)
    {
        // 自分自身には出さない
        var isExistsMiniPopup = (user.user_id != UserSetting.userID);
        // The popup is skipped when user_id equals the logged-in user's ID.
        if (isExistsMiniPopup)
        {
            // プレイヤーリマークポップアップのセットアップ
            var popupDialog = container.GetComponent<MiniPopupDialogMaker>()
                              ?? container.AddComponent<MiniPopupDialogMaker>();
            // Values are copied into locals so the dialog and its callback keep this user's data
            // even after the log objects change.
            var userId = user.user_id;
            var userName = user.name;
            // A user without a guild passes an empty guild ID.
            var guildId = user.guild != null ? user.guild.id : string.Empty;
            popupDialog.dialogMaker = () => new GuildFriendInfoDialog(userId, userName, guildId);
            popupDialog.dialogCallback = (buttonName) =>
            {
                switch (buttonName)
                {
                    case "ProfileButton":
                        // Profile and visit both leave the page, so they go through the
                        // singleton's SendReadLog first and navigate in its callback.
                        SingletonMonoBehaviour<ReplayController>.instance.StartCoroutine(
                            SingletonMonoBehaviour<ReplayController>.instance.SendReadLog(() =>
                            {
                                SingletonMonoBehaviour<MyPageProfileController>.instance.oneTimeBeforePageController = SingletonMonoBehaviour<ReplayController>.instance;
                                SingletonMonoBehaviour<MyPageProfileController>.instance.Open(userId);
                            }));
                        break;
                    case "VisitButton":
                        SingletonMonoBehaviour<ReplayController>.instance.StartCoroutine(
                            SingletonMonoBehaviour<ReplayController>.instance.SendReadLog(() =>
                            {
                                GameInfoBrisanix.instance.viewRoomTargetUserId = userId;
                                SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.ViewRoom);
                            }));
                        break;
                    case "MessageButton":
                        // Message sets the chat target, opens the chat UI and closes this page
                        // directly, without sending read reports.
                        GameInfoBrisanix.instance.SetFriendMessageTargetUser(userId, userName);
                        GlobalChatUITweenController.instance.ForceShowFriendMessageUI();
                        // Close here is the page's plain close, not the TagCloseButton path.
                        SingletonMonoBehaviour<ReplayController>.instance.Close();
                        break;
                    case "FriendButton":
                        SingletonMonoBehaviour<ReplayController>.instance.FriendsApply(userId, userName);
                        break;
                    case "GuildInfoButton":
                        SingletonMonoBehaviour<GuildController>.instance.oneTimeBeforePageController = SingletonMonoBehaviour<ReplayController>.instance;
                        SingletonMonoBehaviour<GuildController>.instance.OpenInfo(guildId);
                        break;
                }
            };
        }
        else
        {
            // Removes a popup maker that an earlier call may have added to this reused container.
            UnityEngine.Object.Destroy(container.GetComponent<MiniPopupDialogMaker>());
        }

        // PopUpMenuが存在していたらMiniPopupDialogMakerのコライダーをisExistsMiniPopupに合わせる
        var boxCollider = container.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            // A container without a BoxCollider is left as it is.
            boxCollider.enabled = isExistsMiniPopup;
        }
    }

    /// <summary>
    /// Exactly one of the two named objects is active at a time.
    /// </summary>
    static void PrintWinLoseSprite(GameObject container, string winContainerName, string loseContainerName, bool isWin)
    {
        container.ChangeActive(winContainerName, isWin);
        container.ChangeActive(loseContainerName, !isWin);
    }

    /// <summary>
    /// Turns the battled_at timestamp into elapsed-time text using the shared clock.
    /// </summary>
    static void PrintTimeLabel(GameObject container, string labelName, long time)
    {
        container.ChangeLabel(labelName, Clock.instance.ConvertPastTimeFormatText(time));
    }

    /// <summary>
    /// Lights one star per earned level and prints the rate as a whole percentage. For example,
    /// star_num 2 lights Lv1 and Lv2 and dims Lv3, and a rate of 0.876 prints FloorToInt(87.6) =
    /// 87.
    /// </summary>
    static void PrintDestroyRate(GameObject container, string[] starNames, string valueLabelName, BattleLogsList.BATTLE_LOG logInfo)
    {
        for (var i = 0; i < starNames.Length; i++)
        {
            // Star i is on when star_num >= i + 1, so star_num 0 dims all three.
            container.ChangeSprite(starNames[i], logInfo.star_num >= i + 1 ? "icon_runk_on" : "icon_runk_off");
        }
        // Flooring means a rate of 0.999 shows 99, not 100.
        container.ChangeLabel(valueLabelName, LocalizeManager.Get("Replay_002_012", Mathf.FloorToInt(logInfo.rate * 100f)));
    }

    /// <summary>
    /// Writes the four gained amounts (honor, gold, mana, darkmana) into the given labels. The
    /// "+#;-#;0" format adds a plus sign to positives and prints zero as "0".
    /// </summary>
    static void PrintGetResources(GameObject container, string honorLabelName, string goldLabelName, string manaLabelName, string darkmanaLabelName, BattleLogsList.BATTLE_LOGS_GETS gets)
    {
        container.ChangeLabel(honorLabelName, LocalizeManager.Get("Replay_002_008", gets.honor_point.ToString("+#;-#;0")));
        container.ChangeLabel(goldLabelName, LocalizeManager.Get("Replay_002_009", gets.gold.ToString("+#;-#;0")));
        container.ChangeLabel(manaLabelName, LocalizeManager.Get("Replay_002_010", gets.mana.ToString("+#;-#;0")));
        container.ChangeLabel(darkmanaLabelName, LocalizeManager.Get("Replay_002_011", gets.darkmana.ToString("+#;-#;0")));
    }

    /// <summary>
    /// Updates the tab badges from masterLogs. It needs a non-null response, which holds whenever
    /// it is reached through ShowLogList from a panel opened with data.
    /// </summary>
    void ShowBadge()
    {
        // 攻撃側は必ず参照した後なので、大抵の場合 false
        pageContainer.ChangeActive("TagAttUnreadSprite", false);

        // Only defense logs are counted. For example, two unread defense logs show the badge with
        // "2".
        var defenseUnread = MakeUnreadLogList(masterLogs.defense_logs);
        pageContainer.ChangeActive("TagDefUnreadSprite", defenseUnread.Count > 0);
        // The count label is written even when the count is zero and the badge sprite is hidden.
        pageContainer.ChangeLabel("TagUnreadLabel", defenseUnread.Count.ToString());
    }

    // 既読送信
    // リプレイを見たりページ遷移した場合送ってくれる
    IEnumerator SendReadLog(System.Action didSendCallback)
    {
        // The counter is decremented locally before the request, once for each unread log found in
        // each opened tab.
        var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        // 画面描画部分の未読削除と総未読数をデクリメントする処理
        // 外側両方参照していたデータに対して
        if (hasOpenedType.ContainsKey(Type.Attack))
        {
            // Every unread log in an opened tab is queued, not just those viewed in detail,
            // because showing the list counts as reading it.
            foreach (var log in masterLogs.attack_logs)
            {
                if (!log.is_read)
                {
                    hasReadLogList[log.room_id] = log;
                    // Clamped decrement, as in OpenLogDetailPanel.
                    if (playerData.battle_log_new_amount > 0) playerData.battle_log_new_amount--;
                }
            }
        }
        if (hasOpenedType.ContainsKey(Type.Defense))
        {
            foreach (var log in masterLogs.defense_logs)
            {
                if (!log.is_read)
                {
                    hasReadLogList[log.room_id] = log;
                    if (playerData.battle_log_new_amount > 0) playerData.battle_log_new_amount--;
                }
            }
        }

        // With nothing queued no request is sent and the callback runs at once.
        if (hasReadLogList.Count > 0)
        {
            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
            // One READ_LOG per queued log, holding only room_id and type.
            var request = new List<BattleLogsList.BATTLE_LOG>(hasReadLogList.Values).ConvertAll(b => new BattleLogsRead.READ_LOG() { 
                room_id = b.room_id,
                type = b.type
            });
            yield return StartCoroutine(RequestBattleLogsReads(request, (response, err) =>
                {
                    // Only a success marks the logs read, refreshes the badge and clears the
                    // tracking. After an error both collections keep their contents.
                    if (err == AsyncRequestError.None)
                    {
                        foreach (var log in hasReadLogList.Values)
                        {
                            log.is_read = true;
                        }

                        EditRoom_SceneUIController.instance.RefreshReplayBadge(playerData.battle_log_new_amount);
                        // Clearing hasOpenedType means a later call does nothing until a tab is
                        // shown again.
                        hasOpenedType.Clear();
                        hasReadLogList.Clear();
                    }
                }));
            BrisanixGameSystemManager.instance.StopLoadSpinner();
        }

        // The callback runs after the request finishes, whether it succeeded or failed.
        if (didSendCallback != null) didSendCallback();
    }

    /// <summary>
    /// リプレイページを開く際に、防衛ログを取得する
    /// </summary>
    IEnumerator WaitOpen()
    {
        // The fetch happens only when there is no cached response, so later visits reuse the
        // earlier one.
        if (masterLogs == null)
        {
            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
            yield return StartCoroutine(RequestBattleLogsList((response, err) =>
            {
                if (err == AsyncRequestError.None)
                {
                    masterLogs = response;
                }
                else
                {
                    // A failed fetch leaves masterLogs null, and the page then stays on empty
                    // panels.
                    masterLogs = null;
                }
            }));
            BrisanixGameSystemManager.instance.StopLoadSpinner();
        }

        // The defense tab is the first one shown after loading.
        if (masterLogs != null)
        {
            OpenDefenseLogPanel(masterLogs);
        }
    }

    /// <summary>
    /// Sends the log-list request and yields one frame at a time until the connection's callback
    /// sets finished, then returns. The callback is forwarded as-is, including errors.
    /// </summary>
    IEnumerator RequestBattleLogsList(System.Action<BattleLogsList.Response, AsyncRequestError> callback)
    {
        var finished = false;
        var request = new BattleLogsList.Request();
        BrisanixServiceManager.service.gsConnection.BattleLogsList(request, (response, err) =>
            {
                finished = true;
                if (callback != null) callback(response, err);
            });
        // This wait has no timeout; the coroutine ends only once the callback has fired.
        while (!finished)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Same polling pattern for the batch read report; the list is copied to an array for the
    /// request.
    /// </summary>
    IEnumerator RequestBattleLogsReads(List<BattleLogsRead.READ_LOG> list, System.Action<BattleLogsReads.Response, AsyncRequestError> callback)
    {
        var finished = false;
        var request = new BattleLogsReads.Request();
        request.list = list.ToArray();
        BrisanixServiceManager.service.gsConnection.BattleLogsReads(request, (response, err) =>
        {
            finished = true;
            if (callback != null) callback(response, err);
        });
        while (!finished)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Same polling pattern for the invitable-user list. It is static, so it keeps no controller
    /// state.
    /// </summary>
    static IEnumerator RequestPrivateUsers(AsyncCallback<RoomsPrivateUsers.Response> callback)
    {
        var finish = false;
        var request = new RoomsPrivateUsers.Request();
        BrisanixServiceManager.service.gsConnection.RoomsPrivateUsers(request, (response, err) =>
        {
            finish = true;
            if (callback != null) callback(response, err);
        });

        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Runs the quest-completion check before handing over to GoBattleButton to start the replay.
    /// When no quest manager instance exists, the check is skipped.
    /// </summary>
    IEnumerator GoReplay(GoBattleButton goBattleButton)
    {
        if (null != SingletonMonoBehaviour <BrisanixQuestManager> .instance) {
            var qManager = SingletonMonoBehaviour<BrisanixQuestManager>.instance;
            yield return StartCoroutine(qManager.CheckClearQuestCoroutine(qManager.GetCompleteID_QuestType028()));
        }

        // This call is reached with or without the quest check.
        goBattleButton.GoReplay();
    }

    /// <summary>
    /// Builds READ_LOG entries for the unread logs. ShowBadge uses only the resulting count.
    /// </summary>
    static List<BattleLogsRead.READ_LOG> MakeUnreadLogList(BattleLogsList.BATTLE_LOG[] logList)
    {
        var unread = new List<BattleLogsRead.READ_LOG>();
        foreach (var log in logList)
        {
            if (!log.is_read)
            {
                var unreadLog = new BattleLogsRead.READ_LOG();
                unreadLog.room_id = log.room_id;
                unreadLog.type = log.type;
                unread.Add(unreadLog);
            }
        }
        return unread;
    }

    /// <summary>
    /// Sets face and hair sprites from the user's figure fields. The update runs only when both
    /// named sprites exist on the container.
    /// </summary>
    static void ChangeFaceIcon(GameObject container, string faceObjectName, string hairObjectName, BattleLogsList.BATTLE_LOGS_USER user)
    {
        var faceIcon = container.FindComponentAll<UISprite>(faceObjectName);
        var hairIcon = container.FindComponentAll<UISprite>(hairObjectName);
        if (faceIcon != null && hairIcon != null)
        {
            BrisanixIconManager.ChangeFaceIcon(faceIcon, (int)user.figure.sex, (int)user.figure.face_type, (int)user.figure.skin_color);
            BrisanixIconManager.ChangeHairIcon(hairIcon, (int)user.figure.sex, (int)user.figure.hair_type, (int)user.figure.hair_color);
        }
    }

    /// <summary>
    /// Panels are hidden before the base close runs.
    /// </summary>
    protected override void CloseCommon()
    {
        CloseAllPanel();
        base.CloseCommon();
    }

    /// <summary>
    /// Closes the battle menu before the base back-page handling.
    /// </summary>
    public override void OnBackPage()
    {
        BattleMenuUtility.OnCloseBattleMenu();
        base.OnBackPage();
    }

    /// <summary>
    /// Selects the tab visuals for every clicked button, then dispatches on the button's name.
    /// Names that don't match any case only change the tab selection.
    /// </summary>
    public override void ClickButton(UIButton uiButton)
    {
        // Runs even for the close and back buttons, so topTab.SelectTab must accept buttons that
        // are not tabs.
        topTab.SelectTab(uiButton);

        switch (uiButton.name)
        {
            case "TagCloseButton":
                StartCoroutine(SendReadLog(() => {
                    Close();
                }));
                break;
            case "LobbyBackButton":
                Undo();
                break;
            case "TagDefLogButton":
                OpenDefenseLogPanel(masterLogs);
                break;
            case "TagAttLogBuuton":
                OpenAttackLogPanel(masterLogs);
                break;
        }
    }
}
