/*
 * Runs the guild page as a set of Unity coroutines: it opens on the player's own guild, on
 * recommended and searched guilds when the player has none, or on a single guild by id, and
 * carries out creation, editing, applications, joining, leaving, role changes, kicks, messages and
 * the summon list. Most actions share one path: a confirm dialog, a load spinner, a Request*
 * helper that yields until the server callback has run, then on error_status 0 a patch of the
 * caches and player data and a redraw through the nested PageView, otherwise OpenErrorDialog and
 * HandleError. Every coroutine shares the cache fields and refresh flags. OpenInfo must run first.
 */
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using Brisanix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Page controller that owns all guild state for one open of the page. The lists of GameObjects
/// that PageView returns line up index for index with the data lists passed to it, and the Add*
/// helpers below rely on that to attach click handlers to each row after it is drawn.
/// </summary>
public class GuildController : PageControllerBase<GuildController>
{
    /// <summary>
    /// PlayerPrefs key for the last time the player looked at the applicant list of their own
    /// guild. The value is a Clock time stored as a string, written by SaveTimeToPlayerPrefs and
    /// read back by GetTimeFromPlayerPrefs to decide which applications count as new.
    /// </summary>
    private static readonly string PLAYER_PREFS_KEY_GUILD_LAST_CHECK_TIME_APPLY = "Guild.Last.Check.Time.Apply";

    /// <summary>
    /// Upper bound and step for the honor point arrows on the create, edit and search panels, used
    /// by StepClamp, so honor moves in 100 point steps between 0 and 2000.
    /// </summary>
    private static uint SPECIFY_MAX_HONOR_POINT { get { return 2000; } }
    private static uint SPECIFY_STEP_HONOR_POINT { get { return 100; } }
    /// <summary>
    /// The level cap is the number of entries in the user level master. Because these are getters,
    /// the master data is read again on every access, not cached.
    /// </summary>
    private static uint SPECIFY_MAX_LV { get { return (uint)Worker.WorkerMasterData.instance.userLevelMaster.Count; } }
    private static uint SPECIFY_STEP_LV { get { return 5; } }
    /// <summary>
    /// Member cap for the minimum member search arrow, the full-guild check in ShowGuildInfo and
    /// the "n / max" member text. The step of 1 lets the search value move one member at a time.
    /// </summary>
    private static uint SPECIFY_MAX_MEMBER { get { return (uint)Worker.WorkerMasterData.instance.constants.guild_member_max; } }
    private static uint SPECIFY_STEP_MEMBER { get { return 1; } }

    /// <summary>
    /// Non-empty only when the page was opened through OpenInfo with a guild id; WaitOpen,
    /// HandleError and Undo then treat the page as a single-guild view that closes or goes back
    /// instead of switching tabs.
    /// </summary>
    private string showGuildId;

    /// <summary>
    /// Last successful own-guild status reply. It stays null until WaitMyGuild succeeds and is
    /// cleared by ResetMyGuild. WaitApplyWaitConcedeList, the role and message coroutines,
    /// WaitLeave and OpenGuildConfigurationDialog read myGuildCache.guild without a null check, so
    /// it must be loaded before their panels are reached.
    /// </summary>
    private GuildsStatus.Response myGuildCache;
    /// <summary>
    /// When true, the next WaitMyGuild call requests the guild again even if myGuildCache is set;
    /// WaitMyGuild resets it to false after the request returns, whatever the outcome.
    /// </summary>
    private bool forceRefreshMyGuildCache;
    /// <summary>
    /// Recommended guilds for a player without a guild; null means WaitRecommended should fetch
    /// them again. Joining or creating a guild sets it back to null.
    /// </summary>
    private List<COMMON_GUILD_SUMMARY> recommendedCache;
    /// <summary>
    /// Working values for the create panel, filled by the arrow buttons, the symbol dialog and the
    /// name and introduction inputs; replaced with a fresh Init'ed object after a successful
    /// create.
    /// </summary>
    private GuildParam createGuildParam = new GuildParam();
    /// <summary>
    /// Working values for the edit panel. Its id doubles as a mode flag:
    /// OpenGuildSymbolChoiceDialog writes the chosen symbol here only when id is non-empty, which
    /// happens once OpenGuildConfigurationDialog has copied the guild in.
    /// </summary>
    private GuildParam editGuildParam = new GuildParam();
    private GuildSearchParam searchGuildParam = new GuildSearchParam();
    /// <summary>
    /// Sort direction for the summon list, toggled by UpDownButton and kept across reopens of the
    /// page.
    /// </summary>
    private bool isSortDesc = true;

    /// <summary>
    /// Guild currently shown on the Info panel, either the player's own or another one. The join
    /// and apply buttons act on it, and HandleError reads its id to decide which page to reload, so
    /// it must have been set by WaitMyGuild or WaitGuildInfo first.
    /// </summary>
    private COMMON_GUILD_INFO currentGuild;
    /// <summary>
    /// Guilds the player has applied to; null means not loaded yet. WaitApply and WaitApplyCancel
    /// patch it in place only when it is already loaded, leaving a null cache to be fetched in full
    /// later.
    /// </summary>
    private List<COMMON_GUILD_SUMMARY> applyListCache;
    /// <summary>
    /// Applicants waiting for approval into the player's own guild, in the order the server sent
    /// them.
    /// </summary>
    private List<USER_STATUS_BY_LIST_WITH_CREATED_AT> myGuildAppliedListCache;
    /// <summary>
    /// Summon list without the member currently being summoned; that member is moved into
    /// summoningMemberCache so the list rows and button handlers cover only the others.
    /// </summary>
    private List<GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON> summonMemberListCache;
    private GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON summoningMemberCache;
    private string guildMessage = string.Empty;
    /// <summary>
    /// Records whether the Search tab last showed a real search or the recommended list, so
    /// HandleError can repeat the right one when a guild has disappeared.
    /// </summary>
    private bool hasExecutedGuildSearch;
    /// <summary>
    /// Set once the applicant list has been shown during this open; only then does RefreshBadge
    /// store the current time as the last check time.
    /// </summary>
    private bool hasSeenMyGuildAppliedList;
    /// <summary>
    /// Starts at Default and is cycled Default, EquipCost, Level by EquipFilterButton.
    /// </summary>
    private SummonMemberSortType currentSortType;

    private PageView view = new PageView();
    private UIInput messageInput;

    /// <summary>
    /// Shows a yes/no dialog and yields until it closes. The callback runs only when the dialog
    /// reports "OKButton"; any other button name is ignored, so callers keep a local flag set
    /// inside the callback and treat a flag left false as a cancel.
    /// </summary>
    public static IEnumerator WaitConfirmDialog(string title, string message, string yesButton, Action yesCallback)
    {
        var dialog = new BrisanixYesNoDialogS(title, message,
            yesButton,
            LocalizeManager.Get("Button_Txt_002") //キャンセル
        );
        yield return DialogManager.instance.StartCoroutine(
            DialogManager.instance.Exec(dialog, true, buttonName => {
            switch(buttonName) {
                case "OKButton": //OK
                    yesCallback.Invoke();
                    break;
            }
        }));
    }

    /// <summary>
    /// Server call wrappers: each builds the request, sends it over the game-server connection and
    /// yields one frame at a time until the reply callback has fired, so a caller that yields on
    /// the wrapper resumes only after its own callback has handled the reply. Here a null id is
    /// what WaitMyGuild passes for the player's own guild; WaitGuildInfo passes the id of the guild
    /// to show.
    /// </summary>
    private static IEnumerator RequestGuildsStatus(string id, AsyncCallback<GuildsStatus.Response> callback)
    {
        bool finish = false;
        GuildsStatus.Request request = new GuildsStatus.Request();
        request.target_guild_id = id;
        BrisanixServiceManager.service.gsConnection.GuildsStatus(request, (response, err) =>
        {
            // The flag is set before the caller's callback runs, so even if that callback throws,
            // the waiting loop below still ends on the next frame.
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        // Polling instead of returning at once is what keeps the wrapper's yield open until the
        // reply has been handled.
        while(finish != true)
            yield return null;
    } 
    
    /// <summary>
    /// Fetches the recommended list; the request carries no fields.
    /// </summary>
    private static IEnumerator RequestGuildsRecommended(AsyncCallback<GuildsRecommended.Response> callback)
    {
        bool finish = false;
        GuildsRecommended.Request request = new GuildsRecommended.Request();
        BrisanixServiceManager.service.gsConnection.GuildsRecommended(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Sends an application to join the guild with this id.
    /// </summary>
    private static IEnumerator RequestGuildsApply(string guildId, AsyncCallback<GuildsApply.Response> callback)
    {
        bool finish = false;
        GuildsApply.Request request = new GuildsApply.Request();
        request.guild_id = guildId;
        BrisanixServiceManager.service.gsConnection.GuildsApply(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Withdraws the player's application to the guild with this id.
    /// </summary>
    private static IEnumerator RequestGuildsApplyCancel(string guildId, AsyncCallback<GuildsApplyCancel.Response> callback)
    {
        bool finish = false;
        GuildsApplyCancel.Request request = new GuildsApplyCancel.Request();
        request.guild_id = guildId;
        BrisanixServiceManager.service.gsConnection.GuildsApplyCancel(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Fetches the guilds the player has applied to.
    /// </summary>
    private static IEnumerator RequestGuildsApplyList(AsyncCallback<GuildsApplyList.Response> callback)
    {
        bool finish = false;
        GuildsApplyList.Request request = new GuildsApplyList.Request();
        BrisanixServiceManager.service.gsConnection.GuildsApplyList(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Fetches the applicants waiting for approval into the given guild.
    /// </summary>
    private static IEnumerator RequestGuildsApplyWaitConcedeList(string guildId, AsyncCallback<GuildsApplyWaitConcedeList.Response> callback)
    {
        bool finish = false;
        GuildsApplyWaitConcedeList.Request request = new GuildsApplyWaitConcedeList.Request();
        request.guild_id = guildId;
        BrisanixServiceManager.service.gsConnection.GuildsApplyWaitConcedeList(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Approves the applicant with this user id into the given guild.
    /// </summary>
    private static IEnumerator RequestGuildsApplyConcede(string guildId, string userId, AsyncCallback<GuildsApplyConcede.Response> callback)
    {
        bool finish = false;
        GuildsApplyConcede.Request request = new GuildsApplyConcede.Request();
        request.guild_id = guildId;
        request.target_user_id = userId;
        BrisanixServiceManager.service.gsConnection.GuildsApplyConcede(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Rejects the applicant with this user id from the given guild.
    /// </summary>
    private static IEnumerator RequestGuildsApplyReject(string guildId, string userId, AsyncCallback<GuildsApplyReject.Response> callback)
    {
        bool finish = false;
        GuildsApplyReject.Request request = new GuildsApplyReject.Request();
        request.guild_id = guildId;
        request.target_user_id = userId;
        BrisanixServiceManager.service.gsConnection.GuildsApplyReject(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Sends every field of the create parameters except id, which the server assigns and returns
    /// as guild_id.
    /// </summary>
    private static IEnumerator RequestGuildsCreate(GuildParam param, AsyncCallback<GuildsCreate.Response> callback)
    {
        bool finish = false;
        GuildsCreate.Request request = new GuildsCreate.Request();
        request.name = param.name;
        request.introduction = param.introduction;
        request.join_type = param.joinType;
        request.join_honor_point = param.honorPoint;
        request.join_lv = param.lv;
        request.symbol_id = param.symbol;
        BrisanixServiceManager.service.gsConnection.GuildsCreate(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Sends the edit parameters with the guild id; the name is not sent, so editing cannot rename
    /// the guild.
    /// </summary>
    private static IEnumerator RequestGuildsEdit(GuildParam param, AsyncCallback<GuildsEdit.Response> callback)
    {
        bool finish = false;
        GuildsEdit.Request request = new GuildsEdit.Request();
        request.guild_id = param.id;
        request.introduction = param.introduction;
        request.join_type = param.joinType;
        request.join_honor_point = param.honorPoint;
        request.join_lv = param.lv;
        request.symbol_id = param.symbol;
        BrisanixServiceManager.service.gsConnection.GuildsEdit(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Turns an empty name into null in the request so that no name filter is sent.
    /// </summary>
    private static IEnumerator RequestGuildsSearch(GuildSearchParam param, AsyncCallback<GuildsSearch.Response> callback)
    {
        bool finish = false;
        GuildsSearch.Request request = new GuildsSearch.Request();
        request.name = string.IsNullOrEmpty(param.name) ? null : param.name;
        request.join_type = param.joinType;
        request.min_member_num = param.minMemberNum;
        request.join_honor_point = param.honorPoint;
        request.join_lv = param.lv;
        // The "all languages" entry that GuildSearchParam puts first has a null code, so choosing
        // it sends no language filter.
        request.language_code = param.language.code;
        BrisanixServiceManager.service.gsConnection.GuildsSearch(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Requests an immediate join into the guild with this id.
    /// </summary>
    private static IEnumerator RequestGuildsJoin(string id, AsyncCallback<GuildsJoin.Response> callback)
    {
        bool finish = false;
        GuildsJoin.Request request = new GuildsJoin.Request();
        request.guild_id = id;
        BrisanixServiceManager.service.gsConnection.GuildsJoin(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Requests that the player leave the given guild.
    /// </summary>
    private static IEnumerator RequestGuildsLeave(string guildId, AsyncCallback<GuildsLeave.Response> callback)
    {
        bool finish = false;
        GuildsLeave.Request request = new GuildsLeave.Request();
        request.guild_id = guildId;
        BrisanixServiceManager.service.gsConnection.GuildsLeave(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Requests that the given member be removed from the guild.
    /// </summary>
    private static IEnumerator RequestGuildsForceWithdraw(string guildId, string userId, AsyncCallback<GuildsForceWithdraw.Response> callback)
    {
        bool finish = false;
        GuildsForceWithdraw.Request request = new GuildsForceWithdraw.Request();
        request.guild_id = guildId;
        request.target_user_id = userId;
        BrisanixServiceManager.service.gsConnection.GuildsForceWithdraw(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Requests that the given member become guild leader.
    /// </summary>
    private static IEnumerator RequestGuildsAppointLeader(string guildId, string userId, AsyncCallback<GuildsAppointLeader.Response> callback)
    {
        bool finish = false;
        GuildsAppointLeader.Request request = new GuildsAppointLeader.Request();
        request.guild_id = guildId;
        request.target_user_id = userId;
        BrisanixServiceManager.service.gsConnection.GuildsAppointLeader(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Requests that the given member become sub-leader.
    /// </summary>
    private static IEnumerator RequestGuildsAppointSubleader(string guildId, string userId, AsyncCallback<GuildsAppointSubleader.Response> callback)
    {
        bool finish = false;
        GuildsAppointSubleader.Request request = new GuildsAppointSubleader.Request();
        request.guild_id = guildId;
        request.target_user_id = userId;
        BrisanixServiceManager.service.gsConnection.GuildsAppointSubleader(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Requests that the given sub-leader be demoted.
    /// </summary>
    private static IEnumerator RequestGuildsDemotionSubleader(string guildId, string userId, AsyncCallback<GuildsDemotionSubleader.Response> callback)
    {
        bool finish = false;
        GuildsDemotionSubleader.Request request = new GuildsDemotionSubleader.Request();
        request.guild_id = guildId;
        request.target_user_id = userId;
        BrisanixServiceManager.service.gsConnection.GuildsDemotionSubleader(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Sends one message to the whole guild.
    /// </summary>
    private static IEnumerator RequestGuildsSendMessage(string guildId, string message, AsyncCallback<GuildsSendMessage.Response> callback)
    {
        bool finish = false;
        GuildsSendMessage.Request request = new GuildsSendMessage.Request();
        request.guild_id = guildId;
        request.message = message;
        BrisanixServiceManager.service.gsConnection.GuildsSendMessage(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    private static IEnumerator RequestGuildSummonsList(AsyncCallback<GuildSummonsList.Response> callback)
    {
        bool finish = false;
        GuildSummonsList.Request request = new GuildSummonsList.Request();
        // Both summon requests carry the local clock time with them.
        request.time = Clock.instance.GetTime();
        BrisanixServiceManager.service.gsConnection.GuildSummonsList(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Fetches the summon detail for one member, stamped with the current clock time.
    /// </summary>
    private static IEnumerator RequestGuildSummonsDetail(string userId, AsyncCallback<GuildSummonsDetail.Response> callback)
    {
        bool finish = false;
        GuildSummonsDetail.Request request = new GuildSummonsDetail.Request();
        request.target_user_id = userId;
        request.time = Clock.instance.GetTime();
        BrisanixServiceManager.service.gsConnection.GuildSummonsDetail(request, (response, err) =>
        {
            finish = true;
            if(callback != null)
                callback(response, err);
        });
        while (finish != true)
            yield return null;
    }

    /// <summary>
    /// Chooses the first panel after OpenInfo: a single guild by id when showGuildId is set,
    /// otherwise the recommended list when the player has no guild, or the player's own guild with
    /// a forced reload.
    /// </summary>
    private IEnumerator WaitOpen()
    {
        // A single-guild view uses the Info header, which hides both tab rows.
        if(!string.IsNullOrEmpty(showGuildId))
        {
            view.SetHeaderType(HeaderType.Info);
            yield return StartCoroutine(WaitGuildInfo(showGuildId));
        }
        else
        {
            bool joined = IsJoined();
            view.SetHeaderType(joined ? HeaderType.Joined : HeaderType.Unjoined);
            if(!joined)
                yield return StartCoroutine(WaitRecommended());
            else
            {
                // Forcing the reload makes the page show fresh guild data on every open instead of
                // what a previous open cached.
                forceRefreshMyGuildCache = true;
                yield return StartCoroutine(WaitMyGuild());
            }
        }
    }

    /// <summary>
    /// Creates a guild in five steps: check that a mana cost can be paid, require a non-blank name,
    /// reject NG words in the name or introduction, confirm the cost through
    /// BrisanixResourceCostProcess, then send the request. Any failed check shows a dialog and ends
    /// the coroutine before anything is sent.
    /// </summary>
    private IEnumerator WaitCreate()
    {
        // The creation cost is the master constant guild_create_cost in mana; the same constant
        // colours the cost label in OpenCreate.
        var cost = new Cost(TALDAREN.ResourceType.Mana, Worker.WorkerMasterData.instance.constants.guild_create_cost);
        if(!TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.HasResourceCapacityToPay(cost))
        {
            var message = LocalizeManager.Get("Empty_Resources_001_001", TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.GetLocalizeName((int)cost.type));//資源を消費します
            var description = LocalizeManager.Get("CastleError_001_001", TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.GetStorageUnitName((int)cost.type));//カウンターキャパオーバー
            var dialog = new BrisanixConfirmDialogS(message, description, null);
            DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, buttonName => {
                //OKボタン
            }));
            yield break;
        }

        // Space-only names are treated as empty, so "   " is refused just like "".
        if(NGWordManager.IsOnlySpaceOrNullOrEmpty(createGuildParam.name))
        {
            OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_004")); //ギルド作成：ギルド名は必須です。
            yield break;
        }

        if(NGWordManager.instance.CheckWord(createGuildParam.name) || NGWordManager.instance.CheckWord(createGuildParam.introduction))
        {
            var dialog = new BrisanixConfirmDialogS(
                LocalizeManager.Get("Guild_Error_Dialog_010_001"),
                LocalizeManager.Get("Guild_Error_Dialog_010_002"),
                null);
            DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, (buttonName) => {
                //OKボタン
            }));
            yield break;
        }

        // Only the OK result sets isOk; Cancel or any other result leaves it false and the
        // coroutine ends without sending the request.
        bool isOk = false;
        yield return StartCoroutine(
            BrisanixResourceCostProcess.Create().Exec(cost, false, result => {
                switch(result)
                {
                    case BrisanixResourceCostProcess.Result.Cancel://キャンセル
                        isOk = false;
                        break;
                    case BrisanixResourceCostProcess.Result.OK://OK
                        isOk = true;
                        break;
                }//switch
            })
        );

        if(isOk)
        {
            // Fetched before the request so that the callback and the promotion popup after it
            // work on the same player data object.
            var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
            bool isSuccess = false;
            BrisanixGameSystemManager.instance.StartLoadSpinner();
            yield return StartCoroutine(RequestGuildsCreate(createGuildParam, (response, err) =>
            {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                // A transport error only stops the spinner; isSuccess stays false, so the
                // own-guild view and the promotion popup are skipped.
                if(err == AsyncRequestError.NoneError)
                {
                    if(response.error_status == 0)
                    {
                        // The local player data is filled from the reply and the typed values,
                        // which makes IsJoined true and IsMyGuild match the new id.
                        playerData.guildId = response.guild_id;
                        playerData.guildName = createGuildParam.name;
                        playerData.guildSymbolId = createGuildParam.symbol;
                        playerData.guildMemberType = GuildMemberType.Leader;

                        // Resetting the create values means the next create starts from the Init
                        // defaults and not from this guild's values.
                        createGuildParam = new GuildParam();
                        createGuildParam.Init();
                        // These caches were built while the player had no guild, so they are
                        // dropped to be fetched again when needed.
                        recommendedCache = null;
                        applyListCache = null;
                        myGuildAppliedListCache = null;

                        // The mana is taken locally only after the server accepted the creation,
                        // so a refused create costs nothing.
                        LogicCost.Pay(cost);
                        view.SetHeaderType(HeaderType.Joined);
                        forceRefreshMyGuildCache = true;
                        isSuccess = true;
                    }
                    else
                    {
                        OpenErrorDialog(response.error_status);
                        HandleError(response.error_status);
                        isSuccess = false;
                    }
                }
            }));
            // WaitMyGuild runs with the refresh flag set above and loads the new guild before the
            // promotion popup opens over it.
            if(isSuccess)
            {
                yield return StartCoroutine(WaitMyGuild());
                SingletonMonoBehaviour<GuildMakePromotionController>.instance.OpenInfo(playerData.guildName, playerData.guildSymbolId);
                //プロモーション紹介ポップアップが表示中は待つ
                while(SingletonMonoBehaviour<GuildMakePromotionController>.instance.isOpen) {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Sends an application after confirmation. On success it adds the guild to the applied list
    /// and redraws the guild's page with isApplied true, which makes ShowGuildInfo show the cancel
    /// button in place of the apply button.
    /// </summary>
    private IEnumerator WaitApply(COMMON_GUILD_INFO guild)
    {
        var title = LocalizeManager.Get("Guild_Dialog_015_001"); //ギルド加盟申請
        var message = LocalizeManager.Get("Guild_Dialog_015_002", guild.name); //「{0}」への加盟申請を行いますか？
        var yesButton = LocalizeManager.Get("Guild_Dialog_015_003"); //加盟申請を行う
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;
        
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsApply(guild.id, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    // The summary is added only when the cache is loaded and does not already hold
                    // this guild id, so a repeated success cannot create a duplicate row.
                    if(applyListCache != null && applyListCache.Exists(g => g.id == guild.id) != true)
                        applyListCache.Add(GuildInfoToSummary(guild));
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_002", guild.name)); //「{0}」への加盟申請を行いました。
                    // isJoined is false here because only players without a guild can apply.
                    view.OpenGuildInfo(guild, false, true);
                }
                else
                {
                    OpenErrorDialog(response.error_status);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Mirror of WaitApply: withdraws the application and redraws the guild's page with isApplied
    /// false so that the apply button returns.
    /// </summary>
    private IEnumerator WaitApplyCancel(COMMON_GUILD_INFO guild)
    {
        var title = LocalizeManager.Get("Guild_Dialog_001_001"); //ギルド加盟申請取消
        var message = LocalizeManager.Get("Guild_Dialog_001_002", guild.name); //「{0}」への加盟申請を取り消しますか？
        var yesButton = LocalizeManager.Get("Guild_Dialog_001_003"); //申請を取り消す
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;
        
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsApplyCancel(guild.id, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    // RemoveAll by id removes every copy of this guild; a null cache is left alone
                    // to be fetched fully later.
                    if(applyListCache != null)
                        applyListCache.RemoveAll(g => g.id == guild.id);
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_006", guild.name)); //「{0}」への加盟申請を取り消しました。
                    view.OpenGuildInfo(guild, false, false);
                }
                else
                {
                    OpenErrorDialog(response.error_status);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Shows the guilds the player has applied to, fetching them only when the cache is null. The
    /// reload button and HandleError set the cache to null first to force a new fetch.
    /// </summary>
    private IEnumerator WaitApplyList()
    {
        if(applyListCache == null)
        {

            BrisanixGameSystemManager.instance.StartLoadSpinner();
            yield return StartCoroutine(RequestGuildsApplyList((response, err) => {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                if(err == AsyncRequestError.NoneError)
                {
                    if(response.error_status == 0)
                        applyListCache = new List<COMMON_GUILD_SUMMARY>(response.list);
                    else
                    {
                        // On a server error the cache stays null, which skips the redraw below and
                        // lets the next visit fetch again.
                        applyListCache = null;
                        OpenErrorDialog(response.error_status);
                        HandleError(response.error_status);
                    }
                }
            }));

        }
        if(applyListCache != null)
        {
            var itemList = view.OpenApplies(applyListCache);
            // itemList and applyListCache share an index, so row i gets the click action for guild
            // i.
            for(int i = 0; i < itemList.Count; i++)
            {
                AddClickActionToGuildItem(itemList[i], applyListCache[i]);
            }
        }
    }

    /// <summary>
    /// Shows applicants to the player's own guild. It needs myGuildCache loaded because the request
    /// uses its guild id, and it rebuilds playerData.guild_wait_concede_list, which is the list
    /// that GetNewAppliesCount and the badge count from.
    /// </summary>
    private IEnumerator WaitApplyWaitConcedeList()
    {
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        // A loaded cache is reused unless GetNewAppliesCount reports new applications; after
        // approve or reject, a cache that was trimmed locally is simply redrawn when nothing new
        // has come in.
        if(myGuildAppliedListCache == null || GetNewAppliesCount() > 0)
        {

            BrisanixGameSystemManager.instance.StartLoadSpinner();
            yield return StartCoroutine(RequestGuildsApplyWaitConcedeList(myGuildCache.guild.id, (response, err) => {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                if(err == AsyncRequestError.NoneError)
                {
                    if(response.error_status == 0)
                    {
                        myGuildAppliedListCache = new List<USER_STATUS_BY_LIST_WITH_CREATED_AT>(response.list);
                        // Only the user id and created_at of each applicant are copied into the
                        // player data list, which is enough for badge counting by time.
                        playerData.guild_wait_concede_list = new List<PlayersStatus.Response.WaitConcede>(myGuildAppliedListCache.Count);
                        foreach(var user in myGuildAppliedListCache)
                        {
                            PlayersStatus.Response.WaitConcede wait = new PlayersStatus.Response.WaitConcede();
                            wait.user_id = user.status.user_id;
                            wait.created_at = user.created_at;
                            playerData.guild_wait_concede_list.Add(wait);
                        }
                    }
                    else
                    {
                        myGuildAppliedListCache = null;
                        OpenErrorDialog(response.error_status);
                        HandleError(response.error_status);
                    }
                }
            }));

        }
        // A failed or transport-broken fetch leaves the cache null, so nothing is drawn and the
        // previous panel stays.
        if(myGuildAppliedListCache != null)
        {
            // Marks the list as seen so that closing or leaving the page stores the check time and
            // clears the new marks next time.
            hasSeenMyGuildAppliedList = true;
            // Rows created after the last stored check time get the new mark; see MakeAppliedItem.
            var itemList = view.OpenMyGuildApplied(myGuildAppliedListCache, GetTimeFromPlayerPrefs());
            for(int i = 0; i < itemList.Count; i++)
            {
                AddGuildApplyPopup(itemList[i], myGuildAppliedListCache[i]);
            }
        }
    }

    /// <summary>
    /// Approves one applicant after confirmation, then removes them from both local applicant
    /// lists, forces an own-guild reload so the member count is fresh, and redraws the applicant
    /// list.
    /// </summary>
    private IEnumerator WaitApplyConcede(string userId, string userName)
    {
        var title = LocalizeManager.Get("Guild_Dialog_005_001"); //加盟申請承認
        var message = LocalizeManager.Get("Guild_Dialog_005_002", userName); //「{0}」の加盟申請を承認しますか？
        var yesButton = LocalizeManager.Get("Guild_Dialog_005_003"); //承認する
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;
        
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsApplyConcede(myGuildCache.guild.id, userId, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_008", userName)); //「{0}」の加盟申請を承認しました。
                    // Removing the user from both lists keeps the badge count and the drawn list
                    // in step before the new redraw.
                    if(myGuildAppliedListCache != null)
                        myGuildAppliedListCache.RemoveAll(user => user.status.user_id == userId);
                    var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
                    if(playerData.guild_wait_concede_list != null)
                        playerData.guild_wait_concede_list.RemoveAll(user => user.user_id == userId);
                    // WaitApplyWaitConcedeList is started without waiting; it draws from the
                    // trimmed cache unless new applications exist.
                    forceRefreshMyGuildCache = true;
                    StartCoroutine(WaitApplyWaitConcedeList());
                }
                else
                {
                    OpenErrorDialog(response.error_status, userName);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Same flow as WaitApplyConcede but rejects; the applicant is removed from the same two lists
    /// and the own-guild cache is marked for reload.
    /// </summary>
    private IEnumerator WaitApplyReject(string userId, string userName)
    {
        var title = LocalizeManager.Get("Guild_Dialog_006_001"); //加盟申請拒否
        var message = LocalizeManager.Get("Guild_Dialog_006_002", userName); //「{0}」の加盟申請を拒否しますか？
        var yesButton = LocalizeManager.Get("Guild_Dialog_006_003"); //拒否する
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;
        
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsApplyReject(myGuildCache.guild.id, userId, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_009", userName)); //「{0}」の加盟申請を拒否しました。
                    if(myGuildAppliedListCache != null)
                        myGuildAppliedListCache.RemoveAll(user => user.status.user_id == userId);
                    var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
                    if(playerData.guild_wait_concede_list != null)
                        playerData.guild_wait_concede_list.RemoveAll(user => user.user_id == userId);
                    forceRefreshMyGuildCache = true;
                    StartCoroutine(WaitApplyWaitConcedeList());
                }
                else
                {
                    OpenErrorDialog(response.error_status, userName);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Joins a guild that accepts members at once. On success the player data is set to the new
    /// guild as a plain member and the page closes; myGuildCache is not loaded here, so the next
    /// WaitOpen forces a reload.
    /// </summary>
    private IEnumerator WaitJoin(COMMON_GUILD_INFO guild)
    {
        var title = LocalizeManager.Get("Guild_Dialog_014_001"); //ギルド加盟
        var message = LocalizeManager.Get("Guild_Dialog_014_002", guild.name); //「{0}」へ加盟しますか？
        var yesButton = LocalizeManager.Get("Guild_Dialog_014_003"); //加盟する
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;
        
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsJoin(guild.id, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_001", guild.name)); //「{0}」へ加盟しました。
                    // Setting guildId makes IsJoined true for every later check.
                    playerData.guildId = guild.id;
                    playerData.guildName = guild.name;
                    playerData.guildSymbolId = guild.symbol_id;
                    playerData.guildMemberType = GuildMemberType.Member;
                    recommendedCache = null;
                    applyListCache = null;
                    myGuildAppliedListCache = null;
                    // Closing runs CloseCommon, which refreshes the badge.
                    Close();
                }
                else
                {
                    OpenErrorDialog(response.error_status);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Shows the player's own guild, requesting it when the cache is empty or a refresh was asked
    /// for. A successful reply also rewrites the guild fields of the player data and the player's
    /// member type, taken from the member row whose user id matches this user.
    /// </summary>
    private IEnumerator WaitMyGuild()
    {
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        if(myGuildCache == null || forceRefreshMyGuildCache)
        {

            BrisanixGameSystemManager.instance.StartLoadSpinner();
            // A null target id asks for the player's own guild; the reply is stored as
            // myGuildCache.
            yield return StartCoroutine(RequestGuildsStatus(null, (response, err) => {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                if(err == AsyncRequestError.NoneError)
                {
                    if(response.error_status == 0)
                    {
                        myGuildCache = response;
                        playerData.guildId = myGuildCache.guild.id;
                        playerData.guildName = myGuildCache.guild.name;
                        playerData.guildSymbolId = myGuildCache.guild.symbol_id;
                        // The player's member type comes from the server's member list, so role
                        // changes made by others show up here; if no row matches, the old type is
                        // kept.
                        foreach(var member in myGuildCache.guild.member_list)
                        {
                            if(member.status.user_id == UserSetting.userID)
                            {
                                playerData.guildMemberType = (GuildMemberType)member.member_type;
                                break;
                            }
                        }
                    }
                    else
                    {
                        myGuildCache = null;
                        OpenErrorDialog(response.error_status);
                        HandleError(response.error_status);
                    }
                }
            }));
            // Cleared after the request whatever the result, so a failed load does not keep
            // forcing reloads.
            forceRefreshMyGuildCache = false;

        }
        // The view is drawn from the cache even when no request was made, which is how the role
        // coroutines redraw their locally patched member list.
        if(myGuildCache != null)
        {
            currentGuild = myGuildCache.guild;
            var itemList = view.OpenMyGuild(myGuildCache.guild, IsJoined(), GetNewAppliesCount());
            for(int i = 0; i < itemList.Count; i++)
            {
                // Row i belongs to member_list[i]; passing the own guild lets the member popup
                // know the player's role.
                AddGuildPlayerRemarkPopup(itemList[i], myGuildCache.guild, myGuildCache.guild.member_list[i]);
            }
        }
    }

    /// <summary>
    /// Shows another guild by id. Before that it may load the player's applied list, so the page
    /// can tell whether an application to this guild is already pending.
    /// </summary>
    private IEnumerator WaitGuildInfo(string id)
    {
        // The spinner starts here but is stopped only in the status callback, so it covers both
        // requests.
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        // The applied list matters only for a player without a guild and with a finished guild
        // portal, the same conditions under which ShowGuildInfo offers apply buttons; errors from
        // this fetch are ignored.
        if(applyListCache == null && IsJoined() != true && IsExistGuildPortal())
        {
            yield return StartCoroutine(RequestGuildsApplyList((response, err) => {
                if(err == AsyncRequestError.NoneError)
                {
                    if(response.error_status == 0)
                        applyListCache = new List<COMMON_GUILD_SUMMARY>(response.list);
                }
            }));
        }

        // With no guild in the status reply the page is left as it was; only a success sets
        // currentGuild and draws.
        yield return StartCoroutine(RequestGuildsStatus(id, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    currentGuild = response.guild;
                    // A guild counts as applied when its id is in the applied cache; a null cache
                    // counts as not applied.
                    var isApplied = applyListCache != null && applyListCache.Exists(guild => guild.id == id);
                    var itemList = view.OpenGuildInfo(response.guild, IsJoined(), isApplied);
                    for(int i = 0; i < itemList.Count; i++)
                    {
                        // Passing null for the own guild means the member popup gets the None role
                        // for the viewer.
                        AddGuildPlayerRemarkPopup(itemList[i], null, response.guild.member_list[i]);
                    }
                }
                else
                {
                    OpenErrorDialog(response.error_status);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Shows the Search panel filled with recommended guilds, fetching them only once per cache
    /// lifetime and only for players without a guild.
    /// </summary>
    private IEnumerator WaitRecommended()
    {
        // Showing recommendations marks the search as not executed, so HandleError will reload
        // recommendations rather than repeat a search.
        hasExecutedGuildSearch = false;

        // A player in a guild skips the request; recommendedCache then stays null and the list is
        // cleared below.
        if(recommendedCache == null && IsJoined() != true)
        {

            BrisanixGameSystemManager.instance.StartLoadSpinner();
            yield return StartCoroutine(RequestGuildsRecommended((response, err) => {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                if(err == AsyncRequestError.NoneError)
                {
                    recommendedCache = new List<COMMON_GUILD_SUMMARY>(response.list);
                }
            }));

        }
        // The Search panel is opened before the list so that its sub-panel labels show the current
        // search values.
        view.OpenSearch(searchGuildParam);
        if(recommendedCache != null)
        {
            var itemList = view.ShowSearchedGuildList(recommendedCache);
            for(int i = 0; i < itemList.Count; i++)
            {
                AddClickActionToGuildItem(itemList[i], recommendedCache[i]);
            }
        }
        else
        {
            view.ClearGuildList();
        }
    }

    /// <summary>
    /// Saves the edit panel's values to the server. A write-restricted account gets a warning
    /// dialog and is sent back with Undo; an introduction with NG words is refused before sending.
    /// </summary>
    private IEnumerator WaitEdit()
    {
        if(GameInfoBrisanix.instance.GetRestriction(GameInfoBrisanix.RestrictionType.Write))
        {
            var dialog = new BrisanixBlackUserWarningDialog((uint)GameInfoBrisanix.RestrictionType.Write);
            StartCoroutine(DialogManager.instance.Exec(dialog, true, buttonName => {
                //OKボタン
            }));
            // Undo on the Edit panel returns to the own-guild view.
            Undo();
            yield break;
        }

        if(NGWordManager.instance.CheckWord(editGuildParam.introduction))
        {
            var dialog = new BrisanixConfirmDialogS(
                LocalizeManager.Get("Guild_Error_Dialog_010_001"),
                LocalizeManager.Get("Guild_Error_Dialog_010_002"),
                null);
            DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, buttonName => {
                //OKボタン
            }));
            yield break;
        }

        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsEdit(editGuildParam, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    // The cache is patched right away, but the forced reload that follows replaces
                    // it with server data in any case.
                    myGuildCache.guild.introduction = editGuildParam.introduction;
                    myGuildCache.guild.join_type = editGuildParam.joinType;
                    myGuildCache.guild.join_honor_point = editGuildParam.honorPoint;
                    myGuildCache.guild.join_lv = editGuildParam.lv;
                    myGuildCache.guild.symbol_id = editGuildParam.symbol;
                    var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
                    playerData.guildSymbolId = editGuildParam.symbol;
                    // The reload also updates the player data from the fresh guild status.
                    forceRefreshMyGuildCache = true;
                    StartCoroutine(WaitMyGuild());
                }
                else
                {
                    OpenErrorDialog(response.error_status);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Runs a guild search with the current search values and shows the results in place of the
    /// recommendations.
    /// </summary>
    private IEnumerator WaitSearch()
    {
        // Remembered for HandleError, which repeats this search when a listed guild has vanished.
        hasExecutedGuildSearch = true;

        // The sub-panel with the search settings is closed first, so the results are visible while
        // the request runs.
        view.CloseSearchGuildSubPanel();

        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsSearch(searchGuildParam, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                // The Search panel is reopened before drawing the results so its header labels
                // match the values just searched with.
                view.OpenSearch(searchGuildParam);
                var itemList = view.ShowSearchedGuildList(new List<COMMON_GUILD_SUMMARY>(response.list));
                for(int i = 0; i < itemList.Count; i++)
                {
                    AddClickActionToGuildItem(itemList[i], response.list[i]);
                }
            }
        }));
    }

    /// <summary>
    /// Hands leadership to another member. On success the player becomes sub-leader locally, the
    /// target's row gets member_type 1 and the player's row 2, and the list is re-sorted and
    /// redrawn from the cache without a new request.
    /// </summary>
    private IEnumerator WaitAppointLeader(string userId, string userName)
    {
        var title = LocalizeManager.Get("Guild_Dialog_007_001");
        var message = LocalizeManager.Get("Guild_Dialog_007_002", userName);
        var yesButton = LocalizeManager.Get("Guild_Dialog_007_003");
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;
        
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsAppointLeader(myGuildCache.guild.id, userId, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_010", userName));
                    var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
                    // Only the local player data changes role here; the server reply is not read
                    // again.
                    playerData.guildMemberType = GuildMemberType.SubLeader;

                    // Two rows change in one pass: the target and the player's own row; every
                    // other row keeps its type.
                    for(int i = 0; i < myGuildCache.guild.member_list.Length; i++)
                    {
                        if(myGuildCache.guild.member_list[i].status.user_id == userId)
                        {
                            myGuildCache.guild.member_list[i].member_type = 1; //ギルドマスター
                        }
                        else if(myGuildCache.guild.member_list[i].status.user_id == UserSetting.userID)
                        {
                            myGuildCache.guild.member_list[i].member_type = 2; //サブリーダー
                        }
                    }
                    // Re-sorting by member_type regroups the rows by their new roles before the
                    // redraw.
                    StableSortMyGuildMember();
                    // forceRefreshMyGuildCache is not set, so WaitMyGuild draws the patched cache
                    // instead of requesting the guild again.
                    StartCoroutine(WaitMyGuild());
                }
                else
                {
                    OpenErrorDialog(response.error_status, userName);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Makes a member sub-leader; on success only that member's row changes to type 2, then the
    /// cache is re-sorted and redrawn without a request.
    /// </summary>
    private IEnumerator WaitAppointSubleader(string userId, string userName)
    {
        var title = LocalizeManager.Get("Guild_Dialog_008_001");
        var message = LocalizeManager.Get("Guild_Dialog_008_002", userName);
        var yesButton = LocalizeManager.Get("Guild_Dialog_008_003");
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;
        
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsAppointSubleader(myGuildCache.guild.id, userId, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_011", userName));

                    // Only the target row is touched; the player's own role does not change.
                    for(int i = 0; i < myGuildCache.guild.member_list.Length; i++)
                    {
                        if(myGuildCache.guild.member_list[i].status.user_id == userId)
                        {
                            myGuildCache.guild.member_list[i].member_type = 2; //サブリーダー
                        }
                    }
                    StableSortMyGuildMember();
                    StartCoroutine(WaitMyGuild());
                }
                else
                {
                    OpenErrorDialog(response.error_status, userName);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Demotes a sub-leader to member type 3, with the same local patch, sort and redraw as the
    /// appoint coroutines.
    /// </summary>
    private IEnumerator WaitDemotionSubleader(string userId, string userName)
    {
        var title = LocalizeManager.Get("Guild_Dialog_009_001");
        var message = LocalizeManager.Get("Guild_Dialog_009_002", userName);
        var yesButton = LocalizeManager.Get("Guild_Dialog_009_003");
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;
        
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsDemotionSubleader(myGuildCache.guild.id, userId, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_012", userName));
                    // Only rows whose user id equals the target are changed.
                    for(int i = 0; i < myGuildCache.guild.member_list.Length; i++)
                    {
                        if(myGuildCache.guild.member_list[i].status.user_id == userId)
                        {
                            myGuildCache.guild.member_list[i].member_type = 3; //ギルドメンバー
                        }
                    }
                    StableSortMyGuildMember();
                    StartCoroutine(WaitMyGuild());
                }
                else
                {
                    OpenErrorDialog(response.error_status, userName);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Leaves the guild after a confirm dialog whose text depends on the case: the last member
    /// leaving, the player in the first member slot, or anyone else.
    /// </summary>
    private IEnumerator WaitLeave()
    {
        var title = LocalizeManager.Get("Guild_Dialog_010_001"); //ギルドから脱退
        var message = string.Empty;
        // With at most one member the message says the guild will be disbanded.
        if(myGuildCache.guild.member_list.Length <= 1)
            message = LocalizeManager.Get("Guild_Dialog_010_005", myGuildCache.guild.name); //「{0}」を脱退しますか？現在不足しているため、ギルドは解散されます。
        else if(myGuildCache.guild.member_list[0].status.user_id == UserSetting.userID)
        {
            // Picks who is named in the message: leader rows (type 1) are skipped, a sub-leader
            // (2) beats a member (3), and between equal types the earlier created_at wins.
            // Example: A(type 2, 500), B(type 3, 100), C(type 2, 300) gives A, then B skipped
            // because A is type 2, then C replaces A as 300 < 500.
            GUILD_MEMBER_STATUS oldestMember = null;
            foreach(var member in myGuildCache.guild.member_list)
            {
                if(member.member_type == 1) //ギルドマスター
                    continue;

                // When the current choice and the next row have the same type, control falls
                // through to the created_at comparison.
                if(oldestMember == null)
                    oldestMember = member;
                else if(oldestMember.member_type == 2 && member.member_type == 3)
                    continue;
                else if(oldestMember.member_type == 3 && member.member_type == 2)
                    oldestMember = member;
                else if(oldestMember.created_at > member.created_at)
                    oldestMember = member;
            }
            // The message takes two format values: the guild name and the chosen member's name.
            message = LocalizeManager.Get("Guild_Dialog_010_004", new ArrayList() { myGuildCache.guild.name, oldestMember.status.name }); //「{0}」を脱退しますか？ギルドマスターの権限は{1}さんに移譲されます。
        }
        else
            message = LocalizeManager.Get("Guild_Dialog_010_003", myGuildCache.guild.name); //「{0}」を脱退しますか？今までの寄付額は返却されません。
        var yesButton = LocalizeManager.Get("Guild_Dialog_010_002"); //脱退する
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;

        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        // The guild id comes from the player data, not from myGuildCache, though the success
        // message below still reads the cache.
        yield return StartCoroutine(RequestGuildsLeave(playerData.guildId, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            // The reply is read only when the request itself succeeded.
            if(err != AsyncRequestError.NoneError)
                return;
            if(response.error_status == 0)
            {
                // The message reads the guild name before ResetMyGuild clears myGuildCache, so
                // this order must stay.
                OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_013", myGuildCache.guild.name)); //「{0}」を脱退しました。
                // ResetMyGuild clears the player's guild fields and caches, and Close then ends
                // the page.
                ResetMyGuild();
                Close();
            }
            else
            {
                OpenErrorDialog(response.error_status);
                HandleError(response.error_status);
            }
        }));
    }

    /// <summary>
    /// Removes a member from the guild after confirmation; on success the member's row is dropped
    /// from the cached list and the view is redrawn without a new request.
    /// </summary>
    private IEnumerator WaitForceWithdraw(string userId, string userName)
    {
        var title = LocalizeManager.Get("Guild_Dialog_013_001");
        var message = LocalizeManager.Get("Guild_Dialog_013_002", userName);
        var yesButton = LocalizeManager.Get("Guild_Dialog_013_003");
        bool ok = false;
        yield return StartCoroutine(WaitConfirmDialog(title, message, yesButton, () => {
            ok = true;
        }));
        if(!ok)
            yield break;

        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsForceWithdraw(playerData.guildId, userId, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(response.error_status == 0)
            {
                OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_014", userName));
                // Passing the user id makes StableSortMyGuildMember drop that member while
                // re-sorting.
                StableSortMyGuildMember(userId);
                StartCoroutine(WaitMyGuild());
            }
            else
            {
                OpenErrorDialog(response.error_status, userName);
                HandleError(response.error_status);
            }
        }));
    }

    /// <summary>
    /// Sends a message to the whole guild. The text must not be blank, the account must not be
    /// write-restricted, and the text must pass the NG word check.
    /// </summary>
    private IEnumerator WaitSendMessage()
    {
        //NGワードやスペースのみなどは送信させない
        if(NGWordManager.IsOnlySpaceOrNullOrEmpty(guildMessage))
            yield break;

        // A restricted account sees the warning dialog and is sent back to the own-guild view
        // through Undo.
        if(GameInfoBrisanix.instance.GetRestriction(GameInfoBrisanix.RestrictionType.Write))
        {
            var dialog = new BrisanixBlackUserWarningDialog((uint)GameInfoBrisanix.RestrictionType.Write);
            StartCoroutine(DialogManager.instance.Exec(dialog, true, buttonName => {
                //OKボタン
            }));
            Undo();
            yield break;
        }

        if(NGWordManager.instance.CheckWord(guildMessage))
        {
            var dialog = new BrisanixConfirmDialogS(
                LocalizeManager.Get("Guild_Error_Dialog_010_001"),
                LocalizeManager.Get("Guild_Error_Dialog_010_002"),
                null);
            DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, (buttonName) => {
                //OKボタン
            }));
            yield break;
        }

        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildsSendMessage(myGuildCache.guild.id, guildMessage, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(err == AsyncRequestError.NoneError)
            {
                if(response.error_status == 0)
                {
                    OpenMessageDialog(LocalizeManager.Get("Guild_Dialog_012_007")); //ギルド全体へメッセージを送信しました。
                    // A reply that carries next_message_at replaces the guild's stored time;
                    // without it the old value stays.
                    if(response.next_message_at.HasValue)
                        myGuildCache.guild.next_message_at = (long)response.next_message_at;
                    // The input is cleared only after a successful send, so a refused message can
                    // be edited and sent again.
                    messageInput.value = string.Empty;
                    // Undo on the Message panel goes back to the own-guild view.
                    Undo();
                }
                else
                {
                    // The next-allowed time is passed on so that error 10 can show how long
                    // remains; without it 0 is used.
                    OpenErrorDialog(response.error_status, null, response.next_message_at.HasValue ? (long)response.next_message_at : 0);
                    HandleError(response.error_status);
                }
            }
        }));
    }

    /// <summary>
    /// Loads the summon list when the cache is null, then moves the first member marked
    /// is_summoning into summoningMemberCache and sorts and draws the rest.
    /// </summary>
    private IEnumerator WaitSummonList()
    {
        if(summonMemberListCache == null)
        {
            // A new empty list is put in place before the request, and the summoning member is
            // cleared, so the split below starts from nothing.
            summonMemberListCache = new List<GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON>();
            summoningMemberCache = null;
            BrisanixGameSystemManager.instance.StartLoadSpinner();
            yield return StartCoroutine(RequestGuildSummonsList((response, err) => {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                // The reply is read only when the request itself succeeded. Otherwise the list is
                // set back to null so the next open refetches.
                if(err != AsyncRequestError.NoneError)
                {
                    summonMemberListCache = null;
                    return;
                }
                if(response.error_status == 0)
                {
                    summonMemberListCache.AddRange(response.list);
                }
                else
                {
                    summonMemberListCache = null;
                    OpenErrorDialog(response.error_status);
                    HandleError(response.error_status);
                }
            }));
        }
        if(summonMemberListCache != null)
        {
            // Only the first summoning member is moved out; the loop stops after one removal.
            for(int i = 0; i < summonMemberListCache.Count; i++)
            {
                if(summonMemberListCache[i].is_summoning)
                {
                    summoningMemberCache = summonMemberListCache[i];
                    summonMemberListCache.RemoveAt(i);
                    break;
                }
            }
            SortSummonList(currentSortType, isSortDesc);
        }
    }

    /// <summary>
    /// Sorts the cached summon list by the chosen key and direction, then redraws it and wires each
    /// row's buttons. Default orders by the status from GetSummonMemberStatus, EquipCost by
    /// equipment cost and Level by level.
    /// </summary>
    private void SortSummonList(SummonMemberSortType type, bool isDesc)
    {
        if(summonMemberListCache == null)
            return;

        // The guild portal's equipment cost cap, the mana capacity and the current time are read
        // once so every row is judged against the same values.
        var maxCost = GetMaxEquipmentCost();
        var maxMana = TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.GetCapacity(TALDAREN.ResourceType.Mana);
        var time = Clock.instance.GetTime();
        switch(type)
        {
            case SummonMemberSortType.Default:
                {
                    //ギルドの並び順（デフォルト）
                    summonMemberListCache = Utility.StableSortBy(summonMemberListCache, member => {
                        // The key is the status's position in SummonMemberStatus, LACK_OF_COST 0
                        // up to SUMMONING 6. With isDesc the key is negated: SUMMONABLE 5 and
                        // CALLABLE 3 become -5 and -3, which reverses their order compared with
                        // ascending.
                        var stastus = (int)GetSummonMemberStatus(member, maxCost, maxMana, time);
                        return stastus * (isDesc ? -1 : 1);
                    });
                }
                break;
            case SummonMemberSortType.EquipCost:
                {
                    //装備コストの並び順
                    summonMemberListCache = Utility.StableSortBy(summonMemberListCache, member => {
                        // equipment_cost is cast to int before the sign flip, so the descending
                        // key is its negative.
                        return (int)member.equipment_cost * (isDesc ? -1 : 1);
                    });
                }
                break;
            case SummonMemberSortType.Level:
                {
                    //レベルの並び順
                    summonMemberListCache = Utility.StableSortBy(summonMemberListCache, member => {
                        return member.status.lv * (isDesc ? -1 : 1);
                    });
                }
                break;
        }

        // The view is handed currentSortType, which matches the type argument for every caller in
        // this class.
        var itemList = view.OpenSummonList(myGuildCache.guild.name, myGuildCache.guild.symbol_id, summoningMemberCache, summonMemberListCache, currentSortType, isSortDesc);
        for(int i = 0; i < itemList.Count; i++)
        {
            // Row i belongs to summonMemberListCache[i] after the sort, so the handlers are
            // attached after sorting, not before.
            AddClickActionToSummonItem(itemList[i], summonMemberListCache[i]);
        }
    }

    /// <summary>
    /// Loads one member's summon detail and opens the profile page with it, with this controller as
    /// the page to come back to.
    /// </summary>
    private IEnumerator WaitSummonDetail(GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON member)
    {
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        yield return StartCoroutine(RequestGuildSummonsDetail(member.status.user_id, (response, err) => {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            if(response.error_status == 0)
            {
                GuildProfileController.instance.oneTimeBeforePageController = GuildController.instance;
                // The id of the member being summoned is passed on, or an empty string when there
                // is none.
                GuildProfileController.instance.Open(member, response, summoningMemberCache != null ? summoningMemberCache.status.user_id : string.Empty);
            }
            else
            {
                OpenErrorDialog(response.error_status);
                HandleError(response.error_status);
            }
        }));
    }

    /// <summary>
    /// Summon row states. The declared order matters because the Default sort uses each value's
    /// position as its key.
    /// </summary>
    public enum SummonMemberStatus
    {
        LACK_OF_COST,
        LACK_OF_MANA,
        CALL_COOLTIME,
        CALLABLE,
        SUMMON_COOLTIME,
        SUMMONABLE,
        SUMMONING,
    }

    /// <summary>
    /// Picks a member's summon state; the first matching check wins. Summoning comes first, then
    /// too high an equipment cost, then a mana need above the cap. After that a member who battled
    /// within the last 24 hours is summonable or cooling down; otherwise the member can be called
    /// or the call is cooling down.
    /// </summary>
    public static SummonMemberStatus GetSummonMemberStatus(GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON member, uint maxCost, long maxMana, long time)
    {
        if(member.is_summoning)
            return SummonMemberStatus.SUMMONING; //"召喚中" 青
        if(member.equipment_cost > maxCost)
            return SummonMemberStatus.LACK_OF_COST; //"コスト不足" 赤
        if(member.need_mana > maxMana)
            return SummonMemberStatus.LACK_OF_MANA; //"マナ不足" 赤
        // 1 * 24 * 3600 is 86400 seconds. Example: time 100000 and battle_at 50000 give 50000 <
        // 86400, so the summon branch is taken; battle_at 10000 gives 90000 and the call branch.
        var withinPrevDay = (time - member.battle_at) < 1 * 24 * 3600; //召喚可能条件
        if(withinPrevDay)
            return member.cooltime_end_at > time ? SummonMemberStatus.SUMMON_COOLTIME : SummonMemberStatus.SUMMONABLE; //"冷却中" or "召喚可能" 緑
        else
            return member.call_available_at > time ? SummonMemberStatus.CALL_COOLTIME : SummonMemberStatus.CALLABLE; //"冷却中" or "召喚依頼可能"
    }

    /// <summary>
    /// Finds the first unit of type GuildPortal in the base, or null if there is none or it is not
    /// a BrisanixLogicUGuildPortal.
    /// </summary>
    public static BrisanixLogicUGuildPortal FindGuildPortal()
    {
        var guildPortal = LogicDataBase.instance.GetAllUnit().Find(u => u.unitType == (int)UnitTypes.GuildPortal);
        return guildPortal as BrisanixLogicUGuildPortal;
    }

    /// <summary>
    /// A portal exists for guild purposes only when it is present and not under construction.
    /// </summary>
    public static bool IsExistGuildPortal()
    {
        var guildPortal = FindGuildPortal();
        return guildPortal != null && guildPortal.status != LogicUnitStatus.UnderConstruction;
    }

    /// <summary>
    /// Returns the summon equipment cost of the portal's current level, indexed level - 1 because
    /// the level info is zero-based; without a portal the cap is 0, which makes every member cost
    /// too much.
    /// </summary>
    public static uint GetMaxEquipmentCost()
    {
        var guildPortal = FindGuildPortal();
        return guildPortal != null ? guildPortal.master.level_info[guildPortal.level-1].summon_equipment_cost : 0;
    }

    /// <summary>
    /// The player counts as joined whenever the player data holds a non-empty guild id.
    /// </summary>
    private bool IsJoined()
    {
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        return string.IsNullOrEmpty(playerData.guildId) != true;
    }

    /// <summary>
    /// An empty id never matches, even when the player has no guild and both ids are empty.
    /// </summary>
    private bool IsMyGuild(string guildId)
    {
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        return string.IsNullOrEmpty(guildId) != true && playerData.guildId == guildId;
    }

    /// <summary>
    /// Hands friend requests to the friend page controller, which runs the coroutine on this
    /// controller.
    /// </summary>
    private void FriendsApply(string userId, string userName)
    {
        StartCoroutine(FriendController.instance.WaitRequestFriendsApply(userId, userName));
    }

    /// <summary>
    /// Builds the list entry that WaitApply adds to the applied cache. The leader honor point is
    /// taken from the first member row and the member count from the length of the member list.
    /// </summary>
    private COMMON_GUILD_SUMMARY GuildInfoToSummary(COMMON_GUILD_INFO info)
    {
        return new COMMON_GUILD_SUMMARY() {
            id = info.id,
            introduction = info.introduction,
            join_honor_point = info.join_honor_point,
            join_lv = info.join_lv,
            join_type = info.join_type,
            leader_honor_point = (uint)info.member_list[0].status.honor_point,
            member_num = (uint)info.member_list.Length,
            name = info.name,
            symbol_id = info.symbol_id,
        };
    }

    /// <summary>
    /// Makes a guild row clickable: the row's BoxCollider gets a ClickAction whose callback opens
    /// the own-guild view when the id is the player's guild and the guild info view otherwise. Null
    /// rows or guilds are skipped.
    /// </summary>
    private void AddClickActionToGuildItem(GameObject container, COMMON_GUILD_SUMMARY guild)
    {
        if(container == null)
            return;
        if(guild == null)
            return;

        // The collider is searched anywhere under the row, so the click target can be a child
        // object.
        BoxCollider col = Utility.FindComponentAll<BoxCollider>(container);
        if(col != null)
        {
            // An existing ClickAction is reused, so drawing a row again replaces its target and
            // callback instead of stacking components.
            ClickAction click = col.gameObject.GetComponent<ClickAction>() ?? col.gameObject.AddComponent<ClickAction>();
            click.targetId = guild.id;
            click.targetName = guild.name;
            click.clickCallback = (guildId) => {
                if(IsMyGuild(guildId))
                    StartCoroutine(WaitMyGuild());
                else
                    StartCoroutine(WaitGuildInfo(guildId));
            };
        }
    }

    /// <summary>
    /// Component that NGUI click messages reach on the row's collider object; it forwards the
    /// stored guild id to clickCallback.
    /// </summary>
    private class ClickAction : MonoBehaviour
    {
        public string targetId { get; set; }
        public string targetName { get; set; }
        public Action<string> clickCallback { get; set; }

        /// <summary>
        /// The tap sound is played here only when this object has no UIButton of its own.
        /// </summary>
        void OnClick()
        {
            //子供にUIButtonがアタッチされてない判定
            if(GetComponent<UIButton>() == null)
                BrisanixSoundManager.se.Play(SE.ID_001);

            clickCallback(targetId);
        }
    }

    /// <summary>
    /// Wires the four state buttons of a summon row; whichever one MakeSummonItem made visible
    /// opens the same summon detail for this member.
    /// </summary>
    private void AddClickActionToSummonItem(GameObject container, GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON member)
    {
        if(container == null)
            return;
        if(member == null)
            return;

        var button_idle = Utility.FindComponentAll<UIButton>(container, "MenberSummonButton_Idle");//召喚開始
        if(button_idle != null)
        {
            // EventDelegate.Set replaces the button's click list, so a redraw after re-sorting
            // does not add a second handler.
            EventDelegate.Set(button_idle.onClick, () => {
                StartCoroutine(WaitSummonDetail(member));
            });
        }

        var button_gem = Utility.FindComponentAll<UIButton>(container, "MenberSummonButton_Gem");//ジェム
        if(button_gem != null)
        {
            EventDelegate.Set(button_gem.onClick, () => {
                StartCoroutine(WaitSummonDetail(member));
            });
        }

        var button_calling = Utility.FindComponentAll<UIButton>(container, "MenberSummonButton_Calling");//依頼達成
        if(button_calling != null)
        {
            EventDelegate.Set(button_calling.onClick, () => {
                StartCoroutine(WaitSummonDetail(member));
            });
        }

        var button_costover = Utility.FindComponentAll<UIButton>(container, "MenberSummonButton_CostOver");//装備コスト
        if(button_costover != null)
        {
            EventDelegate.Set(button_costover.onClick, () => {
                StartCoroutine(WaitSummonDetail(member));
            });
        }
    }

    /// <summary>
    /// Sets up the popup for one member row. The player's own row has its collider disabled and its
    /// popup maker removed. Other rows get a popup built with the target's role and the viewer's
    /// role, and a callback that routes each popup button to profile, visit, role changes, kick,
    /// direct message or friend request.
    /// </summary>
    private void AddGuildPlayerRemarkPopup(GameObject container, COMMON_GUILD_INFO myGuildInfo, GUILD_MEMBER_STATUS member)
    {
        // The player's own row cannot be tapped, so no action can target oneself.
        bool isButtonEnabled = member.status.user_id != UserSetting.userID;//自分のアイコンはタップできなくする

        var col = container.GetComponentInChildren<BoxCollider>();
        if(col != null)
            col.enabled = isButtonEnabled;

        if(isButtonEnabled)
        {
            // The viewer's role is None unless the own guild was passed in and contains the
            // player, which is how another guild's page gets a popup without role actions.
            var myMemberType = GuildMemberType.None;
            if(myGuildInfo != null)
            {
                foreach(var members in myGuildInfo.member_list)
                {
                    if(members.status.user_id == UserSetting.userID)
                    {
                        myMemberType = (GuildMemberType)members.member_type;
                        break;
                    }
                }
            }

            // The popup maker is reused when present, so redraws replace the dialog factory and
            // callback.
            var dialogMaker = col.gameObject.GetComponent<MiniPopupDialogMaker>() ?? col.gameObject.AddComponent<MiniPopupDialogMaker>();
            var userId = member.status.user_id;
            var userName = member.status.name;
            // The id and name are copied into locals so the factory and callback keep this row's
            // values after the loop moves on.
            dialogMaker.dialogMaker = () => new GuildMemberInfoDialog(userId, userName, (GuildMemberType)member.member_type, myMemberType);
            dialogMaker.dialogCallback = (buttonName) => {
                switch(buttonName)
                {
                    case "ProfileButton": //プロフィール参照
                        MyPageProfileController.instance.oneTimeBeforePageController = GuildController.instance;
                        MyPageProfileController.instance.Open(userId);
                        break;
                    case "VisitButton": //訪問
                        // Refreshing the badge before the scene change stores the check time while
                        // this page's state is still available.
                        RefreshBadge();
                        GameInfoBrisanix.instance.viewRoomTargetUserId = userId;
                        SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.ViewRoom);
                        break;
                    case "GuildPromoteToLeaderButton": //ギルドマスター移譲
                        StartCoroutine(WaitAppointLeader(userId, userName));
                        break;
                    case "GuildPromoteToSubLeaderButton": //ギルド副マスター任命
                        StartCoroutine(WaitAppointSubleader(userId, userName));
                        break;
                    case "GuildDemoteButton": //ギルド副マスター解任
                        StartCoroutine(WaitDemotionSubleader(userId, userName));
                        break;
                    case "GuildKickoutButton": //追放
                        StartCoroutine(WaitForceWithdraw(userId, userName));
                        break;
                    case "MessageButton": //ダイレクトメッセージを送信
                        // The chat target is set before the friend message UI is shown, then the
                        // guild page is closed.
                        GameInfoBrisanix.instance.SetFriendMessageTargetUser(userId, userName);
                        GlobalChatUITweenController.instance.ForceShowFriendMessageUI();
                        GuildController.instance.Close();
                        break;
                    case "FriendButton": //フレンドリクエスト
                        GuildController.instance.FriendsApply(userId, userName);
                        break;
                }
            };
        }
        else
        {
            // Without this, a reused row object could keep a popup maker left over from another
            // member's row.
            Destroy(container.GetComponent<MiniPopupDialogMaker>());
        }
    }

    /// <summary>
    /// Same pattern as AddGuildPlayerRemarkPopup for applicant rows: the player's own row is not
    /// tappable, and the popup routes to profile, visit, approve or reject.
    /// </summary>
    private void AddGuildApplyPopup(GameObject container, USER_STATUS_BY_LIST_WITH_CREATED_AT user)
    {
        bool isButtonEnabled = user.status.user_id != UserSetting.userID;//自分のアイコンはタップできなくする

        var col = container.GetComponentInChildren<BoxCollider>();
        if(col != null)
            col.enabled = isButtonEnabled;

        if(isButtonEnabled)
        {
            var dialogMaker = col.gameObject.GetComponent<MiniPopupDialogMaker>() ?? col.gameObject.AddComponent<MiniPopupDialogMaker>();
            var userId = user.status.user_id;
            var userName = user.status.name;
            dialogMaker.dialogMaker = () => new GuildApplyDialog(userId, userName);
            dialogMaker.dialogCallback = (buttonName) => {
                switch(buttonName)
                {
                    case "ProfileButton": //プロフィール参照
                        MyPageProfileController.instance.oneTimeBeforePageController = GuildController.instance;
                        MyPageProfileController.instance.Open(userId);
                        break;
                    case "VisitButton": //訪問
                        RefreshBadge();
                        GameInfoBrisanix.instance.viewRoomTargetUserId = userId;
                        SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.ViewRoom);
                        break;
                    case "AcceptButton": //承認
                        StartCoroutine(WaitApplyConcede(userId, userName));
                        break;
                    case "DenyButton": //拒否
                        StartCoroutine(WaitApplyReject(userId, userName));
                        break;
                }
            };
        }
        else
        {
            Destroy(container.GetComponent<MiniPopupDialogMaker>());
        }
    }

    /// <summary>
    /// Shows a short message dialog; sec is passed to the dialog manager with the dialog, and is 1
    /// second by default.
    /// </summary>
    public static void OpenMessageDialog(string text, float sec = 1.0f)
    {
        var dialog = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", text);
        DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, sec));
    }

    /// <summary>
    /// Turns a guild error_status into a title and body and shows them in a confirm dialog. Several
    /// codes share texts (4, 9, 14 / 7, 13 / 5, 12); codes 2 and 18 put targetName into the body,
    /// and code 10 shows the time left until time.
    /// </summary>
    public static void OpenErrorDialog(uint errorStatus, string targetName = null, long time = 0)
    {
        string message1 = string.Empty;
        string message2 = string.Empty;
        switch(errorStatus)
        {
            case 1: //ギルドが存在しない
                message1 = LocalizeManager.Get("Guild_Error_Dialog_001_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_001_002");
                break;
            case 2: //対象者が見つからない
                message1 = LocalizeManager.Get("Guild_Error_Dialog_002_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_002_002", targetName);
                break;
            case 3: //ギルドに属していない
                message1 = LocalizeManager.Get("Guild_Error_Dialog_003_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_003_002");
                break;
            case 4: //ギルドに所属しているため、不可能：4 9 14
            case 9:
            case 14:
                message1 = LocalizeManager.Get("Guild_Error_Dialog_004_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_004_002");
                break;
            case 7: //ギルドマスター未承認待ち：7 13
            case 13:
                message1 = LocalizeManager.Get("Guild_Error_Dialog_005_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_005_002");
                break;
            case 5: //権限がないため行えない：5 12
            case 12:
                message1 = LocalizeManager.Get("Guild_Error_Dialog_006_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_006_002");
                break;
            case 6: //ギルド加盟条件を満たさない
                message1 = LocalizeManager.Get("Guild_Error_Dialog_007_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_007_002");
                break;
            case 10:
                message1 = LocalizeManager.Get("Guild_Error_Dialog_009_001");
                // Example: time 1000 seconds after now gives a 1000 second remainder to format;
                // callers pass 0 when they have no time.
                message2 = LocalizeManager.Get("Guild_Error_Dialog_009_002", Clock.instance.ConvertShieldFormatText(time - Clock.instance.GetTime()));
                break;
            case 11: //ギルドへ加盟している
                message1 = LocalizeManager.Get("Guild_Error_Dialog_011_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_011_002");
                break;
            case 15:
                message1 = LocalizeManager.Get("Guild_Error_Dialog_012_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_012_002");
                break;
            case 16:
                message1 = LocalizeManager.Get("Guild_Error_Dialog_013_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_013_002");
                break;
            case 17:
                message1 = LocalizeManager.Get("Guild_Error_Dialog_014_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_014_002");
                break;
            case 18:
                message1 = LocalizeManager.Get("Guild_Error_Dialog_015_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_015_003", targetName);
                break;
            default: //汎用エラー
                message1 = LocalizeManager.Get("Guild_Error_Dialog_099_001");
                message2 = LocalizeManager.Get("Guild_Error_Dialog_099_002");
                break;
        }

        var dialog = new BrisanixConfirmDialogS(message1, message2, null);
        DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, buttonName => {
            //OKボタン押下
        }));
    }

    /// <summary>
    /// Chooses a recovery after an error dialog by error code: reload the own guild, reload the
    /// guild on screen, reset and close, restart the page, reload the applicant list, or, for a
    /// guild that no longer exists, reload whatever panel was showing. Codes not listed do nothing.
    /// </summary>
    private void HandleError(uint errorStatus)
    {
        switch(errorStatus)
        {
            // Code 11 switches the header to the joined tabs and forces an own-guild reload.
            case 11: //自分のギルドに加盟済み
                view.SetHeaderType(HeaderType.Joined);
                forceRefreshMyGuildCache = true;
                StartCoroutine(WaitMyGuild());
                break;
            case 2: //対象者が見つからない ※自分以外のプレイヤーがギルドマスターだった
            case 5: //権限がないため行えないギルドに権限がない
            case 6: //権限がないため行えないギルド加盟条件を満たさない
            case 7: //ギルドマスター未承認待ち →自分のギルドページ表示+リスト再取得
            case 12: //ギルドに権限がないため行えない ※自分以外のプレイヤーがギルドマスターだった
            case 13: //ギルドマスター未承認待ち ※自分以外のプレイヤーがギルドマスターだった
            case 15: //ギルドが解散された → ギルドページ表示+リスト再取得
            case 16: //「ギルドマスターへの脱退申請』を拒否される
                // These codes reload the guild on screen: the own guild with a forced request, or
                // another guild by id. currentGuild must be set for this to work.
                if(IsMyGuild(currentGuild.id))
                {
                    forceRefreshMyGuildCache = true;
                    StartCoroutine(WaitMyGuild());
                }
                else
                    StartCoroutine(WaitGuildInfo(currentGuild.id));
                break;
            case 3: //ギルドに属していない
                // Code 3 means the player data still names a guild the player is not in, so it is
                // cleared before closing.
                ResetMyGuild();
                Close();
                break;
            case 4: //ギルドに所属しているため、不可能：4
            case 8: //対象者が退団処理済みのため、不可能：8
            case 9: //ギルドに所属しているため、不可能：9
            case 10: //シールド状態のため、不可能：10
            case 14: //ギルドに所属しているため、不可能 ※自分以外のプレイヤーがギルドに加入した：14
                // WaitOpen reloads recommendations for a player without a guild and the own guild
                // for a member.
                StartCoroutine(WaitOpen()); //非加盟時は推薦リスト再取得　加盟時は自分のギルド再取得
                break;
            case 17: //「ギルドマスターへの脱退申請』が承認された（申請一覧リスト取得）：17
                // Clearing the cache makes the next list call fetch again even when no new
                // applications are counted.
                myGuildAppliedListCache = null;
                StartCoroutine(WaitApplyWaitConcedeList());
                break;
            case 1: //ギルドが存在しない
                // For a missing guild the recovery depends on the panel that was open; each list
                // is cleared and fetched again so the vanished guild drops out.
                switch(view.currentPanelType)
                {
                    case PanelType.Search:
                        StartCoroutine(WaitSearch());
                        break;
                    case PanelType.Apply:
                        applyListCache = null;
                        StartCoroutine(WaitApplyList());
                        break;
                    case PanelType.SummonList:
                        summonMemberListCache = null;
                        StartCoroutine(WaitSummonList());
                        break;
                    case PanelType.Info:
                        // On the Info panel: a single-guild view just closes, the player's own
                        // guild is reset and closed, and another guild's page reloads the tab that
                        // led to it.
                        if(!string.IsNullOrEmpty(showGuildId))
                        {
                            //ギルドページ単体表示中時は閉じるだけ
                            Close();
                        }
                        else if(IsMyGuild(currentGuild.id))
                        {
                            ResetMyGuild();
                            Close();
                        }
                        else if(view.GetSelectedPanel() == PanelType.Search)
                        {
                            // The same list the player came from is reloaded: recommendations when
                            // no search was run, otherwise the last search.
                            if(hasExecutedGuildSearch != true)
                            {
                                recommendedCache = null;
                                StartCoroutine(WaitRecommended());
                            }
                            else
                            {
                                StartCoroutine(WaitSearch());
                            }
                        }
                        else if(view.GetSelectedPanel() == PanelType.Apply)
                        {
                            applyListCache = null;
                            StartCoroutine(WaitApplyList());
                        }
                        break;
                    default:
                        Close();
                        break;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Opens the own-guild settings menu, passing the player's role, the cached guild and the new
    /// application count. Its buttons lead to editing, messaging, the applicant list or leaving.
    /// </summary>
    private void OpenGuildConfigurationDialog()
    {
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        var dialog = new GuildConfigurationDialog(playerData.guildMemberType, myGuildCache.guild, GetNewAppliesCount());
        DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, true, buttonName => {
            switch(buttonName)
            {
                case "GuildConfigurationButton": //ギルドの設定を変更する
                    // Copying the cached guild into editGuildParam sets its id, which also
                    // switches the symbol dialog to edit mode.
                    editGuildParam.id = playerData.guildId;
                    editGuildParam.name = myGuildCache.guild.name;
                    editGuildParam.introduction = myGuildCache.guild.introduction;
                    editGuildParam.joinType = myGuildCache.guild.join_type;
                    editGuildParam.honorPoint = myGuildCache.guild.join_honor_point;
                    editGuildParam.lv = myGuildCache.guild.join_lv;
                    editGuildParam.symbol = myGuildCache.guild.symbol_id;
                    view.OpenEdit(editGuildParam);
                    break;
                case "GuildMessageButton": //メッセージを送信する
                    view.OpenMyGuildMessage();
                    break;
                case "GuildAppliedButton": //申請一覧
                    StartCoroutine(WaitApplyWaitConcedeList());
                    break;
                case "GuildLeaveButton": //ギルドから脱退する
                    StartCoroutine(WaitLeave());
                    break;
            }
        }));
    }

    /// <summary>
    /// Opens the symbol picker; any button other than CloseButton takes the picked icon when its id
    /// is above 0.
    /// </summary>
    private void OpenGuildSymbolChoiceDialog()
    {
        var dialog = new GuildSymbolChoiceDialog();
        DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, true, buttonName => {
            switch(buttonName)
            {
                case "CloseButton":
                    break;
                default:
                    var id = dialog.GetSelectedIconID();
                    if(id > 0)
                    {
                        // An empty edit id means the picker was opened from the create panel, so
                        // the create values get the symbol; otherwise the edit values do.
                        if(string.IsNullOrEmpty(editGuildParam.id))
                        {
                            createGuildParam.symbol = id;
                            view.OpenCreate(createGuildParam);
                        }
                        else
                        {
                            editGuildParam.symbol = id;
                            view.OpenEdit(editGuildParam);
                        }
                    }
                    break;
            }
        }));
    }

    /// <summary>
    /// Walks up from the object's parent and reports whether any ancestor has the name of the given
    /// panel's container; the object's own name is not checked.
    /// </summary>
    private bool IsInPanel(Transform obj, PanelType type)
    {
        var panelName = view.GetPanelName(type);
        for(var parent = obj.parent; parent != null; parent = parent.parent)
        {
            if(parent.name == panelName)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the cached member array: it copies it, drops every row of removeUserId when one is
    /// given, and orders the rows by member_type. Does nothing without a cache.
    /// </summary>
    private void StableSortMyGuildMember(string removeUserId = null)
    {
        if(myGuildCache == null)
            return;

        var memberList = new List<GUILD_MEMBER_STATUS>(myGuildCache.guild.member_list);
        if(!string.IsNullOrEmpty(removeUserId))
            memberList.RemoveAll(member => member.status.user_id == removeUserId);
        // Keys are the raw member_type values (1, 2 or 3 in the code's own comments), so locally
        // changed roles move rows into their new group.
        memberList = Utility.StableSortBy(memberList, member => (int)member.member_type);
        myGuildCache.guild.member_list = memberList.ToArray();
    }

    /// <summary>
    /// Fields shared by the create and edit panels. id is empty for a create and holds the guild id
    /// during an edit.
    /// </summary>
    private class GuildParam
    {
        public string id;
        public string name;
        public uint joinType;
        public uint honorPoint;
        public uint lv;
        public string introduction;
        public uint symbol;

        /// <summary>
        /// Defaults for a new guild: join type 1, no honor requirement, level 1 and symbol 1.
        /// </summary>
        public void Init()
        {
            id = string.Empty;
            name = string.Empty;
            joinType = 1;
            honorPoint = 0;
            lv = 1;
            introduction = string.Empty;
            symbol = 1;
        }
    }

    /// <summary>
    /// Search values plus the language choices. languageIndex points into sortedlanguageList and
    /// must stay within its range.
    /// </summary>
    private class GuildSearchParam
    {
        public List<LanguageMaster> sortedlanguageList { get; private set; }
        public string name;
        public uint joinType;
        public uint minMemberNum;
        public uint honorPoint;
        public uint lv;
        public int languageIndex;

        /// <summary>
        /// The selected language is looked up by index on every read.
        /// </summary>
        public LanguageMaster language { get { return this.sortedlanguageList[this.languageIndex]; } }

        /// <summary>
        /// Resets the search values to the given honor and level; the language list is built once
        /// per object and kept across resets.
        /// </summary>
        public void Init(uint honorPoint, uint lv)
        {
            name = string.Empty;
            joinType = 0;
            minMemberNum = 1;
            this.honorPoint = honorPoint;
            this.lv = lv;

            this.languageIndex = 0;
            // Only the first Init builds the list, so later resets keep the same entries and index
            // 0 still means all.
            if(this.sortedlanguageList == null)
            {
                this.sortedlanguageList = new List<LanguageMaster>();

                //先頭にALLを挿入
                var dummyLanguage = new LanguageMaster();
                // A null code makes the first entry send no language filter; RequestGuildsSearch
                // passes the code through as it is.
                dummyLanguage.code = null;
                dummyLanguage.disp_order = 0;
                dummyLanguage.option_text_key = "Language_Type_All";
                this.sortedlanguageList.Add(dummyLanguage);

                this.sortedlanguageList.AddRange(Worker.WorkerMasterData.instance.languageMaster.Values);
                // Entries are ordered by disp_order; the all entry has 0.
                this.sortedlanguageList.Sort((a, b) => (int)(a.disp_order - b.disp_order));
            }
        }
    }

    /// <summary>
    /// Which header is shown: the tabs for members, the tabs for players without a guild, or the
    /// plain title for a single guild.
    /// </summary>
    private enum HeaderType
    {
        Joined,
        Unjoined,
        Info,
    }

    /// <summary>
    /// Panels of the page. Create, Search, Apply and SummonList sit under header tabs; Info is a
    /// tab only in the joined header; Edit, Message and Applied are reached from the own guild and
    /// show a back button.
    /// </summary>
    private enum PanelType
    {
        Create,
        Search,
        Apply,
        SummonList,
        Info,
        Edit,
        Message,
        Applied,
    }

    /// <summary>
    /// Summon list order keys, cycled by EquipFilterButton.
    /// </summary>
    public enum SummonMemberSortType
    {
        Default,
        EquipCost,
        Level,
    }

    /// <summary>
    /// Nested view that finds the page's containers, draws every panel and builds list rows.
    /// Methods that draw rows return the new GameObjects in the same order as their input list.
    /// </summary>
    private class PageView : PageViewBase
    {
        /// <summary>
        /// One row of tab buttons and the panel each button opens.
        /// </summary>
        private class PageHeader
        {
            public GameObject container;
            public Dictionary<PanelType, UIButton> panelToButton = new Dictionary<PanelType, UIButton>();
            public UIButtonsAsTab topTab = new UIButtonsAsTab();

            public void SelectTab(PanelType panelType)
            {
                if(panelToButton.ContainsKey(panelType))
                    topTab.SelectTab(panelToButton[panelType]);
            }
        }

        /// <summary>
        /// Set by OpenPanel and read by Undo and HandleError to know which panel is on screen.
        /// </summary>
        public PanelType currentPanelType { get; private set; }

        private bool isInitialized;
        private PageHeader headerForUnjoined;
        private PageHeader headerForJoined;
        private GameObject guildInfoTitle;
        private GameObject backButton;
        private Dictionary<PanelType, GameObject> panelToContaienr;
        private GameObject guildItemPrefab;
        private GameObject memberItemPrefab;
        private GameObject summonItemPrefab;
        private GameObject noSummonItemPrefab;
        private GameObject appliedItemPrefab;

        /// <summary>
        /// The first call looks up containers, tab buttons and row prefabs once; every call then
        /// resets both tab rows and hides all panels, so each open starts blank.
        /// </summary>
        public override void Init(IPageController pageController)
        {
            if(isInitialized != true)
            {
                isInitialized = true;
                var container = pageController.pageContainer;

                headerForUnjoined = new PageHeader();
                headerForUnjoined.container = Utility.FindChild(container, "GuildHeaderContainer");
                headerForUnjoined.panelToButton.Add(PanelType.Search, Utility.FindComponentAll<UIButton>(headerForUnjoined.container, "GuildSearchButton"));
                headerForUnjoined.panelToButton.Add(PanelType.Create, Utility.FindComponentAll<UIButton>(headerForUnjoined.container, "GuildMakeButton"));
                headerForUnjoined.panelToButton.Add(PanelType.Apply, Utility.FindComponentAll<UIButton>(headerForUnjoined.container, "GuildAppListButton"));
                headerForUnjoined.topTab.Setup(new List<UIButton>(headerForUnjoined.panelToButton.Values), null);

                headerForJoined = new PageHeader();
                headerForJoined.container = Utility.FindChild(container, "MYGuildHeaderContainer");
                headerForJoined.panelToButton.Add(PanelType.Info, Utility.FindComponentAll<UIButton>(headerForJoined.container, "MyGuildButton"));
                headerForJoined.panelToButton.Add(PanelType.Search, Utility.FindComponentAll<UIButton>(headerForJoined.container, "GuildSearchButton"));
                headerForJoined.panelToButton.Add(PanelType.SummonList, Utility.FindComponentAll<UIButton>(headerForJoined.container, "GuildMemberButton"));
                headerForJoined.topTab.Setup(new List<UIButton>(headerForJoined.panelToButton.Values), null);

                panelToContaienr = new Dictionary<PanelType, GameObject>();
                panelToContaienr.Add(PanelType.Search, Utility.FindChild(container, "GuildSearchContainer"));
                panelToContaienr.Add(PanelType.SummonList, Utility.FindChild(container, "GuildSummonsContainer"));
                panelToContaienr.Add(PanelType.Create, Utility.FindChild(container, "GuildMakeContainer"));
                panelToContaienr.Add(PanelType.Info, Utility.FindChild(container, "MyGuildMainContainer"));
                panelToContaienr.Add(PanelType.Edit, Utility.FindChild(container, "GuildInfoChangeContainer"));
                panelToContaienr.Add(PanelType.Message, Utility.FindChild(container, "GuildMassageContainer"));
                panelToContaienr.Add(PanelType.Apply, Utility.FindChild(container, "GuildAppListContainer"));
                panelToContaienr.Add(PanelType.Applied, Utility.FindChild(container, "MyGuildAppListContainer"));

                guildInfoTitle = Utility.FindChild(container, "GuildInfoHeaderContainer");
                backButton = Utility.FindChild(container, "BackButton");

                // Prefabs are loaded only while the fields are still empty.
                if(guildItemPrefab == null)
                    guildItemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Guild/GuildItemButton1");
                if(memberItemPrefab == null)
                    memberItemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Guild/GuildMemberButton2");
                if(summonItemPrefab == null)
                    summonItemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Guild/GuildMenSummonItemButton3");
                if(noSummonItemPrefab == null)
                    noSummonItemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Guild/NoGuildMenMessageContainer3");
                if(appliedItemPrefab == null)
                    appliedItemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Guild/MyGuildAppListButton");

                // The quest container under the page is kept hidden.
                NGUIBridge.ChangeActive(container, "GuildQuestContainer", false);
            }
            headerForUnjoined.topTab.Reset();
            headerForJoined.topTab.Reset();
            CloseAll();
        }

        /// <summary>
        /// Exactly one of the three header objects is active for each type.
        /// </summary>
        public void SetHeaderType(HeaderType type)
        {
            headerForUnjoined.container.SetActive(type == HeaderType.Unjoined);
            headerForJoined.container.SetActive(type == HeaderType.Joined);
            guildInfoTitle.SetActive(type == HeaderType.Info);
        }

        public void CloseAll()
        {
            foreach(var container in panelToContaienr.Values)
            {
                container.SetActive(false);
            }
        }

        public string GetPanelName(PanelType type)
        {
            return panelToContaienr[type].name;
        }

        /// <summary>
        /// The own guild is drawn as a tab panel without a back button.
        /// </summary>
        public List<GameObject> OpenMyGuild(COMMON_GUILD_INFO myGuildInfo, bool isJoined, int newApplyCount)
        {
            return ShowGuildInfo(myGuildInfo, true, isJoined, false, newApplyCount);
        }

        /// <summary>
        /// Another guild's page is drawn as a sub panel with a back button and no application
        /// badge.
        /// </summary>
        public List<GameObject> OpenGuildInfo(COMMON_GUILD_INFO guildInfo, bool isJoined, bool isApplied)
        {
            return ShowGuildInfo(guildInfo, false, isJoined, isApplied, 0);
        }

        /// <summary>
        /// Fills the edit panel from the edit values; the guild name is not shown because it cannot
        /// be changed.
        /// </summary>
        public void OpenEdit(GuildParam editParam)
        {
            var container = OpenPanel(PanelType.Edit, false);
            BattleMenuUtility.SetGuildIcon(container, "GuildIconSprite", editParam.symbol);

            var profContainer = Utility.FindChild(container, "GuildProfTextObject");
            UIInput input1 = Utility.FindComponentAll<UIInput>(profContainer);
            input1.value = editParam.introduction;
            var joinContainer = Utility.FindChild(container, "JoiningUpObject");
            NGUIBridge.ChangeLabel(joinContainer, "JoiningUpSetLabel", GetJoinTypeText((GuildJoinType)editParam.joinType));
            var scoreContainer = Utility.FindChild(container, "HonorObject");
            NGUIBridge.ChangeLabel(scoreContainer, "HonorSetLabel", editParam.honorPoint.ToString());
            var lvContainer = Utility.FindChild(container, "LvObject");
            NGUIBridge.ChangeLabel(lvContainer, "LvSetLabel", editParam.lv.ToString());
            NGUIBridge.ChangeDisabled(scoreContainer, "Left_ArrowButton", editParam.honorPoint != 0);
            NGUIBridge.ChangeDisabled(scoreContainer, "Right_ArrowButton", editParam.honorPoint < SPECIFY_MAX_HONOR_POINT);
            NGUIBridge.ChangeDisabled(lvContainer, "Left_ArrowButton", editParam.lv > 1);
            NGUIBridge.ChangeDisabled(lvContainer, "Right_ArrowButton", editParam.lv < SPECIFY_MAX_LV);
        }

        public void OpenMyGuildMessage()
        {
            OpenPanel(PanelType.Message, false);
        }

        /// <summary>
        /// Fills the create panel from the create values; the cost label turns red when the
        /// player's mana is below the creation cost.
        /// </summary>
        public void OpenCreate(GuildParam guildParam)
        {
            var container = OpenPanel(PanelType.Create, true);
            BattleMenuUtility.SetGuildIcon(container, "GuildIconSprite", guildParam.symbol);

            NGUIBridge.ChangeActive(container, "Guild_MakeButton_NoMana", false);
            var resButton = Utility.FindChild(container, "Guild_MakeButton");
            var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
            // This compares plain mana held with guild_create_cost, the same constant WaitCreate
            // charges.
            bool isContainsMana = playerData.mana >= Worker.WorkerMasterData.instance.constants.guild_create_cost;
            NGUIBridge.ChangeLabel(resButton, "ManaCostLabel", LocalizeManager.Get("Guild_006_009", Worker.WorkerMasterData.instance.constants.guild_create_cost)); //コスト：{0}
            NGUIBridge.ChangeColor<UILabel>(resButton, "ManaCostLabel", isContainsMana ? UnityEngine.Color.white : UnityEngine.Color.red);

            var nameContainer = Utility.FindChild(container, "GuildNameInputObject");
            var profContainer = Utility.FindChild(container, "GuildProfTextObject");
            UIInput input1 = Utility.FindComponentAll<UIInput>(nameContainer);
            input1.value = guildParam.name;
            UIInput input2 = Utility.FindComponentAll<UIInput>(profContainer);
            input2.value = guildParam.introduction;

            var joinContainer = Utility.FindChild(container, "JoiningUpObject");
            NGUIBridge.ChangeLabel(joinContainer, "JoiningUpSetLabel", GetJoinTypeText((GuildJoinType)guildParam.joinType));
            var scoreContainer = Utility.FindChild(container, "HonorObject");
            NGUIBridge.ChangeLabel(scoreContainer, "HonorSetLabel", guildParam.honorPoint.ToString());
            var lvContainer = Utility.FindChild(container, "LvObject");
            NGUIBridge.ChangeLabel(lvContainer, "LvSetLabel", guildParam.lv.ToString());
            NGUIBridge.ChangeDisabled(scoreContainer, "Left_ArrowButton", guildParam.honorPoint != 0);
            NGUIBridge.ChangeDisabled(scoreContainer, "Right_ArrowButton", guildParam.honorPoint < SPECIFY_MAX_HONOR_POINT);
            NGUIBridge.ChangeDisabled(lvContainer, "Left_ArrowButton", guildParam.lv > 1);
            NGUIBridge.ChangeDisabled(lvContainer, "Right_ArrowButton", guildParam.lv < SPECIFY_MAX_LV);
        }

        /// <summary>
        /// Opens the Search tab with the result list, the not-found note and the member scroll view
        /// hidden, and the settings labels set from the search values.
        /// </summary>
        public void OpenSearch(GuildSearchParam searchParam)
        {
            var container = OpenPanel(PanelType.Search, true);

            CloseSearchGuildSubPanel();

            NGUIBridge.ChangeActive(container, "NotFoundContainer", false);
            NGUIBridge.ChangeActive(container, "+100_Scroll View_GuildMember", false);
            NGUIBridge.ChangeActive(container, "+100_Scroll Bar_GuildMember", false);
            SetupSearchGuildSubPanel(container, searchParam);
        }

        /// <summary>
        /// Draws the summon tab: the member being summoned on top, a footer with that member's
        /// equipment cost against the portal cap, and one row per other member. The sort label and
        /// the up/down arrows follow the current order.
        /// </summary>
        public List<GameObject> OpenSummonList(string guildName, uint symbolId, GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON summoningMember, List<GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON> otherMembers, SummonMemberSortType sortType, bool isSortDesc)
        {
            var container = OpenPanel(PanelType.SummonList, true);

            var time = Clock.instance.GetTime();
            var maxCost = GuildController.GetMaxEquipmentCost();
            var maxMana = TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.GetCapacity(TALDAREN.ResourceType.Mana);
            // The no-summon note shows whenever nobody is being summoned.
            NGUIBridge.ChangeActive(container, "NoGuildMenObject", summoningMember == null);

            var guildSummonObj = Utility.FindChild(container, "GuildMenSummonObject");
            if(guildSummonObj != null)
            {
                guildSummonObj.SetActive(summoningMember != null);
                if(summoningMember != null)
                {
                    BattleMenuUtility.ChangeFaceIcon(guildSummonObj, "ItemFaceSprite", "ItemHairSprite", (GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE)summoningMember.status.figure);
                    BattleMenuUtility.SetLeagueIcon(guildSummonObj, "GuildMenLeagueSprite", summoningMember.status.league_id);
                    BattleMenuUtility.SetEquipButtonSprite(guildSummonObj, "EquipSprite", (int)summoningMember.mst_weapon_id, null);
                    NGUIBridge.ChangeLabel(guildSummonObj, "GuildMenNameLabel", LocalizeManager.Get("Guild_013_001", summoningMember.status.name));
                    NGUIBridge.ChangeLabel(guildSummonObj, "ItemLvLabel", LocalizeManager.Get("Guild_013_002", summoningMember.status.lv));
                    NGUIBridge.ChangeLabel(guildSummonObj, "CostLabel", LocalizeManager.Get("Guild_013_004", summoningMember.equipment_cost));
                }
            }
            var footerContainer = Utility.FindChild(container, "LowObject");
            // With nobody being summoned the footer shows 0 against the cap.
            NGUIBridge.ChangeLabel(footerContainer, "CostLabel", LocalizeManager.Get("Guild_Summon_001_004", new System.Collections.ArrayList { summoningMember != null ? summoningMember.equipment_cost : 0, maxCost }));

            //スクロールビュー・グリッド取得
            UIScrollView scroll = Utility.FindComponentAll<UIScrollView>(container);
            UIGrid grid = Utility.FindComponentAll<UIGrid>(scroll.gameObject);
            // Old rows are destroyed before new ones are added, so a redraw never doubles the
            // list.
            NGUIBridge.DestroyGridChildren(grid);

            //生成したアイテム返却用
            var list = new List<GameObject>();

            //リストの生成
            if(otherMembers.Count > 0)
            {
                // The "no members" placeholder is added only when there are no other members and
                // nobody is being summoned.
                foreach(var member in otherMembers)
                {
                    list.Add(MakeSummonItem(member, grid, maxCost, maxMana, time));
                }
            }
            else if(summoningMember == null) //「加盟者がいません」
                NGUITools.AddChild(grid.gameObject, noSummonItemPrefab);

            //無限スクロール再起動
            scroll.ResetPositionPlus(grid, "ScrollContainer", () =>
            {
                scroll.ResetScrollBar(0f);
            });

            //ボタン状態
            switch(sortType)
            {
                case SummonMemberSortType.Default:
                    NGUIBridge.ChangeLabel(container, "EquipFilterLabel", LocalizeManager.Get("Guild_Summon_001_005")); //デフォルト
                    break;
                case SummonMemberSortType.EquipCost:
                    NGUIBridge.ChangeLabel(container, "EquipFilterLabel", LocalizeManager.Get("Guild_Summon_001_006")); //コスト順
                    break;
                case SummonMemberSortType.Level:
                    NGUIBridge.ChangeLabel(container, "EquipFilterLabel", LocalizeManager.Get("Guild_Summon_001_007")); //レベル順
                    break;
            }
            NGUIBridge.ChangeActive(container, "UpContainer", !isSortDesc);
            NGUIBridge.ChangeActive(container, "DownContainer", isSortDesc);

            return list;
        }

        /// <summary>
        /// Builds one summon row and shows the button that fits the member's state: index 0 Idle
        /// when summonable, 1 Gem during a summon cooldown, 2 Calling for a call or its cooldown, 3
        /// CostOver for missing cost or mana.
        /// </summary>
        private GameObject MakeSummonItem(GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON member, UIGrid grid, uint maxCost, long maxMana, long time)
        {
            // The remaining cooldown is measured against the clock now; when it is not positive
            // the gem cost shown is 0.
            var remainingCooltime = member.cooltime_end_at - Clock.instance.GetTime();
            var remainingGemCost = remainingCooltime > 0 ? GemCostCalculator.Get(GemCostCalculator.TableType.Time, remainingCooltime) : 0;
            var item = NGUITools.AddChild(grid.gameObject, summonItemPrefab);
            BattleMenuUtility.ChangeFaceIcon(item, "ItemFaceSprite", "ItemHairSprite", (GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE)member.status.figure);
            BattleMenuUtility.SetLeagueIcon(item, "GuildMenLeagueSprite", member.status.league_id);
            BattleMenuUtility.SetEquipButtonSprite(item, "EquipSprite", (int)member.mst_weapon_id, null);
            NGUIBridge.ChangeLabel(item, "GuildMenNameLabel", LocalizeManager.Get("Guild_Summon_001_001", member.status.name));
            NGUIBridge.ChangeLabel(item, "ItemLvLabel", LocalizeManager.Get("Guild_Summon_001_002", member.status.lv));
            NGUIBridge.ChangeLabel(item, "CostLabel", LocalizeManager.Get("Guild_Summon_001_003", member.equipment_cost));
            NGUIBridge.ChangeLabel(item, "GemCostLabel", LocalizeManager.Get("Guild_013_005", remainingGemCost));
            NGUIBridge.ChangeLabel(item, "GemSummonTimeLabel", LocalizeManager.Get("Guild_Summon_001_014", Clock.instance.ConvertShieldFormatText(remainingCooltime)));

            //表示ステータス
            var buttons = new string[] {
                "MenberSummonButton_Idle",
                "MenberSummonButton_Gem",
                "MenberSummonButton_Calling",
                "MenberSummonButton_CostOver",
            };
            // SUMMONING has no case here, so such a row keeps the prefab's own button state.
            var status = GetSummonMemberStatus(member, maxCost, maxMana, time);
            switch(status)
            {
                case SummonMemberStatus.SUMMONABLE: //"召喚可能" 緑
                    NGUIBridge.ChangeChildrenActive(item, buttons, 0);
                    break;
                case SummonMemberStatus.SUMMON_COOLTIME: //"冷却中"
                    NGUIBridge.ChangeChildrenActive(item, buttons, 1);
                    break;
                case SummonMemberStatus.CALLABLE: //"召喚依頼可能"
                    NGUIBridge.ChangeChildrenActive(item, buttons, 2);
                    NGUIBridge.ChangeLabel(item, "CallingGuildLabel", LocalizeManager.Get("Guild_Summon_001_012"));
                    break;
                case SummonMemberStatus.CALL_COOLTIME: //"冷却中"
                    NGUIBridge.ChangeChildrenActive(item, buttons, 2);
                    NGUIBridge.ChangeLabel(item, "CallingGuildLabel", LocalizeManager.Get("Guild_Summon_001_017")); //呼出済み
                    break;
                case SummonMemberStatus.LACK_OF_MANA: //"マナ不足" 赤
                    NGUIBridge.ChangeChildrenActive(item, buttons, 3);
                    NGUIBridge.ChangeLabel(item, "SearchGuildLabel", LocalizeManager.Get("Guild_Summon_001_018"));
                    break;
                case SummonMemberStatus.LACK_OF_COST: //"コスト不足" 赤
                    NGUIBridge.ChangeChildrenActive(item, buttons, 3);
                    NGUIBridge.ChangeLabel(item, "SearchGuildLabel", LocalizeManager.Get("Guild_Summon_001_013"));
                    break;
            }

            return item;
        }

        /// <summary>
        /// Draws the guilds the player has applied to, with a count label of "applied /
        /// guild_apply_max_count" and a note when the list is empty.
        /// </summary>
        public List<GameObject> OpenApplies(List<COMMON_GUILD_SUMMARY> guilds)
        {
            var container = OpenPanel(PanelType.Apply, true);

            NGUIBridge.ChangeActive(container, "NotJoinTextContainer", guilds.Count == 0);
            NGUIBridge.ChangeLabel(container, "GuildAppCountLabel", LocalizeManager.Get("Guild_007_002", new System.Collections.ArrayList { guilds.Count, Worker.WorkerMasterData.instance.constants.guild_apply_max_count }));

            //スクロールビュー・グリッド取得
            UIScrollView scroll = Utility.FindComponentAll<UIScrollView>(container);
            UIGrid grid = Utility.FindComponentAll<UIGrid>(scroll.gameObject);
            NGUIBridge.DestroyGridChildren(grid);

            //生成したアイテム返却用
            var list = new List<GameObject>();

            //リストの生成
            foreach(var guild in guilds)
            {
                list.Add(MakeApplyItem(guild, grid));
            }

            //無限スクロール再起動
            scroll.ResetPositionPlus(grid, "ScrollContainer", () =>
            {
                scroll.ResetScrollBar(0f);
            });

            return list;
        }

        /// <summary>
        /// Draws the applicants of the player's own guild as a sub panel; checkedAt decides which
        /// rows get the new mark.
        /// </summary>
        public List<GameObject> OpenMyGuildApplied(List<USER_STATUS_BY_LIST_WITH_CREATED_AT> users, long checkedAt)
        {
            var container = OpenPanel(PanelType.Applied, false);

            NGUIBridge.ChangeLabel(container, "GuildAppCountLabel", LocalizeManager.Get("Guild_007_002", new System.Collections.ArrayList { users.Count, Worker.WorkerMasterData.instance.constants.guild_apply_max_count }));

            //スクロールビュー・グリッド取得
            UIScrollView scroll = Utility.FindComponentAll<UIScrollView>(container);
            UIGrid grid = Utility.FindComponentAll<UIGrid>(scroll.gameObject);
            NGUIBridge.DestroyGridChildren(grid);

            //生成したアイテム返却用
            var list = new List<GameObject>();

            //リストの生成
            foreach(var user in users)
            {
                list.Add(MakeAppliedItem(user, grid, checkedAt));
            }

            //無限スクロール再起動
            scroll.ResetPositionPlus(grid, "ScrollContainer", () =>
            {
                scroll.ResetScrollBar(0f);
            });

            return list;
        }

        /// <summary>
        /// Shows one panel and hides the rest, records it as current and sets the chrome: a tab
        /// panel selects its tab and hides the back button, a sub panel shows the back button.
        /// </summary>
        private GameObject OpenPanel(PanelType panelType, bool parentPanel)
        {
            // Hiding everything first guarantees that only one panel is visible.
            CloseAll();
            GameObject panel = panelToContaienr[panelType];
            if(panel == null)
                return null;
            currentPanelType = panelType;
            panel.SetActive(true);
            // The tab is selected in whichever header is active, see GetCurrentHeader.
            if(parentPanel)
                GetCurrentHeader().SelectTab(panelType);
            if(backButton != null)
                backButton.SetActive(!parentPanel);
            return panel;
        }

        /// <summary>
        /// Fills the Search tab's result list; used for both recommendations and search results.
        /// </summary>
        public List<GameObject> ShowSearchedGuildList(List<COMMON_GUILD_SUMMARY> guilds)
        {
            var container = panelToContaienr[PanelType.Search];
            NGUIBridge.ChangeActive(container, "NotFoundContainer", guilds.Count == 0);

            //スクロールビュー・グリッド取得
            UIScrollView scroll = Utility.FindComponentAll<UIScrollView>(container, "+100_Scroll View_Search");
            UIGrid grid = Utility.FindComponentAll<UIGrid>(scroll.gameObject);
            NGUIBridge.DestroyGridChildren(grid);

            //生成したアイテム返却用
            var list = new List<GameObject>();

            //リストの生成
            foreach(var guild in guilds)
            {
                list.Add(MakeGuildItem(guild, grid));
            }

            //無限スクロール再起動
            scroll.ResetPositionPlus(grid, "ScrollContainer", () =>
            {
                scroll.ResetScrollBar(0f);
            });

            return list;
        }

        /// <summary>
        /// Empties the result list and hides the not-found note, used when there are no
        /// recommendations to show.
        /// </summary>
        public void ClearGuildList()
        {
            var container = panelToContaienr[PanelType.Search];
            NGUIBridge.ChangeActive(container, "NotFoundContainer", false);

            //スクロールビュー・グリッド取得
            UIScrollView scroll = Utility.FindComponentAll<UIScrollView>(container, "+100_Scroll View_Search");
            UIGrid grid = Utility.FindComponentAll<UIGrid>(scroll.gameObject);
            NGUIBridge.DestroyGridChildren(grid);
        }

        /// <summary>
        /// Opens the search settings sub panel and refreshes its labels from the search values.
        /// </summary>
        public void OpenSearchGuildSubPanel(GuildSearchParam searchParam)
        {
            var container = panelToContaienr[PanelType.Search];
            NGUIBridge.ChangeActive(container, "GuildSearchSubPanel", true);
            SetupSearchGuildSubPanel(container, searchParam);
        }

        public void CloseSearchGuildSubPanel()
        {
            var container = panelToContaienr[PanelType.Search];
            NGUIBridge.ChangeActive(container, "GuildSearchSubPanel", false);
        }

        /// <summary>
        /// Writes the search values into the settings labels and the arrow button states for
        /// members, honor and level.
        /// </summary>
        private void SetupSearchGuildSubPanel(GameObject panel, GuildSearchParam searchParam)
        {
            //JoiningUpObject
            NGUIBridge.ChangeLabel(panel, "JoiningUpSetLabel", GetJoinTypeText((GuildJoinType)searchParam.joinType));
            //MenberNumLowObject
            NGUIBridge.ChangeLabel(panel, "MenberNumLowSetLabel", searchParam.minMemberNum.ToString());
            //HonorObject
            NGUIBridge.ChangeLabel(panel, "HonorSetLabel", searchParam.honorPoint.ToString());
            //LvObject
            NGUIBridge.ChangeLabel(panel, "LvSetLabel", searchParam.lv.ToString());
            //LanguageObject
            NGUIBridge.ChangeLabel(panel, "LanguageSetLabel", GetLanguageCodeName(searchParam.language));
            //Left Right Button
            var menberNumLowObject = Utility.FindChild(panel, "MenberNumLowObject");
            NGUIBridge.ChangeDisabled(menberNumLowObject, "Left_ArrowButton", searchParam.minMemberNum > 1);
            NGUIBridge.ChangeDisabled(menberNumLowObject, "Right_ArrowButton", searchParam.minMemberNum < SPECIFY_MAX_MEMBER);
            var scoreContainer = Utility.FindChild(panel, "HonorObject");
            NGUIBridge.ChangeDisabled(scoreContainer, "Left_ArrowButton", searchParam.honorPoint != 0);
            NGUIBridge.ChangeDisabled(scoreContainer, "Right_ArrowButton", searchParam.honorPoint < SPECIFY_MAX_HONOR_POINT);
            var lvContainer = Utility.FindChild(panel, "LvObject");
            NGUIBridge.ChangeDisabled(lvContainer, "Left_ArrowButton", searchParam.lv > 1);
            NGUIBridge.ChangeDisabled(lvContainer, "Right_ArrowButton", searchParam.lv < SPECIFY_MAX_LV);
        }

        /// <summary>
        /// Draws a guild's page: name, introduction, symbol, member count, join rules, member rows
        /// and one bottom button. For the own guild the button is the settings menu; for another
        /// guild it depends on the player's state.
        /// </summary>
        private List<GameObject> ShowGuildInfo(COMMON_GUILD_INFO guildInfo, bool myGuild, bool isJoined, bool isApplied, int newApplyCount)
        {
            // The own guild opens as a tab panel, another guild as a sub panel with a back button.
            var container = OpenPanel(PanelType.Info, myGuild);

            BattleMenuUtility.SetGuildIcon(container, "GuildIconSprite", guildInfo.symbol_id);

            NGUIBridge.ChangeLabel(container, "GuildNameSetLabel", LocalizeManager.Get("Guild_003_001", guildInfo.name));
            NGUIBridge.ChangeLabel(container, "GuildProfSetLabel", guildInfo.introduction);

            // The badge shows the new application count and is hidden at 0; OpenGuildInfo always
            // passes 0.
            var myGuildAppBadge = Utility.FindChild(container, "MyGuildAppBadge");
            if(myGuildAppBadge != null)
            {
                myGuildAppBadge.SetActive(newApplyCount > 0);
                NGUIBridge.ChangeLabel(myGuildAppBadge, "NewLabel", newApplyCount.ToString());
            }

            var descContainer = Utility.FindChild(container, "R_Text_MyGuild");
            NGUIBridge.ChangeLabel(descContainer, "MemberSetLabel", GetGuildMemberNumText((uint)guildInfo.member_list.Length));
            NGUIBridge.ChangeLabel(descContainer, "JoinTypeSetLabel", GetJoinTypeText((GuildJoinType)guildInfo.join_type));
            NGUIBridge.ChangeLabel(descContainer, "JoinHonorPointSetLabel", LocalizeManager.Get("Guild_005_003", guildInfo.join_honor_point));
            NGUIBridge.ChangeLabel(descContainer, "JoinLvSetLabel", guildInfo.join_lv.ToString());

            NGUIBridge.ChangeActive(container, "AccentSpriteContainer", !myGuild);
            var bottomButtonObject = Utility.FindChild(descContainer, "GuildButtonObject");
            // All bottom buttons are hidden first; at most one is shown again below.
            NGUIBridge.ChangeChildrenActive(bottomButtonObject, false);
            if(myGuild != true)
            {
                if(isJoined != true)
                {
                    NGUIBridge.ChangeActive(container, "AccentSpriteContainer", false);
                    // For a player without a guild the checks run in order and the first match
                    // decides: pending application, no finished portal, join type 3, level too
                    // low, honor too low, full guild with join type 1, full applicant list with
                    // join type 2, then join or apply. Example: join type 1 with player level 10
                    // and join_lv 15 shows the level button.
                    var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
                    if(isApplied)
                        NGUIBridge.ChangeActive(bottomButtonObject, "NotApp_Button_3", true);
                    else if(IsExistGuildPortal() != true)
                    {
                        NGUIBridge.ChangeActive(container, "AccentSpriteContainer", true);
                    }
                    else if(guildInfo.join_type == 3)
                    {
                        NGUIBridge.ChangeActive(container, "AccentSpriteContainer", true);
                    }
                    else if(playerData.level < guildInfo.join_lv)
                        NGUIBridge.ChangeActive(bottomButtonObject, "NotPlayerLv_Button_5", true);
                    else if(playerData.honor_point < guildInfo.join_honor_point)
                        NGUIBridge.ChangeActive(bottomButtonObject, "NotHonorPt_Button_4", true);
                    else if(guildInfo.member_list.Length >= SPECIFY_MAX_MEMBER && guildInfo.join_type == 1)
                    {
                        // The full-guild check applies only to join type 1.
                        NGUIBridge.ChangeActive(bottomButtonObject, "NotMoreMenber_Button_6", true);
                        NGUIBridge.ChangeLabel(bottomButtonObject, "NotMoreMenber_Label", LocalizeManager.Get("Guild_004_006")); //満員
                    }
                    else if(guildInfo.wait_concede_count >= Worker.WorkerMasterData.instance.constants.guild_apply_max_count && guildInfo.join_type == 2)
                    {
                        // A guild with join type 2 whose waiting count has reached
                        // guild_apply_max_count shows the no-more-applications button.
                        NGUIBridge.ChangeActive(bottomButtonObject, "NoMoreApp_Button_10", true);
                    }
                    else if(guildInfo.join_type == 1)
                    {
                        // The same button serves join types 1 and 2; ClickButton reads
                        // currentGuild.join_type to decide between WaitJoin and WaitApply.
                        NGUIBridge.ChangeActive(bottomButtonObject, "JoiningUpApp_Button_2", true);
                        NGUIBridge.ChangeLabel(bottomButtonObject, "JoiningUpApp_Label", LocalizeManager.Get("Guild_004_008")); //即時加盟する
                    }
                    else if(guildInfo.join_type == 2)
                    {
                        NGUIBridge.ChangeActive(bottomButtonObject, "JoiningUpApp_Button_2", true);
                        NGUIBridge.ChangeLabel(bottomButtonObject, "JoiningUpApp_Label", LocalizeManager.Get("Guild_004_002")); //加盟申請する
                    }
                    else
                        NGUIBridge.ChangeActive(container, "AccentSpriteContainer", true);
                }
            }
            else
                NGUIBridge.ChangeActive(bottomButtonObject, "ConfigurationMenuButton_1", true);

            var list = new List<GameObject>();
            var memberList = new List<GUILD_MEMBER_STATUS>(guildInfo.member_list);

            NGUIBridge.ChangeLabel(descContainer, "AvgLvSetLabel", guildInfo.sum_honor_point.ToString());

            //スクロールビュー・グリッド取得
            UIScrollView scroll = Utility.FindComponentAll<UIScrollView>(container, "+100_Scroll View_GuildMember");
            UIGrid grid = Utility.FindComponentAll<UIGrid>(scroll.gameObject);
            NGUIBridge.DestroyGridChildren(grid);

            //リストの生成
            for(int i = 0; i < memberList.Count; i++)
            {
                // Rows follow member_list order, so the caller's index i matches member_list[i].
                var info = memberList[i];
                var item = MakeMemberItem(info, grid);
                list.Add(item);
            }

            //無限スクロール再起動
            scroll.ResetPositionPlus(grid, "ScrollContainer", () =>
            {
                scroll.ResetScrollBar(0f);
            });

            return list;
        }

        /// <summary>
        /// The unjoined header counts as current only while it is active; the joined header is used
        /// otherwise, including under the Info title.
        /// </summary>
        private PageHeader GetCurrentHeader()
        {
            return headerForUnjoined.container.activeSelf ? headerForUnjoined : headerForJoined;
        }

        /// <summary>
        /// Maps the selected tab button back to its panel and falls back to Info when no tab is
        /// selected or the button is not in the map.
        /// </summary>
        public PanelType GetSelectedPanel()
        {
            var header = GetCurrentHeader();
            var tab = header.topTab.GetSelected();
            if(tab != null)
            {
                foreach(var kv in header.panelToButton)
                {
                    if(kv.Value == tab)
                        return kv.Key;
                }
            }
            return PanelType.Info;
        }

        /// <summary>
        /// Builds one guild row for search, recommendation or applied lists; the honor value shown
        /// is the leader's.
        /// </summary>
        private GameObject MakeGuildItem(COMMON_GUILD_SUMMARY guild, UIGrid grid)
        {
            var item = NGUITools.AddChild(grid.gameObject, guildItemPrefab);
            BattleMenuUtility.SetGuildIcon(item, "GuildIconSprite", guild.symbol_id);
            NGUIBridge.ChangeLabel(item, "GuildNameLabel", LocalizeManager.Get("Guild_003_001", guild.name));
            NGUIBridge.ChangeLabel(item, "GuildProfLabel", guild.introduction);
            NGUIBridge.ChangeLabel(item, "GuildPolicyLabel", GetJoinTypeText((GuildJoinType)guild.join_type));
            NGUIBridge.ChangeLabel(item, "GuildNumLabel", GetGuildMemberNumText(guild.member_num));
            NGUIBridge.ChangeLabel(item, "ItemHonorLabel", LocalizeManager.Get("Guild_005_003", guild.leader_honor_point));
            return item;
        }

        /// <summary>
        /// Builds one member row with role, honor, level and time since last login.
        /// </summary>
        private GameObject MakeMemberItem(GUILD_MEMBER_STATUS member, UIGrid grid)
        {
            var item = NGUITools.AddChild(grid.gameObject, memberItemPrefab);
            BattleMenuUtility.SetLeagueIcon(item, "LeagueSprite", member.status.league_id);
            NGUIBridge.ChangeLabel(item, "NameLabel", LocalizeManager.Get("Guild_005_001", member.status.name));
            NGUIBridge.ChangeLabel(item, "LeaderLabel", GetMemberTypeText((GuildMemberType)member.member_type));
            NGUIBridge.ChangeLabel(item, "ItemHonorLabel", LocalizeManager.Get("Guild_005_003", member.status.honor_point));
            NGUIBridge.ChangeLabel(item, "LvLabel", LocalizeManager.Get("Guild_005_002", member.status.lv));
            NGUIBridge.ChangeLabel(item, "TimeStampLabel", LocalizeManager.Get("Guild_005_004", Clock.instance.ConvertPastTimeFormatText(member.status.login_at)));
            return item;
        }

        /// <summary>
        /// Applied-list rows look the same as search rows.
        /// </summary>
        private GameObject MakeApplyItem(COMMON_GUILD_SUMMARY guild, UIGrid grid)
        {
            return MakeGuildItem(guild, grid);
        }

        /// <summary>
        /// Builds one applicant row. The time label is the time left until seven days after the
        /// application, and the new mark shows for applications made after checkedAt.
        /// </summary>
        private GameObject MakeAppliedItem(USER_STATUS_BY_LIST_WITH_CREATED_AT user, UIGrid grid, long checkedAt)
        {
            var item = NGUITools.AddChild(grid.gameObject, appliedItemPrefab);
            BattleMenuUtility.ChangeFaceIcon(item, "ItemFaceSprite", "ItemHairSprite", (GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE)user.status.figure);
            BattleMenuUtility.SetLeagueIcon(item, "GuildMenAppLeagueSprite", user.status.league_id);
            NGUIBridge.ChangeLabel(item, "GuildMenAppNameLabel", LocalizeManager.Get("Guild_005_001", user.status.name));
            NGUIBridge.ChangeLabel(item, "ItemHonorLabel", LocalizeManager.Get("Guild_005_003", user.status.honor_point));
            NGUIBridge.ChangeLabel(item, "ItemLvLabel", LocalizeManager.Get("Guild_005_002", user.status.lv));
            // 7*24*60*60 is 604800 seconds. Example: an application made two days ago leaves 5
            // days to show.
            NGUIBridge.ChangeLabel(item, "TimeStampLabel", LocalizeManager.Get("Guild_007_004", Clock.instance.ConvertShieldFormatText(user.created_at + 7*24*60*60 - Clock.instance.GetTime())));
            NGUIBridge.ChangeActive(item, "[NewMarkLabel]", user.created_at > checkedAt);
            return item;
        }

        /// <summary>
        /// Maps a join type to its localize key; a type with no case looks up an empty key.
        /// </summary>
        private string GetJoinTypeText(GuildJoinType type)
        {
            string key = string.Empty;
            switch(type)
            {
                case GuildJoinType.All:
                    key = "Enlistment_conditions_001";
                    break;
                case GuildJoinType.Anyone:
                    key = "Enlistment_conditions_002";
                    break;
                case GuildJoinType.NeedConfirm:
                    key = "Enlistment_conditions_003";
                    break;
                case GuildJoinType.Blocked:
                    key = "Enlistment_conditions_004";
                    break;
            }
            return LocalizeManager.Get(key);
        }

        private string GetMemberTypeText(GuildMemberType type)
        {
            string key = string.Empty;
            switch(type)
            {
                case GuildMemberType.Leader:
                    key = "Position_Name_001";
                    break;
                case GuildMemberType.SubLeader:
                    key = "Position_Name_002";
                    break;
                case GuildMemberType.Member:
                    key = "Position_Name_003";
                    break;
            }
            return LocalizeManager.Get(key);
        }

        /// <summary>
        /// Member count text with the count and SPECIFY_MAX_MEMBER.
        /// </summary>
        private string GetGuildMemberNumText(uint num)
        {
            return LocalizeManager.Get("Guild_003_007", new ArrayList() { num, SPECIFY_MAX_MEMBER });
        }

        private string GetLanguageCodeName(LanguageMaster lang)
        {
            return LocalizeManager.Get(lang.option_text_key);
        }
    }

    /// <summary>
    /// Sets up one text input: reuses or adds the IME helper on the input's object, sets its
    /// character limit, clears the placeholder and routes submitted text to submitAction.
    /// </summary>
    private void InitUIInput(UIInput compInput, int characterLimit, System.Action<string> submitAction)
    {
        var inputController = compInput.gameObject.GetComponent<TaldarenUIInputImeHelper>() ?? compInput.gameObject.AddComponent<TaldarenUIInputImeHelper>();
        inputController.Setup(compInput, characterLimit);
        compInput.defaultText = string.Empty;
        inputController.submitAction = submitAction;
    }

    /// <summary>
    /// Rounds the value down to a multiple of step, then clamps it to [min, max]. Example with step
    /// 5: level 1 + 5 = 6 becomes 5; 5 - 5 = 0 clamps to 1; 1 - 5 = -4 gives -4 % 5 = -4, so 0,
    /// clamped to 1. Honor 2000 + 100 = 2100 clamps to 2000.
    /// </summary>
    private static uint StepClamp(long value, uint step, uint min, uint max)
    {
        return (uint)Mathf.Clamp((int)(value - (value % step)), (int)min, (int)max);
    }

    /// <summary>
    /// Adds add to value and wraps the result into [0, size). Example: index 0, size 4, add -1
    /// gives -1, then 3. size must be positive or the loops never end.
    /// </summary>
    private static int RepeatIncrement(int value, int size, int add)
    {
        value += add;
        while(value < 0) value += size;
        while(value >= size) value -= size;
        return value;
    }

    /// <summary>
    /// Moves to the neighbouring entry of the list, wrapping at both ends. Example with {1, 2, 3}:
    /// 3 plus 1 becomes 1. A value not in the list becomes the first entry.
    /// </summary>
    private static uint RepeatIncrement(uint value, List<uint> list, int add)
    {
        int index = list.FindIndex(i => i == value);
        if(index >= 0)
            return list[RepeatIncrement(index, list.Count, add)];
        else
            return list[0];
    }

    /// <summary>
    /// Stores the current clock time as a string; GetTimeFromPlayerPrefs parses it back.
    /// </summary>
    private static void SaveTimeToPlayerPrefs()
    {
        PlayerPrefs.SetString(PLAYER_PREFS_KEY_GUILD_LAST_CHECK_TIME_APPLY, Clock.instance.GetTime().ToString());
    }

    /// <summary>
    /// A missing or unparsable value gives 0, which makes every application count as new.
    /// </summary>
    private static long GetTimeFromPlayerPrefs()
    {
        string text = PlayerPrefs.GetString(PLAYER_PREFS_KEY_GUILD_LAST_CHECK_TIME_APPLY, string.Empty);
        long time = 0;
        return long.TryParse(text, out time) ? time : 0;
    }
    
    /// <summary>
    /// Counts applications newer than the stored check time, for leaders and sub-leaders only.
    /// Example: check time 1000 and applications at 900, 1100 and 1200 give 2.
    /// </summary>
    public static int GetNewAppliesCount(BrisanixLogicPlayerData playerData)
    {
        if (playerData.guildMemberType != GuildMemberType.Leader && playerData.guildMemberType != GuildMemberType.SubLeader)
            return 0;

        // Applications made exactly at the check time do not count as new.
        var checkTime = GetTimeFromPlayerPrefs();
        if(playerData.guild_wait_concede_list != null)
            return playerData.guild_wait_concede_list.FindAll(u => u.created_at > checkTime).Count;
        else
            return 0;
    }

    /// <summary>
    /// Same count as the static overload, adjusted by the gap between the guild's waiting count and
    /// the list size held in the player data.
    /// </summary>
    private int GetNewAppliesCount()
    {
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        if(playerData.guildMemberType != GuildMemberType.Leader && playerData.guildMemberType != GuildMemberType.SubLeader)
            return 0;

        var count = GetNewAppliesCount(playerData);
        // Example: the player data list has 3 entries, 1 of them new, and the guild reports 5
        // waiting; the count becomes 1 + (5 - 3) = 3.
        if(myGuildCache != null && playerData.guild_wait_concede_list != null && myGuildCache.guild.wait_concede_count != playerData.guild_wait_concede_list.Count)
            //loginで受けたリストの数より表示中申請リスト取得受けたリストの数が多い場合に補完の数を上乗せしバッジ表記補正
            count += (int)myGuildCache.guild.wait_concede_count - playerData.guild_wait_concede_list.Count;

        return count;
    }

    // バッジがきちんと再表示されるように
    private void RefreshBadge()
    {
        // The check time is stored only if the applicant list was shown during this open, so the
        // new marks clear only after the player has seen them.
        if(hasSeenMyGuildAppliedList)
            SaveTimeToPlayerPrefs();
            
        // The room scene's guild badge is refreshed only when that controller exists.
        if(SingletonMonoBehaviour<EditRoom_SceneUIController>.isInstanciated)
        {
            var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
            SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefreshGuildBadge(playerData);
        }
    }

    /// <summary>
    /// Clears everything that marks the player as a guild member: the guild fields of the player
    /// data, the waiting list, the own-guild and applicant caches, and the guild boss at the
    /// portal.
    /// </summary>
    private void ResetMyGuild()
    {
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        playerData.guildId = string.Empty;
        playerData.guildName = string.Empty;
        playerData.guildSymbolId = 0;
        playerData.guildMemberType = GuildMemberType.None;
        playerData.guild_wait_concede_list = null;
        myGuildCache = null;
        myGuildAppliedListCache = null;
        var guildPortal = FindGuildPortal();
        if(guildPortal != null)
            guildPortal.RemoveGuildBoss();
    }

    /// <summary>
    /// A plain open has no guild id, so it shows the own guild or the recommendations.
    /// </summary>
    public override void Open()
    {
        OpenInfo(null);
    }

    /// <summary>
    /// Entry point for every open. The id is stored before WaitOpen reads it; the parameter objects
    /// and the seen flag are reset, the view is initialised, and the text inputs are wired to the
    /// parameter fields with their character limits.
    /// </summary>
    public void OpenInfo(string guildId)
    {
        showGuildId = guildId;

        base.Open();
        // Search starts at 0 honor and level 1, the same minimums the arrows clamp to.
        createGuildParam.Init();
        editGuildParam.Init();
        searchGuildParam.Init(0, 1);

        hasSeenMyGuildAppliedList = false;

        view.Init(this);
        // WaitOpen is started after view.Init because it draws panels right away.
        StartCoroutine(WaitOpen());

        //--- 汎用文字列入力セットアップ ---
        var guildNameInput = Utility.FindChild(pageContainer, "GuildNameInputObject");
        var guildNameInputComp = Utility.FindComponentAll<UIInput>(guildNameInput);
        // Each input writes straight into its parameter field on submit: name 10 characters,
        // introduction 40, search name 10, edit introduction 40, message 100.
        InitUIInput(guildNameInputComp, 10, text => createGuildParam.name = text);
        guildNameInputComp.value = string.Empty;

        var guildProfInput = Utility.FindChild(pageContainer, "GuildProfTextObject");
        var guildProfInputComp = Utility.FindComponentAll<UIInput>(guildProfInput);
        InitUIInput(guildProfInputComp, 40, text => createGuildParam.introduction = text);
        guildProfInputComp.value = string.Empty;

        var guildSearchHeader = Utility.FindChild(pageContainer, "GuildSearchHeaderContainer");
        var guildSearchHeaderComp = Utility.FindComponentAll<UIInput>(guildSearchHeader);
        InitUIInput(guildSearchHeaderComp, 10, text => searchGuildParam.name = text);
        guildSearchHeaderComp.value = string.Empty;

        var guildSearchContainer = Utility.FindChild(pageContainer, "GuildInfoChangeObject");
        var guildSearchInput = Utility.FindComponentAll<UIInput>(guildSearchContainer);
        InitUIInput(guildSearchInput, 40, text => editGuildParam.introduction = text);
        guildSearchInput.value = string.Empty;

        var guildMassageContainer = Utility.FindChild(pageContainer, "GuildMassageContainer");
        messageInput = Utility.FindComponentAll<UIInput>(guildMassageContainer);
        // messageInput is kept in a field so WaitSendMessage can clear it after a send.
        InitUIInput(messageInput, 100, text => guildMessage = text);
        messageInput.value = string.Empty;
    }

    protected override void CloseCommon()
    {
        // The badge and check time are updated before the base close runs.
        RefreshBadge();
        base.CloseCommon();
    }

    public override void OnBackPage()
    {
        // The profile page sets this flag after a summon changed the list; it is cleared here and
        // the summon list is fetched again.
        if(GuildProfileController.instance.needToRefreshList)
        {
            GuildProfileController.instance.needToRefreshList = false;
            summonMemberListCache = null;
            StartCoroutine(WaitSummonList());
        }

        base.OnBackPage();
    }

    /// <summary>
    /// Returning from a child page refreshes the badge as closing does.
    /// </summary>
    public override void OnExitFromChildPage()
    {
        RefreshBadge();
        base.OnExitFromChildPage();
    }

    /// <summary>
    /// Back behaviour per panel, ignored while input is blocked: tab panels use the base undo, sub
    /// panels of the own guild return to it, and a guild info page returns to the view the player
    /// came from.
    /// </summary>
    public override void Undo()
    {
        if(BrisanixGameSystemManager.instance.IsAllInputEnabled())
        {
            switch(view.currentPanelType)
            {
                case PanelType.Create:
                case PanelType.Search:
                case PanelType.Apply:
                case PanelType.SummonList:
                    base.Undo();
                    break;
                case PanelType.Info:
                    // On another guild's page, back reopens the Search tab or reloads the applied
                    // list, depending on which tab is selected.
                    if(!string.IsNullOrEmpty(showGuildId))
                    {
                        //「ギルドページ単体表示中」
                        Back();
                    }
                    else if(IsMyGuild(currentGuild.id))
                    {
                        //「自分のギルドページ」
                        base.Undo();
                    }
                    else if(view.GetSelectedPanel() == PanelType.Search)
                    {
                        //「ギルド検索」
                        view.OpenSearch(searchGuildParam);
                    }
                    else if(view.GetSelectedPanel() == PanelType.Apply)
                    {
                        //ギルド申請一覧タブ
                        StartCoroutine(WaitApplyList());
                    }
                    break;
                // Edit, Message and Applied all return to the own guild, drawn from the cache when
                // no refresh is pending.
                case PanelType.Edit:
                case PanelType.Message:
                case PanelType.Applied:
                    StartCoroutine(WaitMyGuild());
                    break;
            }
        }
    }

    /// <summary>
    /// Routes every button on the page by its object name, so buttons in different panels with the
    /// same name share one case.
    /// </summary>
    public override void ClickButton(UIButton uiButton)
    {
        switch(uiButton.name)
        {
            case "GuildCloseButton":
                Close();
                break;
            case "BackButton":
                Undo();
                break;
            case "MyGuildButton":
                StartCoroutine(WaitMyGuild());
                break;
            case "GuildMakeButton":
                // Creating needs a finished guild portal; without one an error dialog is shown and
                // the create panel stays closed.
                if(!IsExistGuildPortal())
                {
                    var dialog = new BrisanixConfirmDialogS(
                        LocalizeManager.Get("Guild_Error_Dialog_016_001"), 
                        LocalizeManager.Get("Guild_Error_Dialog_017_001"), null);
                    DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, buttonName => {
                        //OKボタン押下
                    }));
                    return;
                }
                view.OpenCreate(createGuildParam);
                break;
            case "GuildSearchButton":
                StartCoroutine(WaitRecommended());
                break;
            case "GuildMemberButton":
                // The summon list cannot open while the portal's builder is working; this reads
                // the portal without a null check, so the tab is expected to appear only when a
                // portal exists.
                var guildPortal = FindGuildPortal();
                if(guildPortal.isBuilderWorking)
                {
                    //建造中は召喚を開けない
                    string message1 = LocalizeManager.Get("Guild_Error_Dialog_015_001"); // タイトル
                    string message2 = LocalizeManager.Get("Guild_Error_Dialog_015_002"); // 本文
                    var dialog = new BrisanixConfirmDialogS(message1, message2, null);
                    DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, buttonName => {
                        //OKボタン押下
                    }));
                    return;
                }
                // The cache is cleared so that each visit to the tab fetches the list again.
                summonMemberListCache = null;
                StartCoroutine(WaitSummonList());
                break;
            case "GuildAppListButton":
                if(!IsExistGuildPortal())
                {
                    var dialog = new BrisanixConfirmDialogS(
                        LocalizeManager.Get("Guild_Error_Dialog_016_001"), 
                        LocalizeManager.Get("Guild_Error_Dialog_017_001"), null);
                    DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, buttonName => {
                        //OKボタン押下
                    }));
                    return;
                }
                StartCoroutine(WaitApplyList());
                break;
            case "ConfigurationMenuButton_1":
                OpenGuildConfigurationDialog();
                break;
            case "GuildInfoChangeButton":
                StartCoroutine(WaitEdit());
                break;
            case "Guild_MassageButton":
                StartCoroutine(WaitSendMessage());
                break;
            case "JoiningUpApp_Button_2":
                // Join type 1 joins at once and join type 2 sends an application; any other type
                // does nothing.
                if(currentGuild.join_type == 1) //即時加盟
                {
                    //処理が共通なためボタン名で切り替え
                    StartCoroutine(WaitJoin(currentGuild));
                }
                else if(currentGuild.join_type == 2) //加盟申請
                {
                    //処理が共通なためボタン名で切り替え
                    StartCoroutine(WaitApply(currentGuild));
                }
                break;
            case "SearchGuildButton":
                StartCoroutine(WaitSearch());
                break;
            case "SearchGuildSubButton":
                view.OpenSearchGuildSubPanel(searchGuildParam);
                break;
            case "GuildSearchSubCloseButton":
                view.CloseSearchGuildSubPanel();
                break;
            case "GuildSymbolChangeButton":
                OpenGuildSymbolChoiceDialog();
                break;
            case "Guild_MakeButton":
                StartCoroutine(WaitCreate());
                break;
            case "GuildAppReloadButton":
                // Reload buttons clear their cache so the list is always requested again.
                applyListCache = null;
                StartCoroutine(WaitApplyList());
                break;
            case "MyGuildAppReloadButton":
                myGuildAppliedListCache = null;
                StartCoroutine(WaitApplyWaitConcedeList());
                break;
            case "NotApp_Button_3":
                StartCoroutine(WaitApplyCancel(currentGuild));
                break;
            case "MenberSummonButton_Calling":
                // Opens the detail of the member being summoned, if there is one.
                if(summoningMemberCache != null)
                    StartCoroutine(WaitSummonDetail(summoningMemberCache));
                break;
            case "EquipFilterButton":
                // Cycles the sort key, Default → EquipCost → Level → Default, and re-sorts right
                // away.
                if(currentSortType == SummonMemberSortType.Default)
                    currentSortType = SummonMemberSortType.EquipCost;
                else if(currentSortType == SummonMemberSortType.EquipCost)
                    currentSortType = SummonMemberSortType.Level;
                else if(currentSortType == SummonMemberSortType.Level)
                    currentSortType = SummonMemberSortType.Default;
                SortSummonList(currentSortType, isSortDesc);
                break;
            case "UpDownButton":
                // Flips the direction and re-sorts with the same key.
                isSortDesc = !isSortDesc;
                SortSummonList(currentSortType, isSortDesc);
                break;
            case "Left_ArrowButton":
            case "Right_ArrowButton":
                // The right arrow adds one step and the left arrow subtracts one; the panel is
                // found through the button's ancestors and the field through its parent's name.
                int mul = uiButton.name == "Right_ArrowButton" ? 1 : -1;

                if(IsInPanel(uiButton.transform, PanelType.Create))
                {
                    if(uiButton.transform.parent.name == "JoiningUpObject")
                    {
                        // Join type cycles among 1, 2 and 3 for create and edit.
                        createGuildParam.joinType = RepeatIncrement(createGuildParam.joinType, new List<uint> { 1, 2, 3 }, 1 * mul);
                    }
                    else if(uiButton.transform.parent.name == "HonorObject")
                    {
                        // Honor moves by 100 within 0..2000; see StepClamp for the rounding.
                        createGuildParam.honorPoint = StepClamp((long)createGuildParam.honorPoint + SPECIFY_STEP_HONOR_POINT * mul, SPECIFY_STEP_HONOR_POINT, 0, SPECIFY_MAX_HONOR_POINT);
                    }
                    else if(uiButton.transform.parent.name == "LvObject")
                    {
                        // Level moves by 5 from the rounded value within 1..SPECIFY_MAX_LV.
                        createGuildParam.lv = StepClamp((long)createGuildParam.lv + SPECIFY_STEP_LV * mul, SPECIFY_STEP_LV, 1, SPECIFY_MAX_LV);
                    }
                    // The panel is redrawn so labels and arrow states show the new value.
                    view.OpenCreate(createGuildParam);
                }
                else if(IsInPanel(uiButton.transform, PanelType.Edit))
                {
                    if(uiButton.transform.parent.name == "JoiningUpObject")
                    {
                        editGuildParam.joinType = RepeatIncrement(editGuildParam.joinType, new List<uint> { 1, 2, 3 }, 1 * mul);
                    }
                    else if(uiButton.transform.parent.name == "HonorObject")
                    {
                        editGuildParam.honorPoint = StepClamp((long)editGuildParam.honorPoint + SPECIFY_STEP_HONOR_POINT * mul, SPECIFY_STEP_HONOR_POINT, 0, SPECIFY_MAX_HONOR_POINT);
                    }
                    else if(uiButton.transform.parent.name == "LvObject")
                    {
                        editGuildParam.lv = StepClamp((long)editGuildParam.lv + SPECIFY_STEP_LV * mul, SPECIFY_STEP_LV, 1, SPECIFY_MAX_LV);
                    }
                    view.OpenEdit(editGuildParam);
                }
                else if(IsInPanel(uiButton.transform, PanelType.Search))
                {
                    if(uiButton.transform.parent.name == "JoiningUpObject")
                    {
                        // Search join type cycles among 0, 1 and 2.
                        searchGuildParam.joinType = RepeatIncrement(searchGuildParam.joinType, new List<uint> { 0, 1, 2 }, 1 * mul);
                    }
                    else if(uiButton.transform.parent.name == "HonorObject")
                        searchGuildParam.honorPoint = StepClamp((long)searchGuildParam.honorPoint + SPECIFY_STEP_HONOR_POINT * mul, SPECIFY_STEP_HONOR_POINT, 0, SPECIFY_MAX_HONOR_POINT);
                    else if(uiButton.transform.parent.name == "LvObject")
                        searchGuildParam.lv = StepClamp((long)searchGuildParam.lv + SPECIFY_STEP_LV * mul, SPECIFY_STEP_LV, 1, SPECIFY_MAX_LV);
                    else if(uiButton.transform.parent.name == "MenberNumLowObject")
                        searchGuildParam.minMemberNum = StepClamp((long)searchGuildParam.minMemberNum + SPECIFY_STEP_MEMBER * mul, SPECIFY_STEP_MEMBER, 1, SPECIFY_MAX_MEMBER);
                    else if(uiButton.transform.parent.name == "LanguageObject")
                        searchGuildParam.languageIndex = RepeatIncrement(searchGuildParam.languageIndex, searchGuildParam.sortedlanguageList.Count, 1 * mul);
                    // Only the settings sub panel is redrawn; the result list stays as it was
                    // until the next search.
                    view.OpenSearchGuildSubPanel(searchGuildParam);
                }
                break;
        }
    }

}
