/*
 * Keeps the client's copy of one player's status for this game and answers gameplay questions from
 * it together with the master tables in WorkerMasterData. SetPlayerData fills it in one pass from
 * the server's PlayersStatus response. Two private OrbParam instances turn a stored count plus a
 * calculation timestamp into live, clock-based regenerating counts for orbs and energy. Presents
 * go through two steps: IsCapablePresent checks for room against the caps, then AddPresent sends
 * each present type to the matching adder (gems, LogicResource, items, orbs, pouch, forge). Skill
 * points, equipment cost level research and per-event tutorial completion are also tracked here,
 * and tutorial completion is reported to the game server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameServer.Protocol;
using Worker;
using TALDAREN;
using TALDAREN.Logic;


using Hash = ExitGames.Client.Photon.Hashtable;
using TALDAREN.Network.CommonResponse.SubDescription;

/// <summary>
/// このゲーム固有のプレイデータクラス用のファイル
/// </summary>
public class BrisanixLogicPlayerData : LogicPlayerData
{
    public int hp;
    public int mp;
    public int max_bag_num;
    public int used_skill_point;
    public int add_skill_point;
    public int honor_point = -10;
    //device
    public int equipmentCostLv = 1;
    /// <summary>
    /// EquipmentCostLvUp sets this back to zero once a level is gained.
    /// </summary>
    public long equipmentCostResearchEndTime = 0;//0 -> No request

    //Figure
    public TALDAREN.Network.CommonResponse.SubDescription.Figure figure;
    //comment
    public string profile_comment;
    //league
    public uint league_id;
    public uint league_period_id;
    //challenge Stages
    public Dictionary<string, PlayersStatus.Response.ChallengeStageRecord> challengeStageRecords;
	
    //回復周り
    private OrbParam _orb = new OrbParam();
    /// <summary>
    /// Energy uses the same regeneration logic as orbs. SetPlayerData initialises it with the
    /// energy_* constants instead of the orb_* ones.
    /// </summary>
    private OrbParam _energy = new OrbParam();
    /// <summary>
    /// Reads are live: each access recomputes the regenerated count from the clock instead of
    /// returning a stored value.
    /// </summary>
    public uint orb_num { get { return _orb.repaired_num; } }
    public string orbRepairRemainingTime { get { return _orb.repairRemainingTime; } }
    public int orbRepairRemainingTimeSecond { get { return _orb.repairRemainingTimeSecond; } }
    public void AddOrb(uint add) { _orb.Add(add); }
    public void PurchasedOrb(GameServer.Protocol.UserOrbsPurchase.Orb orb) { _orb.Purchase(orb); }
    /// <summary>
    /// True when the current regenerated count plus addNum stays within the orb maximum.
    /// </summary>
    public bool CanPurchaseOrb(int addNum) { return _orb.IsCapable(addNum); }
    public uint energy_num { get { return _energy.repaired_num; } }
    public string energyRepairRemainingTime { get { return _energy.repairRemainingTime; } }
    public int energyRepairRemainingTimeSecond { get { return _energy.repairRemainingTimeSecond; } }
    public void AddEnergy(uint add) { _energy.Add(add); }
    public void PurchasedEnergy(GameServer.Protocol.UserOrbsPurchase.Orb energy) { _energy.Purchase(energy); }
    public bool CanPurchaseEnergy(int addNum) { return _energy.IsCapable(addNum); }
    public long next_free_spin_at;
    //friend
    public List<USER_ID_WITH_CREATED_AT> friend_list;
    public List<USER_ID_WITH_CREATED_AT> friend_wait_approval_list;
    //シンプルチャットID
    public List<int> simple_chat_ids;
    //床スキンID
    public int floor_skin_id;
    //床スキン
    public int[] purchased_floor_skin_ids;
    //ギルド
    public string guildId = string.Empty;
    public string guildName = string.Empty;
    public uint guildSymbolId;
    public GuildMemberType guildMemberType;
    public List<PlayersStatus.Response.WaitConcede> guild_wait_concede_list;
    //バトルのログ
    public int battle_log_new_amount { get; set; }

    //いただいたプレゼント数
    public int messages_news_new_amount { get; set; }
    public int messages_present_new_amount { get; set; }
    public int messages_message_new_amount { get; set; }
    /// <summary>
    /// Derived total of the three unread counters with no backing field, so it follows whichever
    /// counter was set last.
    /// </summary>
    public int messages_new_amount { get { return messages_news_new_amount + messages_present_new_amount + messages_message_new_amount; } }

    // アイテム所持数
    // 　「マップ飾り」使用可能数計算に使用
    private Dictionary<CommonDefine.ItemID, int> items;

    /// <summary>
    /// Copied as is from status.start_dash_end_at at the end of SetPlayerData.
    /// </summary>
    public long startDashEndAt;

    //プレイヤー戦戦績
    public uint multi_attack_win { get; set; }
    public uint single_attack_win { get; set; }
    public uint attack_win { get; set; }
    public uint attack_lose { get; set; }
    public uint defense_win { get; set; }
    public uint defense_lose { get; set; }

    //シールド
    public global::GameServer.Protocol.PlayersStatus.Shield shield;
    //	プレゼント回収後に再構築せず、
    //	反映可能な状態にしてから回収するように変更。
    //	(回収後再構築すると、太古の遺物の使用がMMF集計前になってしまうため)
    //	回収後はplayerDataも再構築するので有効
    public PlayersStatus.Response.Carpenter[] carpenter_unit_list;
    /// <summary>
    /// These arrays are assigned by reference straight from the status response, so they are the
    /// same array instances the response holds.
    /// </summary>
    public PlayersStatus.Response.Monster[] monster_lvs;
    public PlayersStatus.Response.Spell[] spell_lvs;
    public PlayersStatus.Response.Skill[] skills;
    public PlayersStatus.Response.Materials[] materials;
    public PlayersStatus.Response.PurchasedShops[] purchased_shops;
    //	Free(金貨購入でとらない)アイテムの所持数
    public int pouch_num;
    //	期間限定ドロップレート増加パスの日数
    public int bonus_pass_days;

    //ボーナスパスを購入できるかどうか
    public bool canPurchaseBonusPass { get { return bonus_pass_days > 0 ? false : true; } }

    /// <summary>
    /// 現在メインで使用しているデッキ職の取得
    /// </summary>
    /// <param name="deckSlotID">Deck slot ID.</param>
    public int GetJobType(int deckSlotID)
    {
        // The slot ID is first mapped to an index into brisanixDecks. An out-of-range index yields
        // job type 0 instead of throwing.
        var deckIndex = GetDeckIndex(deckSlotID);
        if (deckIndex < 0 || deckIndex >= brisanixDecks.Length){
            return 0;
        }
        var tmpDeck = brisanixDecks[deckIndex];

        // The deck's equipped weapon decides the job: the user weapon ID resolves to a weapon
        // master ID, and that master row supplies job_type.
        var weapoMasterID = brisanixEquipments.GetWeaponMasterID(tmpDeck.user_weapon_id);
        var weaponMaster = WorkerMasterData.instance.weaponMaster[weapoMasterID];

        return weaponMaster.job_type;
    }
    /// <summary>
    /// Job type of the deck currently selected by deck_slot_id.
    /// </summary>
    public int activeDeckJobType { get { return GetJobType(deck_slot_id); } }
		
    // 職のレベル情報取得
    public JobMaster GetJob(int deckSlotID)
    {
        int job_type = GetJobType(deckSlotID);
        // Looks up the job master row for that job type at the class level BrisanixJobManager
        // holds for it. A job type of 0 from an invalid slot is looked up like any other.
        return  Singleton<BrisanixJobManager>.instance.GetJobInfo(job_type, Singleton<BrisanixJobManager>.instance.classLv[job_type]);
    }
    public JobMaster activeDeckJob { get { return GetJob(deck_slot_id); } }

    //
    // デッキ内装備から職取得
    public int GetJobType_(int deckIndex)
    {
        // Same lookup as GetJobType, but it takes a deck array index directly and skips the
        // slot-to-index mapping.
        if (deckIndex < 0 || deckIndex >= brisanixDecks.Length){
            return 0;
        }
        var tmpDeck = brisanixDecks[deckIndex];
        int weapoMasterID = brisanixEquipments.GetWeaponMasterID(tmpDeck.user_weapon_id);
        WeaponMaster weaponMaster = WorkerMasterData.instance.weaponMaster[weapoMasterID];
        return weaponMaster.job_type;
    }

    /// <summary>
    /// Completed per-event tutorial IDs, stored as strings. SetPlayerData adds to this set without
    /// clearing it, so IDs from earlier loads stay.
    /// </summary>
    public HashSet<string> clear_event_tutorials = new HashSet<string>();

    public BrisanixLogicPlayerData()
    {
    }

    public override void Clear(LogicPlayerData thisObj)
    {
        // Adds nothing of its own to the base reset.
        base.Clear(thisObj);
    }
		
    public override void SetPlayerData(PlayersStatus.Response status)
    {
        // Scalar fields are copied first. Friend and chat lists are then rebuilt as new lists, so
        // edits to them here do not touch the response's arrays.
        name = status.name;
        gem = status.resource.gem;

        freeGem = status.resource.free_gem;
		
        gold = status.resource.gold;
        mana = status.resource.mana;
        darkmana = status.resource.darkmana;
		
        level = status.lv;
        exp = status.exp;
        hp = status.hp;
        mp = status.mp;
        max_bag_num = status.max_bag_num;
        deck_slot_id = status.deck_slot_id;
        used_skill_point = status.used_skill_point;
        add_skill_point = status.add_skill_point;
        honor_point = status.honor_point;
        equipmentCostLv = status.equipment_cost_lv.lv;
        equipmentCostResearchEndTime = status.equipment_cost_lv.research_end_time;
        profile_comment = status.profile_comment;
        //league
        league_id = status.league_id;
        league_period_id = status.league_period_id;

        //Battle log
        if (status.battle_logs != null)
        {
            // Only defense and guild counts feed the new battle log total; for example, defense 2
            // and guild 1 give 3.
            battle_log_new_amount = (int)(status.battle_logs.defense + status.battle_logs.guild);
        }
        else
        {
            battle_log_new_amount = 0;
        }

        // A missing message summary resets all three unread counters to zero, so
        // messages_new_amount becomes 0.
        if (status.messages != null)
        {
            messages_news_new_amount = status.messages.news;
            messages_present_new_amount = status.messages.present;
            messages_message_new_amount = status.messages.message;
        }
        else
        {
            messages_news_new_amount = 0;
            messages_present_new_amount = 0;
            messages_message_new_amount = 0;
        }

        //shield
        shield_expire_time = status.shield.expire_time;
        
        // A null next_free_spin_at is stored as 0.
        next_free_spin_at = status.next_free_spin_at.HasValue ? status.next_free_spin_at.Value : 0;
        
        // Lists are replaced, not appended to, and a null source leaves an empty list rather than
        // null.
        friend_list = new List<USER_ID_WITH_CREATED_AT>();
        if (status.friend_list != null){
            friend_list.AddRange(status.friend_list);
        }
        friend_wait_approval_list = new List<USER_ID_WITH_CREATED_AT>();
        if (status.wait_approval_list != null){
            friend_wait_approval_list.AddRange(status.wait_approval_list);
        }
		
        simple_chat_ids = new List<int>();
        if (status.simple_chat_ids != null){
            simple_chat_ids.AddRange(status.simple_chat_ids);
        }

        // Push settings are merged only when present. Setup overwrites the numbers it receives and
        // keeps any numbers not in the response.
        if (status.push_settings != null)
        {
            localNotificationSettings.Setup(status.push_settings);
        }

        //guild
        if (status.guild != null)
        {
            guildId = status.guild.id;
            guildName = status.guild.name;
            guildSymbolId = status.guild.symbol_id;
            guildMemberType = (GuildMemberType)status.guild.member_type;
        }
        else
        {
            // Without a guild, the fields return to their defaults: empty strings, symbol 0 and
            // GuildMemberType.None.
            guildId = String.Empty;
            guildName = String.Empty;
            guildSymbolId = 0;
            guildMemberType = GuildMemberType.None;
        }

        // When the server sends no list, the previous guild_wait_concede_list is kept unchanged.
        if (status.guild_wait_concede_list != null)
        {
            guild_wait_concede_list = new List<PlayersStatus.Response.WaitConcede>(status.guild_wait_concede_list);
        }
        
        //challenge stages
        challengeStageRecords = new Dictionary<string, PlayersStatus.Response.ChallengeStageRecord>();
        // Records are keyed by the string form of the stage ID. Dictionary.Add throws if two
        // records share a stage_id.
        foreach (var item in status.challenge_stages)
        {
            challengeStageRecords.Add(item.stage_id.ToString(), item);
        }
        
        if (status.clear_event_tutorials != null){
            for (int i=0; i<status.clear_event_tutorials.Length; i++){
                clear_event_tutorials.Add(status.clear_event_tutorials[i].ToString());
            }
        }

		// Orbs and energy start from the server's count and timestamp plus the interval, base and
		// max constants. A null server value starts at 0 with the timestamp set to the current
		// clock time.
		_orb.Init(
			  status.orb
			, WorkerMasterData.instance.constants.orb_interval_sec
			, WorkerMasterData.instance.constants.orb_base_count
			, WorkerMasterData.instance.constants.orb_max_count);
		_energy.Init(
			  status.energy
			, WorkerMasterData.instance.constants.energy_interval_sec
			, WorkerMasterData.instance.constants.energy_base_count
			, WorkerMasterData.instance.constants.energy_max_count);
		
        figure = status.figure;
        brisanixEquipments.Setup(status.equipments);
		// Decks are rebuilt one-to-one with the response, so brisanixDecks.Length equals
		// status.decks.Length.
		brisanixDecks = new LogicPlayerData.TmpBrisanixDecks[status.decks.Length];
		for(int i=0; i<brisanixDecks.Length; ++i)
		{
			brisanixDecks[i] = new LogicPlayerData.TmpBrisanixDecks();
			brisanixDecks[i].Setup(status.decks[i]);
		}
		
        shield = status.shield;
        carpenter_unit_list = status.carpenter_unit_list;
        monster_lvs = status.monster_lvs;
        spell_lvs = status.spell_lvs;
        skills = status.skills;
        materials = status.materials;
        multi_attack_win = status.multi_attack_win;
        single_attack_win = status.single_attack_win;
        attack_win = status.attack_win;
        attack_lose = status.attack_lose;
        defense_win = status.defense_win;
        defense_lose = status.defense_lose;
        floor_skin_id = status.mst_floor_skin_id;
        purchased_floor_skin_ids = status.purchased_floor_skin_ids;
        pouch_num = status.pouch_num;
        purchased_shops = status.purchased_shops;
        bonus_pass_days = status.bonus_pass_days;
        // The item dictionary is rebuilt only when items are sent. Otherwise the previous
        // dictionary stays, or null on first load, and the item methods treat null as holding
        // nothing.
        if (status.items != null) {
            items = new Dictionary<CommonDefine.ItemID, int>();
            foreach (var item in status.items ) {
                items[item.mst_item_id] = item.amount;
            }
        }
        
        //return a time at which speeding up end
        startDashEndAt = status.start_dash_end_at;
    }

    //
    // レベルアップ
    public void EquipmentCostLvUp()
    {
        // Increments without checking the master table, so equipmentCostNextLevelInfo and
        // CanResearch use the new level on their next call.
        equipmentCostLv++;
        equipmentCostResearchEndTime = 0; //研究時間情報を更新
    }
		
    //
    // 次レベル情報取得
    public EquipmentCostLvs equipmentCostNextLevelInfo
    {
        get
        {
            EquipmentCostLvs res = null;
            // At the last level it falls back to the current level's row. If the current level
            // itself has no row, the dictionary indexer throws.
            if (WorkerMasterData.instance.equipmentCostLvsMaster.ContainsKey(equipmentCostLv + 1))
                res = WorkerMasterData.instance.equipmentCostLvsMaster[equipmentCostLv + 1];
            else
                res = WorkerMasterData.instance.equipmentCostLvsMaster[equipmentCostLv];

            return res;
        }
    }

    //
    // 研究更新
    public ResearchState CanResearch(int enhancerLv)
    {
        // The verdict depends only on the next level's row: no row means MaxLv. Otherwise
        // enhancerLv is compared with that row's enhancer_lv; for example, a row needing 5 with
        // enhancerLv 4 gives NotEnoughEnhancerLv with needEnhancerLv 5.
        var state = new ResearchState();

        EquipmentCostLvs nextLvInfo = null;
        int nextLv = equipmentCostLv + 1;
        if (WorkerMasterData.instance.equipmentCostLvsMaster.ContainsKey(nextLv))
            nextLvInfo = WorkerMasterData.instance.equipmentCostLvsMaster[nextLv];

        if (nextLvInfo != null)
        {
            if (enhancerLv >= nextLvInfo.enhancer_lv)
                state.state = ResearchState.State.OK;
            else
            {
                state.state = ResearchState.State.NotEnoughEnhancerLv;
                state.needEnhancerLv = nextLvInfo.enhancer_lv;
            }
        }
        else
            state.state = ResearchState.State.MaxLv;

        return state;
    }
		
    // スキルポイント
    public void AddSkillPoint(int add)
    {
        // Bonus points raise maxSp, which is the level row's total_skill_point plus
        // add_skill_point.
        add_skill_point += add;
    }
    public bool HasSkillPoint(int usePoint)
    {
        // True when the points still fit under maxSp. For example, with maxSp 10 and 7 used,
        // asking for 3 leaves 0 and returns true, while asking for 4 leaves -1 and returns false.
        if ((maxSp - (used_skill_point + usePoint)) >= 0){
            return true;
        }
        return false;
    }
    public bool UseSkillPoint(int usePoint)
    {
        // Applies the same limit as HasSkillPoint, and on failure used_skill_point is left
        // unchanged.
        if (used_skill_point + usePoint > maxSp){
            return false;
        }
        used_skill_point += usePoint;
        return true;
    }
    public void ResetSkillPoint()
    {
        // Only the spent count resets; add_skill_point stays, so maxSp does not change.
        used_skill_point = 0;
    }
    public int[] GetActiveDeckSkillSlot()
    {
        return GetSkillSlot(deck_slot_id);
    }
    public int[] GetSkillSlot(int deckSlotID)
    {
        // Returns the deck's own array, so a caller that edits the result edits the deck.
        var tmpDeck = brisanixDecks[GetDeckIndex(deckSlotID)];
        return tmpDeck.active_skill_ids;
    }
    public void SetActiveDeckSkillSlot(int[] editSlot)
    {
        SetSkillSlot(editSlot, deck_slot_id);
    }
    public void SetSkillSlot(int[] editSlot, int deckSlotID)
    {
        var tmpDeck = brisanixDecks[GetDeckIndex(deckSlotID)];
        // Copies element by element into the existing array, one per deck slot, so editSlot needs
        // at least that many entries.
        for (int i=0; i<tmpDeck.active_skill_ids.Length; i++)
        {
            tmpDeck.active_skill_ids[i] = editSlot[i];
        }
    }

    /// <summary> 指定したアイテムIDの現在の所持数を返す </summary>
    /// <returns> 指定したアイテムIDの現在の所持数 </returns>
    /// <param name="mst_item_id"> 参照したいアイテムのID </param>
    public int GetItemAmount(CommonDefine.ItemID mst_item_id) {
        // While the dictionary has not been loaded, every item counts as 0.
        if (items == null) return 0;
        int num = 0;
        if ( items.TryGetValue(mst_item_id,out num) ) {
            return num;
        }
        return 0;
    }

    /// <summary> 指定したアイテムを、指定した個数だけ追加する </summary>
    /// <param name="mst_item_id"> 追加したいアイテムのID </param>
    /// <param name="amount"> 追加したい個数 </param>
    public void AddItem(CommonDefine.ItemID mst_item_id, int amount) {
        // The add is ignored while the dictionary is null, and also for items that itemMaster does
        // not know.
        if (items == null) return;

        int num = 0;
        ItemMaster master = null;
        if ( WorkerMasterData.instance.itemMaster.TryGetValue(mst_item_id,out master) ) {
            if (items.TryGetValue(mst_item_id,out num) ) {
                // The amount is capped at the master's max_amount; for example, holding 8 of a
                // maximum of 10 and adding 5 stores 10.
                items[mst_item_id] = Mathf.Min(num + amount, master.max_amount);
            } else {
                items.Add(mst_item_id,Mathf.Min(amount,master.max_amount));
            }
        }
    }

    /// <summary> 指定したアイテムを1個消費する </summary>
    /// <param name="mst_item_id"> 消費したいアイテムのID </param>
    public void ConsumeItem(CommonDefine.ItemID mst_item_id ) {
        if (items == null) return;

        int num = 0;
        // Decrements only a held amount above zero. An energy-type item then grants its master
        // value as energy.
        if ( items.TryGetValue(mst_item_id,out num) && 0 < num ) {
            items[mst_item_id] = num - 1;

            ItemMaster master = null;
            if ( WorkerMasterData.instance.itemMaster.TryGetValue(mst_item_id,out master) ) {
                switch(master.item_type) {
                    case CommonDefine.ItemType.ENERGY:
                        AddEnergy(master.value);
                        break;
                }
            }
        }
    }

    public int currentLeagueClass
    {
        get
        {
            // A league_id of 0 means no league and class 0; otherwise the league master row
            // supplies the class.
            if (league_id != 0) {
                var league = WorkerMasterData.instance.leagueMaster[(int)league_id];
                return league.league_class_id;
            }
            return 0;
        }
    }

    /// <summary>
    /// 個別チュートリアルを実行済みか
    /// </summary>
    /// <param name="tutorialID">個別チュートリアルのID</param>
    /// <returns>実行済みならばtrue</returns>
    public bool IsClearedIndividualTurorial(int tutorialID)
    {
        // IDs are compared as strings, matching how SetPlayerData and ClearIndividualTurorial
        // store them.
        if (clear_event_tutorials.Contains(tutorialID.ToString()))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The server's answer is ignored here.
    /// </summary>
    private static void UserEventTurorialsClearResponse(UserEventTurorialsClear.Response response, AsyncRequestError err)
    {
    }
    /// <summary>
    /// 個別チュートリアル実行を報告
    /// </summary>
    /// <param name="tutorialID">個別チュートリアルのID</param>
    public void ClearIndividualTurorial(int tutorialID)
    {
        //チュートリアル記録
        clear_event_tutorials.Add(tutorialID.ToString());

        //Gameサーバリクエスト送信
        UserEventTurorialsClear.Request req = new UserEventTurorialsClear.Request();

        // The local set was updated before the request was built, so IsClearedIndividualTurorial
        // returns true whatever the request's outcome.
        req.no = (uint)tutorialID;
		
        AsyncCallback<UserEventTurorialsClear.Response> callback = UserEventTurorialsClearResponse;
		
        BrisanixServiceManager.service.gsConnection.UserEventTurorialsClear(req, callback);
    }
    // 各値取得
    #region getStatusData
    //レベル上限
    public virtual int maxLv { get { return Worker.WorkerMasterData.instance.userLevelMaster.Count; } }

    /// <summary>
    /// maxLv is the number of rows in userLevelMaster, so the player is at the top once level
    /// reaches that count.
    /// </summary>
    public virtual bool isMaxLv
    {
        get
        {
            if (level >= maxLv)
                return true;
            return false;
        }
    }
    #endregion


    #region level_y
    //現在のレベル情報
    public UserLevelMaster nowLevelInfo
    {
        get
        {
            return WorkerMasterData.instance.userLevelMaster[level];
        }
    }
    //次のレベル情報
    public UserLevelMaster nextLevelInfo
    {
        get
        {
            // At the top level the current row is returned again, so the lookup never goes past
            // the table.
            if (isMaxLv)
                return WorkerMasterData.instance.userLevelMaster[level];
            else
                return WorkerMasterData.instance.userLevelMaster[level + 1];
        }
    }
    /// スキルポイント上限
    public int maxSp
    {
        get
        {
            // For example, a level row with total_skill_point 20 plus 3 bonus points gives 23.
            return WorkerMasterData.instance.userLevelMaster[level].total_skill_point + add_skill_point;
        }
    }
    //AP上限
    public int maxAP
    {
        get
        {
            return WorkerMasterData.instance.userLevelMaster[level].max_mp;
        }
    }

    //次のレベル経験値上限
    public int nextExp
    {
        get
        {
            // The experience needed comes from the next row's need_exp, and is 0 at max level.
            if (!isMaxLv)
                return nextLevelInfo.need_exp;
            else
                return 0;
        }
    }
    #endregion


    #region equipmentCost_LvUp
    // 装備廃棄錬成コスト上限
    // 最初はFactoryのレベルアップ分
    public int maxEquipmentCost //現在のレベルの値
    {
        get
        {
            return WorkerMasterData.instance.equipmentCostLvsMaster[equipmentCostLv].equipment_cost;
        }
    }
    //袋を広げれるかどうか
    public bool canExpansionBag
    {
        get
        {
            // The bag can grow only if one more extension step stays within the limit; for
            // example, 40 slots with unit 10 and limit 50 gives true, and 45 slots gives false.
            if (max_bag_num + WorkerMasterData.instance.constants.bag_extend_unit <= WorkerMasterData.instance.constants.bag_extend_limit)
                return true;
            else
                return false;
        }
    }
    #endregion

    /// <summary>
    /// Handles the present types that need no forge or equipment data. Resources other than gems go
    /// to logicResource and are dropped when it is null, and unlisted types do nothing.
    /// </summary>
    void AddPresent(LogicResource logicResource, CommonDefine.PresentType type, CommonDefine.PresentEachIdType eachId, int amount)
    {
        if (type == CommonDefine.PresentType.RESOURCE) {
            switch(eachId) {
                case CommonDefine.PresentEachIdType.PAYED_GEM:
                    AddGem(GemType.Buy, amount);
                    break;
                case CommonDefine.PresentEachIdType.FREE_GEM:
                    AddGem(GemType.Free, amount);
                    break;

                case CommonDefine.PresentEachIdType.MANA: if (logicResource != null) logicResource.Add(ResourceType.Mana, amount); break;
                case CommonDefine.PresentEachIdType.DARKMANA: if (logicResource != null) logicResource.Add(ResourceType.DarkMana, amount); break;
                case CommonDefine.PresentEachIdType.GOLD: if (logicResource != null) logicResource.Add(ResourceType.Gold, amount); break;
            }
        } else if (type == CommonDefine.PresentType.SKILLPOINT) {
            AddSkillPoint(amount);
        } else if (type == CommonDefine.PresentType.ORB) {
            AddOrb((uint)amount);
        } else if (type == CommonDefine.PresentType.ITEM) {
            // For items, the each-ID value is reinterpreted as an item ID.
            AddItem((CommonDefine.ItemID)eachId, amount);
        } else if (type == CommonDefine.PresentType.POUCH) {
            AddPouch(amount);
        }
    }

    // 戦利品のプレゼント
    // ゲームによって、カスタムされます。
    public void AddPresent(CommonDefine.PresentType presentType, uint presentEachId, int amount, TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO equipment = null)
    {
        // Materials and equipment go through the forge manager; every other type falls through to
        // the private overload with LogicResource.instance.
        switch (presentType)
        {
            case CommonDefine.PresentType.MATERIAL:
                SingletonMonoBehaviour<BrisanixForgeManager>.instance.AddMaterial((int)presentEachId, amount);
                break;
            case CommonDefine.PresentType.EQUIPMENT:

                // Each copy adds the same equipment info, marks its ID as new and flags its master
                // ID as acquired, so equipment must be non-null for this type.
                for (int i = 0 ; i < amount; ++i)
                {
                    brisanixEquipments.AddForgeItem(equipment);
                    StoredNewEquipments.AddEquipment(equipment.id);
                    SingletonMonoBehaviour<BrisanixForgeManager>.instance.SetAcquiredFlag(equipment.mst_equipment_id);
                }
                break;
            default:
		        AddPresent(LogicResource.instance, presentType, (CommonDefine.PresentEachIdType)presentEachId, amount);
                break;
        }
        //たまった宝の地図の通知文章を作り変え
        if (presentType == CommonDefine.PresentType.ORB) {
            // After orbs are added, the max-orb notification text is rebuilt; skill points instead
            // flag the edit room as having new points.
            LocalNotificationEventProcess.instance.NotificateMaxOrbStored ();
        } else if (presentType == CommonDefine.PresentType.SKILLPOINT) {
            EditRoom_SceneUIController.instance.isNewSkillPoint = true;
        }
    }
	
	// プレゼント受け取れるかどうか
    public bool IsCapablePresent(CommonDefine.PresentType presentType, uint presentEachId, int amount)
    {
        // The checks read the player data registered in LogicDataBase, which is not necessarily
        // this instance.
        BrisanixLogicPlayerData data = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        switch (presentType)
        {
            case CommonDefine.PresentType.MATERIAL:
                // Free room is the capacity minus the held count; for example, a capacity of 999
                // with 990 held accepts at most 9.
                return BrisanixForgeManager.MaterialCapacity - SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials[(int)presentEachId].num >= amount ;
            case CommonDefine.PresentType.EQUIPMENT:
                // Each equipment takes one bag slot, so the free slots are max_bag_num minus the
                // equipment count.
                return data.max_bag_num - data.brisanixEquipments.Count >= amount;
            default:
                return IsCapablePresent(presentType, (CommonDefine.PresentEachIdType)presentEachId, amount);
        }
    }

	// プレゼント受け取れるかどうか
    private bool IsCapablePresent(CommonDefine.PresentType presentType, CommonDefine.PresentEachIdType presentEachId, int amount)
    {
        BrisanixLogicPlayerData data = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        switch (presentType)
        {
        case CommonDefine.PresentType.RESOURCE:

            switch (presentEachId)
            {
                case CommonDefine.PresentEachIdType.FREE_GEM:
                    // canGetGem takes the paid amount first and the free amount second, so each
                    // gem kind is checked through its own argument.
                    return data.canGetGem(0, amount);
                case CommonDefine.PresentEachIdType.PAYED_GEM:
                    return data.canGetGem(amount, 0);
                default:
                    ResourceType resType = CommonDefine.PresentTypeToResourceType(presentEachId);
                    // Other resources map to a ResourceType and must fit between the current
                    // amount and LogicResource's capacity for it.
                    return LogicResource.instance.GetCapacity(resType) - data.GetResource(resType) >= amount;
            }
        case CommonDefine.PresentType.SKILLPOINT:
            return true;
        case CommonDefine.PresentType.ORB:
            // The held count includes units regenerated since the last calculation.
            return (int)(Worker.WorkerMasterData.instance.constants.orb_max_count - data.orb_num) >= amount;
        case CommonDefine.PresentType.ITEM:
            ItemMaster master = null;
            var id = (CommonDefine.ItemID)(presentEachId);
            if ( Worker.WorkerMasterData.instance.itemMaster.TryGetValue(id,out master) ) {
                return master.max_amount - data.GetItemAmount(id) >= amount;
            }
            // Items missing from itemMaster can never be received.
            return false;
        case CommonDefine.PresentType.POUCH:
            return Worker.WorkerMasterData.instance.constants.pouch_max_count - data.pouch_num >= amount;
        }

        // Any other present type is refused.
        return false;
    }

    /// <summary>
    /// クエスト呼び出し
    /// </summary>
    public void CallQuest07()
    {
        BrisanixQuestManager questManager = BrisanixQuestManager.instance;
        if (null != questManager )
        {
            // Checks the quest tied to the current equipment cost level, and does nothing when
            // there is no quest manager.
            questManager.CheckClearQuest( questManager.GetCompleteID_QuestType007(this.equipmentCostLv) );
        }
    }

    public void AddPouch(int num)
    {
        pouch_num += num;
        // Clamped to pouch_max_count; for example, 18 plus 5 with a cap of 20 stores 20.
        if (pouch_num > WorkerMasterData.instance.constants.pouch_max_count) {
            pouch_num = WorkerMasterData.instance.constants.pouch_max_count;
        }
    }

    public LocalNotificationSettings localNotificationSettings = new LocalNotificationSettings();

    public class LocalNotificationSettings
    {
        /// <summary>
        /// Maps push setting numbers to on/off, and the named properties read fixed numbers from
        /// it.
        /// </summary>
        private Dictionary<int, bool> settings = new Dictionary<int, bool>();

        public bool buildAndUpgradeCompleted { get { return Get(2); } }
        public bool forgingCompleted { get { return Get(3); } }
        public bool enhancersResearch { get { return Get(4); } }
        public bool longTimeLeaving { get { return Get(7); } }
        public bool shiledExpire { get { return Get(8); } }
        public bool orbRestore { get { return Get(9); } }

        public void Setup(PlayersStatus.Response.PushSettings[] settings)
        {
            foreach (var setting in settings)
            {
                this.settings[setting.no] = setting.on;
            }
        }

        public bool Get(int no)
        {
            // Numbers the server never sent count as enabled.
            return settings.ContainsKey(no) ? settings[no] : true;
        }
    }

    /// <summary>
    /// Regenerating counter: the stored num plus one unit per interval_sec elapsed since
    /// calculated_at. Regeneration fills only up to base_count, while max_count caps additions.
    /// </summary>
    private class OrbParam
    {
        private uint interval_sec = 0;
        private uint base_count = 0;
        private uint max_count = 0;

        private PlayersStatus.Response.Orb _param = new PlayersStatus.Response.Orb();
        
        public void Init(PlayersStatus.Response.Orb param, uint intervalSec, uint baseCount, uint maxCount)
        {
            if (param == null) {
                _param.num = 0;
                _param.calculated_at = (ulong)Clock.instance.GetTime();
            } else {
                _param.num = param.num;
                _param.calculated_at = param.calculated_at;
            }
            interval_sec = intervalSec;
            base_count = baseCount;
            max_count = maxCount;
        }

        public uint repaired_num
        {
            get
            {
                var baseCount = base_count;
                var repair_num = 0;
                if (_param.num < baseCount && _param.calculated_at != 0) {
                    // Example: with base 5, num 2, interval 600 and 1500 s elapsed, min(3, 2) = 2
                    // units regenerate, giving 4. A calculated_at of 0 turns regeneration off.
                    repair_num = Mathf.Min((int)(baseCount - _param.num), (int)(Clock.instance.GetTime() - (long)_param.calculated_at) / (int)interval_sec);
                }
                return _param.num + (uint)repair_num;
            }
        }

        public string repairRemainingTime
        {
            get
            {
                // Returns empty text once regeneration has reached base_count.
                if (repaired_num >= base_count) return string.Empty;
                return Clock.instance.ConvertShieldFormatText(repairRemainingTimeSecond);
            }
        }

        public int repairRemainingTimeSecond
        {
            get
            {
                var interval = (int)interval_sec;
                // Seconds until the next unit: with interval 600 and 1500 s elapsed, 1500 % 600 =
                // 300, so 300 remain.
                return interval - (int)(Clock.instance.GetTime() - (long)_param.calculated_at) % interval;
            }
        }

        public void Add(uint add)
        {
            var num = repaired_num;  //更新して足す
            if (num >= max_count) return;
            
            // There are three cases. Reaching max_count stores max. Reaching base_count folds the
            // regenerated units into num. Staying below base grows only the stored num, so pending
            // regeneration still applies on top. Example with base 5 and max 10: 2 stored plus 2
            // regenerated, adding 3, gives 7, which stores 7.
            if (num + add >= max_count) {
                _param.num = max_count;
            } else if (num + add >= base_count) {
                _param.num = repaired_num + add;
            } else {
                _param.num += add;
            }
        }

        public void Purchase(GameServer.Protocol.UserOrbsPurchase.Orb orb)
        {
            // A purchase replaces both the count and the timestamp with the server's values.
            _param.num = orb.num;
            _param.calculated_at = orb.calculated_at;
        }

        public bool IsCapable(int addNum)
        {
            var num = repaired_num;
            // Compares against max_count, not base_count, so purchases may go past the
            // regeneration ceiling.
            return (num + addNum) <= max_count;
        }
    }
}
