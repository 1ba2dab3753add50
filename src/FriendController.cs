/*
 * Runs the friend page. It loads three lists from the game server: confirmed friends, requests
 * this player sent, and requests waiting for this player's acceptance. It shows one of five scroll
 * panels and sends apply, cancel, accept, reject, remove and ID-search requests. Each server call
 * is a static coroutine that waits until the connection's callback fires. The Wait* coroutines
 * wrap those calls with the load spinner, edit the in-memory lists and the player-data copy, then
 * call UpdateScrollView to rebuild rows. Each row gets a mini dialog whose button names route back
 * into those coroutines. "New" badges compare each entry's created_at with per-category check
 * times kept in PlayerPrefs.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using TALDAREN;
using GameServer.Protocol;
using static GameServer.Protocol.COMMON.BATTLE.RESULT;

/// <summary>
/// 友だち設定ページのコントローラ.
/// </summary>
public class FriendController : PageControllerBase<FriendController>
{
    /// <summary>
    /// Cached copy of the friends check time stored in PlayerPrefs. Zero means "not loaded yet", so
    /// UpdateScrollView reads PlayerPrefs again while it is zero. SaveTimeToPlayerPrefs overwrites
    /// it with the current server time, and the friends badge counts only entries created after
    /// this value.
    /// </summary>
    private long friendsCheckTimeCache = 0L;
    /// <summary>
    /// Cached copy of the pending-requests check time, with the same zero-means-reload rule as
    /// friendsCheckTimeCache. It is compared against waitApprovalList entries for the pendings
    /// badge and replaced whenever SaveTimeToPlayerPrefs runs for the Pending type.
    /// </summary>
    private long pendingsCheckTimeCache = 0L;

    /// <summary>
    /// Confirmed friends as returned by the server. WaitRequestFriendsList replaces it, an accept
    /// appends to it and a remove deletes from it. UpdateScrollView sorts it in place for the Login
    /// and Register views, so its order changes with the chosen view.
    /// </summary>
    List<USER_STATUS_BY_LIST_WITH_CREATED_AT> friendList;
    /// <summary>
    /// Users this player has sent requests to. The cancel path removes entries from this list, and
    /// it backs the Approval scroll and the Approval count label.
    /// </summary>
    List<USER_STATUS_BY_LIST_WITH_CREATED_AT> applyList;
    /// <summary>
    /// Users waiting for this player's acceptance. An accept moves an entry into friendList and a
    /// reject deletes it. It backs the Pending scroll, its count label and the pendings badge.
    /// </summary>
    List<USER_STATUS_BY_LIST_WITH_CREATED_AT> waitApprovalList;

    /// <summary>
    /// Result of the last ID search. Null means nothing to show, and UpdateScrollView then builds
    /// an empty Search list.
    /// </summary>
    USER_STATUS_BY_LIST searchedUser;

    /// <summary>
    /// While true, WaitRequestFriendsList skips the server call and the current lists are reused.
    /// It becomes true only after an error-free list response. A successful apply and the reload
    /// button set it back to false to force a fetch.
    /// </summary>
    bool isRefreshedList;   // リストを更新したか

    // 見に行っている場所
    PageView.ScrollType currentScrollType;

    /// <summary>
    /// PlayerPrefs keys for the two check times. Values are stored as decimal strings of the server
    /// time and read back with long.TryParse.
    /// </summary>
    private static readonly string PLAYER_PREFS_KEY_FRIEND_LAST_CHECK_TIME_FRIENDS = "Friend.Last.Check.Time.Friends";
    private static readonly string PLAYER_PREFS_KEY_FRIEND_LAST_CHECK_TIME_PENDINGS = "Friend.Last.Check.Time.Pendings";

    // バッジを消すために見たスクロールの種類
    private List<PageView.ScrollType> shownScrollType = new List<PageView.ScrollType>();

    /// <summary>ビュー.</summary>
    PageView view = new PageView();

    // IDサーチで表示されるUIInputのインスタンス
    private UIInput compUserIdInput = null;

    /// <summary>
    /// 友達のリストを取得.
    /// </summary>
    /// <param name="callback">Callback.</param>
    static IEnumerator RequestFriendsList(AsyncCallback<UserFriendsList.Response> callback)
    {
        // Set by the response callback and polled below. The lambda captures this local, so the
        // loop sees the change made when the connection answers.
        bool finish = false;

        UserFriendsList.Request request = new UserFriendsList.Request();

        // The connection reports through a callback taking the response and an error code. The
        // callback passes both on unchanged, and a null callback is allowed, so the request is
        // only awaited.
        BrisanixServiceManager.service.gsConnection.UserFriendsList(request, (response, err) =>
        {
            finish = true;
            if (callback != null)
            {
                callback(response, err);
            }
        });

        // Yields one frame at a time until the callback has run. This lets a caller's yield return
        // StartCoroutine(...) resume only after the response arrived. If the callback never runs,
        // this loop keeps going.
        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 友だち申請.
    /// </summary>
    /// <returns>The friends apply.</returns>
    /// <param name="userId">申請を送るユーザのID.</param>
    /// <param name="callback">Callback.</param>
    static IEnumerator RequestFriendsApply(string userId, AsyncCallback<UserFriendsApply.Response> callback)
    {
        bool finish = false;

        UserFriendsApply.Request request = new UserFriendsApply.Request();
        request.target_user_id = userId;
        // Apply requests carry the current time from Clock as well as the target id; the accept
        // request does the same.
        request.time = Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.UserFriendsApply(request, (response, err) =>
        {
            finish = true;
            if (callback != null)
            {
                callback(response, err);
            }
        });

        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 友だち申請取消し.
    /// </summary>
    /// <returns>The friends apply cancel.</returns>
    /// <param name="userId">申請を取消すユーザのID.</param>
    /// <param name="callback">Callback.</param>
    static IEnumerator RequestFriendsApplyCancel(string userId, AsyncCallback<UserFriendsApplyCancel.Response> callback)
    {
        bool finish = false;

        // Same wait-for-callback pattern as RequestFriendsList, but the request carries only the
        // target user id.
        UserFriendsApplyCancel.Request request = new UserFriendsApplyCancel.Request();
        request.target_user_id = userId;

        BrisanixServiceManager.service.gsConnection.UserFriendsApplyCancel(request, (response, err) =>
        {
            finish = true;
            if (callback != null)
            {
                callback(response, err);
            }
        });

        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 友だち認定.
    /// </summary>
    /// <param name="userId">申請を認定するユーザのID.</param>
    /// <param name="callback">Callback.</param>
    static IEnumerator RequestFriendsConcede(string userId, AsyncCallback<UserFriendsConcede.Response> callback)
    {
        bool finish = false;

        UserFriendsConcede.Request request = new UserFriendsConcede.Request();
        request.target_user_id = userId;
        // Accept requests also carry the current time from Clock, like apply requests.
        request.time = Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.UserFriendsConcede(request, (response, err) =>
        {
            finish = true;
            if (callback != null)
            {
                callback(response, err);
            }
        });

        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 友だち申請拒否.
    /// </summary>
    /// <param name="userId">申請を拒否するユーザのID.</param>
    /// <param name="callback">Callback.</param>
    static IEnumerator RequestFriendsConcedeReject(string userId, AsyncCallback<UserFriendsConcedeReject.Response> callback)
    {
        bool finish = false;

        // Reject carries only the target id and follows the same callback-then-poll pattern as the
        // other requests.
        UserFriendsConcedeReject.Request request = new UserFriendsConcedeReject.Request();
        request.target_user_id = userId;

        BrisanixServiceManager.service.gsConnection.UserFriendsConcedeReject(request, (response, err) =>
        {
            finish = true;
            if (callback != null)
            {
                callback(response, err);
            }
        });

        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 友だち削除.
    /// </summary>
    /// <param name="userId">友だちを解除するユーザのID.</param>
    /// <param name="callback">Callback.</param>
    static IEnumerator RequestFriendsRemove(string userId, AsyncCallback<UserFriendsRemove.Response> callback)
    {
        bool finish = false;

        // Remove carries only the target id. The caller decides what to delete locally once the
        // callback reports no error.
        UserFriendsRemove.Request request = new UserFriendsRemove.Request();
        request.target_user_id = userId;

        BrisanixServiceManager.service.gsConnection.UserFriendsRemove(request, (response, err) =>
        {
            finish = true;
            if (callback != null)
            {
                callback(response, err);
            }
        });

        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// ユーザーを探す.
    /// </summary>
    /// <param name="userId">検索するユーザのID.</param>
    /// <param name="callback">Callback.</param>
    static IEnumerator RequestFriendsSearchByID(string userId, AsyncCallback<UserFriendsSearch.Response> callback)
    {
        bool finish = false;

        // Search sends the typed id as target_user_id. The response's status field is null when no
        // user matched, which WaitRequestFriendsSearchByID turns into the NotFound label.
        UserFriendsSearch.Request request = new UserFriendsSearch.Request();
        request.target_user_id = userId;

        BrisanixServiceManager.service.gsConnection.UserFriendsSearch(request, (response, err) =>
        {
            finish = true;
            if (callback != null)
            {
                callback(response, err);
            }
        });

        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Waits the request friends list.
    /// </summary>
    /// <returns>The request friends list.</returns>
    public IEnumerator WaitRequestFriendsList()
    {
        // Lists already fetched are reused without a request. Callers such as the two-argument
        // overload still go on to rebuild the view from the current data.
        if (isRefreshedList)
        {
            yield break;
        }

        // The spinner is started here and stopped after the wait. It stops whether or not the
        // request failed, because the error path only returns from the callback.
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        // The lists are replaced before the request. On an error they therefore stay empty and the
        // page shows empty lists. isRefreshedList also stays false, so the next call retries.
        friendList = new List<USER_STATUS_BY_LIST_WITH_CREATED_AT>();
        applyList = new List<USER_STATUS_BY_LIST_WITH_CREATED_AT>();
        waitApprovalList = new List<USER_STATUS_BY_LIST_WITH_CREATED_AT>();

        yield return StartCoroutine(RequestFriendsList((response, err) =>
        {
            // Errors leave the three fresh lists empty and do not set isRefreshedList.
            if (err != AsyncRequestError.NONE)
            {
                return;
            }

            isRefreshedList = true;

            // A null section of the response is treated as an empty list, not as an error.
            if (response.friend_list != null)
            {
                friendList.AddRange(response.friend_list);
            }

            if (response.apply_list != null)
            {
                applyList.AddRange(response.apply_list);
            }

            if (response.wait_approval_list != null)
            {
                waitApprovalList.AddRange(response.wait_approval_list);
            }

            // プレイヤーデータとして所持しておく
            BrisanixLogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

            // The player data keeps only id and created_at for friends and incoming requests.
            // WaitRequestFriendsApply uses this copy for its friend-limit check, and
            // GetNewFriendsAndPendingsCount and RefreshBadge use it for badges. The outgoing apply
            // list is not copied.
            playerData.friend_list = friendList.ConvertAll<USER_ID_WITH_CREATED_AT>(user =>
                new USER_ID_WITH_CREATED_AT()
                {
                    user_id = user.status.user_id,
                    created_at = user.created_at
                });
            playerData.friend_wait_approval_list = waitApprovalList.ConvertAll<USER_ID_WITH_CREATED_AT>(user =>
                new USER_ID_WITH_CREATED_AT()
                {
                    user_id = user.status.user_id,
                    created_at = user.created_at
                });
        }));

        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }

    /// <summary>
    /// Waits the request friends list.
    /// </summary>
    /// <returns>The request friends list.</returns>
    /// <param name="type">Type.</param>
    IEnumerator WaitRequestFriendsList(PageView.ScrollType type)
    {
        // The reload button animates while the fetch runs. The animation starts and stops around
        // the awaited call even when the fetch is skipped because isRefreshedList is true.
        view.SetEnableReloadButtonAnimation(true);
        yield return StartCoroutine(WaitRequestFriendsList());
        view.SetEnableReloadButtonAnimation(false);

        // Rebuilds the requested scroll after the fetch. On failure this shows the empty lists
        // created by the fetch.
        UpdateScrollView(type);
    }

    /// <summary>
    /// Waits the request friends apply.
    /// </summary>
    /// <returns>The request friends apply.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="name">Name.</param>
    public IEnumerator WaitRequestFriendsApply(string userId, string name)
    {
        // The limit check uses the player-data friend count, not friendList, so it works when
        // called from outside this page. Example: with friend_max_count 50 and 50 entries, a
        // dialog is shown and no request is sent.
        BrisanixLogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

        if (playerData.friend_list.Count >= Worker.WorkerMasterData.instance.constants.friend_max_count)
        {
            BrisanixConfirmDialogS confirmDialog = new BrisanixConfirmDialogS(
                /* タイトル */TALDAREN.LocalizeManager.Get("Friend_Dialog_004_001"),
                /* メッセージ */TALDAREN.LocalizeManager.Get("Friend_Dialog_012_002"));
            // The limit dialog is run on the DialogManager's own coroutine and not awaited, and
            // its button result is ignored; the method ends right after.
            TALDAREN.SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(TALDAREN.SingletonMonoBehaviour<DialogManager>.instance.Exec(
                confirmDialog,
                false,
                (buttonName) =>
                {
                }));
            yield break;
        }
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        // result stays null on a transport error, so no result dialog is shown and no refresh
        // happens.
        UserFriendsApply.Response result = null;
        yield return StartCoroutine(RequestFriendsApply(
                userId,
                (response, err) =>
                {
                    if (err != AsyncRequestError.NONE)
                    {
                        return;
                    }
                    result = response;
                })
        );

        BrisanixGameSystemManager.instance.StopLoadSpinner();

        if (result != null)
        {
            // The result dialog is awaited before any refresh. Error status 0 is the success code.
            // Apply does not add the target locally, so the flag is cleared to force a full list
            // fetch that brings in the new outgoing entry.
            yield return StartCoroutine(FriendsApplyResultDialog(name, result));
            if (result.error_status == 0)
            {
                isRefreshedList = false;

                // The method is public and can run while the page is closed. In that case only the
                // flag is cleared, and the next Open fetches fresh lists because the flag is now
                // false.
                if (isOpen)
                {
                    yield return StartCoroutine(WaitRequestFriendsList(currentScrollType));
                }
            }
        }
    }

    /// <summary>
    /// 探しに来たユーザが既に友だち申請リストに載っていたら、申請を取り消す.
    /// </summary>
    /// <returns>The request friends apply cancel.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="name">Name.</param>
    IEnumerator WaitRequestFriendsApplyCancel(string userId, string name)
    {
        // Cancel updates applyList locally instead of fetching again. The view is rebuilt after
        // the spinner stops even when the request failed, in which case the list is unchanged.
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        yield return StartCoroutine(RequestFriendsApplyCancel(
                userId,
                (response, err) =>
                {
                    if (err != AsyncRequestError.NONE)
                    {
                        return;
                    }
                    // Only the first entry with a matching id is removed from applyList. No
                    // player-data list is touched because outgoing requests are not mirrored
                    // there.
                    USER_STATUS_BY_LIST_WITH_CREATED_AT user = applyList.Find(u => u.status.user_id == userId);
                    if (user != null)
                    {
                        applyList.Remove(user);
                    }
                })
        );

        BrisanixGameSystemManager.instance.StopLoadSpinner();
        UpdateScrollView(currentScrollType);
    }

    /// <summary>
    /// Waits the request friends concede.
    /// </summary>
    /// <returns>The request friends concede.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="name">Name.</param>
    IEnumerator WaitRequestFriendsConcede(string userId, string name)
    {
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        // Holds the response for the dialog below. It is set even when error_status is non-zero,
        // so failures also get a dialog.
        UserFriendsConcede.Response result = null;
        yield return StartCoroutine(RequestFriendsConcede(
                userId,
                (response, err) =>
                {
                    if (err != AsyncRequestError.NONE)
                    {
                        return;
                    }
                    result = response;
                    // On success the entry moves from waitApprovalList to friendList with
                    // created_at set to the current server time. Because that time is later than
                    // the friends check time, the new friend counts toward the friends badge until
                    // the time is next saved.
                    if (response.error_status == 0)
                    {
                        // 認定
                        USER_STATUS_BY_LIST_WITH_CREATED_AT user = waitApprovalList.Find(u => u.status.user_id == userId);
                        if (user != null)
                        {
                            user.created_at = Clock.instance.GetTime();
                            friendList.Add(user);
                            waitApprovalList.Remove(user);

                            BrisanixLogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
                            var add = new USER_ID_WITH_CREATED_AT();
                            add.user_id = userId;
                            add.created_at = user.created_at;
                            // The player-data copy is updated the same way: a new friend id entry
                            // is added and every matching id is removed from the incoming list by
                            // RemoveAll.
                            playerData.friend_list.Add(add);
                            playerData.friend_wait_approval_list.RemoveAll(u => u.user_id == userId);
                        }
                    }
                })
        );

        BrisanixGameSystemManager.instance.StopLoadSpinner();

        if (result != null)
        {
            // The view is rebuilt before the result dialog so the list behind the dialog already
            // shows the change. Nothing is rebuilt on a transport error.
            UpdateScrollView(currentScrollType);
            yield return StartCoroutine(FriendsConcedeResultDialog(name, result));
        }
    }

    /// <summary>
    /// Waits the request friends concede reject.
    /// </summary>
    /// <returns>The request friends concede reject.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="name">Name.</param>
    IEnumerator WaitRequestFriendsConcedeReject(string userId, string name)
    {
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        yield return StartCoroutine(RequestFriendsConcedeReject(
                userId,
                (response, err) =>
                {
                    if (err != AsyncRequestError.NONE)
                    {
                        return;
                    }

                    // The local row is removed only if found, while the player-data RemoveAll runs
                    // for any error-free response. This keeps the two copies in step even if the
                    // local list was already missing the user.
                    USER_STATUS_BY_LIST_WITH_CREATED_AT user = waitApprovalList.Find(u => u.status.user_id == userId);
                    if (user != null) {
                        waitApprovalList.Remove(user);
                    }

                    BrisanixLogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
                    playerData.friend_wait_approval_list.RemoveAll(u => u.user_id == userId);
                })
        );

        BrisanixGameSystemManager.instance.StopLoadSpinner();

        UpdateScrollView(currentScrollType);
    }

    /// <summary>
    /// Waits the request friends remove.
    /// </summary>
    /// <returns>The request friends remove.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="name">Name.</param>
    IEnumerator WaitRequestFriendsRemove(string userId, string name)
    {
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        // Unlike reject, the player-data removal below runs only when the user was found in
        // friendList. The view is rebuilt afterwards in every case.
        yield return StartCoroutine(RequestFriendsRemove(
                userId,
                (response, err) =>
                {
                    if (err != AsyncRequestError.NONE)
                    {
                        return;
                    }
                    USER_STATUS_BY_LIST_WITH_CREATED_AT user = friendList.Find(u => u.status.user_id == userId);
                    if (user != null) {
                        friendList.Remove(user);

                        // 削除
                        BrisanixLogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
                        playerData.friend_list.RemoveAll(u => u.user_id == userId);
                    }
                })
        );

        BrisanixGameSystemManager.instance.StopLoadSpinner();
        UpdateScrollView(currentScrollType);
    }

    /// <summary>
    /// Waits the request friends search by I.
    /// </summary>
    /// <returns>The request friends search by I.</returns>
    /// <param name="userId">User identifier.</param>
    IEnumerator WaitRequestFriendsSearchByID(string userId)
    {
        // Empty input only hides the error label; no request is sent and the current result stays.
        if (string.IsNullOrEmpty(userId))
        {
            view.HideSearchErrorLabel();
            yield break;
        }

        // Searching for one's own id clears the result without a request. UpdateScrollView runs
        // first because OpenIDSearchPanel hides the error label, so the MyselfID message must be
        // shown after it.
        if (userId == UserSetting.userID)
        {
            searchedUser = null;
            UpdateScrollView(PageView.ScrollType.Search);
            view.ShowSearchErrorLabel(PageView.SearchError.MyselfID);
            yield break;
        }

        {
            // 数字で構成されているか？
            long tmp = 0;
            // The digit check reads the input widget's label text directly. ClickButton passes
            // that same text as userId, so both agree in that path. Example: "12a" fails to parse
            // and shows NotFound with no request. compUserIdInput must have been found during
            // Open.
            if (!long.TryParse(compUserIdInput.label.text, out tmp))
            {
                view.ShowSearchErrorLabel(PageView.SearchError.NotFound);
                yield break;
            }
        }

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        yield return StartCoroutine(RequestFriendsSearchByID(
                userId,
                (response, err) =>
                {
                    // A transport error keeps the previous searchedUser and view, and the spinner
                    // still stops afterwards.
                    if (err != AsyncRequestError.NONE)
                    {
                        return;
                    }
                    searchedUser = response.status;
                    // The view is rebuilt before the label is set, for the same reason as the
                    // own-id case: opening the search panel hides the error label.
                    UpdateScrollView(PageView.ScrollType.Search);

                    if (searchedUser == null)
                    {
                        view.ShowSearchErrorLabel(PageView.SearchError.NotFound);
                    }
                    else
                    {
                        view.HideSearchErrorLabel();
                    }
                })
        );

        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }

    #region Dialog

    /// <summary>
    /// Friends the remove yes no dialog.
    /// </summary>
    /// <returns>The remove yes no dialog.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="name">Name.</param>
    IEnumerator FriendsRemoveYesNoDialog(string userId, string name)
    {
        // The name is inserted as a parameter into the confirmation message.
        string title = LocalizeManager.Get("Friend_Dialog_001_001");
        string message = LocalizeManager.Get("Friend_Dialog_001_002", name);

        BrisanixYesNoDialogS yesNoDialog = new BrisanixYesNoDialogS(title, message);
        yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<DialogManager>.instance.Exec(
                yesNoDialog,
                false,
                (buttonName) =>
                {
                    // Only the button named "OKButton" starts removal. The removal coroutine is
                    // started, not awaited, so this dialog coroutine ends independently of it.
                    if (buttonName == "OKButton")
                    {
                        StartCoroutine(WaitRequestFriendsRemove(userId, name));
                    }
                }));
    }

    /// <summary>
    /// Friends the apply dialog.
    /// </summary>
    /// <returns>The apply dialog.</returns>
    /// <param name="name">Name.</param>
    /// <param name="result">Result.</param>
    IEnumerator FriendsApplyResultDialog(string name, UserFriendsApply.Response result)
    {
        string title = string.Empty;
        string message = string.Empty;

        // Maps the apply error status to a title and message pair. Success has its own title, and
        // every failure shares the "Friend_Dialog_004_001" title. Any unlisted code falls to the
        // default message.
        switch ((UserFriendsApply.ErrorStatus)result.error_status)
        {
            case UserFriendsApply.ErrorStatus.Success:
                title = LocalizeManager.Get("Friend_Dialog_002_001");
                message = LocalizeManager.Get("Friend_Dialog_002_002", name);
                break;
            case UserFriendsApply.ErrorStatus.HasReachedMax:
                title = LocalizeManager.Get("Friend_Dialog_004_001");
                message = LocalizeManager.Get("Friend_Dialog_004_002", name);
                break;
            case UserFriendsApply.ErrorStatus.BeReachedMax:    // 管理外であったが、そう表示しても構わないと判断しここにした.
                title = LocalizeManager.Get("Friend_Dialog_004_001");
                message = LocalizeManager.Get("Friend_Dialog_005_002", name);
                break;
            case UserFriendsApply.ErrorStatus.HasApplied:
                title = LocalizeManager.Get("Friend_Dialog_004_001");
                message = LocalizeManager.Get("Friend_Dialog_006_002", name);
                break;
            case UserFriendsApply.ErrorStatus.BeApplied:
                title = LocalizeManager.Get("Friend_Dialog_004_001");
                message = LocalizeManager.Get("Friend_Dialog_011_002", name);
                break;
            default:
                title = LocalizeManager.Get("Friend_Dialog_004_001");
                message = LocalizeManager.Get("Friend_Dialog_007_002", name);
                break;
        }
        BrisanixConfirmDialogS confirmDialog = new BrisanixConfirmDialogS(title, message);
        yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<DialogManager>.instance.Exec(
                confirmDialog,
                false,
                (buttonName) =>
                {
                }));
    }

    /// <summary>
    /// Friends the acceptance result dialog.
    /// </summary>
    /// <returns>The acceptance result dialog.</returns>
    /// <param name="name">Name.</param>
    /// <param name="result">Result.</param>
    IEnumerator FriendsConcedeResultDialog(string name, UserFriendsConcede.Response result)
    {
        string title = string.Empty;
        string message = string.Empty;

        // The accept response's error_status is read through the UserFriendsApply.ErrorStatus
        // values. Success gets the accepted texts, and the other cases pick failure texts under a
        // shared title.
        switch ((UserFriendsApply.ErrorStatus)result.error_status)
        {
            case UserFriendsApply.ErrorStatus.Success:
                title = LocalizeManager.Get("Friend_Dialog_003_001");
                message = LocalizeManager.Get("Friend_Dialog_003_002", name);
                break;
            case UserFriendsApply.ErrorStatus.HasReachedMax:
                title = LocalizeManager.Get("Friend_Dialog_008_001");
                message = LocalizeManager.Get("Friend_Dialog_008_002", name);
                break;
            case UserFriendsApply.ErrorStatus.BeReachedMax:
                title = LocalizeManager.Get("Friend_Dialog_008_001");
                message = LocalizeManager.Get("Friend_Dialog_009_002", name);
                break;
            default:
                title = LocalizeManager.Get("Friend_Dialog_008_001");
                message = LocalizeManager.Get("Friend_Dialog_010_002", name);
                break;
        }

        BrisanixConfirmDialogS confirmDialog = new BrisanixConfirmDialogS(title, message);
        yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<DialogManager>.instance.Exec(
                confirmDialog,
                false,
                (buttonName) =>
                {
                }));
    }

    #endregion // Dialog

    #region ScrollView

    /// <summary>
    /// ScrollView の更新
    /// </summary>
    /// <param name="type">Type.</param>
    void UpdateScrollView(PageView.ScrollType type)
    {
        // Stored so that later rebuilds after a request or a reload return to the same view.
        currentScrollType = type;

        // 表示するユーザ一覧
        var userList = this.friendList;

        switch (type)
        {
            case PageView.ScrollType.Login:
            {
                view.OpenFriendListOrderedByLogin();
                // Descending by login_at, so the most recent login comes first. Example:
                // a.login_at 100 and b.login_at 200 give b.CompareTo(a) > 0, which places a after
                // b. The sort is in place, so friendList keeps this order until another sort.
                friendList.Sort((a, b) => b.status.login_at.CompareTo(a.status.login_at));
                userList = this.friendList;
            }
            break;

            case PageView.ScrollType.Register:
            {
                view.OpenFriendListOrderedByRegister();
                // Descending by created_at, so the newest friends come first. This also reorders
                // friendList in place.
                friendList.Sort((a, b) => b.created_at.CompareTo(a.created_at));
                userList = this.friendList;
            }
            break;

            case PageView.ScrollType.Approval:
            {
                view.OpenApprovalList();
                userList = this.applyList;
            }
            break;

            case PageView.ScrollType.Pending:
            {
                view.OpenPendingList();
                userList = this.waitApprovalList;
            }
            break;

            default:
            {
                view.OpenIDSearchPanel();

                // Search builds a fresh list of zero or one row from searchedUser. The row's
                // created_at is 0, so it can never be newer than the check time and never gets the
                // New mark.
                userList = new List<USER_STATUS_BY_LIST_WITH_CREATED_AT>(0);

                if (searchedUser != null)
                {
                    USER_STATUS_BY_LIST_WITH_CREATED_AT user = new USER_STATUS_BY_LIST_WITH_CREATED_AT();
                    user.status = searchedUser;
                    user.created_at = 0L;
                    userList.Add(user);
                }
            }
            break;
        }

        // ボタンの追加
        List<GameObject> ui = view.MakeFriendButtons(type, userList, GetTimeFromPlayerPrefs(currentScrollType));

        // ボタンとユーザは同じ順に並んでいるので、対応するユーザのミニダイアログをつける.
        for (int i = 0; i < Mathf.Min(userList.Count, ui.Count); i++)
        {
            BoxCollider bc = Utility.FindComponentAll<BoxCollider>(ui[i]);
            if (bc == null) continue;

            var status = userList[i].status;
            AddMiniDialogComponent(bc.gameObject, type, status);
        }

        // 友だち、申請リストの人数
        view.SetFriendCountLabel(friendList.Count);
        view.SetApprovalCountLabel(applyList.Count);
        view.SetPendingCountLabel(waitApprovalList.Count);

        // 友だち申請を見ていない人数
        // NOTE : 時間済みで算出した数値
        if (friendsCheckTimeCache == 0L)
        {
            // Loads the friends check time lazily. If PlayerPrefs holds nothing, this yields 0 and
            // is re-read on the next rebuild.
            friendsCheckTimeCache = GetTimeFromPlayerPrefs(PageView.ScrollType.Login);
        }
        // Counts friends created after the check time. Example: check time 1000 and friends
        // created at 900, 1200 and 1500 give a badge of 2.
        List<USER_STATUS_BY_LIST_WITH_CREATED_AT> newList = friendList.FindAll(u => u.created_at > friendsCheckTimeCache);
        int newFriendsCnt = newList.Count;
        view.SetNewFriendsBadge(newFriendsCnt);    // 友達が増えた事を知らせるバッジ

        // 友だち申請を認定していない人数
        // NOTE : 時間済みで算出した数値
        if (pendingsCheckTimeCache == 0L)
        {
            pendingsCheckTimeCache = GetTimeFromPlayerPrefs(PageView.ScrollType.Pending);
        }
        // Same rule for incoming requests: entries whose created_at is later than the pendings
        // check time are counted for the pendings badge.
        List<USER_STATUS_BY_LIST_WITH_CREATED_AT> newPendList = waitApprovalList.FindAll(u => u.created_at > pendingsCheckTimeCache);
        int newPendingsCnt = newPendList.Count;
        view.SetNewPendingsBadge(newPendingsCnt);  // 申請が増えた事を知らせるバッジ

        // バッジをクリックさせるための情報を残しておく
        if (type == PageView.ScrollType.Login && newFriendsCnt > 0
            || type == PageView.ScrollType.Pending && newPendingsCnt > 0)
        {
            // Each type is recorded at most once, so RefreshBadge saves each key once.
            if (!shownScrollType.Exists(t => t == type))
            {
                shownScrollType.Add(type);
            }
        }
    }

    /// <summary>
    /// ミニダイアログをつける.
    /// </summary>
    /// <param name="container">Container.</param>
    void AddMiniDialogComponent(GameObject container, PageView.ScrollType type, USER_STATUS_BY_LIST status)
    {
        // Rows without a container or status get no dialog.
        if (container == null)
        {
            return;
        }

        if (status == null)
        {
            return;
        }

        // The player's own row gets no mini dialog.
        if (status.user_id == UserSetting.userID)
        {
            return;
        }

        // プレイヤー検索の欄の挙動
        MiniPopupDialogMaker pd = container.GetComponent<MiniPopupDialogMaker>() ?? container.AddComponent<MiniPopupDialogMaker>();
        // Copied into locals so the closures below keep this row's values after the loop moves on.
        // guildId becomes empty without a guild, and the dialogs then disable the guild button.
        string userId = status.user_id;
        string userName = status.name;
        string guildId = status.guild != null ? status.guild.id : string.Empty;
        // The dialog is chosen when it opens, not when the row is built. For search rows,
        // friendList is checked at that moment, so a user accepted after the search gets the
        // friend dialog.
        pd.dialogMaker = () =>
        {
            switch (type)
            {
                case FriendController.PageView.ScrollType.Login:
                case FriendController.PageView.ScrollType.Register:
                    return new FriendDialog1(userName, guildId);

                case FriendController.PageView.ScrollType.Approval:
                    return new FriendDialog2(userName, guildId);

                case FriendController.PageView.ScrollType.Pending:
                    return new FriendDialog3(userName, guildId);

                // Search rows: users already in friendList get the friend dialog, others get the
                // dialog offering a friend request.
                default:
                {
                    if (friendList.Exists(u => u.status.user_id == userId))
                    {
                        return new FriendDialog1(userName, guildId);
                    }
                    else
                    {
                        return new FriendDialog4(userName, guildId);
                    }
                }
            }
        };
        // Routes the mini dialog's button names to actions. Names not listed here do nothing.
        pd.dialogCallback = (buttonName) =>
        {
            switch (buttonName)
            {
                case "ProfileButton":
                    {
                        // The back target is set before Open so the profile page can return to
                        // this page; the guild branch below does the same.
                        MyPageProfileController.instance.oneTimeBeforePageController = FriendController.instance;
                        MyPageProfileController.instance.Open(userId);
                    }
                    break;

                case "VisitButton":
                    {
                        // The viewed-badge times are saved before the scene changes, as
                        // CloseCommon and OnExitFromChildPage also do.
                        RefreshBadge();

                        GameInfoBrisanix.instance.viewRoomTargetUserId = userId;
                        TALDAREN.SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.ViewRoom);
                    }
                    break;

                case "MessageButton":
                    {
                        // The message target is stored, the chat UI is forced open, and then this
                        // page closes.
                        GameInfoBrisanix.instance.SetFriendMessageTargetUser(userId, userName);
                        GlobalChatUITweenController.instance.ForceShowFriendMessageUI();
                        Close();
                    }
                    break;

                case "GuildInfoButton":
                    {
                        GuildController.instance.oneTimeBeforePageController = FriendController.instance;
                        GuildController.instance.OpenInfo(guildId);
                    }
                    break;

                case "FriendButton":    // メンバーをクリックした時の挙動と同じく、そのプレイヤー申請を送る.
                    {
                        // Uses the same path as other friend requests, so the friend-limit check
                        // and the result dialog apply.
                        StartCoroutine(WaitRequestFriendsApply(userId, userName));
                    }
                    break;

                case "UnfriendButton":
                    {
                        // Removal goes through the yes/no confirmation; the server request starts
                        // only on OK.
                        StartCoroutine(FriendsRemoveYesNoDialog(userId, userName));
                    }
                    break;

                case "DropButton":
                    {
                        StartCoroutine(WaitRequestFriendsApplyCancel(userId, userName));
                    }
                    break;

                case "AcceptButton":
                    {
                        StartCoroutine(WaitRequestFriendsConcede(userId, userName));
                    }
                    break;

                case "DenyButton":
                    {
                        StartCoroutine(WaitRequestFriendsConcedeReject(userId, userName));
                    }
                    break;
            }
        };
    }

    #endregion

    #region BadgeAboutNewFriendShow

    /// <summary>
    /// Refreshs the badge.
    /// </summary>
    void RefreshBadge()
    {
        // Saves the current server time for every type recorded as viewed with new entries. The
        // record is then cleared so the same types are not saved again until viewed anew.
        foreach (var t in shownScrollType)
        {
            SaveTimeToPlayerPrefs(t);
        }

        shownScrollType.Clear();

        // 基地のバッジ更新
        BrisanixLogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
        // Recomputes the friend badge of the room scene from the player-data copy, which
        // GetNewFriendsAndPendingsCount can read without this page.
        EditRoom_SceneUIController.instance.RefreshFriendBadge(playerData);
    }

    /// <summary>
    /// Saves the time to player prefs.
    /// </summary>
    /// <param name="type">Type.</param>
    void SaveTimeToPlayerPrefs(PageView.ScrollType type)
    {
        // Login and Register share one key and Pending has its own. Other types store nothing. The
        // cache fields are updated too, so the next UpdateScrollView uses the new time without
        // reading PlayerPrefs.
        long serverTime = Clock.instance.GetTime();
        switch (type)
        {
            case PageView.ScrollType.Login:
            case PageView.ScrollType.Register:
                PlayerPrefs.SetString(PLAYER_PREFS_KEY_FRIEND_LAST_CHECK_TIME_FRIENDS, serverTime.ToString());
                friendsCheckTimeCache = serverTime;
                break;

            case PageView.ScrollType.Pending:
                PlayerPrefs.SetString(PLAYER_PREFS_KEY_FRIEND_LAST_CHECK_TIME_PENDINGS, serverTime.ToString());
                pendingsCheckTimeCache = serverTime;
                break;
        }
    }

    /// <summary>
    /// Gets the time from player prefs.
    /// </summary>
    /// <returns>The time from player prefs.</returns>
    /// <param name="type">Type.</param>
    static long GetTimeFromPlayerPrefs(PageView.ScrollType type)
    {
        // Types without a stored time return the current server time, so nothing counts as new for
        // them. A missing or unparseable stored value gives 0, which makes every entry with a
        // positive created_at count as new.
        string value = string.Empty;
        switch (type)
        {
            case PageView.ScrollType.Login:
            case PageView.ScrollType.Register:
                value = PlayerPrefs.GetString(PLAYER_PREFS_KEY_FRIEND_LAST_CHECK_TIME_FRIENDS, string.Empty);
                break;

            case PageView.ScrollType.Pending:
                value = PlayerPrefs.GetString(PLAYER_PREFS_KEY_FRIEND_LAST_CHECK_TIME_PENDINGS, string.Empty);
                break;

            default:
                return TALDAREN.Clock.instance.GetTime();
        }

        long ret = 0L;
        return long.TryParse(value, out ret) ? ret : 0L;
    }

    /// <summary>
    /// 新しく増えた友達＋申請を返す.
    /// </summary>
    /// <returns>The new friends and pendings count.</returns>
    public static int GetNewFriendsAndPendingsCount(BrisanixLogicPlayerData playerData)
    {
        // Static so other screens can compute the badge from player data without this page.
        // Example: friends check time 500 and friends created at 400 and 600, plus pendings check
        // time 700 and one request at 800, give 2.
        int newCnt = 0;

        long friendsCheckTime = GetTimeFromPlayerPrefs(PageView.ScrollType.Login);
        newCnt += playerData.friend_list.FindAll(u => u.created_at > friendsCheckTime).Count;

        long pendingsCheckTime = GetTimeFromPlayerPrefs(PageView.ScrollType.Pending);
        newCnt += playerData.friend_wait_approval_list.FindAll(u => u.created_at > pendingsCheckTime).Count;

        return newCnt;
    }

    #endregion

    /// <summary>開く.</summary>
    public override void Open()
    {
        // 一覧を作るのに通信をするので、開けていい状況かなどのチェックが終わってから開くように
        base.Open();

        // The viewed-type record starts empty on each open, so badges are saved only for views
        // seen in this visit.
        shownScrollType.Clear();

        // Widget lookups happen on the first Init; every Init resets panel visibility and badges
        // before data arrives.
        view.Init(this);

        // The list fetch is started but not awaited, so the input setup below runs at once and the
        // Login view appears when the fetch ends.
        StartCoroutine(WaitRequestFriendsList(PageView.ScrollType.Login));

        // The search input is found by name under the page container; if it is absent,
        // compUserIdInput keeps its previous value and the search button does nothing on a null
        // reference only when it was never found.
        UIInput comp = Utility.FindComponentAll<UIInput>(pageContainer, "TextInputBgSprite");
        if (comp != null)
        {
            compUserIdInput = comp;
            var comphelper = comp.TaldarenGetOrAddComponent<TaldarenUIInputImeHelper>();
            comphelper.Setup(comp, 16);
            // The input and its label are cleared on each open so an earlier search text does not
            // remain visible.
            comp.defaultText = string.Empty;
            if (!string.IsNullOrEmpty(comp.value))
            {
                comp.value = string.Empty;
            }
            UILabel label = Utility.FindComponentAll<UILabel>(comp.gameObject);
            if (label != null && !string.IsNullOrEmpty(label.text))
            {
                label.text = string.Empty;
            }
        }
    }

    /// <summary>閉じる.</summary>
    protected override void CloseCommon()
    {
        // Viewed-badge times are saved before the base close runs.
        RefreshBadge();

        base.CloseCommon();
    }

    /// <summary>Extended handling after parent page was closed.</summary>
    public override void OnExitFromChildPage()
    {
        // Returning from a child page such as the profile or guild page also saves the
        // viewed-badge times.
        RefreshBadge();

        base.OnExitFromChildPage();
    }

    /// <summary>戻る.</summary>
    public override void Undo()
    {
        base.Undo();
    }

    /// <summary>友だちページのボタンが押された時.</summary>
    public override void ClickButton(UIButton uiButton)
    {
        // Every clicked button is passed to the tab group first, then dispatched by name below.
        view.SelectTab(uiButton);

        switch (uiButton.name)
        {
            case "FriendCloseButton":
                Close();
                break;

            case "FriendMainButton":    // 友だちタブがクリックされた時
                UpdateScrollView(PageView.ScrollType.Login);
                break;

            case "PlayerWorldButtonSprite":
                {
                    // The sort button toggles only between the two friend orders; from other views
                    // it does nothing.
                    if (currentScrollType == PageView.ScrollType.Login)
                    {
                        UpdateScrollView(PageView.ScrollType.Register);
                    }
                    else if (currentScrollType == PageView.ScrollType.Register)
                    {
                        UpdateScrollView(PageView.ScrollType.Login);
                    }
                }
                break;

            case "FriendApprovalButton":    // 承認タブがクリックされた時
                UpdateScrollView(PageView.ScrollType.Approval);
                break;

            case "FriendApprovalPendingButton":
                UpdateScrollView(PageView.ScrollType.Pending);
                break;

            case "FriendIDSearchButton":
                UpdateScrollView(PageView.ScrollType.Search);
                break;

            case "SearchFriendIDButton":
                if (compUserIdInput != null)
                {
                    // Passes the label text, which is what the digit check inside the search also
                    // reads.
                    StartCoroutine(WaitRequestFriendsSearchByID(compUserIdInput.label.text));
                }
                break;

            case "CopyMyIDButton":
                // Copies the player's own id to the clipboard and shows a confirmation message.
                ClipboardHelper.ExportString(UserSetting.userID);
                var mdialog = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", LocalizeManager.Get("Friend_005_009"));
                StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(mdialog));
                break;

            case "LobbyReloadButton":
                // Forces a fetch and disables the button for
                // friend_restrain_get_friend_list_second seconds. CancelInvoke drops any earlier
                // pending re-enable so it cannot fire too early. Invoke finds the method by name,
                // so renaming InvokeEnableReloadButton requires changing these strings.
                isRefreshedList = false;
                StartCoroutine(WaitRequestFriendsList(currentScrollType));
                view.SetEnableReloadButton(false);
                CancelInvoke("InvokeEnableReloadButton");
                Invoke("InvokeEnableReloadButton", Worker.WorkerMasterData.instance.constants.friend_restrain_get_friend_list_second);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Called only through Invoke by name from the reload button case.
    /// </summary>
    private void InvokeEnableReloadButton()
    {
        view.SetEnableReloadButton(true);
    }

    /// <summary>ビュー.</summary>
    private class PageView : PageViewBase
    {
        /// <summary>
        /// Each value has its own Scroll in the scrolls dictionary. Search is handled as the
        /// default branch in several switches above.
        /// </summary>
        public enum ScrollType
        {
            Login,
            Register,
            Approval,
            Pending,
            Search
        }

        /// <summary>
        /// ShowSearchErrorLabel gives NotFound its own text; any other value falls to the default
        /// text.
        /// </summary>
        public enum SearchError
        {
            NotFound,
            MyselfID
        }

        /// <summary>
        /// Guards the one-time widget lookups; later Init calls only reset visibility, badges and
        /// the selected tab.
        /// </summary>
        bool initialized = false;

        GameObject listItemPrefab;

        UIButtonsAsTab topTab = new UIButtonsAsTab();
        List<string> topTabButtons = new List<string>()
            {
                "FriendMainButton",
                "FriendApprovalButton",
                "FriendApprovalPendingButton",
                "FriendIDSearchButton",
            };

        GameObject mainContainer;
        GameObject approvalContainer;
        GameObject pendingContainer;
        GameObject approvalLabel;
        GameObject pendingLabel;
        GameObject searchPanel;
        UILabel compSearchErrorLabel;
        GameObject sortButton;
        GameObject emptyLabelContainer;
        GameObject newFriendsBadge;
        GameObject newPendingsBadge;
        UIButton compReloadButton;

        /// <summary>
        /// One Scroll per view type, built from object-name suffixes in Init.
        /// </summary>
        Dictionary<ScrollType, Scroll> scrolls;

        public PageView()
        {
        }

        public override void Init(IPageController pageController)
        {
            if (!initialized)
            {
                initialized = true;

                GameObject pageContainer = pageController.pageContainer;
                mainContainer = Utility.FindChild(pageContainer, "FriendContainer");
                approvalContainer = Utility.FindChild(pageContainer, "ApprovalCountContainer");
                pendingContainer = Utility.FindChild(pageContainer, "PendingCountContainer");
                approvalLabel = Utility.FindChild(pageContainer, "FirendAlertLabel_app");
                pendingLabel = Utility.FindChild(pageContainer, "FirendAlertLabel");
                searchPanel = Utility.FindChild(pageContainer, "FriendIDSearchContainer");
                compSearchErrorLabel = Utility.FindComponentAll<UILabel>(searchPanel, "SubstituteLabel");
                sortButton = Utility.FindChild(pageContainer, "PlayerWorldButtonSprite");
                emptyLabelContainer = Utility.FindChild(pageContainer, "SubstituteBgSprite");
                newFriendsBadge = Utility.FindChild(pageContainer,"FriendMainBadge");
                newPendingsBadge = Utility.FindChild(pageContainer, "FriendApprovalBadge");
                compReloadButton = Utility.FindComponentAll<UIButton>(pageContainer, "LobbyReloadButton");

                // The tab buttons are found in the order of topTabButtons, so SelectTab(0) below
                // selects "FriendMainButton".
                topTab.Setup(topTabButtons.ConvertAll(name => Utility.FindComponentAll<UIButton>(pageContainer, name)));

                scrolls = new Dictionary<ScrollType, Scroll>()
                    {
                        { ScrollType.Login, new Scroll(pageContainer, "login") },
                        { ScrollType.Register, new Scroll(pageContainer, "Regist") },
                        { ScrollType.Approval, new Scroll(pageContainer, "Approval") },
                        { ScrollType.Pending, new Scroll(pageContainer, "Pending") },
                        { ScrollType.Search, new Scroll(pageContainer, "IDSearch") },
                    };
            }

            // The row prefab is loaded when missing and kept for later MakeFriendButtons calls.
            if (listItemPrefab == null)
            {
                listItemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Friend/FriendItemButton1");
            }

            // Init null-checks these objects, but the Open* methods below use them without checks,
            // so they must exist once a view is opened.
            if (mainContainer != null)
            {
                mainContainer.SetActive(false);
            }

            if (approvalContainer != null)
            {
                approvalContainer.SetActive(false);
            }

            if (pendingContainer != null)
            {
                pendingContainer.SetActive(false);
            }

            if (approvalLabel != null)
            {
                approvalLabel.SetActive(false);
            }

            if (pendingLabel != null)
            {
                pendingLabel.SetActive(false);
            }

            if (searchPanel != null)
            {
                searchPanel.SetActive(false);
            }

            if (emptyLabelContainer != null)
            {
                emptyLabelContainer.SetActive(false);
            }

            topTab.SelectTab(0);

            // Badges start hidden and UpdateScrollView sets their real counts after the list
            // fetch.
            SetNewFriendsBadge(0);
            SetNewPendingsBadge(0);
        }

        /// <summary>
        /// ログイン順で並び替えられた友だちリストを開く.
        /// </summary>
        public void OpenFriendListOrderedByLogin()
        {
            // Each Open* method sets the full visibility of every panel, so the result does not
            // depend on which view was shown before.
            mainContainer.SetActive(true);
            approvalContainer.SetActive(false);
            pendingContainer.SetActive(false);
            approvalLabel.SetActive(false);
            pendingLabel.SetActive(false);
            searchPanel.SetActive(false);
            compReloadButton.gameObject.SetActive(true);

            ActivateScroll(ScrollType.Login);

            // The friend views show the friend count and hide the alert label inside the main
            // container.
            mainContainer.ChangeActive("FriendCountContainer", true);
            mainContainer.ChangeActive("FirendAlertLabel", false);

            // ソートボタン
            sortButton.SetActive(true);
            // Only the label of the current order is shown on the sort button.
            sortButton.ChangeActive("FirendLoginButtonLabel", true);
            sortButton.ChangeActive("FriendRegistButtonLabel", false);
        }

        /// <summary>
        /// 登録順で並び替えられた友だちリストを開く.
        /// </summary>
        public void OpenFriendListOrderedByRegister()
        {
            mainContainer.SetActive(true);
            approvalContainer.SetActive(false);
            pendingContainer.SetActive(false);
            approvalLabel.SetActive(false);
            pendingLabel.SetActive(false);
            searchPanel.SetActive(false);
            compReloadButton.gameObject.SetActive(true);

            ActivateScroll(ScrollType.Register);

            mainContainer.ChangeActive("FriendCountContainer", true);
            mainContainer.ChangeActive("FirendAlertLabel", false);

            // ソートボタン
            sortButton.SetActive(true);
            sortButton.ChangeActive("FirendLoginButtonLabel", false);
            sortButton.ChangeActive("FriendRegistButtonLabel", true);
        }

        /// <summary>
        /// 友だち申請リストを開く.
        /// </summary>
        public void OpenApprovalList()
        {
            mainContainer.SetActive(true);
            approvalContainer.SetActive(true);
            pendingContainer.SetActive(false);
            approvalLabel.SetActive(true);
            pendingLabel.SetActive(false);
            searchPanel.SetActive(false);
            compReloadButton.gameObject.SetActive(true);

            ActivateScroll(ScrollType.Approval);

            // The Approval view hides the friend count and uses its own count container and alert
            // label instead.
            mainContainer.ChangeActive("FriendCountContainer", false);
            mainContainer.ChangeActive("FirendAlertLabel", false);

            // ソートボタン.
            sortButton.SetActive(false);
        }

        /// <summary>
        /// 認定待ちリストを開く.
        /// </summary>
        public void OpenPendingList()
        {
            mainContainer.SetActive(true);
            approvalContainer.SetActive(false);
            pendingContainer.SetActive(true);
            approvalLabel.SetActive(false);
            pendingLabel.SetActive(true);
            searchPanel.SetActive(false);
            compReloadButton.gameObject.SetActive(true);

            ActivateScroll(ScrollType.Pending);

            mainContainer.ChangeActive("FriendCountContainer", false);
            // The Pending view shows the alert label inside the main container as well as its own
            // pending label.
            mainContainer.ChangeActive("FirendAlertLabel", true);

            // ソートボタン.
            sortButton.SetActive(false);
        }

        /// <summary>
        /// IDで探すリストを開く.
        /// </summary>
        public void OpenIDSearchPanel()
        {
            // Hides the children of the main container rather than the container itself, then
            // shows the search panel. The error label is hidden here, so callers must show any
            // search error after this call.
            mainContainer.ChangeChildrenActive(false);
            searchPanel.SetActive(true);
            approvalContainer.SetActive(false);
            pendingContainer.SetActive(false);
            approvalLabel.SetActive(false);
            pendingLabel.SetActive(false);
            compReloadButton.gameObject.SetActive(false);

            ActivateScroll(ScrollType.Search);

            emptyLabelContainer.SetActive(false);
            HideSearchErrorLabel();

            // Shows the player's own id inside the search panel.
            searchPanel.ChangeLabel("MyIDNumberLabel", UserSetting.userID.ToString());
        }

        /// <summary>
        /// IDで探す結果[見つからない]を表示する.
        /// </summary>
        /// <param name="reason">Reason.</param>
        public void ShowSearchErrorLabel(SearchError reason)
        {
            // The label is activated first, then its text is set from the reason.
            compSearchErrorLabel.gameObject.SetActive(true);

            switch (reason)
            {
                case SearchError.NotFound:
                    compSearchErrorLabel.text = LocalizeManager.Get("Friend_005_004");
                    break;

                default:
                    compSearchErrorLabel.text = LocalizeManager.Get("Friend_005_006");
                    break;
            }
        }

        /// <summary>
        /// IDで探す結果[見つからない]を非表示にする.
        /// </summary>
        public void HideSearchErrorLabel()
        {
            compSearchErrorLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// リロードボタンの無効化.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public void SetEnableReloadButton(bool enable)
        {
            compReloadButton.ChangeButtonDisabled(enable);
        }

        /// <summary>
        /// リロードボタンのアニメーションの有効化
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public void SetEnableReloadButtonAnimation(bool enable)
        {
            if (enable)
            {
                compReloadButton.gameObject.PlayChildUITween();
            }
            else
            {
                compReloadButton.gameObject.StopChildUITween();
            }
        }

        /// <summary>
        /// Friendのカウントラベルに値をつける.
        /// </summary>
        /// <param name="cnt">Count.</param>
        public void SetFriendCountLabel(int cnt)
        {
            // The count and friend_max_count are passed as two parameters to the "Friend_002_003"
            // text. The approval and pending labels use the same text with friend_apply_max_count.
            mainContainer.ChangeLabel("FriendCountValueLabel", LocalizeManager.Get("Friend_002_003", new System.Collections.ArrayList() { cnt.ToString(), Worker.WorkerMasterData.instance.constants.friend_max_count }));
        }

        /// <summary>
        /// Friendのカウントラベルに値をつける.
        /// </summary>
        /// <param name="cnt">Count.</param>
        public void SetApprovalCountLabel(int cnt)
        {
            approvalContainer.ChangeLabel("ApprovalCountValueLabel", LocalizeManager.Get("Friend_002_003", new System.Collections.ArrayList() { cnt.ToString(), Worker.WorkerMasterData.instance.constants.friend_apply_max_count }));
        }

        /// <summary>
        /// Friendのカウントラベルに値をつける.
        /// </summary>
        /// <param name="cnt">Count.</param>
        public void SetPendingCountLabel(int cnt)
        {
            pendingContainer.ChangeLabel("PendingCountValueLabel", LocalizeManager.Get("Friend_002_003", new System.Collections.ArrayList() { cnt.ToString(), Worker.WorkerMasterData.instance.constants.friend_apply_max_count }));
        }

        public void SetNewFriendsBadge(int cnt)
        {
            if (newFriendsBadge != null)
            {
                // The badge is hidden at zero, and its label text is still updated.
                newFriendsBadge.SetActive(cnt > 0);
                newFriendsBadge.ChangeLabel("NewLabel", cnt.ToString());
            }
        }

        public void SetNewPendingsBadge(int cnt)
        {
            if (newPendingsBadge != null)
            {
                newPendingsBadge.SetActive(cnt > 0);
                newPendingsBadge.ChangeLabel("NewLabel", cnt.ToString());
            }
        }

        public void SelectTab(UIButton uiButton)
        {
            topTab.SelectTab(uiButton);
        }

        /// <summary>
        /// 友だちの一覧を作って返す.
        /// </summary>
        /// <returns>The friend buttons.</returns>
        /// <param name="users">Users.</param>
        public List<GameObject> MakeFriendButtons(ScrollType type, List<USER_STATUS_BY_LIST_WITH_CREATED_AT> users, long checkedAt)
        {
            List<GameObject> ret = new List<GameObject>();

            // The scroll for the type is cleared and refilled. The returned list follows users in
            // order, and UpdateScrollView relies on that to pair rows with users.
            var scroll = scrolls[type];

            // クリアして作る
            scroll.Clear();

            foreach (var user in users)
            {
                ret.Add(MakeFriendListItem(listItemPrefab, user, type, checkedAt, scroll.grid));
            }

            switch (type)
            {
                case ScrollType.Login:
                case ScrollType.Register:
                    // The empty-state label shows only when the list has no users, with a text
                    // chosen per view. Search hides it in every case.
                    emptyLabelContainer.SetActive(users.Count == 0);
                    emptyLabelContainer.ChangeLabel("SubstituteLabel", LocalizeManager.Get("Friend_002_001"));
                    break;

                case ScrollType.Approval:
                    emptyLabelContainer.SetActive(users.Count == 0);
                    emptyLabelContainer.ChangeLabel("SubstituteLabel", LocalizeManager.Get("Friend_003_001"));
                    break;

                case ScrollType.Pending:
                    emptyLabelContainer.SetActive(users.Count == 0);
                    emptyLabelContainer.ChangeLabel("SubstituteLabel", LocalizeManager.Get("Friend_004_001"));
                    break;

                default:
                    {
                        emptyLabelContainer.SetActive(false);
                    }
                    break;
            }

            // Resets the scroll position after the rows are added.
            scroll.ResetPosition();

            return ret;
        }

        private void ActivateScroll(ScrollType type)
        {
            // Deactivates every scroll and then activates and resets only the chosen one.
            foreach (var scroll in scrolls.Values)
            {
                scroll.SetActive(false);
            }

            var selectScroll = scrolls[type];
            selectScroll.SetActive(true);
            selectScroll.ResetPosition();
        }

        GameObject MakeFriendListItem(GameObject prefab, USER_STATUS_BY_LIST_WITH_CREATED_AT user, ScrollType type, long checkedAt, UIGrid grid)
        {
            // NGUITools.AddChild instantiates the prefab under the grid object, so Clear later
            // destroys it with the other grid children.
            GameObject item = NGUITools.AddChild(grid.gameObject, prefab);
            SetupFriendListItem(item, user, type, checkedAt);

            var so = Utility.FindComponentAll<ScrollViewListOpt>(item);
            if (so != null)
            {
                // The list helper component stays enabled for every view except Search.
                so.enabled = (type != ScrollType.Search);
            }
            return item;
        }

        void SetupFriendListItem(GameObject listItem, USER_STATUS_BY_LIST_WITH_CREATED_AT user, ScrollType type, long checkedAt)
        {
            // A null row object or null user leaves the row as instantiated, without filling in
            // any fields.
            if (listItem == null)
            {
                return;
            }

            if (user == null)
            {
                return;
            }

            var status = user.status;

            var list = Utility.FindChild(listItem, "FriendListItem");
            BattleMenuUtility.SetLeagueIcon(list, "FriendLeagueSprite", status.league_id);
            BattleMenuUtility.ChangeFaceIcon(list, "ItemFaceSprite", "ItemHairSprite", (FIGURE)status.figure);
            // The New mark shows when the entry was created after the check time passed in by
            // UpdateScrollView.
            list.ChangeActive("[NewMarkLabel]", user.created_at > checkedAt);
            list.ChangeLabel("ItemLvLabel", LocalizeManager.Get("Ranking_004_002", status.lv));
            list.ChangeLabel("FriendNameLabel", LocalizeManager.Get("Ranking_004_003", status.name));
            list.ChangeLabel("ItemHonorLabel", LocalizeManager.Get("Ranking_004_007", status.honor_point));

            GameObject loginTimeStampContainer = Utility.FindChild(list, "LoginTimeStampLabel");
            GameObject applyTimeStampContainer = Utility.FindChild(list, "ApprovalTimeStampLabel");
            GameObject pendingTimeStampContainer = Utility.FindChild(list, "PendingTimeStampLabel");

            // ギルドアイコン
            if (status.guild != null)
            {
                list.ChangeActive("FriendGuildSprite", true);
                list.ChangeActive("FriendGuildNameLabel", true);
                BattleMenuUtility.SetGuildIcon(list, "FriendGuildSprite", status.guild.symbol_id);
                list.ChangeLabel("FriendGuildNameLabel", LocalizeManager.Get("Friend_List_008", status.guild.name));
            }
            else
            {
                list.ChangeActive("FriendGuildSprite", false);
                list.ChangeActive("FriendGuildNameLabel", false);
            }

            // Login, Register and Search rows show the elapsed time since the last login. Approval
            // and Pending rows show a remaining time counted from created_at.
            switch (type)
            {
                case PageView.ScrollType.Login:
                case PageView.ScrollType.Register:
                case PageView.ScrollType.Search:
                {
                    loginTimeStampContainer.SetActive(true);
                    applyTimeStampContainer.SetActive(false);
                    pendingTimeStampContainer.SetActive(false);

                    loginTimeStampContainer.ChangeLabel(
                        "TimeStampLabel",
                        LocalizeManager.Get("Friend_List_005", TALDAREN.Clock.instance.ConvertPastTimeFormatText(status.login_at)));
                }
                break;

                case PageView.ScrollType.Approval:
                {
                    loginTimeStampContainer.SetActive(false);
                    applyTimeStampContainer.SetActive(true);
                    pendingTimeStampContainer.SetActive(false);

                    applyTimeStampContainer.ChangeLabel(
                        "TimeStampLabel",
                        LocalizeManager.Get("Friend_List_005", TALDAREN.Clock.instance.ConvertShieldFormatText(user.created_at + 604800L - Clock.instance.GetTime())));
                }
                break;

                case PageView.ScrollType.Pending:
                {
                    loginTimeStampContainer.SetActive(false);
                    applyTimeStampContainer.SetActive(false);
                    pendingTimeStampContainer.SetActive(true);

                    pendingTimeStampContainer.ChangeLabel(
                        "TimeStampLabel",
                        LocalizeManager.Get("Friend_List_005", TALDAREN.Clock.instance.ConvertShieldFormatText(user.created_at + 604800L - Clock.instance.GetTime())));
                }
                break;
            }

            // The timestamp label is hidden on the player's own row.
            list.ChangeActive("TimeStampLabel", status.user_id != UserSetting.userID);
        }

        /// <summary>
        /// ルートのグリッドやスクロールバーなどのキーをまとめるクラス
        /// また、このコンポーネントのコンテナがリセットされる（スクロール位置に戻る）タイミングで
        /// 手動でスクロールバーの位置などをリセットする
        /// </summary>
        private class Scroll
        {
            public UIScrollView view;
            public UIScrollBar bar;
            public UIGrid grid;

            public Scroll(GameObject container, string suffix)
            {
                // Objects are found by prefix plus suffix, for example "+100_Scroll View_login".
                // The grid is looked up under the scroll view, so a missing scroll view fails
                // here.
                view = Utility.FindComponentAll<UIScrollView>(container, "+100_Scroll View_" + suffix);
                bar = Utility.FindComponentAll<UIScrollBar>(container, "+100_Scroll Bar_" + suffix);
                grid = Utility.FindComponentAll<UIGrid>(view.gameObject);
            }

            /// <summary>
            /// 手動でスクロールバーの位置などをリセットする.
            /// </summary>
            public void ResetPosition()
            {
                // Resets the view against its grid and the "ScrollContainer" object; the
                // completion callback does nothing.
                view.ResetPositionPlus(grid, "ScrollContainer", () => { });
            }

            /// <summary>
            /// Clear this instance.
            /// </summary>
            public void Clear()
            {
                // Destroys the grid's current rows so MakeFriendButtons can rebuild them.
                grid.DestroyGridChildren();
            }

            /// <summary>
            /// Sets the active.
            /// </summary>
            /// <param name="active">If set to <c>true</c> active.</param>
            public void SetActive(bool active)
            {
                // Toggles the scroll view and its scroll bar together.
                view.gameObject.SetActive(active);
                bar.gameObject.SetActive(active);
            }
        }
    }

    /// <summary>
    /// Mini dialog for confirmed friends, with profile, visit, message, unfriend and guild buttons.
    /// The guild button is disabled when guildId is empty.
    /// </summary>
    public class FriendDialog1 : FriendListDialog
    {
        public FriendDialog1(string playerName, string guildId) : base(playerName)
        {
            var buttons = new List<ButtonParam>()
            {
                new ButtonParam("ProfileButton", LocalizeManager.Get("Chat_002_002"), ButtonParam.Mode.Enable),
                new ButtonParam("VisitButton", LocalizeManager.Get("Chat_002_003"), ButtonParam.Mode.Enable),
                new ButtonParam("MessageButton", LocalizeManager.Get("Mini_Dialog_Txt_001"), ButtonParam.Mode.Enable),
                new ButtonParam("UnfriendButton", LocalizeManager.Get("Mini_Dialog_Txt_002"), ButtonParam.Mode.Enable),
                new ButtonParam("GuildInfoButton", LocalizeManager.Get("Chat_002_004"), string.IsNullOrEmpty(guildId) ? ButtonParam.Mode.Disable : ButtonParam.Mode.Enable)
            };
            MakeButtons(buttons);
        }
    }

    /// <summary>
    /// Mini dialog for requests this player sent; "DropButton" cancels the request through
    /// WaitRequestFriendsApplyCancel.
    /// </summary>
    public class FriendDialog2 : FriendListDialog
    {
        public FriendDialog2(string playerName, string guildId) : base(playerName)
        {
            var buttons = new List<ButtonParam>()
            {
                new ButtonParam("ProfileButton", LocalizeManager.Get("Chat_002_002"), ButtonParam.Mode.Enable),
                new ButtonParam("VisitButton", LocalizeManager.Get("Chat_002_003"), ButtonParam.Mode.Enable),
                new ButtonParam("DropButton", LocalizeManager.Get("Mini_Dialog_Txt_003"), ButtonParam.Mode.Enable),
                new ButtonParam("GuildInfoButton", LocalizeManager.Get("Chat_002_004"), string.IsNullOrEmpty(guildId) ? ButtonParam.Mode.Disable : ButtonParam.Mode.Enable)
            };
            MakeButtons(buttons);
        }
    }

    /// <summary>
    /// Mini dialog for requests awaiting acceptance; "AcceptButton" and "DenyButton" lead to the
    /// accept and reject coroutines.
    /// </summary>
    public class FriendDialog3 : FriendListDialog
    {
        public FriendDialog3(string playerName, string guildId) : base(playerName)
        {
            var buttons = new List<ButtonParam>()
            {
                new ButtonParam("ProfileButton", LocalizeManager.Get("Chat_002_002"), ButtonParam.Mode.Enable),
                new ButtonParam("VisitButton", LocalizeManager.Get("Chat_002_003"), ButtonParam.Mode.Enable),
                new ButtonParam("AcceptButton", LocalizeManager.Get("Mini_Dialog_Txt_004"), ButtonParam.Mode.Enable),
                new ButtonParam("DenyButton", LocalizeManager.Get("Mini_Dialog_Txt_005"), ButtonParam.Mode.Enable),
                new ButtonParam("GuildInfoButton", LocalizeManager.Get("Chat_002_004"), string.IsNullOrEmpty(guildId) ? ButtonParam.Mode.Disable : ButtonParam.Mode.Enable)
            };
            MakeButtons(buttons);
        }
    }

    /// <summary>
    /// Mini dialog for searched users who are not friends; "FriendButton" sends a friend request
    /// through WaitRequestFriendsApply.
    /// </summary>
    public class FriendDialog4 : FriendListDialog
    {
        public FriendDialog4(string playerName, string guildId) : base(playerName)
        {
            var buttons = new List<ButtonParam>()
            {
                new ButtonParam("ProfileButton", LocalizeManager.Get("Chat_002_002"), ButtonParam.Mode.Enable),
                new ButtonParam("VisitButton", LocalizeManager.Get("Chat_002_003"), ButtonParam.Mode.Enable),
                new ButtonParam("FriendButton", LocalizeManager.Get("Mini_Dialog_Txt_006"), ButtonParam.Mode.Enable),
                new ButtonParam("GuildInfoButton", LocalizeManager.Get("Chat_002_004"), string.IsNullOrEmpty(guildId) ? ButtonParam.Mode.Disable : ButtonParam.Mode.Enable)
            };
            MakeButtons(buttons);
        }
    }
}
