/*
 * Maps each game-server operation to a fixed route path, then hands the typed request, that path
 * and the callback to OpenSendPacket, which it inherits from
 * GameServerConnectionServiceProcessBase and which does the actual exchange. Nearly every public
 * method is a single forwarding call. The Request type goes out on the route written in the
 * method, and the callback's type parameter fixes which Response type comes back. The class
 * declares no fields and keeps no state of its own, so nothing here requires calls in any order;
 * any sequencing belongs to callers or the server. Five call sites pass
 * RequestErrorHandlerOptions.DontUseRetryDialog, and every other call uses OpenSendPacket's
 * three-argument form.
 */
using System;
using GameServer;
using GameServer.Protocol;

/// <summary>
/// Passes itself as the type argument of its generic base, which lets the base refer to this
/// concrete service type. The public methods below supply the members of
/// IGameServerConnectionService, so adding a route usually means adding it to the interface as
/// well.
/// </summary>
public class GameServerConnectionService : GameServerConnectionServiceProcessBase<GameServerConnectionService>, IGameServerConnectionService
{	
    /// <summary>
    /// Does no setup of its own, because all construction happens in the base's parameterless
    /// constructor. Any per-instance setup has to go there or into a body added here.
    /// </summary>
    public GameServerConnectionService()
        : base()
    {
    }

    private int protocolVersion
    {
        get { return ApplicationVersion.ToInt(BuildInfomation.bundleVersion); }
    }

    /// <summary>
    /// The route's last segment is create, so the method name does not spell the route. Every route
    /// in this class is a literal that must match the server exactly, slashes and underscores
    /// included, because nothing here builds or checks it.
    /// </summary>
    public void UsersCreater(UsersCreater.Request req, AsyncCallback<UsersCreater.Response> callback)
    {   
        OpenSendPacket(req, "/users/create", callback);
    }

    /// <summary>
    /// The path is relative and starts with a slash, like every route here. How it becomes a full
    /// request address is left to OpenSendPacket, so changing hosts never touches this file.
    /// </summary>
    public void UsersLogin(UsersLogin.Request req, AsyncCallback<UsersLogin.Response> callback)
    {
        OpenSendPacket(req, "/users/login", callback);
    }

    /// <summary>
    /// Goes through the same default path as ordinary gameplay calls. Nothing in this class treats
    /// the cheats routes differently, so any gating of them has to happen in the caller or on the
    /// server.
    /// </summary>
    public void CheatsUseTraps(CheatsUseTraps.Request req, AsyncCallback<CheatsUseTraps.Response> callback)
    {
        OpenSendPacket(req, "/cheats/use_traps", callback);
    }

    /// <summary>
    /// The Request and Response are both nested in the AppVersion protocol type. Pairing them in
    /// the signature means the callback can only receive the response type that belongs to this
    /// route.
    /// </summary>
    public void AppVersion(AppVersion.Request req, AsyncCallback<AppVersion.Response> callback)
    {
        OpenSendPacket(req, "/app_versions/info", callback);
    }

    /// <summary>
    /// Also nests its Request and Response in one protocol type of the same name. That keeps the
    /// route string as the only thing tying this call to the server, so a renamed route changes
    /// only this line.
    /// </summary>
    public void MasterVersion(MasterVersion.Request req, AsyncCallback<MasterVersion.Response> callback)
    {
        OpenSendPacket(req, "/master/version", callback);
    }

    public void PlayersStatus(PlayersStatus.Request req, AsyncCallback<PlayersStatus.Response> callback)
    {
        OpenSendPacket(req, "/players/status", callback);
    }

    public void UserUnitsList(UserUnitsList.Request req, AsyncCallback<UserUnitsList.Response> callback)
    {
        OpenSendPacket(req, "/user_units/list", callback);
    }

    /// <summary>
    /// The parameter types are written with their full namespace, unlike the neighbouring methods.
    /// This binds them to GameServer.Protocol.ServerTime whatever other ServerTime is in scope.
    /// </summary>
    public void ServerTime(GameServer.Protocol.ServerTime.Request req, AsyncCallback<GameServer.Protocol.ServerTime.Response> callback)
    {
        OpenSendPacket(req, "/servertime", callback);
    }

    /// <summary>
    /// The method, its parameter type and its route all use the bare name Command. In a parameter
    /// list the name still resolves to the type rather than to this method, because type lookup
    /// ignores methods.
    /// </summary>
    public void Command(Command.Request req, AsyncCallback<Command.Response> callback)
    {
        OpenSendPacket(req, "/command", callback);
    }

    /// <summary>
    /// Sent with default options, like the other user_units route above. The Request object alone
    /// decides which unit is meant, since this class adds nothing to it.
    /// </summary>
    public void UserUnitsNotifyCompletion(UserUnitsNotifyCompletion.Request req, AsyncCallback<UserUnitsNotifyCompletion.Response> callback)
    {
        OpenSendPacket(req, "/user_units/notify_completion", callback);
    }

    public void UserResourcesExchangeGem(UserResourcesExchangeGem.Request req, AsyncCallback<UserResourcesExchangeGem.Response> callback)
    {
        OpenSendPacket(req, "/user_resources/exchange_gem", callback);
    }

    /// <summary>
    /// The monster calls map refine, cancel, finish, remove, removes and re_refine to sibling
    /// routes under /user_monsters/. Remove and Removes differ only by the trailing s in both
    /// method name and route, so picking the wrong one sends to a different endpoint with a
    /// different Request type.
    /// </summary>
    public void UserMonstersRefine(UserMonstersRefine.Request req, AsyncCallback<UserMonstersRefine.Response> callback)
    {
        OpenSendPacket(req, "/user_monsters/refine", callback);
    }

    public void UserMonstersCancel(UserMonstersCancel.Request req, AsyncCallback<UserMonstersCancel.Response> callback)
    {
        OpenSendPacket(req, "/user_monsters/cancel", callback);
    }

    public void UserMonstersFinish(UserMonstersFinish.Request req, AsyncCallback<UserMonstersFinish.Response> callback)
    {
        OpenSendPacket(req, "/user_monsters/finish", callback);
    }

    public void UserMonstersRemove(UserMonstersRemove.Request req, AsyncCallback<UserMonstersRemove.Response> callback)
    {
        OpenSendPacket(req, "/user_monsters/remove", callback);
    }

    public void UserMonstersRemoves(UserMonstersRemoves.Request req, AsyncCallback<UserMonstersRemoves.Response> callback)
    {
        OpenSendPacket(req, "/user_monsters/removes", callback);
    }

    /// <summary>
    /// The route segment is re_refine, with an underscore, while the method name runs the words
    /// together.
    /// </summary>
    public void UserMonstersRerefine(UserMonstersRerefine.Request req, AsyncCallback<UserMonstersRerefine.Response> callback)
    {
        OpenSendPacket(req, "/user_monsters/re_refine", callback);
    }

    /// <summary>
    /// The method names say UserSpell, while the route uses the plural user_spells. Only the route
    /// string affects what is sent.
    /// </summary>
    public void UserSpellRefine(UserSpellRefine.Request req, AsyncCallback<UserSpellRefine.Response> callback)
    {
        OpenSendPacket(req, "/user_spells/refine", callback);
    }

    public void UserSpellCancel(UserSpellCancel.Request req, AsyncCallback<UserSpellCancel.Response> callback)
    {
        OpenSendPacket(req, "/user_spells/cancel", callback);
    }

    public void UserSpellFinish(UserSpellFinish.Request req, AsyncCallback<UserSpellFinish.Response> callback)
    {
        OpenSendPacket(req, "/user_spells/finish", callback);
    }

    /// <summary>
    /// Uses the plural UserSpells in its name, unlike the refine, cancel and finish methods above
    /// it, yet shares their /user_spells/ prefix.
    /// </summary>
    public void UserSpellsUse(UserSpellsUse.Request req, AsyncCallback<UserSpellsUse.Response> callback)
    {
        OpenSendPacket(req, "/user_spells/use", callback);
    }

    /// <summary>
    /// research and finish are separate routes. This class does not track whether a research is
    /// running, so a finish call goes out whenever a caller makes it.
    /// </summary>
    public void UserEnhancersResearch(UserEnhancersResearch.Request req, AsyncCallback<UserEnhancersResearch.Response> callback)
    {
        OpenSendPacket(req, "/user_enhancers/research", callback);
    }

    public void UserEnhancersFinish(UserEnhancersFinish.Request req, AsyncCallback<UserEnhancersFinish.Response> callback)
    {
        OpenSendPacket(req, "/user_enhancers/finish", callback);
    }

    /// <summary>
    /// before, begin and end are three distinct routes. This class sends whichever one is called
    /// and does not enforce that they run in that order.
    /// </summary>
    public void StoresBefore(StoresBefore.Request req, AsyncCallback<StoresBefore.Response> callback)
    {
        OpenSendPacket(req, "/stores/before", callback);
    }

    public void StoresBegin(StoresBegin.Request req, AsyncCallback<StoresBegin.Response> callback)
    {
        OpenSendPacket(req, "/stores/begin", callback);
    }

    public void StoresEnd(StoresEnd.Request req, AsyncCallback<StoresEnd.Response> callback)
    {
        OpenSendPacket(req, "/stores/end", callback);
    }

    /// <summary>
    /// Purchase calls here, including the shops, orbs, floor skins and pouches further down, all
    /// use the default error handling.
    /// </summary>
    public void ShieldsPurchase(ShieldsPurchase.Request req, AsyncCallback<ShieldsPurchase.Response> callback)
    {
        OpenSendPacket(req, "/shields/purchase", callback);
    }

    public void UserItemsPurchase(UserItemsPurchase.Request req, AsyncCallback<UserItemsPurchase.Response> callback)
    {
        OpenSendPacket(req, "/user_items/purchase", callback);
    }

    /// <summary>
    /// The route's last segment is get_user, not info, so a search for the route by method name
    /// will miss it.
    /// </summary>
    public void UserPlatformInfo(UserPlatformInfo.Request req, AsyncCallback<UserPlatformInfo.Response> callback)
    {
        OpenSendPacket(req, "/user_platforms/get_user", callback);
    }

    public void UserPlatformRegist(UserPlatformRegist.Request req, AsyncCallback<UserPlatformRegist.Response> callback)
    {
        OpenSendPacket(req, "/user_platforms/regist", callback);
    }

    /// <summary>
    /// Migrating and issuing a migration code go to separate routes and share no state in this
    /// class. Any value passed between them is carried by the caller in the Request objects.
    /// </summary>
    public void UserPlatformMigration(UserPlatformMigration.Request req, AsyncCallback<UserPlatformMigration.Response> callback)
    {
        OpenSendPacket(req, "/user_platforms/migration", callback);
    }

    public void UserPlatformIssueMigrationCode(UserPlatformIssueMigrationCode.Request req, AsyncCallback<UserPlatformIssueMigrationCode.Response> callback)
    {
        OpenSendPacket(req, "/user_platforms/issue_migration_code", callback);
    }

    /// <summary>
    /// Connect and disconnect each send one request. This class keeps no record of whether an
    /// account link exists, so repeated connects are passed straight through.
    /// </summary>
    public void UserFacebookAccountConnect(UserFacebookAccountConnect.Request req, AsyncCallback<UserFacebookAccountConnect.Response> callback)
    {
        OpenSendPacket(req, "/facebook_accounts/connect", callback);
    }

    public void UserFacebookAccountDisconnect(UserFacebookAccountDisconnect.Request req, AsyncCallback<UserFacebookAccountDisconnect.Response> callback)
    {
        OpenSendPacket(req, "/facebook_accounts/disconnect", callback);
    }

    /// <summary>
    /// items, purchase and reset are three sibling routes under /time_limited_shops/. Each uses its
    /// own Request type, so none of them can be sent with another's payload.
    /// </summary>
    public void TimeLimitedShopsItems(TimeLimitedShopsItems.Request req, AsyncCallback<TimeLimitedShopsItems.Response> callback)
    {
        OpenSendPacket(req, "/time_limited_shops/items", callback);
    }

    public void TimeLimitedShopsPurchase(TimeLimitedShopsPurchase.Request req, AsyncCallback<TimeLimitedShopsPurchase.Response> callback)
    {
        OpenSendPacket(req, "/time_limited_shops/purchase", callback);
    }

    public void TimeLimitedShopsReset(TimeLimitedShopsReset.Request req, AsyncCallback<TimeLimitedShopsReset.Response> callback)
    {
        OpenSendPacket(req, "/time_limited_shops/reset", callback);
    }

    /// <summary>
    /// Ends in the same segment as /rooms/matching_user_info but sits under /cheats/. The two are
    /// different routes with different Request types.
    /// </summary>
    public void CheatsMatchingUserInfo(CheatsMatchingUserInfo.Request req, AsyncCallback<CheatsMatchingUserInfo.Response> callback)
    {
        OpenSendPacket(req, "/cheats/matching_user_info", callback);
    }

    /// <summary>
    /// The forge calls cover forge, finish, get, apart, down_new_flag and acquired_list, all under
    /// /user_forges/ with default error handling.
    /// </summary>
    public void UserForgesForge(UserForgesForge.Request req, AsyncCallback<UserForgesForge.Response> callback)
    {
        OpenSendPacket(req, "/user_forges/forge", callback);
    }

    public void UserForgesFinish(UserForgesFinish.Request req, AsyncCallback<UserForgesFinish.Response> callback)
    {
        OpenSendPacket(req, "/user_forges/finish", callback);
    }

    public void UserForgesGet(UserForgesGet.Request req, AsyncCallback<UserForgesGet.Response> callback)
    {
        OpenSendPacket(req, "/user_forges/get", callback);
    }

    /// <summary>
    /// The forge apart route is not the same as /user_equipments/apart further down, even though
    /// both method names end in Apart.
    /// </summary>
    public void UserForgesApart(UserForgesApart.Request req, AsyncCallback<UserForgesApart.Response> callback)
    {
        OpenSendPacket(req, "/user_forges/apart", callback);
    }

    public void UserForgesDownNewFlag(UserForgesDownNewFlag.Request req, AsyncCallback<UserForgesDownNewFlag.Response> callback)
    {
        OpenSendPacket(req, "/user_forges/down_new_flag", callback);
    }

    public void UserForgesAcquiredList(UserForgesAcquiredList.Request req, AsyncCallback<UserForgesAcquiredList.Response> callback)
    {
        OpenSendPacket(req, "/user_forges/acquired_list", callback);
    }

    /// <summary>
    /// The route segment is find_a_match, which the method name shortens to FindMatch.
    /// </summary>
    public void AttackFindMatch(AttackFindMatch.Request req, AsyncCallback<AttackFindMatch.Response> callback)
    {
        OpenSendPacket(req, "/attack/find_a_match", callback);
    }

    /// <summary>
    /// Sits among the attack calls but targets /rooms/myself. Its position in the class does not
    /// affect the route.
    /// </summary>
    public void RoomsMyself(RoomsMyself.Request req, AsyncCallback<RoomsMyself.Response> callback)
    {
        OpenSendPacket(req, "/rooms/myself", callback);
    }

    /// <summary>
    /// Result routes also exist for rooms and challenge stages. Each has its own path and Request
    /// type, so a result must be sent through the method for its mode.
    /// </summary>
    public void AttackResult(AttackResult.Request req, AsyncCallback<AttackResult.Response> callback)
    {
        OpenSendPacket(req, "/attack/result", callback);
    }

    public void PlayersChangeFigure(PlayersChangeFigure.Request req, AsyncCallback<PlayersChangeFigure.Response> callback)
    {
        OpenSendPacket(req, "/players/change_figure", callback);
    }

    public void TutorialSimpleEnd(TutorialSimpleEnd.Request req, AsyncCallback<TutorialSimpleEnd.Response> callback)
    {
        OpenSendPacket(req, "/tutorial/simple_end", callback);
    }

    /// <summary>
    /// The deck calls send equip, change_slot, set_informations and set_simple_chat_ids as four
    /// separate routes under /user_decks/.
    /// </summary>
    public void UserDecksEquip(UserDecksEquip.Request req, AsyncCallback<UserDecksEquip.Response> callback)
    {
        OpenSendPacket(req, "/user_decks/equip", callback);
    }

    public void UserDecksChangeSlot(UserDecksChangeSlot.Request req, AsyncCallback<UserDecksChangeSlot.Response> callback)
    {
        OpenSendPacket(req, "/user_decks/change_slot", callback);
    }

    public void UserDecksSetInformations(UserDecksSetInformations.Request req, AsyncCallback<UserDecksSetInformations.Response> callback)
    {
        OpenSendPacket(req, "/user_decks/set_informations", callback);
    }

    public void UserDecksSetSimpleChatIds(UserDecksSetSimpleChatIds.Request req, AsyncCallback<UserDecksSetSimpleChatIds.Response> callback)
    {
        OpenSendPacket(req, "/user_decks/set_simple_chat_ids", callback);
    }

    public void UserEquipmentsApart(UserEquipmentsApart.Request req, AsyncCallback<UserEquipmentsApart.Response> callback)
    {
        OpenSendPacket(req, "/user_equipments/apart", callback);
    }

    /// <summary>
    /// Register, unregister and set favorites are three routes. This class keeps no favorites list,
    /// so merging or replacing entries is up to the server and the caller.
    /// </summary>
    public void UserEquipmentsRegisterFavorites(UserEquipmentsRegisterFavorites.Request req, AsyncCallback<UserEquipmentsRegisterFavorites.Response> callback)
    {
        OpenSendPacket(req, "/user_equipments/register_favorites", callback);
    }

    public void UserEquipmentsUnregisterFavorites(UserEquipmentsUnregisterFavorites.Request req, AsyncCallback<UserEquipmentsUnregisterFavorites.Response> callback)
    {
        OpenSendPacket(req, "/user_equipments/unregister_favorites", callback);
    }

    public void UserEquipmentsSetFavorites(UserEquipmentsSetFavorites.Request req, AsyncCallback<UserEquipmentsSetFavorites.Response> callback)
    {
        OpenSendPacket(req, "/user_equipments/set_favorites", callback);
    }

    /// <summary>
    /// One of four calls under /users/, together with create, login and set_profile_comment. The
    /// keepalive route also sits there even though its method is named for rooms.
    /// </summary>
    public void UsersBagExtend(UsersBagExtend.Request req, AsyncCallback<UsersBagExtend.Response> callback)
    {
        OpenSendPacket(req, "/users/bag_extend", callback);
    }

    public void UsersSetProfileComment(UsersSetProfileComment.Request req, AsyncCallback<UsersSetProfileComment.Response> callback)
    {
        OpenSendPacket(req, "/users/set_profile_comment", callback);
    }

    /// <summary>
    /// The route is spelled /user_event_tutorials/clear, which differs from the method name, so
    /// search by the route string when tracing it.
    /// </summary>
    public void UserEventTurorialsClear(UserEventTurorialsClear.Request req, AsyncCallback<UserEventTurorialsClear.Response> callback)
    {
        OpenSendPacket(req, "/user_event_tutorials/clear", callback);
    }

    /// <summary>
    /// Battle logs have list, read and reads routes. Read and Reads differ only by the trailing s
    /// in method and route, and each takes its own Request type.
    /// </summary>
    public void BattleLogsList(BattleLogsList.Request req, AsyncCallback<BattleLogsList.Response> callback)
    {
        OpenSendPacket(req, "/battle_logs/list", callback);
    }

    public void BattleLogsRead(BattleLogsRead.Request req, AsyncCallback<BattleLogsRead.Response> callback)
    {
        OpenSendPacket(req, "/battle_logs/read", callback);
    }

    public void BattleLogsReads(BattleLogsReads.Request req, AsyncCallback<BattleLogsReads.Response> callback)
    {
        OpenSendPacket(req, "/battle_logs/reads", callback);
    }

    /// <summary>
    /// list, latest_count and change_latest_time are separate replay routes. Reading a count and
    /// moving the latest time are never combined in one call here.
    /// </summary>
    public void ReplaysList(ReplaysList.Request req, AsyncCallback<ReplaysList.Response> callback)
    {
        OpenSendPacket(req, "/replays/list", callback);
    }

    public void ReplaysLatestCount(ReplaysLatestCount.Request req, AsyncCallback<ReplaysLatestCount.Response> callback)
    {
        OpenSendPacket(req, "/replays/latest_count", callback);
    }

    public void ReplaysChangeLatestTime(ReplaysChangeLatestTime.Request req, AsyncCallback<ReplaysChangeLatestTime.Response> callback)
    {
        OpenSendPacket(req, "/replays/change_latest_time", callback);
    }

    public void MessagesTop(MessagesTop.Request req, AsyncCallback<MessagesTop.Response> callback)
    {
        OpenSendPacket(req, "/messages_top", callback);
    }

    /// <summary>
    /// Presents have get, list and down_is_new routes under /messages/. Each is an independent
    /// request with no shared state in this class.
    /// </summary>
    public void MessagesPresentGet(MessagesPresentGet.Request req, AsyncCallback<MessagesPresentGet.Response> callback)
    {
        OpenSendPacket(req, "/messages/present_get", callback);
    }

    public void MessagesPresentList(MessagesPresentList.Request req, AsyncCallback<MessagesPresentList.Response> callback)
    {
        OpenSendPacket(req, "/messages/present_list", callback);
    }

    public void MessagesPresentDownIsNew(MessagesPresentDownIsNew.Request req, AsyncCallback<MessagesPresentDownIsNew.Response> callback)
    {
        OpenSendPacket(req, "/messages/present_down_is_new", callback);
    }

    /// <summary>
    /// Plain messages use list and read, which are separate from the present routes above even
    /// though both live under /messages/.
    /// </summary>
    public void MessagesList(MessagesList.Request req, AsyncCallback<MessagesList.Response> callback)
    {
        OpenSendPacket(req, "/messages/list", callback);
    }

    public void MessagesRead(MessagesRead.Request req, AsyncCallback<MessagesRead.Response> callback)
    {
        OpenSendPacket(req, "/messages/read", callback);
    }

    /// <summary>
    /// Three sibling routes move separate latest-time markers for presents, news and messages. Each
    /// marker needs its own call.
    /// </summary>
    public void MessagesChangePresentLatestTime(MessagesChangePresentLatestTime.Request req, AsyncCallback<MessagesChangePresentLatestTime.Response> callback)
    {
        OpenSendPacket(req, "/messages/change_present_latest_time", callback);
    }

    public void MessagesChangeNewsLatestTime(MessagesChangeNewsLatestTime.Request req, AsyncCallback<MessagesChangeNewsLatestTime.Response> callback)
    {
        OpenSendPacket(req, "/messages/change_news_latest_time", callback);
    }

    public void MessagesChangeMessageLatestTime(MessagesChangeMessageLatestTime.Request req, AsyncCallback<MessagesChangeMessageLatestTime.Response> callback)
    {
        OpenSendPacket(req, "/messages/change_message_latest_time", callback);
    }

    /// <summary>
    /// create, change and edit go to /user_floors/. change_skin, further down, also uses that
    /// prefix but is defined next to the floor skin purchase.
    /// </summary>
    public void UserFloorsCreate(UserFloorsCreate.Request req, AsyncCallback<UserFloorsCreate.Response> callback)
    {
        OpenSendPacket(req, "/user_floors/create", callback);
    }

    public void UserFloorsChange(UserFloorsChange.Request req, AsyncCallback<UserFloorsChange.Response> callback)
    {
        OpenSendPacket(req, "/user_floors/change", callback);
    }
    
    public void UserFloorsEdit(UserFloorsEdit.Request req, AsyncCallback<UserFloorsEdit.Response> callback)
    {
        OpenSendPacket(req, "/user_floors/edit", callback);
    }

    /// <summary>
    /// Unlock and Unlocks differ only by the trailing s in both name and route, alongside levelup
    /// and reset under /user_skills/.
    /// </summary>
    public void UserSkillsUnlock(UserSkillsUnlock.Request req, AsyncCallback<UserSkillsUnlock.Response> callback)
    {
        OpenSendPacket(req, "/user_skills/unlock", callback);
    }

    public void UserSkillsLevelup(UserSkillsLevelup.Request req, AsyncCallback<UserSkillsLevelup.Response> callback)
    {
        OpenSendPacket(req, "/user_skills/levelup", callback);
    }

    public void UserSkillsReset(UserSkillsReset.Request req, AsyncCallback<UserSkillsReset.Response> callback)
    {
        OpenSendPacket(req, "/user_skills/reset", callback);
    }

    public void UserSkillsUnlocks(UserSkillsUnlocks.Request req, AsyncCallback<UserSkillsUnlocks.Response> callback)
    {
        OpenSendPacket(req, "/user_skills/unlocks", callback);
    }

    /// <summary>
    /// The room calls cover create, unlock_private, list, search, join, result, matching_user_info
    /// and private_users. Each is one request with default error handling.
    /// </summary>
    public void RoomsCreate(RoomsCreate.Request req, AsyncCallback<RoomsCreate.Response> callback)
    {
        OpenSendPacket(req, "/rooms/create", callback);
    }

    public void RoomsUnlockPrivate(RoomsUnlockPrivate.Request req, AsyncCallback<RoomsUnlockPrivate.Response> callback)
    {
        OpenSendPacket(req, "/rooms/unlock_private", callback);
    }

    public void RoomsList(RoomsList.Request req, AsyncCallback<RoomsList.Response> callback)
    {
        OpenSendPacket(req, "/rooms/list", callback);
    }

    public void RoomsSearch(RoomsSearch.Request req, AsyncCallback<RoomsSearch.Response> callback)
    {
        OpenSendPacket(req, "/rooms/search", callback);
    }

    public void RoomsJoin(RoomsJoin.Request req, AsyncCallback<RoomsJoin.Response> callback)
    {
        OpenSendPacket(req, "/rooms/join", callback);
    }

    public void RoomsResult(RoomsResult.Request req, AsyncCallback<RoomsResult.Response> callback)
    {
        OpenSendPacket(req, "/rooms/result", callback);
    }

    public void RoomsMatchingUserInfo(RoomsMatchingUserInfo.Request req, AsyncCallback<RoomsMatchingUserInfo.Response> callback)
    {
        OpenSendPacket(req, "/rooms/matching_user_info", callback);
    }

    public void RoomsPrivateUsers(RoomsPrivateUsers.Request req, AsyncCallback<RoomsPrivateUsers.Response> callback)
    {
        OpenSendPacket(req, "/rooms/private_users", callback);
    }

    /// <summary>
    /// The quest calls are list, receive, success and clear_list. The raid quest calls further down
    /// mirror three of them under /raid_quests/.
    /// </summary>
    public void QuestsList(QuestsList.Request req, AsyncCallback<QuestsList.Response> callback)
    {
        OpenSendPacket(req, "/quests/list", callback);
    }

    public void QuestsReceive(QuestsReceive.Request req, AsyncCallback<QuestsReceive.Response> callback)
    {
        OpenSendPacket(req, "/quests/receive", callback);
    }

    public void QuestsSuccess(QuestsSuccess.Request req, AsyncCallback<QuestsSuccess.Response> callback)
    {
        OpenSendPacket(req, "/quests/success", callback);
    }

    public void QuestsClearList(QuestsClearList.Request req, AsyncCallback<QuestsClearList.Response> callback)
    {
        OpenSendPacket(req, "/quests/clear_list", callback);
    }

    // Keep alive.
    public void RoomsKeepAlive(RoomsKeepAlive.Request req, AsyncCallback<RoomsKeepAlive.Response> callback)
    {
        // Although its name and types carry the Rooms prefix, this goes to /users/keepalive. It is
        // one of the calls sent with DontUseRetryDialog rather than the default options.
        OpenSendPacket(req, "/users/keepalive", callback, RequestErrorHandlerOptions.DontUseRetryDialog);
    }

    // Routine.
    public void RoutineGet(bool isInit, RoutineSubscription.Request req, AsyncCallback<RoutineSubscription.Response> callback)
    {
        // Both branches send the same Request to the same route. isInit only selects the
        // error-handling options.
        if (isInit)
        {
			// With isInit true the call gets the default error handling, like an ordinary request.
			// With false, the same route gets DontUseRetryDialog, matching RoomsKeepAlive.
			OpenSendPacket(req, "/routine/get", callback);
        }
        else
        {
			// Keep alive.
			OpenSendPacket(req, "/routine/get", callback, RequestErrorHandlerOptions.DontUseRetryDialog);
        }
    }

    public void GlobalChatsPost(GlobalChatsPost.Request req, AsyncCallback<GlobalChatsPost.Response> callback)
    {
		// Posting passes DontUseRetryDialog, while GlobalChatsReport below uses the default. The
		// same split between post and report holds for friend and guild messages.
		OpenSendPacket(req, "/global_chats/post", callback, RequestErrorHandlerOptions.DontUseRetryDialog);
    }

    public void GlobalChatsReport(GlobalChatsReport.Request req, AsyncCallback<GlobalChatsReport.Response> callback)
    {
        // Reports take the three-argument form, so their errors follow the default handling,
        // unlike the post call just above.
        OpenSendPacket(req, "/global_chats/report", callback);
    }
    
     public void FriendMessagesPost(FriendMessagesPost.Request req, AsyncCallback<FriendMessagesPost.Response> callback)
    {
 		// Same option as the global chat post. The friend_messages post route is otherwise
 		// independent of it.
 		OpenSendPacket(req, "/friend_messages/post", callback, RequestErrorHandlerOptions.DontUseRetryDialog);
    }

    public void FriendMessagesReport(FriendMessagesReport.Request req, AsyncCallback<FriendMessagesReport.Response> callback)
    {
        // Default error handling, matching the other report routes.
        OpenSendPacket(req, "/friend_messages/report", callback);
    }   
    
     public void GuildChatsPost(GuildChatsPost.Request req, AsyncCallback<GuildChatsPost.Response> callback)
    {
 		// Guild chat posting also passes DontUseRetryDialog. GuildsSendMessage further down
 		// targets a different route and uses the default options.
 		OpenSendPacket(req, "/guild_chats/post", callback, RequestErrorHandlerOptions.DontUseRetryDialog);
    }

    public void GuildChatsReport(GuildChatsReport.Request req, AsyncCallback<GuildChatsReport.Response> callback)
    {
        // Default error handling, like the other two report calls.
        OpenSendPacket(req, "/guild_chats/report", callback);
    }

    public void GuildsStatus(GuildsStatus.Request req, AsyncCallback<GuildsStatus.Response> callback)
    {
        OpenSendPacket(req, "/guilds/status", callback);
    }

    public void GuildsRecommended(GuildsRecommended.Request req, AsyncCallback<GuildsRecommended.Response> callback)
    {
        OpenSendPacket(req, "/guilds/recommended", callback);
    }

    /// <summary>
    /// The application flow spans apply, apply_cancel, apply_list, apply_wait_concede_list,
    /// apply_concede and apply_reject. This class sends each on its own and does not check that an
    /// application exists first.
    /// </summary>
    public void GuildsApply(GuildsApply.Request req, AsyncCallback<GuildsApply.Response> callback)
    {
        OpenSendPacket(req, "/guilds/apply", callback);
    }

    public void GuildsApplyCancel(GuildsApplyCancel.Request req, AsyncCallback<GuildsApplyCancel.Response> callback)
    {
        OpenSendPacket(req, "/guilds/apply_cancel", callback);
    }

    public void GuildsApplyList(GuildsApplyList.Request req, AsyncCallback<GuildsApplyList.Response> callback)
    {
        OpenSendPacket(req, "/guilds/apply_list", callback);
    }

    public void GuildsApplyWaitConcedeList(GuildsApplyWaitConcedeList.Request req, AsyncCallback<GuildsApplyWaitConcedeList.Response> callback)
    {
        OpenSendPacket(req, "/guilds/apply_wait_concede_list", callback);
    }

    public void GuildsApplyConcede(GuildsApplyConcede.Request req, AsyncCallback<GuildsApplyConcede.Response> callback)
    {
        OpenSendPacket(req, "/guilds/apply_concede", callback);
    }

    public void GuildsApplyReject(GuildsApplyReject.Request req, AsyncCallback<GuildsApplyReject.Response> callback)
    {
        OpenSendPacket(req, "/guilds/apply_reject", callback);
    }

    /// <summary>
    /// Leader and subleader appointment are separate routes. Demotion of a subleader is a third
    /// route, demotion_subleader, rather than a flag on these requests.
    /// </summary>
    public void GuildsAppointLeader(GuildsAppointLeader.Request req, AsyncCallback<GuildsAppointLeader.Response> callback)
    {
        OpenSendPacket(req, "/guilds/appoint_leader", callback);
    }

    public void GuildsAppointSubleader(GuildsAppointSubleader.Request req, AsyncCallback<GuildsAppointSubleader.Response> callback)
    {
        OpenSendPacket(req, "/guilds/appoint_subleader", callback);
    }

    public void GuildsCreate(GuildsCreate.Request req, AsyncCallback<GuildsCreate.Response> callback)
    {
        OpenSendPacket(req, "/guilds/create", callback);
    }

    public void GuildsEdit(GuildsEdit.Request req, AsyncCallback<GuildsEdit.Response> callback)
    {
        OpenSendPacket(req, "/guilds/edit", callback);
    }

    /// <summary>
    /// join and apply are different routes, so direct joining and applying for approval need
    /// different Request types.
    /// </summary>
    public void GuildsJoin(GuildsJoin.Request req, AsyncCallback<GuildsJoin.Response> callback)
    {
        OpenSendPacket(req, "/guilds/join", callback);
    }

    /// <summary>
    /// leave and force_withdraw are separate routes. Which member a withdrawal affects is decided
    /// by the Request contents, since this class adds nothing.
    /// </summary>
    public void GuildsLeave(GuildsLeave.Request req, AsyncCallback<GuildsLeave.Response> callback)
    {
        OpenSendPacket(req, "/guilds/leave", callback);
    }

    public void GuildsForceWithdraw(GuildsForceWithdraw.Request req, AsyncCallback<GuildsForceWithdraw.Response> callback)
    {
        OpenSendPacket(req, "/guilds/force_withdraw", callback);
    }

    public void GuildsSearch(GuildsSearch.Request req, AsyncCallback<GuildsSearch.Response> callback)
    {
        OpenSendPacket(req, "/guilds/search", callback);
    }

    public void GuildsDemotionSubleader(GuildsDemotionSubleader.Request req, AsyncCallback<GuildsDemotionSubleader.Response> callback)
    {
        OpenSendPacket(req, "/guilds/demotion_subleader", callback);
    }

    /// <summary>
    /// This goes to /guilds/send_message with default options. It is distinct from
    /// /guild_chats/post, which uses DontUseRetryDialog.
    /// </summary>
    public void GuildsSendMessage(GuildsSendMessage.Request req, AsyncCallback<GuildsSendMessage.Response> callback)
    {
        OpenSendPacket(req, "/guilds/send_message", callback);
    }

    public void GuildsRanking(GuildsRanking.Request req, AsyncCallback<GuildsRanking.Response> callback)
    {
        OpenSendPacket(req, "/guilds/ranking", callback);
    }

    /// <summary>
    /// The guild summon calls cover list, detail, summon, cancel, call and finish_cooltime, all
    /// under /guild_summons/.
    /// </summary>
    public void GuildSummonsList(GuildSummonsList.Request req, AsyncCallback<GuildSummonsList.Response> callback)
    {
        OpenSendPacket(req, "/guild_summons/list", callback);
    }

    public void GuildSummonsDetail(GuildSummonsDetail.Request req, AsyncCallback<GuildSummonsDetail.Response> callback)
    {
        OpenSendPacket(req, "/guild_summons/detail", callback);
    }

    public void GuildSummonsSummon(GuildSummonsSummon.Request req, AsyncCallback<GuildSummonsSummon.Response> callback)
    {
        OpenSendPacket(req, "/guild_summons/summon", callback);
    }

    public void GuildSummonsCancel(GuildSummonsCancel.Request req, AsyncCallback<GuildSummonsCancel.Response> callback)
    {
        OpenSendPacket(req, "/guild_summons/cancel", callback);
    }

    public void GuildSummonsCall(GuildSummonsCall.Request req, AsyncCallback<GuildSummonsCall.Response> callback)
    {
        OpenSendPacket(req, "/guild_summons/call", callback);
    }

    public void GuildSummonsFinishCooltime(GuildSummonsFinishCooltime.Request req, AsyncCallback<GuildSummonsFinishCooltime.Response> callback)
    {
        OpenSendPacket(req, "/guild_summons/finish_cooltime", callback);
    }

    /// <summary>
    /// Rankings are spread over five routes: players, user_leagues, facebook_accounts, guilds and
    /// raids. Each has its own Request and Response types.
    /// </summary>
    public void PlayersRanking(PlayersRanking.Request req, AsyncCallback<PlayersRanking.Response> callback)
    {
        OpenSendPacket(req, "/players/ranking", callback);
    }

    public void UserLeaguesRanking(UserLeaguesRanking.Request req, AsyncCallback<UserLeaguesRanking.Response> callback)
    {
        OpenSendPacket(req, "/user_leagues/ranking", callback);
    }

    public void FacebookAccountsRanking(FacebookAccountsRanking.Request req, AsyncCallback<FacebookAccountsRanking.Response> callback)
    {
        OpenSendPacket(req, "/facebook_accounts/ranking", callback);
    }

    /// <summary>
    /// target_status is a separate route from /players/status, so looking up another player and
    /// reading one's own status take different Request types.
    /// </summary>
    public void PlayersTargetStatus(PlayersTargetStatus.Request req, AsyncCallback<PlayersTargetStatus.Response> callback)
    {
        OpenSendPacket(req, "/players/target_status", callback);
    }

    public void UserChallengeStagesDetail(UserChallengeStagesDetail.Request req, AsyncCallback<UserChallengeStagesDetail.Response> callback)
    {
        OpenSendPacket(req, "/user_challenge_stages/detail", callback);
    }

    /// <summary>
    /// The method name uses the singular Stage, while its Request and Response types and its route
    /// use Stages.
    /// </summary>
    public void UserChallengeStageStart(UserChallengeStagesStart.Request req, AsyncCallback<UserChallengeStagesStart.Response> callback)
    {
        OpenSendPacket(req, "/user_challenge_stages/start", callback);
    }

    public void UserChallengeStagesResult(UserChallengeStagesResult.Request req, AsyncCallback<UserChallengeStagesResult.Response> callback)
    {
        OpenSendPacket(req, "/user_challenge_stages/result", callback);
    }

    public void UserChallengeStagesUseSpell(UserChallengeStagesUseSpell.Request req, AsyncCallback<UserChallengeStagesUseSpell.Response> callback)
    {
        OpenSendPacket(req, "/user_challenge_stages/use_spell", callback);
    }
	
	public void UserChallengeStagesDetailForTutorial(UserChallengeStagesDetailForTutorial.Request req, AsyncCallback<UserChallengeStagesDetailForTutorial.Response> callback)
	{
		
	}

    /// <summary>
    /// Orb purchase uses default error handling, like the other purchase calls in this class.
    /// </summary>
    public void UserOrbsPurchase(UserOrbsPurchase.Request req, AsyncCallback<UserOrbsPurchase.Response> callback)
    {
        OpenSendPacket(req, "/user_orbs/purchase", callback);
    }

    /// <summary>
    /// The spin calls are list, reset and spin. Each is a standalone request, and no spin state is
    /// held here between calls.
    /// </summary>
    public void UserSpinsList(UserSpinsList.Request req, AsyncCallback<UserSpinsList.Response> callback)
    {
        OpenSendPacket(req, "/user_spins/list", callback);
    }

    public void UserSpinsReset(UserSpinsReset.Request req, AsyncCallback<UserSpinsReset.Response> callback)
    {
        OpenSendPacket(req, "/user_spins/reset", callback);
    }

    public void UserSpinsSpin(UserSpinsSpin.Request req, AsyncCallback<UserSpinsSpin.Response> callback)
    {
        OpenSendPacket(req, "/user_spins/spin", callback);
    }

    /// <summary>
    /// The friend calls are apply, apply_cancel, concede, concede_reject, remove, list and search
    /// under /user_friends/. None of them uses the no-retry option that friend message posts use.
    /// </summary>
    public void UserFriendsApply(UserFriendsApply.Request req, AsyncCallback<UserFriendsApply.Response> callback)
    {
        OpenSendPacket(req, "/user_friends/apply", callback);
    }

    public void UserFriendsApplyCancel(UserFriendsApplyCancel.Request req, AsyncCallback<UserFriendsApplyCancel.Response> callback)
    {
        OpenSendPacket(req, "/user_friends/apply_cancel", callback);
    }

    public void UserFriendsConcede(UserFriendsConcede.Request req, AsyncCallback<UserFriendsConcede.Response> callback)
    {
        OpenSendPacket(req, "/user_friends/concede", callback);
    }

    public void UserFriendsConcedeReject(UserFriendsConcedeReject.Request req, AsyncCallback<UserFriendsConcedeReject.Response> callback)
    {
        OpenSendPacket(req, "/user_friends/concede_reject", callback);
    }

    public void UserFriendsRemove(UserFriendsRemove.Request req, AsyncCallback<UserFriendsRemove.Response> callback)
    {
        OpenSendPacket(req, "/user_friends/remove", callback);
    }

    public void UserFriendsList(UserFriendsList.Request req, AsyncCallback<UserFriendsList.Response> callback)
    {
        OpenSendPacket(req, "/user_friends/list", callback);
    }

    public void UserFriendsSearch(UserFriendsSearch.Request req, AsyncCallback<UserFriendsSearch.Response> callback)
    {
        OpenSendPacket(req, "/user_friends/search", callback);
    }

    /// <summary>
    /// Sends the settings in the Request as they are; this class neither stores nor validates them.
    /// </summary>
    public void UserPushNotificationsSetting(UserPushNotificationsSetting.Request req, AsyncCallback<UserPushNotificationsSetting.Response> callback)
    {
        OpenSendPacket(req, "/user_push_notifications/setting", callback);
    }

    public void TorladexLogsTutorial(TorladexLogsTutorial.Request req, AsyncCallback<TorladexLogsTutorial.Response> callback)
    {
        // These tutorial log routes sit under torladex_logs and use default error handling.
        OpenSendPacket(req, "/torladex_logs/tutorial", callback);
    }

    public void TorladexLogsTutorialSkip(TorladexLogsTutorialSkip.Request req, AsyncCallback<TorladexLogsTutorialSkip.Response> callback)
    {
        OpenSendPacket(req, "/torladex_logs/tutorial_skip", callback);
    }

    /// <summary>
    /// Buying a skin goes to /floor_skins/purchase. Applying it to a floor is the separate
    /// /user_floors/change_skin call just below.
    /// </summary>
    public void FloorSkinPurchase(FloorSkinPurchase.Request req, AsyncCallback<FloorSkinPurchase.Response> callback)
    {
        OpenSendPacket(req, "/floor_skins/purchase", callback);
    }

    public void UserFloorsChangeSkin(UserFloorsChangeSkin.Request req, AsyncCallback<UserFloorsChangeSkin.Response> callback)
    {
        OpenSendPacket(req, "/user_floors/change_skin", callback);
    }

    /// <summary>
    /// Pouch purchase is one more default-handled purchase route.
    /// </summary>
    public void PouchesPurchase(PouchesPurchase.Request req, AsyncCallback<PouchesPurchase.Response> callback)
    {
        OpenSendPacket(req, "/pouches/purchase", callback);
    }

    /// <summary>
    /// Raid calls span /raids/, /raid_rooms/, /raid_quests/ and /raid_rewards/. Each method maps to
    /// exactly one of these routes.
    /// </summary>
    public void RaidsTop(RaidsTop.Request req, AsyncCallback<RaidsTop.Response> callback)
    {
        OpenSendPacket(req, "/raids/top", callback);
    }

    public void RaidsCreateBoss(RaidsCreateBoss.Request req, AsyncCallback<RaidsCreateBoss.Response> callback)
    {
        OpenSendPacket(req, "/raids/create_boss", callback);
    }

    public void RaidsMembers(RaidsMembers.Request req, AsyncCallback<RaidsMembers.Response> callback)
    {
        OpenSendPacket(req, "/raids/members", callback);
    }

    public void RaidsRanking(RaidsRanking.Request req, AsyncCallback<RaidsRanking.Response> callback)
    {
        OpenSendPacket(req, "/raids/ranking", callback);
    }

    /// <summary>
    /// create_or_find is a single route. Whether a room is created or found is decided by the
    /// server, not by any branch here.
    /// </summary>
    public void RaidRoomsCreateOrFind(RaidRoomsCreateOrFind.Request req, AsyncCallback<RaidRoomsCreateOrFind.Response> callback)
    {
        OpenSendPacket(req, "/raid_rooms/create_or_find", callback);
    }

    public void RaidRoomsRemove(RaidRoomsRemove.Request req, AsyncCallback<RaidRoomsRemove.Response> callback)
    {
        OpenSendPacket(req, "/raid_rooms/remove", callback);
    }

    public void RaidRoomsBossInfo(RaidRoomsBossInfo.Request req, AsyncCallback<RaidRoomsBossInfo.Response> callback)
    {
        OpenSendPacket(req, "/raid_rooms/boss_info", callback);
    }

    public void RaidQuestsList(RaidQuestsList.Request req, AsyncCallback<RaidQuestsList.Response> callback)
    {
        OpenSendPacket(req, "/raid_quests/list", callback);
    }

    public void RaidQuestsSuccess(RaidQuestsSuccess.Request req, AsyncCallback<RaidQuestsSuccess.Response> callback)
    {
        OpenSendPacket(req, "/raid_quests/success", callback);
    }

    public void RaidQuestsReceive(RaidQuestsReceive.Request req, AsyncCallback<RaidQuestsReceive.Response> callback)
    {
        OpenSendPacket(req, "/raid_quests/receive", callback);
    }

    public void RaidRoomsLogs(RaidRoomsLogs.Request req, AsyncCallback<RaidRoomsLogs.Response> callback)
    {
        OpenSendPacket(req, "/raid_rooms/logs", callback);
    }

    /// <summary>
    /// Raid rewards have list, get, gets and open routes. Get and Gets differ only by the trailing
    /// s in name and route.
    /// </summary>
    public void RaidRewardsList(RaidRewardsList.Request req, AsyncCallback<RaidRewardsList.Response> callback)
    {
        OpenSendPacket(req, "/raid_rewards/list", callback);
    }

    public void RaidRewardsGet(RaidRewardsGet.Request req, AsyncCallback<RaidRewardsGet.Response> callback)
    {
        OpenSendPacket(req, "/raid_rewards/get", callback);
    }

    public void RaidRewardsGets(RaidRewardsGets.Request req, AsyncCallback<RaidRewardsGets.Response> callback)
    {
        OpenSendPacket(req, "/raid_rewards/gets", callback);
    }

    public void RaidRewardsOpen(RaidRewardsOpen.Request req, AsyncCallback<RaidRewardsOpen.Response> callback)
    {
        OpenSendPacket(req, "/raid_rewards/open", callback);
    }

    public void RaidLot(RaidLot.Request req, AsyncCallback<RaidLot.Response> callback)
    {
        // The route is /raids/lot_boss, which differs from the method name RaidLot, so search by
        // the route string when tracing it.
        OpenSendPacket(req, "/raids/lot_boss", callback);
    }

    public void UserItemsConsume(UserItemsConsume.Request req, AsyncCallback<UserItemsConsume.Response> callback)
    {
        // Item consumption and item purchase are separate routes under /user_items/.
        OpenSendPacket(req, "/user_items/consume", callback);
    }

    public void UserEquipmentsReinforce(UserEquipmentsReinforce.Request req, AsyncCallback<UserEquipmentsReinforce.Response> callback)
    {
        // Reinforce joins apart and the three favorites routes under /user_equipments/. All of
        // them use default error handling.
        OpenSendPacket(req, "/user_equipments/reinforce", callback);
    }

    public void RookieLoginBonusesAcquisition(RookieLoginBonusesAcquisition.Request req, AsyncCallback<RookieLoginBonusesAcquisition.Response> callback)
    {
        // Sends the acquisition request with default options. Nothing here keeps a record of which
        // bonuses were already taken.
        OpenSendPacket(req, "/rookie_login_bonuses/acquisition", callback);
    }
}
