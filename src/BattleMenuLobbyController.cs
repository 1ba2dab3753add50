/*
 * Drives the battle lobby page: it fetches and shows the room list, lets the player create a room,
 * join one from the list or find a private one by numeric key, and opens the friend/guild invite
 * page. Button clicks in ClickButton start coroutines that talk to the server and Photon through
 * BattleMenuManager. When a room is entered, those coroutines do not open the room page
 * themselves; they store an opener in pageOpener, and Update runs it while this page is the active
 * one. The nested PageView builds one list item per room, and ShowRoomList wires each item's join
 * button by matching it to the room at the same index. Leaving the page leaves any Photon room and
 * disconnects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

using GameServer.Protocol;

public class BattleMenuLobbyController : PageControllerBase<BattleMenuLobbyController>
{
    /// <summary>
    /// Set from BattleMenuManager.SetActiveBattleMenu in Open and OnBackPage; Update does nothing
    /// while it is null or while this controller is not the active page.
    /// </summary>
    private BattleMenuManager battleMenuManager;
    /// <summary>
    /// Holds a deferred action, the call that opens the room page. Update runs it through
    /// InvokeIfExistFunction, but only while this page is active.
    /// </summary>
    private BattleMenuUtility.FunctionalLoadingIcon pageOpener = new BattleMenuUtility.FunctionalLoadingIcon();
    private PageView view = new PageView();

    /// <summary>
    /// Response of the private-users request. Open clears it, and WaitOpenFriendInvite fills it, so
    /// the server is asked at most once per opening unless the response came back null.
    /// </summary>
    private RoomsPrivateUsers.Response privateUsersCache;
    /// <summary>
    /// Password field found in Open. If the field is missing, it stays null and the private-room
    /// search button does nothing.
    /// </summary>
    private UIInput compPasswordInput;
    /// <summary>
    /// Rooms from the latest list in display order: invited, then normal, then in-battle. It is
    /// null while a fetch is under way and stays null if that fetch fails or the page is no longer
    /// active.
    /// </summary>
    public List<RoomsList.RoomCommon> currentRoomList { get; private set; }

    /// <summary>
    /// True for the whole of ShowRoomList; Undo ignores back input while it is set.
    /// </summary>
    private bool isSearchingRoom;
    
    private void Update()
    {
        // Stops the deferred opener from firing while another page controller is in front.
        if (this.battleMenuManager == null || this.battleMenuManager.IsActivePageController(this) == false) {
            return;
        }

        pageOpener.InvokeIfExistFunction();
    }

    //---------------------------------------------------------------------------

    /// <summary>
    /// ルーム作成
    /// </summary>
    public IEnumerator CreateAndGoRoom(string[] inviteUsers) {
        bool isSuccess = false;
        // CreateCoopPlayRoom reports success through the callback, so the flag is read only after
        // the coroutine finishes. A null inviteUsers comes from the create button, and the
        // selected ids come from the invite page.
        yield return StartCoroutine(battleMenuManager.CreateCoopPlayRoom(
            inviteUsers,
            result => isSuccess = result));
        
        if (isSuccess) {
            // Opening is deferred to Update instead of running here.
            pageOpener.function = () =>
                BattleMenuRoomController.instance.Open();
        }
        else {
            // 作成に失敗したら、ルーム一覧を更新する。
            yield return StartCoroutine(BattleMenuUtility.RoomCreateErrorConfirmDialog(
                () => StartCoroutine(ShowRoomList())
                ));
        }
        yield break;
    }

    //---------------------------------------------------------------------------

    /// <summary>
    /// ルーム入室
    /// </summary>
    public IEnumerator JoinAndGoRoom(ROOM_COMMON room) {
        // Same flow as CreateAndGoRoom, except on failure the error dialog is started without
        // being waited on, so this coroutine ends while the dialog is still up.
        bool isSuccess = false;
        yield return StartCoroutine(battleMenuManager.JoinRoom(room,
            result => isSuccess = result));
        
        if (isSuccess) {
            pageOpener.function = () =>
                BattleMenuRoomController.instance.Open();
        }
        else {
            // 入室に失敗したら、ルーム一覧を更新する。
            StartCoroutine(BattleMenuUtility.RoomInErrorConfirmDialog(
                () => StartCoroutine(ShowRoomList())
                ));
        }
        yield break;
    }

    /// <summary>
    /// 部屋検索
    /// </summary>
    private IEnumerator SearchAndGoRoom(int roomKey) {
        // The loading icon is disposed when the block ends, which covers the search, the Photon
        // connection and the join request, but not the page switch or error dialog that follow.
        using (new BattleMenuUtility.DisposableLoadingIcon("rooms/search... : " + roomKey))
        {
            // Stays null when the search returns an error, so the connect and join steps are
            // skipped and the code below shows the join error dialog.
            ROOM_COMMON roomInfo = null;
            yield return StartCoroutine(battleMenuManager.RequestRoomsSearch(roomKey,
                    (response, err) => {
                        if (err == AsyncRequestError.None) {
                            roomInfo = response.room_info;
                        }
                    })
                );

            // Connects Photon to the found room id before sending the join request.
            if (roomInfo != null) {
                yield return StartCoroutine(battleMenuManager.ConnectPhoton(roomInfo.room_id));
                yield return StartCoroutine(battleMenuManager.RequestRoomsJoin(roomInfo, false, null));
            }
        }

        // 入室に成功していればルーム画面を開く。
        // そうでなければ、ルーム一覧を更新する。
        // photonとしての部屋状態しか判別方法がないため、このように判定する。
        if (PhotonNetwork.room != null) {
            // Success is judged only by whether Photon now has a current room, not by the join
            // request's result.
            pageOpener.function = () =>
                BattleMenuRoomController.instance.Open();
        }
        else {
            StartCoroutine(BattleMenuUtility.RoomInErrorConfirmDialog(
                () => StartCoroutine(ShowRoomList())
                ));
        }
        yield break;
    }
    
    /// <summary>
    /// 部屋一覧取得
    /// </summary>
    /// <param name="isOpen">開くタイミング</param>
    private IEnumerator ShowRoomList(bool isOpen = false)
    {
        // Set first, so a back press during the whole fetch and minimum wait is ignored by Undo.
        isSearchingRoom = true;

        // The reload button's disabled state is flipped here and set back with the opposite flag
        // once the minimum wait ends.
        UIButton reloadButton = this.pageContainer.FindComponentAll<UIButton>( "LobbyReloadButton");
        if (reloadButton != null) {
            NGUIBridge.ChangeDisabled(reloadButton.gameObject, false);
        }
        // ローディング表示
        var waitDialog = new DialogManager.WaitDialog("Common/BrisanixWaitDialogContainer", LocalizeManager.Get("BattleMenu_002_021"));
        if (waitDialog != null) {
            StartCoroutine(DialogManager.instance.Exec(waitDialog));
        }
        view.PlayReloadTween();
        view.DestroyRoomListItem();

        // The fixed one-second pause below counts toward the minimum display time; the request's
        // own duration is measured separately.
        var spendTimeToRequest = 0.0f;
        var listItem = new List<GameObject>();
        
        yield return new WaitForSeconds(1.0f);
        
        // Cleared before the request so callers never see the previous list while a new one is
        // loading.
        currentRoomList = null;
        var startTime = Time.time;
        // When isOpen is true (the first fetch from Open), the request is sent with isReload
        // false; every other call sends isReload true.
        yield return StartCoroutine(
            battleMenuManager.RequestRoomsList(
                isReload: !isOpen,
                callback: (response, err) =>
                {
                    // If the page stopped being active during the request, nothing is built.
                    // listItem stays empty and the empty label is shown at the end.
                    if (err == AsyncRequestError.None && this.battleMenuManager.IsActivePageController(this)) {
                        listItem = view.ShowRooms(response);

                        // Rooms are joined in the same order ShowRooms creates items (invited,
                        // normal, in-battle), so listItem[i] belongs to allRooms[i]. Changing
                        // either order would attach buttons to the wrong rooms.
                        var allRooms = new List<RoomsList.RoomCommon>();
                        // リストアイテム作成前にデリゲート登録しなければならないので、rooms作成時にも招待ルームかチェックする
                        if (response.invited_room_list != null) { allRooms.AddRange(response.invited_room_list); }
                        if (response.room_list != null) { allRooms.AddRange(response.room_list); }
                        if (response.in_battle_room_list != null) { allRooms.AddRange(response.in_battle_room_list); }

                        // Holds the same instances as invited_room_list, so the == check below
                        // finds exactly the invited entries.
                        var invitedRooms = response.invited_room_list != null ? new List<RoomsList.RoomCommon>(response.invited_room_list) : new List<RoomsList.RoomCommon>();

                        currentRoomList = allRooms;

                        // Runs once per list item, and each item's index matches its room in
                        // allRooms.
                        for (var i = 0; i < listItem.Count; i++) {
                            var btn = listItem[i].FindComponentAll<UIButton>("JoinRoomButton");
                            var targetRoom = allRooms[i];
                            var isInvitedRoom = invitedRooms.Exists(room => room == targetRoom);
                            // Finds the leader by user id. It stays null if no member matches, and
                            // then the warning is never shown.
                            ROOM_MEMBER_COMMON leader = null;
                            foreach (var mem in targetRoom.members) {
                                if (mem.user_id == targetRoom.leader_user_id) {
                                    leader = mem;
                                    break;
                                }
                            }

                            // Each lambda captures its own targetRoom, isInvitedRoom and leader,
                            // because those are declared inside the loop body.
                            EventDelegate.Set(btn.onClick, () => {
                                var player = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
                                // The warning shows only for non-invited rooms, only until the
                                // player has accepted it once, and only for players at or below
                                // the warning level. It also needs the leader's honor to exceed
                                // the player's by at least the configured gap. Example: player
                                // honor 100, gap 500, leader honor 650 gives 650 >= 600, so the
                                // warning appears.
                                if (!isInvitedRoom &&
                                    GameInfoBrisanix.instance.hasOpenedRoomInWarning == false &&
                                    player.level <= WorkerMasterData.instance.constants.room_warning_player_lv &&
                                    leader != null &&
                                    leader.honor_point >= player.honor_point + WorkerMasterData.instance.constants.room_warning_honor_point_diff) {
                                    var warningDialog = new BrisanixYesNoDialogS(
                                        LocalizeManager.Get("BattleMenu_Dialog_015_001"),
                                        LocalizeManager.Get("BattleMenu_Dialog_015_002")
                                        );
                                    // OK marks the warning as seen, so later joins skip it. Any
                                    // other button just cancels the join.
                                    StartCoroutine(DialogManager.instance.Exec(warningDialog, true, buttonName => {
                                            if (buttonName == "OKButton") {
                                                GameInfoBrisanix.instance.hasOpenedRoomInWarning = true;
                                                StartCoroutine(this.JoinAndGoRoom(targetRoom));
                                            }
                                        }));
                                }
                                else {
                                    StartCoroutine(this.JoinAndGoRoom(targetRoom));
                                }
                            });
                            // 取得完了まで非表示
                            listItem[i].SetActive(false);
                        }
                    }
                })
            );
        var loadedTime = Time.time;
        spendTimeToRequest = loadedTime - startTime;

        // 最低限の時間待つ
        var waitTime = 0.0f;
        // Pads the total time to lobby_restrain_get_room_list_second. Example: with 5 seconds
        // configured and a 1.5-second request, the loop waits 5 - 1 - 1.5 = 2.5 more seconds. If
        // the request already took longer, the loop is skipped.
        while (waitTime < WorkerMasterData.instance.constants.lobby_restrain_get_room_list_second - 1f - spendTimeToRequest) {
            waitTime += Time.deltaTime;
            // Time.deltaTime is scaled, so with timeScale at zero waitTime would never grow.
            // Breaking out keeps the loop from running forever.
            if (Mathf.Approximately(Time.timeScale, 0.0f)) {
                break;
            }
            yield return null;
        }

        if (reloadButton != null) {
            NGUIBridge.ChangeDisabled(reloadButton.gameObject, true);
        }
        view.StopReloadTween();
        {
            var i = 0;
            // Items were hidden in the callback and are revealed only now, after the minimum wait.
            while (i < listItem.Count) {
                listItem[i].SetActive(true);
                ++i;
            }
        }
        // The empty label also shows after a failed or dropped request, because no items were
        // built.
        view.ShowEmptyLabel(listItem.Count == 0);

        if (waitDialog != null) {
            waitDialog.Close();
            while (!waitDialog.isDone) yield return null;
        }

        // Cleared only after the wait dialog reports done, so Undo stays blocked until the dialog
        // has closed.
        isSearchingRoom = false;

        yield break;
    }

    //============================================================================

    //
    // Internal Functions
    //    

    private static IEnumerator RequestPrivateUsers(
        AsyncCallback<RoomsPrivateUsers.Response> callback)
    {
        // The server call replies through a callback, so this coroutine polls the flag each frame.
        // The callback gets the response even when err is set.
        var finish = false;

        var request = new RoomsPrivateUsers.Request();
        BrisanixServiceManager.service.gsConnection.RoomsPrivateUsers(request, delegate(RoomsPrivateUsers.Response response, AsyncRequestError err) {
                finish = true;
                if (callback != null) {
                    callback(response, err);
                }
            });
        while (!finish) yield return null;
    }

    /// <summary>
    /// Reuses privateUsersCache when present. The spinner is shown only while a request is actually
    /// sent.
    /// </summary>
    private IEnumerator WaitOpenFriendInvite()
    {
        if (this.privateUsersCache == null) {
            BrisanixGameSystemManager.instance.StartLoadSpinner(useMask: false);
            yield return StartCoroutine(
                RequestPrivateUsers((response, err) => {
                        // Stored whatever the error, so a null response leaves the cache empty and
                        // the next click asks again.
                        this.privateUsersCache = response;
                    })
                );

            BrisanixGameSystemManager.instance.StopLoadSpinner();
        }

        if (this.privateUsersCache != null) {
            // A user who is both a friend and a guild member goes into both lists.
            var friendList = new List<USER_STATUS_BY_LIST_WITH_TYPE>(this.privateUsersCache.list.Count);
            var guildMembers = new List<USER_STATUS_BY_LIST_WITH_TYPE>(this.privateUsersCache.list.Count);
          
            for (var i = 0; i < this.privateUsersCache.list.Count; ++i) {
                var member = this.privateUsersCache.list[i];
                if (member.is_friend) {
                    friendList.Add(member);
                }
                if (member.is_guild) {
                    guildMembers.Add(member);
                }
            }

            // Tells the invite page to return to this controller. OnBackPage then reads its
            // isCreateRoom and selectedUserIds.
            SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.oneTimeBeforePageController = this;
            SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.Open(friendList, guildMembers);
        }
    }

    //
    // PageControllerBase
    //
    public override void Open()
    {
        // Registers this page as the active battle menu before anything else reads
        // battleMenuManager.
        this.battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);
        this.isSearchingRoom = false;
        this.privateUsersCache = null;

        base.Open();

        this.view.Init(this);

        // Optional. If the field is missing, compPasswordInput is not assigned and the
        // private-room search button does nothing.
        var imeInput = pageContainer.FindComponentAll<UIInput>("ImputPassSprite");
        if (imeInput != null) {
            this.compPasswordInput = imeInput;
            // Reuses the helper if it is already attached. The default text, the value and the
            // label text are then emptied so no placeholder is left in the field.
            var imeInputSetter = imeInput.TaldarenGetOrAddComponent<TaldarenUIInputImeHelper>();
            imeInputSetter.Setup(imeInput, 5);
            //ダミー登録削除
            imeInput.defaultText = string.Empty;
            if (!string.IsNullOrEmpty(imeInput.value)) {
                imeInput.value = string.Empty;
            }

            var label = imeInput.gameObject.FindComponentAll<UILabel>();
            if (label != null && !string.IsNullOrEmpty(label.text)) {
                label.text = string.Empty;
            }
        }

        // The first fetch passes true, so its request is not flagged as a reload.
        StartCoroutine(ShowRoomList(true));
    }

    public override void Undo()
    {
        // Back input is ignored while a fetch runs. Otherwise the help panel closes first, and
        // only then does the page itself go back.
        if (this.isSearchingRoom) {
            // noop
        }
        else if (this.view.IsOpenHelpPanel()) {
            this.view.CloseHelpPanel();
        }
        else {
            base.Undo();
        }
    }

    protected override void CloseCommon()
    {
        // Leaves any Photon room before disconnecting when the lobby closes.
        if (PhotonNetwork.room != null) {
            PhotonNetwork.LeaveRoom();
        }
        PhotonNetwork.Disconnect();

        base.CloseCommon();
    }

    public override void OnBackPage()
    {
        // Taking the active slot back is needed before the coroutines below use battleMenuManager.
        this.battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);

        // 招待フレンド選択画面から帰ってきた場合に、ルーム作成か一覧を出す処理
        if (SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.isCreateRoom) {
            // ToArray copies the selected ids before ResetSelectedUsers clears them. If a room is
            // not being created and the invite page is closed, the room list is refreshed instead.
            StartCoroutine(CreateAndGoRoom(SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.selectedUserIds.ToArray()));
            SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.ResetSelectedUsers();
        }
        else if (SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.isOpen == false) {
            StartCoroutine(ShowRoomList());
        }

        base.OnBackPage();
    }
    
    public override void ClickButton(UIButton uiButton)
    {
        // Buttons are told apart by their GameObject name, so renaming them in the prefab breaks
        // this dispatch.
        switch (uiButton.name) {
            case "LobbyCloseButton" :
                Close();
                break;

            case "LobbyBackButton" :
                Back();
                break;

            case "EnterPrivateButton" :
                if (this.compPasswordInput != null) {
                    int key;
                    // Reads the label's text, not the input's value. Empty text is ignored, and
                    // text that does not parse as an int is dropped silently.
                    if(string.IsNullOrEmpty(this.compPasswordInput.label.text)){
                        //入力してない時は何もしない
                    }else if(int.TryParse(this.compPasswordInput.label.text, out key)){
                        StartCoroutine(SearchAndGoRoom(key));
                    }
                }
                break;

            case "LobbyReloadButton" :
                StartCoroutine(ShowRoomList());
                break;

            case "LobbyCreateButton" :
                StartCoroutine(CreateAndGoRoom(null));
                break;

            case "LobbyPrivateButton" :
                StartCoroutine(WaitOpenFriendInvite());
                break;

            case "HelpSprite":
                view.OpenHelpPanel();
                break;

            case "HelpBgSprite":
                view.CloseHelpPanel();
                break;
            default:
                break;
        }
    }

    //
    // LobbyPageView
    //
    public class PageView : PageViewBase
    {
        /// <summary>
        /// Assumed present: ShowEmptyLabel, Init and DestroyRoomListItem use it without a null
        /// check.
        /// </summary>
        private GameObject emptyLabel;
        private GameObject helpPanel;

        private GameObject reloadContainer;
        private GameObject enterPrivateContainer;

        private UIGrid compGrid;
        private UIScrollView compScrollView;
        /// <summary>
        /// Loaded once from Resources and kept across later Init calls.
        /// </summary>
        private GameObject listItemPrefab = null;

        /// <summary>
        /// Looks up the child objects under the page container and resets the view to its starting
        /// state: private-key container hidden, empty label hidden, help panel closed and reload
        /// tween stopped.
        /// </summary>
        public override void Init(IPageController pageController)
        {
            var mainContainer = pageController.pageContainer;
            this.helpPanel = mainContainer.FindChild("HelpContainer");
            this.reloadContainer = mainContainer.FindChild("LobbyReloadButton");
            this.enterPrivateContainer = mainContainer.FindChild("EnterPrivate_Container");
            if (this.enterPrivateContainer != null) {
                this.enterPrivateContainer.SetActive(false);
            }
            this.emptyLabel = mainContainer.FindChild("LobbyEmptyLabel");
            this.compGrid = mainContainer.FindComponentAll<UIGrid>("LobbyGrid");
            this.compScrollView = mainContainer.FindComponentAll<UIScrollView>("+100_Scroll View");
            if (this.listItemPrefab == null) {
                this.listItemPrefab = Resources.Load("Prefabs/UI/BattleMenu/BattleLobbyItemButton") as GameObject;
            }

            // Called without a null check, unlike the optional help, reload and private
            // containers.
            this.emptyLabel.SetActive(false);

            CloseHelpPanel();
            StopReloadTween();
        }

        public void ShowEmptyLabel(bool show)
        {
            this.emptyLabel.SetActive(show);
        }

        /// <summary>
        /// Destroys the current items, then creates new ones in a fixed order: invited rooms marked
        /// as friend rooms, then normal rooms, then in-battle rooms.
        /// </summary>
        public List<GameObject> ShowRooms(RoomsList.Response response)
        {
            this.DestroyRoomListItem();

            var allRooms = new List<GameObject>();
            if (response.invited_room_list != null) {
                foreach (var room in response.invited_room_list) {
                    allRooms.Add(MakeRoomListItem(room, this.compGrid, true, false));
                }
            }
            if (response.room_list != null) {
                foreach (var room in response.room_list) {
                    allRooms.Add(MakeRoomListItem(room, this.compGrid, false, false));
                }
            }
            if (response.in_battle_room_list != null) {
                foreach (var room in response.in_battle_room_list) {
                    allRooms.Add(MakeRoomListItem(room, this.compGrid, false, true));
                }
            }
            
            // Resets the scroll position once all items are in the grid.
            this.compScrollView.ResetPositionPlus(this.compGrid, string.Empty, null);

            return allRooms;
        }

        //
        // Internal Functions
        //
        private GameObject MakeRoomListItem(RoomsList.RoomCommon room, UIGrid grid, bool isFriend, bool isInBattle)
        {
            // ダミー要素で隙間を埋める
            var members = new ROOM_MEMBER_COMMON[BattleMenuManager.ROOM_MEMBER_MAX];
            var unsetMembers = room.members;

            // The leader goes into slot 0 and every other member into the first free slot from 1
            // on. Members beyond ROOM_MEMBER_MAX slots are dropped.
            for(var i = 0; i < unsetMembers.Length; ++i) {
                var id = unsetMembers[i].user_id;
                // ソートする必要あり。LeaderかそうでないかはLeaderID文字列と照合
                if (room.leader_user_id == id) {
                    members[0] = unsetMembers[i];
                }
                else {
                    for(var j = 1; j < BattleMenuManager.ROOM_MEMBER_MAX ; ++j) {
                        if (members[j] == null) {
                            members[j] = unsetMembers[i];
                            break;
                        }
                    }
                }
            }
            // If no member matched the leader id, slot 0 stays empty and this pass shifts everyone
            // left. Example with 4 slots: [null,A,B,null] becomes [A,B,null,null], so A is then
            // shown as the owner.
            for(var i = 1; i < members.Length ; ++i) {
                if (members[i-1] == null) {
                    for (var j = i; j < members.Length; ++j) {
                        members[j-1] = members[j];
                    }
                    members[members.Length - 1] = null;
                }
            }

            // Each call adds a fresh prefab instance under the grid.
            var item = NGUITools.AddChild(grid.gameObject, this.listItemPrefab);

            // Slots are numbered from 1 in the prefab names. The loop stops at the first slot the
            // prefab lacks, and empty slots are hidden.
            for (var i = 0; i < BattleMenuManager.ROOM_MEMBER_MAX ; ++i) {
                var j = i+1;
                var itemImageSprite = item.FindChild("ItemImage"+j+"Sprite");
                if (itemImageSprite == null) {
                    break;
                }

                if (members[i] != null) {
                    itemImageSprite.SetActive(true);

                    var label = LocalizeManager.Get("BattleMenu_003_002", members[i].lv);
                    item.ChangeLabel("ItemLvValue"+j+"Label", label);

                    BattleMenuUtility.ChangeFaceIcon(
                        itemImageSprite,
                        "ItemImage"+j+"PlayerFaceSprite",
                        "ItemImage"+j+"PlayerHairSprite",
                        members[i]);

                    BattleMenuUtility.SetLeagueIcon(item, "ItemRank"+j+"Sprite", members[i].league_id);
                }
                else {
                    itemImageSprite.SetActive(false);
                }
            }
            // Owner name and honor come from slot 0, falling back to an empty name and 0 points
            // when there are no members.
            var roomOwnerName = LocalizeManager.Get("BattleMenu_003_003", members[0]!=null ? members[0].name : string.Empty);
            item.ChangeLabel("ItemName1Label", roomOwnerName);
            var roomOwnerPoint = LocalizeManager.Get("BattleMenu_003_001", members[0]!=null ? members[0].honor_point : 0);
            item.ChangeLabel("ItemHonorLabel", roomOwnerPoint);
            // In-battle rooms show a label instead of the join button, so ShowRoomList's click
            // handler is set on a hidden button.
            item.ChangeActive("JoinRoomButton", !isInBattle);
            item.ChangeActive("InBattleLabel", isInBattle);


            if (room.leader_guild_info != null) {
                BattleMenuUtility.SetGuildIcon(item, "Player1GuildSprite", room.leader_guild_info.symbol_id);
                item.ChangeLabel("Player1GuildNameLabel", room.leader_guild_info.name);
            }
            else {
                item.ChangeActive("Player1GuildSprite", false);
                item.ChangeActive("Player1GuildNameLabel", false);
            }

            // Invited rooms use the invite button sprite. InviteLabel always gets the creator's
            // name, whichever sprite is shown.
            item.ChangeActive("ButtonNormalSprite", !isFriend);
            item.ChangeActive("ButtonInviteSprite", isFriend);
            item.ChangeLabel("InviteLabel", LocalizeManager.Get("BattleMenu_003_004", room.create_user_name));

            return item;
        }

        public void DestroyRoomListItem()
        {
            // Also hides the empty label, so ShowRoomList decides afresh whether to show it.
            this.compGrid.DestroyGridChildren();
            this.emptyLabel.SetActive(false);
        }

        public void OpenHelpPanel()
        {
            if (this.helpPanel != null) {
                this.helpPanel.SetActive(true);
                this.helpPanel.PlayChildUITween();
            }
        }

        public void CloseHelpPanel()
        {
            if (this.helpPanel != null) {
                this.helpPanel.SetActive(false);
            }
        }

        public bool IsOpenHelpPanel()
        {
            // Reports false when the help container is missing, so Undo then goes straight to the
            // page's own back.
            return (this.helpPanel != null) ? this.helpPanel.activeSelf : false;
        }

        public void PlayReloadTween()
        {
            if (this.reloadContainer != null) {
                this.reloadContainer.PlayChildUITween();
            }
        }

        public void StopReloadTween()
        {
            if (this.reloadContainer != null) {
                this.reloadContainer.StopChildUITween();
            }
        }
    }
}
