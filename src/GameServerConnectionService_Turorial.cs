using System;
using System.Collections.Generic;

using GameServer;
using GameServer.Protocol;

using TALDAREN.Network;
using TALDAREN.Logic;

using Worker;

using Newtonsoft.Json;

/// <summary>
/// Tutorial implementation of IGameServerConnectionService. Each endpoint either goes out through
/// base.OpenSendPacket, answers at once through the local _OpenSendPacket with no data, or builds
/// its response from tutorial master data or the local player data. Only user creation, login, app
/// and master version checks, server time, platform registration, the tutorial challenge-stage
/// detail and the two tutorial log endpoints call base.OpenSendPacket. All other endpoints stay
/// local, so they never change server-side state during the tutorial. To send a request to the real
/// server, change its body from this._OpenSendPacket to base.OpenSendPacket. The route strings are
/// kept on the local calls so that this swap is a one-word edit.
/// </summary>
public class GameServerConnectionService_Turorial : GameServerConnectionServiceProcessBase<GameServerConnectionService_Turorial>, IGameServerConnectionService {
    /// <summary>
    /// There is no state to set up. The class holds no fields, and all data is read from singletons
    /// at call time.
    /// </summary>
    public GameServerConnectionService_Turorial() {}

    /// <summary>
    /// Integer protocol version derived from the bundle version string through
    /// ApplicationVersion.ToInt. It is read fresh on every access.
    /// </summary>
    private int protocolVersion {
        get { return ApplicationVersion.ToInt(BuildInfomation.bundleVersion); }
    }

    // チュートリアル用の通信処理
    // note: 大半の通信はサーバへ送信せず、成功として即時にコールバックを呼び出します。
    // 一部の通信はチュートリアル用マスタデータから生成した値を返却します。

    //! ゲームサーバの送信処理(送信せずに成功を返す)
    //! @param[in]	req			送信パケット
    //! @param[in]	url			送信先情報
    //! @param[in]	callback	処理結果取得用コールバック関数
    private void _OpenSendPacket<RequestType, ResponseType>(RequestType req, string url, AsyncCallback<ResponseType> callback) {
        // Runs synchronously, before the caller's request method returns, so a caller never sees a
        // pending state. The response is default(ResponseType), which is null for the
        // reference-type protocol responses, and it is paired with Success. Any caller that reads
        // fields from the response must therefore check for null. req and url are ignored here.
        // Unlike the hand-built endpoints below, this does not check callback for null, so passing
        // a null callback throws a NullReferenceException.
        callback(default(ResponseType), AsyncRequestError.Success);
    }

    //! ユーザ作成
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UsersCreater(GameServer.Protocol.UsersCreater.Request req, AsyncCallback<GameServer.Protocol.UsersCreater.Response> callback)
        { base.OpenSendPacket(req, "/users/create", callback); }

    //! ユーザログイン
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UsersLogin(GameServer.Protocol.UsersLogin.Request req, AsyncCallback<GameServer.Protocol.UsersLogin.Response> callback)
        { base.OpenSendPacket(req, "/users/login", callback); }

    //! 罠設置のデータがチート行為か確認
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void CheatsUseTraps(GameServer.Protocol.CheatsUseTraps.Request req, AsyncCallback<GameServer.Protocol.CheatsUseTraps.Response> callback)
        { this._OpenSendPacket(req, "/cheats/use_traps", callback); }

    //! アプリバージョン情報を取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void AppVersion(GameServer.Protocol.AppVersion.Request req, AsyncCallback<GameServer.Protocol.AppVersion.Response> callback)
        { base.OpenSendPacket(req, "/app_versions/info", callback); }

    //! master dataの最新版bundle情報を返却
    //! @param[in]	req	リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MasterVersion(GameServer.Protocol.MasterVersion.Request req, AsyncCallback<GameServer.Protocol.MasterVersion.Response> callback)
        { base.OpenSendPacket(req, "/master/version", callback); }

    //! プレイヤー情報の取得
    //! @param[in]	req	リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    // チュートリアル用マスタデータに保持している json を解釈し、レスポンスとして返却する。
    public void PlayersStatus(GameServer.Protocol.PlayersStatus.Request req, AsyncCallback<GameServer.Protocol.PlayersStatus.Response> callback) {
        // The result starts as Success and changes only inside the catch below. Any exception
        // while decoding therefore becomes a decode failure, not a crash.
        AsyncRequestError __retcode = AsyncRequestError.Success;
        // Pre-built so the callback still gets a non-null, empty Response when decoding fails. If
        // rp.message is null, the callback gets null with Success.
        GameServer.Protocol.PlayersStatus.Response __retobj = new GameServer.Protocol.PlayersStatus.Response();
        try {
            // The tutorial JSON holds the whole response envelope, not just the message, so it is
            // deserialized as ResponsePacket and only message is passed on. Several inputs throw
            // inside the try and are reported as BsPacketDecodeFaild: a malformed string, or a
            // JSON literal null, which makes DeserializeObject return null so the next line
            // dereferences null. An empty player_status string also ends in the catch.
            ResponsePacket<GameServer.Protocol.PlayersStatus.Response> rp = JsonConvert.DeserializeObject<ResponsePacket<GameServer.Protocol.PlayersStatus.Response>>(WorkerMasterData.instance.tutorial.player_status);
            __retobj = rp.message;
        } catch (Exception) { __retcode = AsyncRequestError.BsPacketDecodeFaild; }

        // The callback is called outside the try. Because of this, an exception thrown by the
        // caller's own handler propagates upward and is not misreported as a packet decode
        // failure. Exactly one callback is made per call, on both the success path and the failure
        // path.
        if(null != callback) { callback(__retobj, __retcode); }
    }

    //! 【ユーザユニット操作】ユーザユニット一覧取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserUnitsList(GameServer.Protocol.UserUnitsList.Request req, AsyncCallback<GameServer.Protocol.UserUnitsList.Response> callback) {
        // Builds the base layout entirely on the client from master data: floors first, then units
        // that refer to those floors by id. The server is never contacted, and the method always
        // reports Success.
        GameServer.Protocol.UserUnitsList.Response __retobj = new GameServer.Protocol.UserUnitsList.Response();
        
        // Default floor set from the initial-floor master. The units below always come from the
        // master, even when the floors are overridden.
        InitialFloorUnitsMaster.Floor[] floorsClass = WorkerMasterData.instance.initialFloorUnits.mst_initial_floors;
        InitialFloorUnitsMaster.Unit[] unitsClass = WorkerMasterData.instance.initialFloorUnits.mst_initial_units;

        // The floors are replaced only when a GameInfoBrisanix instance exists and returns a
        // non-null, non-empty array. A null or zero-length result keeps the master floors. This
        // keeps floorsClass non-empty whenever the master itself is non-empty.
        if(null != GameInfoBrisanix.instance) {
            InitialFloorUnitsMaster.Floor[] floorLabel = GameInfoBrisanix.instance.GetTutorialFloorSettings();
            if(null != floorLabel && 0 < floorLabel.Length) { floorsClass = floorLabel; }
        }

        // Mapping is one to one and in the same order as the source array, so floor_list[i]
        // corresponds to floorsClass[i].
        __retobj.floor_list = new GameServer.Protocol.UserUnitsList.Floor[floorsClass.Length];
        for(int i = 0; i < floorsClass.Length; i++) {
            __retobj.floor_list[i] = new GameServer.Protocol.UserUnitsList.Floor();
            __retobj.floor_list[i].user_floor_id = floorsClass[i].id;
            __retobj.floor_list[i].mst_floor_id = floorsClass[i].floor_id;
            __retobj.floor_list[i].x = floorsClass[i].x;
            // The master stores ground-plane coordinates as x/y, and the protocol names the same
            // axis z. The same mapping is used for units.
            __retobj.floor_list[i].z = floorsClass[i].y;
            __retobj.floor_list[i].rotation = floorsClass[i].rotation;
        }
        // Taken from the last element in array order, not from the largest id, so the source
        // arrays must list the newest id last. An empty floor array throws
        // IndexOutOfRangeException here before the callback is called, and the caller then
        // receives no response at all.
        __retobj.last_user_floor_id = floorsClass[floorsClass.Length - 1].id;

        // Units keep the master's order. user_floor_id comes straight from initial_floor_id, so
        // every unit's floor id must match an id in floor_list. This matters most when the floors
        // come from GameInfoBrisanix instead of the master.
        __retobj.unit_list = new GameServer.Protocol.UserUnitsList.Unit[unitsClass.Length];
        for(int i = 0; i < unitsClass.Length; i++) {
            __retobj.unit_list[i] = new GameServer.Protocol.UserUnitsList.Unit();
            __retobj.unit_list[i].unit_id = unitsClass[i].id;
            __retobj.unit_list[i].building_id	= unitsClass[i].building_id;
            // Every unit's building_id must exist in buildingMaster. A failed lookup aborts the
            // whole response before the callback is called.
            __retobj.unit_list[i].building_type_id = WorkerMasterData.instance.buildingMaster[unitsClass[i].building_id].building_type_id;
            // Every tutorial unit starts at level 1, with status 0 and all timers zero. This means
            // nothing is building, boosting, being removed or waiting to be collected when the
            // tutorial base loads.
            __retobj.unit_list[i].level			= 1;
            __retobj.unit_list[i].user_floor_id	= unitsClass[i].initial_floor_id;
            __retobj.unit_list[i].x				= unitsClass[i].x;
            __retobj.unit_list[i].z				= unitsClass[i].y;
            // The master's rotation is one higher than the protocol's direction. For example,
            // rotation 1 gives direction 0, and rotation 4 gives direction 3. Floor rotation on
            // line 103 is copied without this shift.
            __retobj.unit_list[i].direction		= unitsClass[i].rotation - 1;
            __retobj.unit_list[i].status		= 0;
            __retobj.unit_list[i].build_end_time	= 0;				
            __retobj.unit_list[i].boost_start_time	= 0;	
            __retobj.unit_list[i].boost_end_time	= 0;		
            __retobj.unit_list[i].remove_end_time	= 0;
            __retobj.unit_list[i].resource_collected_time = 0;
            // gem comes from the master row, while is_used and is_destroyed are always false, so
            // every unit starts out intact and unused.
            __retobj.unit_list[i].gem = unitsClass[i].gem;
            __retobj.unit_list[i].is_used		= false;
            __retobj.unit_list[i].is_destroyed = false;
        }
        // Same rule as for floors: taken from the last element in order. An empty unit array
        // throws here, and the callback is never called.
        __retobj.last_unit_id = unitsClass[unitsClass.Length - 1].id;

        // The callback is called only after both lists are fully built, so the caller never sees a
        // partial layout.
        if(null != callback) { callback(__retobj, AsyncRequestError.Success); }
    }

    //! サーバ時間を取得
    //! @param[in]	req	リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void ServerTime(GameServer.Protocol.ServerTime.Request req, AsyncCallback<GameServer.Protocol.ServerTime.Response> callback)
        { base.OpenSendPacket(req, "/servertime", callback); }

    //! コマンド処理リクエスト
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void Command(GameServer.Protocol.Command.Request req, AsyncCallback<GameServer.Protocol.Command.Response> callback)
        { this._OpenSendPacket(req, "/command", callback); }

    //! ユニットの時間経過処理(建設、取壊し)完了処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserUnitsNotifyCompletion(GameServer.Protocol.UserUnitsNotifyCompletion.Request req, AsyncCallback<GameServer.Protocol.UserUnitsNotifyCompletion.Response> callback)
        { this._OpenSendPacket(req, "/user_units/notify_completion", callback); }

    //! トレード処理(リソース変換)
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserResourcesExchangeGem(GameServer.Protocol.UserResourcesExchangeGem.Request req, AsyncCallback<GameServer.Protocol.UserResourcesExchangeGem.Response> callback)
        { this._OpenSendPacket(req, "/user_resources/exchange_gem", callback); }

    //! 【ユーザモンスター】精錬
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserMonstersRefine(GameServer.Protocol.UserMonstersRefine.Request req, AsyncCallback<GameServer.Protocol.UserMonstersRefine.Response> callback)
        { this._OpenSendPacket(req, "/user_monsters/refine", callback); }

    //! 【ユーザモンスター】精錬のキャンセル
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserMonstersCancel(GameServer.Protocol.UserMonstersCancel.Request req, AsyncCallback<GameServer.Protocol.UserMonstersCancel.Response> callback)
        { this._OpenSendPacket(req, "/user_monsters/cancel", callback); }

    //! 【ユーザモンスター】精錬を完了させます
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserMonstersFinish(GameServer.Protocol.UserMonstersFinish.Request req, AsyncCallback<GameServer.Protocol.UserMonstersFinish.Response> callback)
        { this._OpenSendPacket(req, "/user_monsters/finish", callback); }

    //! 【ユーザモンスター】精錬結果を破棄する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserMonstersRemove(GameServer.Protocol.UserMonstersRemove.Request req, AsyncCallback<GameServer.Protocol.UserMonstersRemove.Response> callback)
        { this._OpenSendPacket(req, "/user_monsters/remove", callback); }

    //! 【ユーザモンスター】複数精錬結果を破棄する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserMonstersRemoves(GameServer.Protocol.UserMonstersRemoves.Request req, AsyncCallback<GameServer.Protocol.UserMonstersRemoves.Response> callback)
        { this._OpenSendPacket(req, "/user_monsters/removes", callback); }

    //! 【ユーザモンスター】再精錬
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserMonstersRerefine(GameServer.Protocol.UserMonstersRerefine.Request req, AsyncCallback<GameServer.Protocol.UserMonstersRerefine.Response> callback)
        { this._OpenSendPacket(req, "/user_monsters/re_refine", callback); }

    //! 【ユーザスペル】精錬
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSpellRefine(GameServer.Protocol.UserSpellRefine.Request req, AsyncCallback<GameServer.Protocol.UserSpellRefine.Response> callback)
        { this._OpenSendPacket(req, "/user_spells/refine", callback); }

    //! 【ユーザスペル】精錬のキャンセル
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSpellCancel(GameServer.Protocol.UserSpellCancel.Request req, AsyncCallback<GameServer.Protocol.UserSpellCancel.Response> callback)
        { this._OpenSendPacket(req, "/user_spells/cancel", callback); }

    //! 【ユーザスペル】精錬を完了させます
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSpellFinish(GameServer.Protocol.UserSpellFinish.Request req, AsyncCallback<GameServer.Protocol.UserSpellFinish.Response> callback)
        { this._OpenSendPacket(req, "/user_spells/finish", callback); }

    //! 【ユーザスペル】使用
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSpellsUse(GameServer.Protocol.UserSpellsUse.Request req, AsyncCallback<GameServer.Protocol.UserSpellsUse.Response> callback)
        { this._OpenSendPacket(req, "/user_spells/use", callback); }

    //! 【ユーザ強化素材】開発開始
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserEnhancersResearch(GameServer.Protocol.UserEnhancersResearch.Request req, AsyncCallback<GameServer.Protocol.UserEnhancersResearch.Response> callback)
        { this._OpenSendPacket(req, "/user_enhancers/research", callback); }

    //! 【ユーザ強化素材】開発を即時完了にする
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserEnhancersFinish(GameServer.Protocol.UserEnhancersFinish.Request req, AsyncCallback<GameServer.Protocol.UserEnhancersFinish.Response> callback)
        { this._OpenSendPacket(req, "/user_enhancers/finish", callback); }

    //! ストア開始前処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void StoresBefore(GameServer.Protocol.StoresBefore.Request req, AsyncCallback<GameServer.Protocol.StoresBefore.Response> callback)
        { this._OpenSendPacket(req, "/stores/before", callback); }

    //! ストア課金処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void StoresBegin(GameServer.Protocol.StoresBegin.Request req, AsyncCallback<GameServer.Protocol.StoresBegin.Response> callback)
        { this._OpenSendPacket(req, "/stores/begin", callback); }

    //! 課金完了処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void StoresEnd(GameServer.Protocol.StoresEnd.Request req, AsyncCallback<GameServer.Protocol.StoresEnd.Response> callback)
        { this._OpenSendPacket(req, "/stores/end", callback); }

    //! シールドの購入
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void ShieldsPurchase(GameServer.Protocol.ShieldsPurchase.Request req, AsyncCallback<GameServer.Protocol.ShieldsPurchase.Response> callback)
        { this._OpenSendPacket(req, "/shields/purchase", callback); }

    //! アイテム買取処理(チュートリアルでは何もしない)
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserItemsPurchase(GameServer.Protocol.UserItemsPurchase.Request req, AsyncCallback<GameServer.Protocol.UserItemsPurchase.Response> callback)
        { }

    //! ユーザーのプラットフォーム情報一覧を取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserPlatformInfo(GameServer.Protocol.UserPlatformInfo.Request req, AsyncCallback<GameServer.Protocol.UserPlatformInfo.Response> callback)
        { this._OpenSendPacket(req, "/user_platforms/get_user", callback); }

    //! プラットフォームに登録
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserPlatformRegist(GameServer.Protocol.UserPlatformRegist.Request req, AsyncCallback<GameServer.Protocol.UserPlatformRegist.Response> callback)
        { base.OpenSendPacket(req, "/user_platforms/regist", callback); }

    //! 別の認証システムから引き継ぎを行う
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserPlatformMigration(GameServer.Protocol.UserPlatformMigration.Request req, AsyncCallback<GameServer.Protocol.UserPlatformMigration.Response> callback)
        { this._OpenSendPacket(req, "/user_platforms/migration", callback); }

    //! 引き継ぎコードを発行
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserPlatformIssueMigrationCode(GameServer.Protocol.UserPlatformIssueMigrationCode.Request req, AsyncCallback<GameServer.Protocol.UserPlatformIssueMigrationCode.Response> callback)
        { this._OpenSendPacket(req, "/user_platforms/issue_migration_code", callback); }

    //! Facebookアカウント連携
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFacebookAccountConnect(GameServer.Protocol.UserFacebookAccountConnect.Request req, AsyncCallback<GameServer.Protocol.UserFacebookAccountConnect.Response> callback)
        { this._OpenSendPacket(req, "/facebook_accounts/connect", callback); }

    //! Facebookアカウント連携解除
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFacebookAccountDisconnect(GameServer.Protocol.UserFacebookAccountDisconnect.Request req, AsyncCallback<GameServer.Protocol.UserFacebookAccountDisconnect.Response> callback)
        { this._OpenSendPacket(req, "/facebook_accounts/disconnect", callback); }

    //! 期間限定Shopの一覧を取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void TimeLimitedShopsItems(GameServer.Protocol.TimeLimitedShopsItems.Request req, AsyncCallback<GameServer.Protocol.TimeLimitedShopsItems.Response> callback)
        { this._OpenSendPacket(req, "/time_limited_shops/items", callback); }

    //! 期間限定Shopの購入
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void TimeLimitedShopsPurchase(GameServer.Protocol.TimeLimitedShopsPurchase.Request req, AsyncCallback<GameServer.Protocol.TimeLimitedShopsPurchase.Response> callback)
        { this._OpenSendPacket(req, "/time_limited_shops/purchase", callback); }

    //! 期間限定Shopのリセット(即時更新&即時時間短縮)
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void TimeLimitedShopsReset(GameServer.Protocol.TimeLimitedShopsReset.Request req, AsyncCallback<GameServer.Protocol.TimeLimitedShopsReset.Response> callback)
        { this._OpenSendPacket(req, "/time_limited_shops/reset", callback); }

    //! 一致モードマッチング相手情報
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void CheatsMatchingUserInfo(GameServer.Protocol.CheatsMatchingUserInfo.Request req, AsyncCallback<GameServer.Protocol.CheatsMatchingUserInfo.Response> callback)
        { this._OpenSendPacket(req, "/cheats/matching_user_info", callback); }

    //! 【ユーザ鍛冶】鍛冶開始
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserForgesForge(GameServer.Protocol.UserForgesForge.Request req, AsyncCallback<GameServer.Protocol.UserForgesForge.Response> callback) {
        // Forging always yields the single equipment id fixed in the tutorial master, whatever the
        // request asks for. No server round trip takes place.
        GameServer.Protocol.UserForgesForge.Response __retobj = new GameServer.Protocol.UserForgesForge.Response();
        __retobj.mst_equipment_id = WorkerMasterData.instance.tutorial.forge_equipment_master_id;
        // An empty array, not null, so callers can loop over the bonus parameters without a null
        // check.
        __retobj.bonus_params = new TALDAREN.Network.CommonResponse.SubDescription.BonusParam[0];
        // A null callback is skipped, so the forge result is simply discarded.
        if(null != callback) { callback(__retobj, AsyncRequestError.Success); }
    }

    //! 【ユーザ鍛冶】鍛冶をすぐに完了
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserForgesFinish(GameServer.Protocol.UserForgesFinish.Request req, AsyncCallback<GameServer.Protocol.UserForgesFinish.Response> callback)
        { this._OpenSendPacket(req, "/user_forges/finish", callback); }

    //! 【ユーザ鍛冶】装備受取
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserForgesGet(GameServer.Protocol.UserForgesGet.Request req, AsyncCallback<GameServer.Protocol.UserForgesGet.Response> callback)
        { this._OpenSendPacket(req, "/user_forges/get", callback); }

    //! 【ユーザ鍛冶】装備分解
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserForgesApart(GameServer.Protocol.UserForgesApart.Request req, AsyncCallback<GameServer.Protocol.UserForgesApart.Response> callback)
        { this._OpenSendPacket(req, "/user_forges/apart", callback); }

    //! 【ユーザ鍛冶】NEWフラグ下げ
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserForgesDownNewFlag(GameServer.Protocol.UserForgesDownNewFlag.Request req, AsyncCallback<GameServer.Protocol.UserForgesDownNewFlag.Response> callback)
        { this._OpenSendPacket(req, "/user_forges/down_new_flag", callback); }

    //! 【ユーザ鍛冶】入手済み装備リスト			
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserForgesAcquiredList(GameServer.Protocol.UserForgesAcquiredList.Request req, AsyncCallback<GameServer.Protocol.UserForgesAcquiredList.Response> callback)
        { this._OpenSendPacket(req, "/user_forges/acquired_list", callback); }

    //! 【一致】一致リクエスト
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void AttackFindMatch(GameServer.Protocol.AttackFindMatch.Request req, AsyncCallback<GameServer.Protocol.AttackFindMatch.Response> callback)
        { this._OpenSendPacket(req, "/attack/find_a_match", callback); }

    //! 一致モード：ステージ開始時に呼ぶRoomClassを取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsMyself(GameServer.Protocol.RoomsMyself.Request req, AsyncCallback<GameServer.Protocol.RoomsMyself.Response> callback)
        { this._OpenSendPacket(req, "/rooms/myself", callback); }

    //! 【一致】戦闘結果
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void AttackResult(GameServer.Protocol.AttackResult.Request req, AsyncCallback<GameServer.Protocol.AttackResult.Response> callback)
        { this._OpenSendPacket(req, "/attack/result", callback); }

    //! プレイヤー外見変更
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void PlayersChangeFigure(GameServer.Protocol.PlayersChangeFigure.Request req, AsyncCallback<GameServer.Protocol.PlayersChangeFigure.Response> callback)
        { this._OpenSendPacket(req, "/players/change_figure", callback); }

    //! チュートリアル終了(チュートリアル終了の情報を保存する)
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void TutorialSimpleEnd(GameServer.Protocol.TutorialSimpleEnd.Request req, AsyncCallback<GameServer.Protocol.TutorialSimpleEnd.Response> callback)
        { this._OpenSendPacket(req, "/tutorial/simple_end", callback); }

    //! 【ユーザデッキ】装備変更
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserDecksEquip(GameServer.Protocol.UserDecksEquip.Request req, AsyncCallback<GameServer.Protocol.UserDecksEquip.Response> callback)
        { this._OpenSendPacket(req, "/user_decks/equip", callback); }

    //! 【ユーザデッキ】装備をスロット間で交換
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserDecksChangeSlot(GameServer.Protocol.UserDecksChangeSlot.Request req, AsyncCallback<GameServer.Protocol.UserDecksChangeSlot.Response> callback)
        { this._OpenSendPacket(req, "/user_decks/change_slot", callback); }

    //! 【ユーザデッキ】デッキに編成している戦士の名前をセット
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserDecksSetInformations(GameServer.Protocol.UserDecksSetInformations.Request req, AsyncCallback<GameServer.Protocol.UserDecksSetInformations.Response> callback)
        { this._OpenSendPacket(req, "/user_decks/set_informations", callback); }

    //! 【ユーザデッキ】クリック会話に使用するID設定
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserDecksSetSimpleChatIds(GameServer.Protocol.UserDecksSetSimpleChatIds.Request req, AsyncCallback<GameServer.Protocol.UserDecksSetSimpleChatIds.Response> callback)
        { this._OpenSendPacket(req, "/user_decks/set_simple_chat_ids", callback); }

    //! 【ユーザ装備】分解
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserEquipmentsApart(GameServer.Protocol.UserEquipmentsApart.Request req, AsyncCallback<GameServer.Protocol.UserEquipmentsApart.Response> callback)
        { this._OpenSendPacket(req, "/user_equipments/apart", callback); }

    //! 【ユーザ装備】マイフェイバリット保存
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserEquipmentsRegisterFavorites(GameServer.Protocol.UserEquipmentsRegisterFavorites.Request req, AsyncCallback<GameServer.Protocol.UserEquipmentsRegisterFavorites.Response> callback)
        { this._OpenSendPacket(req, "/user_equipments/register_favorites", callback); }

    //! 【ユーザ装備】マイフェイバリット削除
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserEquipmentsUnregisterFavorites(GameServer.Protocol.UserEquipmentsUnregisterFavorites.Request req, AsyncCallback<GameServer.Protocol.UserEquipmentsUnregisterFavorites.Response> callback)
        { this._OpenSendPacket(req, "/user_equipments/unregister_favorites", callback); }

    //! 【ユーザ装備】マイフェイバリット設定
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserEquipmentsSetFavorites(GameServer.Protocol.UserEquipmentsSetFavorites.Request req, AsyncCallback<GameServer.Protocol.UserEquipmentsSetFavorites.Response> callback)
        { this._OpenSendPacket(req, "/user_equipments/set_favorites", callback); }

    //! 収納を増やす
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UsersBagExtend(GameServer.Protocol.UsersBagExtend.Request req, AsyncCallback<GameServer.Protocol.UsersBagExtend.Response> callback)
        { this._OpenSendPacket(req, "/users/bag_extend", callback); }

    //! 【ユーザ】プロフィールコメント変更
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UsersSetProfileComment(GameServer.Protocol.UsersSetProfileComment.Request req, AsyncCallback<GameServer.Protocol.UsersSetProfileComment.Response> callback)
        { this._OpenSendPacket(req, "/users/set_profile_comment", callback); }

    //! 【ユーザイベントチュートリアル】チュートリアルクリア
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserEventTurorialsClear(GameServer.Protocol.UserEventTurorialsClear.Request req, AsyncCallback<GameServer.Protocol.UserEventTurorialsClear.Response> callback)
        { this._OpenSendPacket(req, "/user_event_tutorials/clear", callback); }

    //! 【戦闘ログ】リスト一覧取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void BattleLogsList(GameServer.Protocol.BattleLogsList.Request req, AsyncCallback<GameServer.Protocol.BattleLogsList.Response> callback)
        { this._OpenSendPacket(req, "/battle_logs/list", callback); }

    //! 【戦闘ログ】詳細取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void BattleLogsRead(GameServer.Protocol.BattleLogsRead.Request req, AsyncCallback<GameServer.Protocol.BattleLogsRead.Response> callback)
        { this._OpenSendPacket(req, "/battle_logs/read", callback); }

    //! 【戦闘ログ】複数既読化
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void BattleLogsReads(GameServer.Protocol.BattleLogsReads.Request req, AsyncCallback<GameServer.Protocol.BattleLogsReads.Response> callback)
        { this._OpenSendPacket(req, "/battle_logs/reads", callback); }

    //! リプレイ一覧取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void ReplaysList(GameServer.Protocol.ReplaysList.Request req, AsyncCallback<GameServer.Protocol.ReplaysList.Response> callback)
        { this._OpenSendPacket(req, "/replays/list", callback); }

    //! リプレイ未読数取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void ReplaysLatestCount(GameServer.Protocol.ReplaysLatestCount.Request req, AsyncCallback<GameServer.Protocol.ReplaysLatestCount.Response> callback)
        { this._OpenSendPacket(req, "/replays/latest_count", callback); }

    //! 既読時間変更
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void ReplaysChangeLatestTime(GameServer.Protocol.ReplaysChangeLatestTime.Request req, AsyncCallback<GameServer.Protocol.ReplaysChangeLatestTime.Response> callback)
        { this._OpenSendPacket(req, "/replays/change_latest_time", callback); }

    //! TOPお知らせメッセージ取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesTop(GameServer.Protocol.MessagesTop.Request req, AsyncCallback<GameServer.Protocol.MessagesTop.Response> callback)
        { this._OpenSendPacket(req, "/messages_top", callback); }

    //! プレゼント受取処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesPresentGet(GameServer.Protocol.MessagesPresentGet.Request req, AsyncCallback<GameServer.Protocol.MessagesPresentGet.Response> callback)
        { this._OpenSendPacket(req, "/messages/present_get", callback); }

    //! プレゼント一覧取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesPresentList(GameServer.Protocol.MessagesPresentList.Request req, AsyncCallback<GameServer.Protocol.MessagesPresentList.Response> callback)
        { this._OpenSendPacket(req, "/messages/present_list", callback); }

    //! 【プレゼント】プレゼントの未受取(NEW)フラグ下げ
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesPresentDownIsNew(GameServer.Protocol.MessagesPresentDownIsNew.Request req, AsyncCallback<GameServer.Protocol.MessagesPresentDownIsNew.Response> callback)
        { this._OpenSendPacket(req, "/messages/present_down_is_new", callback); }

    //! お知らせ一覧取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesList(GameServer.Protocol.MessagesList.Request req, AsyncCallback<GameServer.Protocol.MessagesList.Response> callback)
        { this._OpenSendPacket(req, "/messages/list", callback); }

    //! お知らせ既読処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesRead(GameServer.Protocol.MessagesRead.Request req, AsyncCallback<GameServer.Protocol.MessagesRead.Response> callback)
        { this._OpenSendPacket(req, "/messages/read", callback); }

    //! プレゼント受取時間更新処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesChangePresentLatestTime(GameServer.Protocol.MessagesChangePresentLatestTime.Request req, AsyncCallback<GameServer.Protocol.MessagesChangePresentLatestTime.Response> callback)
        { this._OpenSendPacket(req, "/messages/change_present_latest_time", callback); }

    //! お知らせ受取時間更新処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesChangeNewsLatestTime(GameServer.Protocol.MessagesChangeNewsLatestTime.Request req, AsyncCallback<GameServer.Protocol.MessagesChangeNewsLatestTime.Response> callback)
        { this._OpenSendPacket(req, "/messages/change_news_latest_time", callback); }

    //! メッセージ受取時間更新処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void MessagesChangeMessageLatestTime(GameServer.Protocol.MessagesChangeMessageLatestTime.Request req, AsyncCallback<GameServer.Protocol.MessagesChangeMessageLatestTime.Response> callback)
        { this._OpenSendPacket(req, "/messages/change_message_latest_time", callback); }

    //! 【ユーザ城壁】城壁作成
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFloorsCreate(GameServer.Protocol.UserFloorsCreate.Request req, AsyncCallback<GameServer.Protocol.UserFloorsCreate.Response> callback)
        { this._OpenSendPacket(req, "/user_floors/create", callback); }

    //! 【ユーザ城壁】アクティブな城壁の変更
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFloorsChange(GameServer.Protocol.UserFloorsChange.Request req, AsyncCallback<GameServer.Protocol.UserFloorsChange.Response> callback)
        { this._OpenSendPacket(req, "/user_floors/change", callback); }

    //! 【ユーザ城壁】城壁変更
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFloorsEdit(GameServer.Protocol.UserFloorsEdit.Request req, AsyncCallback<GameServer.Protocol.UserFloorsEdit.Response> callback)
        { this._OpenSendPacket(req, "/user_floors/edit", callback); }

    //! 【ユーザスキル】スキルの解放
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSkillsUnlock(GameServer.Protocol.UserSkillsUnlock.Request req, AsyncCallback<GameServer.Protocol.UserSkillsUnlock.Response> callback)
        { this._OpenSendPacket(req, "/user_skills/unlock", callback); }

    //! 【ユーザスキル】スキルのレベルアップ
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSkillsLevelup(GameServer.Protocol.UserSkillsLevelup.Request req, AsyncCallback<GameServer.Protocol.UserSkillsLevelup.Response> callback)
        { this._OpenSendPacket(req, "/user_skills/levelup", callback); }

    //! 【ユーザスキル】スキルの初期化
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSkillsReset(GameServer.Protocol.UserSkillsReset.Request req, AsyncCallback<GameServer.Protocol.UserSkillsReset.Response> callback)
        { this._OpenSendPacket(req, "/user_skills/reset", callback); }

    //! 【ユーザスキル】スキルの一括解放
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSkillsUnlocks(GameServer.Protocol.UserSkillsUnlocks.Request req, AsyncCallback<GameServer.Protocol.UserSkillsUnlocks.Response> callback)
        { this._OpenSendPacket(req, "/user_skills/unlocks", callback); }

    //! ルーム作成
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsCreate(GameServer.Protocol.RoomsCreate.Request req, AsyncCallback<GameServer.Protocol.RoomsCreate.Response> callback)
        { this._OpenSendPacket(req, "/rooms/create", callback); }

    //! プライベートルーム解放
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsUnlockPrivate(GameServer.Protocol.RoomsUnlockPrivate.Request req, AsyncCallback<GameServer.Protocol.RoomsUnlockPrivate.Response> callback)
        { this._OpenSendPacket(req, "/rooms/unlock_private", callback); }

    //! ルーム一覧取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsList(GameServer.Protocol.RoomsList.Request req, AsyncCallback<GameServer.Protocol.RoomsList.Response> callback)
        { this._OpenSendPacket(req, "/rooms/list", callback); }

    //! プライベートルーム検索
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsSearch(GameServer.Protocol.RoomsSearch.Request req, AsyncCallback<GameServer.Protocol.RoomsSearch.Response> callback)
        { this._OpenSendPacket(req, "/rooms/search", callback); }

    //! ルーム入室
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsJoin(GameServer.Protocol.RoomsJoin.Request req, AsyncCallback<GameServer.Protocol.RoomsJoin.Response> callback)
        { this._OpenSendPacket(req, "/rooms/join", callback); }

    //! フリーモード：リザルト画面でOKを押すと呼ばれます
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsResult(GameServer.Protocol.RoomsResult.Request req, AsyncCallback<GameServer.Protocol.RoomsResult.Response> callback)
        { this._OpenSendPacket(req, "/rooms/result", callback); }

    //! 対戦相手の情報を取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsMatchingUserInfo(GameServer.Protocol.RoomsMatchingUserInfo.Request req, AsyncCallback<GameServer.Protocol.RoomsMatchingUserInfo.Response> callback)
        { this._OpenSendPacket(req, "/rooms/matching_user_info", callback); }

    //! 【ルーム】フリールームで一緒に戦った人のプレイヤー情報一覧
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsPrivateUsers(GameServer.Protocol.RoomsPrivateUsers.Request req, AsyncCallback<GameServer.Protocol.RoomsPrivateUsers.Response> callback)
        { this._OpenSendPacket(req, "/rooms/private_users", callback); }

    //! 【クエスト】クエスト一覧
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void QuestsList(GameServer.Protocol.QuestsList.Request req, AsyncCallback<GameServer.Protocol.QuestsList.Response> callback)
        { this._OpenSendPacket(req, "/quests/list", callback); }

    //! 【クエスト】クエスト報酬受取
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void QuestsReceive(GameServer.Protocol.QuestsReceive.Request req, AsyncCallback<GameServer.Protocol.QuestsReceive.Response> callback)
        { this._OpenSendPacket(req, "/quests/receive", callback); }

    //! 【クエスト】クエスト達成済みに更新
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void QuestsSuccess(GameServer.Protocol.QuestsSuccess.Request req, AsyncCallback<GameServer.Protocol.QuestsSuccess.Response> callback)
        { this._OpenSendPacket(req, "/quests/success", callback); }

    //! 【クエスト】消化バトルリスト
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void QuestsClearList(GameServer.Protocol.QuestsClearList.Request req, AsyncCallback<GameServer.Protocol.QuestsClearList.Response> callback)
        { this._OpenSendPacket(req, "/quests/clear_list", callback); }

    //! 部屋取得用生存通知
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoomsKeepAlive(GameServer.Protocol.RoomsKeepAlive.Request req, AsyncCallback<GameServer.Protocol.RoomsKeepAlive.Response> callback)
        { this._OpenSendPacket(req, "/users/keepalive", callback); }

    //! ルーティン処理/サーバから特定期間ごとに通信させるための処理
    //! @param[in]	isInit		サーバ側で定期更新を起動させるかフラグ
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RoutineGet(bool isInit, GameServer.Protocol.RoutineSubscription.Request req, AsyncCallback<GameServer.Protocol.RoutineSubscription.Response> callback)
        { this._OpenSendPacket(req, "/routine/get", callback); }

    //! グローバルチャット投稿
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GlobalChatsPost(GameServer.Protocol.GlobalChatsPost.Request req, AsyncCallback<GameServer.Protocol.GlobalChatsPost.Response> callback)
        { this._OpenSendPacket(req, "/global_chats/post", callback); }

    //！グローバルチャット通報
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GlobalChatsReport(GameServer.Protocol.GlobalChatsReport.Request req, AsyncCallback<GameServer.Protocol.GlobalChatsReport.Response> callback)
        { this._OpenSendPacket(req, "/global_chats/report", callback); }

    //! フレンドチャット投稿
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void FriendMessagesPost(GameServer.Protocol.FriendMessagesPost.Request req, AsyncCallback<GameServer.Protocol.FriendMessagesPost.Response> callback)
        { this._OpenSendPacket(req, "/friend_messages/post", callback); }

    //！フレンドメッセージ通報
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void FriendMessagesReport(GameServer.Protocol.FriendMessagesReport.Request req, AsyncCallback<GameServer.Protocol.FriendMessagesReport.Response> callback)
        { this._OpenSendPacket(req, "/friend_messages/report", callback); }

    //! ギルドチャット投稿
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildChatsPost(GameServer.Protocol.GuildChatsPost.Request req, AsyncCallback<GameServer.Protocol.GuildChatsPost.Response> callback)
        { this._OpenSendPacket(req, "/guild_chats/post", callback); }

    //! ギルドチャット通報
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildChatsReport(GameServer.Protocol.GuildChatsReport.Request req, AsyncCallback<GameServer.Protocol.GuildChatsReport.Response> callback)
        { this._OpenSendPacket(req, "/guild_chats/report", callback); }

    //! 【ギルド】ステータス取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsStatus(GameServer.Protocol.GuildsStatus.Request req, AsyncCallback<GameServer.Protocol.GuildsStatus.Response> callback)
        { this._OpenSendPacket(req, "/guilds/status", callback); }

    //! 【ギルド】おすすめ一覧取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsRecommended(GameServer.Protocol.GuildsRecommended.Request req, AsyncCallback<GameServer.Protocol.GuildsRecommended.Response> callback)
        { this._OpenSendPacket(req, "/guilds/recommended", callback); }

    //! 【ギルド】ギルドに加入申請する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsApply(GameServer.Protocol.GuildsApply.Request req, AsyncCallback<GameServer.Protocol.GuildsApply.Response> callback)
        { this._OpenSendPacket(req, "/guilds/apply", callback); }

    //! 【ギルド】ギルドへの申請を取り下げる
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsApplyCancel(GameServer.Protocol.GuildsApplyCancel.Request req, AsyncCallback<GameServer.Protocol.GuildsApplyCancel.Response> callback)
        { this._OpenSendPacket(req, "/guilds/apply_cancel", callback); }

    //! 【ギルド】加入申請者一覧処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsApplyList(GameServer.Protocol.GuildsApplyList.Request req, AsyncCallback<GameServer.Protocol.GuildsApplyList.Response> callback)
        { this._OpenSendPacket(req, "/guilds/apply_list", callback); }

    //! 【ギルド】加入許可が必要な申請者一覧
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsApplyWaitConcedeList(GameServer.Protocol.GuildsApplyWaitConcedeList.Request req, AsyncCallback<GameServer.Protocol.GuildsApplyWaitConcedeList.Response> callback)
        { this._OpenSendPacket(req, "/guilds/apply_wait_concede_list", callback); }

    //! 【ギルド】加入申請者を承認する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsApplyConcede(GameServer.Protocol.GuildsApplyConcede.Request req, AsyncCallback<GameServer.Protocol.GuildsApplyConcede.Response> callback)
        { this._OpenSendPacket(req, "/guilds/apply_concede", callback); }

    //! 【ギルド】加入申請者を拒否する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsApplyReject(GameServer.Protocol.GuildsApplyReject.Request req, AsyncCallback<GameServer.Protocol.GuildsApplyReject.Response> callback)
        { this._OpenSendPacket(req, "/guilds/apply_reject", callback); }

    //! 【ギルド】ギルドマスター禅譲
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsAppointLeader(GameServer.Protocol.GuildsAppointLeader.Request req, AsyncCallback<GameServer.Protocol.GuildsAppointLeader.Response> callback)
        { this._OpenSendPacket(req, "/guilds/appoint_leader", callback); }

    //! 【ギルド】副ギルドマスター任命
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsAppointSubleader(GameServer.Protocol.GuildsAppointSubleader.Request req, AsyncCallback<GameServer.Protocol.GuildsAppointSubleader.Response> callback)
        { this._OpenSendPacket(req, "/guilds/appoint_subleader", callback); }

    //! 【ギルド】ギルド作成する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsCreate(GameServer.Protocol.GuildsCreate.Request req, AsyncCallback<GameServer.Protocol.GuildsCreate.Response> callback)
        { this._OpenSendPacket(req, "/guilds/create", callback); }

    //! 【ギルド】ギルドの情報を編集
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsEdit(GameServer.Protocol.GuildsEdit.Request req, AsyncCallback<GameServer.Protocol.GuildsEdit.Response> callback)
        { this._OpenSendPacket(req, "/guilds/edit", callback); }

    //! 【ギルド】ギルドに加入する／許可制でない加入条件を満たす場合は即参加
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsJoin(GameServer.Protocol.GuildsJoin.Request req, AsyncCallback<GameServer.Protocol.GuildsJoin.Response> callback)
        { this._OpenSendPacket(req, "/guilds/join", callback); }

    //! 【ギルド】ギルドから脱退
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsLeave(GameServer.Protocol.GuildsLeave.Request req, AsyncCallback<GameServer.Protocol.GuildsLeave.Response> callback)
        { this._OpenSendPacket(req, "/guilds/leave", callback); }

    //! 【ギルド】一般メンバーの解任
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsForceWithdraw(GameServer.Protocol.GuildsForceWithdraw.Request req, AsyncCallback<GameServer.Protocol.GuildsForceWithdraw.Response> callback)
        { this._OpenSendPacket(req, "/guilds/force_withdraw", callback); }

    //! 【ギルド】ギルドの検索
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsSearch(GameServer.Protocol.GuildsSearch.Request req, AsyncCallback<GameServer.Protocol.GuildsSearch.Response> callback)
        { this._OpenSendPacket(req, "/guilds/search", callback); }

    //! 【ギルド】副ギルドマスターから一般メンバに降格させる
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsDemotionSubleader(GameServer.Protocol.GuildsDemotionSubleader.Request req, AsyncCallback<GameServer.Protocol.GuildsDemotionSubleader.Response> callback)
        { this._OpenSendPacket(req, "/guilds/demotion_subleader", callback); }

    //! 【ギルド】ギルドメッセージ送信
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsSendMessage(GameServer.Protocol.GuildsSendMessage.Request req, AsyncCallback<GameServer.Protocol.GuildsSendMessage.Response> callback)
        { this._OpenSendPacket(req, "/guilds/send_message", callback); }

    //! 【ギルド】ギルドランキング
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildsRanking(GameServer.Protocol.GuildsRanking.Request req, AsyncCallback<GameServer.Protocol.GuildsRanking.Response> callback)
        { this._OpenSendPacket(req, "/guilds/ranking", callback); }

    //! 【ギルド召喚】リスト
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildSummonsList(GameServer.Protocol.GuildSummonsList.Request req, AsyncCallback<GameServer.Protocol.GuildSummonsList.Response> callback)
        { this._OpenSendPacket(req, "/guild_summons/list", callback); }

    //! 【ギルド召喚】詳細
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildSummonsDetail(GameServer.Protocol.GuildSummonsDetail.Request req, AsyncCallback<GameServer.Protocol.GuildSummonsDetail.Response> callback)
        { this._OpenSendPacket(req, "/guild_summons/detail", callback); }

    //! 【ギルド召喚】召喚術を使用する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildSummonsSummon(GameServer.Protocol.GuildSummonsSummon.Request req, AsyncCallback<GameServer.Protocol.GuildSummonsSummon.Response> callback)
        { this._OpenSendPacket(req, "/guild_summons/summon", callback); }

    //! 【ギルド召喚】召喚術の使用をキャンセルする
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildSummonsCancel(GameServer.Protocol.GuildSummonsCancel.Request req, AsyncCallback<GameServer.Protocol.GuildSummonsCancel.Response> callback)
        { this._OpenSendPacket(req, "/guild_summons/cancel", callback); }

    //! 【ギルド召喚】召喚リクエスト送信
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildSummonsCall(GameServer.Protocol.GuildSummonsCall.Request req, AsyncCallback<GameServer.Protocol.GuildSummonsCall.Response> callback)
        { this._OpenSendPacket(req, "/guild_summons/call", callback); }

    //! 【ギルド召喚】クールダウンをすぐに完了させます
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void GuildSummonsFinishCooltime(GameServer.Protocol.GuildSummonsFinishCooltime.Request req, AsyncCallback<GameServer.Protocol.GuildSummonsFinishCooltime.Response> callback)
        { this._OpenSendPacket(req, "/guild_summons/finish_cooltime", callback); }

    //! プレイヤーランキング
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void PlayersRanking(GameServer.Protocol.PlayersRanking.Request req, AsyncCallback<GameServer.Protocol.PlayersRanking.Response> callback)
        { this._OpenSendPacket(req, "/players/ranking", callback); }

    //! リーグ別ランキング
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserLeaguesRanking(GameServer.Protocol.UserLeaguesRanking.Request req, AsyncCallback<GameServer.Protocol.UserLeaguesRanking.Response> callback)
        { this._OpenSendPacket(req, "/user_leagues/ranking", callback); }

    //! Facebookフレンドランキング
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void FacebookAccountsRanking(GameServer.Protocol.FacebookAccountsRanking.Request req, AsyncCallback<GameServer.Protocol.FacebookAccountsRanking.Response> callback)
        { this._OpenSendPacket(req, "/facebook_accounts/ranking", callback); }

    //! 【一致】相手プレイヤーのステータス取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    // note: 自身のプレイヤーデータから相手プレイヤー情報を組み立てて返却します。
    public void PlayersTargetStatus(GameServer.Protocol.PlayersTargetStatus.Request req, AsyncCallback<GameServer.Protocol.PlayersTargetStatus.Response> callback) {
        // The opponent is a mirror of the local player. It is built from the current deck of the
        // player data held in LogicDataBase, so the tutorial battle always faces the player's own
        // name, figure, status and gear.
        GameServer.Protocol.PlayersTargetStatus.Response __retobj = new GameServer.Protocol.PlayersTargetStatus.Response();
        // Every sub-object is created before any field is filled, so the response has no null
        // branches for callers to guard against.
        __retobj.status = new TALDAREN.Network.CommonResponse.SubDescription.Status();

        __retobj.equipments = new TALDAREN.Network.CommonResponse.SubDescription.Equipments();
        __retobj.equipments.wpn_info = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo();
        __retobj.equipments.hlm_info = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo();
        __retobj.equipments.bda_info = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo();
        __retobj.equipments.glv_info = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo();
        __retobj.equipments.bts_info = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo();
        __retobj.equipments.acs_info = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo();

        // The cast assumes that GetPlayerData returns an BrisanixLogicPlayerData. Any other type
        // throws an InvalidCastException, and the callback is never called.
        BrisanixLogicPlayerData lpdc = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        // The deck is chosen by the index that GetDeckIndex gives for deck_slot_id, so the
        // opponent uses whichever deck is currently selected. That index must be within the bounds
        // of brisanixDecks.
        LogicPlayerData.TmpBrisanixDecks dci = lpdc.brisanixDecks[LogicPlayerData.GetDeckIndex(lpdc.deck_slot_id)];
        __retobj.name = lpdc.name;
        // ステータス
        __retobj.status.lv = lpdc.level;
        __retobj.status.exp = lpdc.exp;
        __retobj.status.mp = lpdc.mp;
        // mp_max comes from maxAP, which is a differently named field on the player data.
        __retobj.status.mp_max = lpdc.maxAP;	
        __retobj.status.honor_point = lpdc.honor_point;
        __retobj.status.league_id = lpdc.league_id;
        __retobj.figure = lpdc.figure;

        // 装備
        __retobj.equipments.wpn_info.id = lpdc.brisanixEquipments.GetMasterID(dci.user_weapon_id);
        // Equipment level is always 1, whatever the player's item level is. The same applies to
        // every slot below.
        __retobj.equipments.wpn_info.lv = 1;
        __retobj.equipments.wpn_info.bonus_params = lpdc.brisanixEquipments.GetBonusParameter(dci.user_weapon_id);
        __retobj.equipments.hlm_info.id = lpdc.brisanixEquipments.GetMasterID(dci.hlm_user_armor_id);
        __retobj.equipments.hlm_info.lv = 1;
        __retobj.equipments.hlm_info.bonus_params	= lpdc.brisanixEquipments.GetBonusParameter(dci.hlm_user_armor_id);
        __retobj.equipments.bda_info.id = lpdc.brisanixEquipments.GetMasterID(dci.bda_user_armor_id);
        __retobj.equipments.bda_info.lv = 1;					
        __retobj.equipments.bda_info.bonus_params = lpdc.brisanixEquipments.GetBonusParameter(dci.bda_user_armor_id);
        __retobj.equipments.glv_info.id = lpdc.brisanixEquipments.GetMasterID(dci.glv_user_armor_id);
        __retobj.equipments.glv_info.lv = 1;
        __retobj.equipments.glv_info.bonus_params = lpdc.brisanixEquipments.GetBonusParameter(dci.glv_user_armor_id);
        __retobj.equipments.bts_info.id = lpdc.brisanixEquipments.GetMasterID(dci.bts_user_armor_id);
        __retobj.equipments.bts_info.lv = 1;
        __retobj.equipments.bts_info.bonus_params = lpdc.brisanixEquipments.GetBonusParameter(dci.bts_user_armor_id);
        __retobj.equipments.acs_info.id = lpdc.brisanixEquipments.GetMasterID(dci.user_accessory_id);
        __retobj.equipments.acs_info.lv = 1;
        __retobj.equipments.acs_info.bonus_params = lpdc.brisanixEquipments.GetBonusParameter(dci.user_accessory_id);

        // Magics are always empty, so the mirrored opponent never has any.
        __retobj.equipments.mgc	= new TALDAREN.Network.CommonResponse.SubDescription.Magics[0];

        // チュートリアル用スキル一覧
	    List<TALDAREN.Network.CommonResponse.SubDescription.Skills> tmp_active_skills	= new List<TALDAREN.Network.CommonResponse.SubDescription.Skills>();
	    List<TALDAREN.Network.CommonResponse.SubDescription.Skills> tmp_pasive_skills	= new List<TALDAREN.Network.CommonResponse.SubDescription.Skills>();
        // Active skills follow the order of active_skill_ids in the deck. Each one takes the level
        // of the first owned skill with the same id, and later duplicates in lpdc.skills are
        // ignored. If a skill id is in the deck but not owned, lv keeps whatever value the Skills
        // constructor gives it.
        foreach(int a_ascl in dci.active_skill_ids) {
            TALDAREN.Network.CommonResponse.SubDescription.Skills skInstance = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
            skInstance.id = a_ascl;
            foreach(GameServer.Protocol.PlayersStatus.Response.Skill a in lpdc.skills) {
                if(a.skill_id == a_ascl) { skInstance.lv = a.lv; break; }
            }
            tmp_active_skills.Add(skInstance);
        }

        // Passive skills are not taken from the deck. Every owned skill whose master entry has a
        // non-null passive_skill is added, in the order of lpdc.skills. Each owned skill_id must
        // exist in skillMaster, or the lookup aborts the response.
        foreach(GameServer.Protocol.PlayersStatus.Response.Skill psInstance in lpdc.skills) {
            SkillMaster.PassiveSkill psmaster = WorkerMasterData.instance.skillMaster[psInstance.skill_id].passive_skill;
            if(psmaster != null) {
                TALDAREN.Network.CommonResponse.SubDescription.Skills skInstance = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
                skInstance.id = psInstance.skill_id;
                // Passive skills are always sent at level 0, even when the player's skill entry
                // has a higher level.
                skInstance.lv = 0;
                tmp_pasive_skills.Add(skInstance);
            }
        }
        // The lists are converted to arrays, so an empty result is sent as a zero-length array
        // rather than null.
        __retobj.equipments.askl = tmp_active_skills.ToArray();		
        __retobj.equipments.pskl = tmp_pasive_skills.ToArray();

        // Called once, after the full mirror is built. A null callback is skipped.
        if(null != callback) { callback(__retobj, AsyncRequestError.Success); }
    }

    //! ユーザチャレンジステージ/指定の獲得コインのステージ詳細情報を取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserChallengeStagesDetail(GameServer.Protocol.UserChallengeStagesDetail.Request req, AsyncCallback<GameServer.Protocol.UserChallengeStagesDetail.Response> callback)
        { this._OpenSendPacket(req, "/user_challenge_stages/detail", callback); }

    //! ユーザチャレンジステージ開始
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserChallengeStageStart(GameServer.Protocol.UserChallengeStagesStart.Request req, AsyncCallback<GameServer.Protocol.UserChallengeStagesStart.Response> callback)
        { this._OpenSendPacket(req, "/user_challenge_stages/start", callback); }

    //! ユーザチャレンジステージ結果
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserChallengeStagesResult(GameServer.Protocol.UserChallengeStagesResult.Request req, AsyncCallback<GameServer.Protocol.UserChallengeStagesResult.Response> callback)
        { this._OpenSendPacket(req, "/user_challenge_stages/result", callback); }

    //! 【ユーザチャレンジステージ】スペル使用リクエスト
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserChallengeStagesUseSpell(GameServer.Protocol.UserChallengeStagesUseSpell.Request req, AsyncCallback<GameServer.Protocol.UserChallengeStagesUseSpell.Response> callback)
        { this._OpenSendPacket(req, "/user_challenge_stages/use_spell", callback); }

    //! 【ユーザチャレンジステージ】攻城戦チュートリアル時のチャレンジステージ情報取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserChallengeStagesDetailForTutorial(GameServer.Protocol.UserChallengeStagesDetailForTutorial.Request req, AsyncCallback<GameServer.Protocol.UserChallengeStagesDetailForTutorial.Response> callback)
        { base.OpenSendPacket(req, "/user_challenge_stages/detail_for_tutorial", callback); }

    //! オーブ購入
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserOrbsPurchase(GameServer.Protocol.UserOrbsPurchase.Request req, AsyncCallback<GameServer.Protocol.UserOrbsPurchase.Response> callback)
        { this._OpenSendPacket(req, "/user_orbs/purchase", callback); }

    //! スピンリスト取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSpinsList(GameServer.Protocol.UserSpinsList.Request req, AsyncCallback<GameServer.Protocol.UserSpinsList.Response> callback)
        { this._OpenSendPacket(req, "/user_spins/list", callback); }

    //! スピンリセット
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSpinsReset(GameServer.Protocol.UserSpinsReset.Request req, AsyncCallback<GameServer.Protocol.UserSpinsReset.Response> callback)
        { this._OpenSendPacket(req, "/user_spins/reset", callback); }

    //! スピンの抽選
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserSpinsSpin(GameServer.Protocol.UserSpinsSpin.Request req, AsyncCallback<GameServer.Protocol.UserSpinsSpin.Response> callback)
        { this._OpenSendPacket(req, "/user_spins/spin", callback); }

    //! フレンドに申請する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFriendsApply(GameServer.Protocol.UserFriendsApply.Request req, AsyncCallback<GameServer.Protocol.UserFriendsApply.Response> callback)
        { this._OpenSendPacket(req, "/user_friends/apply", callback); }

    //! フレンド申請を取り消す
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFriendsApplyCancel(GameServer.Protocol.UserFriendsApplyCancel.Request req, AsyncCallback<GameServer.Protocol.UserFriendsApplyCancel.Response> callback)
        { this._OpenSendPacket(req, "/user_friends/apply_cancel", callback); }

    //! フレンド申請を承認する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFriendsConcede(GameServer.Protocol.UserFriendsConcede.Request req, AsyncCallback<GameServer.Protocol.UserFriendsConcede.Response> callback)
        { this._OpenSendPacket(req, "/user_friends/concede", callback); }

    //! フレンド申請を拒否する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFriendsConcedeReject(GameServer.Protocol.UserFriendsConcedeReject.Request req, AsyncCallback<GameServer.Protocol.UserFriendsConcedeReject.Response> callback)
        { this._OpenSendPacket(req, "/user_friends/concede_reject", callback); }

    //! フレンドを解除する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFriendsRemove(GameServer.Protocol.UserFriendsRemove.Request req, AsyncCallback<GameServer.Protocol.UserFriendsRemove.Response> callback)
        { this._OpenSendPacket(req, "/user_friends/remove", callback); }

    //! フレンドリストを取得する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFriendsList(GameServer.Protocol.UserFriendsList.Request req, AsyncCallback<GameServer.Protocol.UserFriendsList.Response> callback)
        { this._OpenSendPacket(req, "/user_friends/list", callback); }

    //! フレンドを検索する
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFriendsSearch(GameServer.Protocol.UserFriendsSearch.Request req, AsyncCallback<GameServer.Protocol.UserFriendsSearch.Response> callback)
        { this._OpenSendPacket(req, "/user_friends/search", callback); }

    //! プッシュ通知可否フラグの変更
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserPushNotificationsSetting(GameServer.Protocol.UserPushNotificationsSetting.Request req, AsyncCallback<GameServer.Protocol.UserPushNotificationsSetting.Response> callback)
        { this._OpenSendPacket(req, "/user_push_notifications/setting", callback); }

    //! GRECO用のチュートリアルログを送信
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void TorladexLogsTutorial(GameServer.Protocol.TorladexLogsTutorial.Request req, AsyncCallback<GameServer.Protocol.TorladexLogsTutorial.Response> callback)
        { base.OpenSendPacket(req, "/torladex_logs/tutorial", callback); }

    //! GRECO用のチュートリアルスキップログを送信
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void TorladexLogsTutorialSkip(GameServer.Protocol.TorladexLogsTutorialSkip.Request req, AsyncCallback<GameServer.Protocol.TorladexLogsTutorialSkip.Response> callback)
        { base.OpenSendPacket(req, "/torladex_logs/tutorial_skip", callback); }

    //! 【フロアスキン】フロアスキン購入
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void FloorSkinPurchase(GameServer.Protocol.FloorSkinPurchase.Request req, AsyncCallback<GameServer.Protocol.FloorSkinPurchase.Response> callback)
        { this._OpenSendPacket(req, "/floor_skins/purchase", callback); }

    //! スキン変更処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserFloorsChangeSkin(GameServer.Protocol.UserFloorsChangeSkin.Request req, AsyncCallback<GameServer.Protocol.UserFloorsChangeSkin.Response> callback)
        { this._OpenSendPacket(req, "/user_floors/purchase", callback); }

    //! 【ユーザーポーチ】ポーチの購入
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void PouchesPurchase(GameServer.Protocol.PouchesPurchase.Request req, AsyncCallback<GameServer.Protocol.PouchesPurchase.Response> callback)
        { this._OpenSendPacket(req, "/pouches/purchase", callback); }

    //! レイドトップ情報取得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidsTop(GameServer.Protocol.RaidsTop.Request req, AsyncCallback<GameServer.Protocol.RaidsTop.Response> callback)
        { this._OpenSendPacket(req, "/raids/top", callback); }

    //! レイドボス作成要求リクエスト
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidsCreateBoss(GameServer.Protocol.RaidsCreateBoss.Request req, AsyncCallback<GameServer.Protocol.RaidsCreateBoss.Response> callback)
        { this._OpenSendPacket(req, "/raids/create_boss", callback); }

    //! 招待リスト
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidsMembers(GameServer.Protocol.RaidsMembers.Request req, AsyncCallback<GameServer.Protocol.RaidsMembers.Response> callback)
        { this._OpenSendPacket(req, "/raids/members", callback); }

    //! レイドランキング
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidsRanking(GameServer.Protocol.RaidsRanking.Request req, AsyncCallback<GameServer.Protocol.RaidsRanking.Response> callback)
        { this._OpenSendPacket(req, "/raids/ranking", callback); }
        
    //! レイドボス参加
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidRoomsCreateOrFind(GameServer.Protocol.RaidRoomsCreateOrFind.Request req, AsyncCallback<GameServer.Protocol.RaidRoomsCreateOrFind.Response> callback)
        { this._OpenSendPacket(req, "/raid_rooms/create_or_find", callback); }

    //! レイドボス退室(ライフ：無し/時間切れで強制退室)の処理
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidRoomsRemove(GameServer.Protocol.RaidRoomsRemove.Request req, AsyncCallback<GameServer.Protocol.RaidRoomsRemove.Response> callback)
        { this._OpenSendPacket(req, "/raid_rooms/remove", callback); }

    //! ボス情報
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidRoomsBossInfo(GameServer.Protocol.RaidRoomsBossInfo.Request req, AsyncCallback<GameServer.Protocol.RaidRoomsBossInfo.Response> callback)
        { this._OpenSendPacket(req, "/raid_rooms/boss_info", callback); }

    //! 個人クエスト一覧
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidQuestsList(GameServer.Protocol.RaidQuestsList.Request req, AsyncCallback<GameServer.Protocol.RaidQuestsList.Response> callback)
        { this._OpenSendPacket(req, "/raid_quests/list", callback); }

    //! クエスト達成
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidQuestsSuccess(GameServer.Protocol.RaidQuestsSuccess.Request req, AsyncCallback<GameServer.Protocol.RaidQuestsSuccess.Response> callback)
        { this._OpenSendPacket(req, "/raid_quests/success", callback); }

    //! クエスト報酬受取
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidQuestsReceive(GameServer.Protocol.RaidQuestsReceive.Request req, AsyncCallback<GameServer.Protocol.RaidQuestsReceive.Response> callback)
        { this._OpenSendPacket(req, "/raid_quests/receive", callback); }

    //! 時系列ログ
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidRoomsLogs(GameServer.Protocol.RaidRoomsLogs.Request req, AsyncCallback<GameServer.Protocol.RaidRoomsLogs.Response> callback)
        { this._OpenSendPacket(req, "/raid_rooms/logs", callback); }

    //! 報酬一覧
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidRewardsList(GameServer.Protocol.RaidRewardsList.Request req, AsyncCallback<GameServer.Protocol.RaidRewardsList.Response> callback)
        { this._OpenSendPacket(req, "/raid_rewards/list", callback); }

    //! レイド報酬獲得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidRewardsGet(GameServer.Protocol.RaidRewardsGet.Request req, AsyncCallback<GameServer.Protocol.RaidRewardsGet.Response> callback)
        { this._OpenSendPacket(req, "/raid_rewards/get", callback); }

    //! 複数報酬獲得
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidRewardsGets(GameServer.Protocol.RaidRewardsGets.Request req, AsyncCallback<GameServer.Protocol.RaidRewardsGets.Response> callback)
        { this._OpenSendPacket(req, "/raid_rewards/gets", callback); }

    //! 宝箱を開ける
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidRewardsOpen(GameServer.Protocol.RaidRewardsOpen.Request req, AsyncCallback<GameServer.Protocol.RaidRewardsOpen.Response> callback)
        { this._OpenSendPacket(req, "/raid_rewards/open", callback); }

    //! レイドボスの抽選
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RaidLot(GameServer.Protocol.RaidLot.Request req, AsyncCallback<GameServer.Protocol.RaidLot.Response> callback)
        { this._OpenSendPacket(req, "/raids/lot_boss", callback); }

    //! アイテム消費
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserItemsConsume(GameServer.Protocol.UserItemsConsume.Request req, AsyncCallback<GameServer.Protocol.UserItemsConsume.Response> callback)
        { this._OpenSendPacket(req, "/user_items/consume", callback); }

    //! 【ユーザ装備】強化
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void UserEquipmentsReinforce(GameServer.Protocol.UserEquipmentsReinforce.Request req, AsyncCallback<GameServer.Protocol.UserEquipmentsReinforce.Response> callback)
        { this._OpenSendPacket(req, "/user_equipments/reinforce", callback); }

    //! 【ルーキー：ログインボーナス】ログインボーナス受取
    //! @param[in]	req		リクエストパラメータ
    //! @param[in]	callback	処理結果取得用コールバック関数
    public void RookieLoginBonusesAcquisition(GameServer.Protocol.RookieLoginBonusesAcquisition.Request req, AsyncCallback<GameServer.Protocol.RookieLoginBonusesAcquisition.Response> callback)
        { this._OpenSendPacket(req, "/rookie_login_bonuses/acquisition", callback); }
}
