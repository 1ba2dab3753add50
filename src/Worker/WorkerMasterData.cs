/*
 * Loads the game's master data, the server-supplied lookup tables, into one MonoBehaviour
 * singleton and indexes each table for fast lookup. Initialize reads a saved file, optionally
 * decrypts it with AES-CBC using Base64 key and IV strings, gunzips it, deserializes the JSON into
 * MasterDataResponse, and passes it to Setup. Setup turns each array into a Dictionary or List
 * keyed by the entry's id, level, type or composite string and sets isInitialized only at its very
 * end. The getter methods then read these tables, so they need Setup to have completed first.
 * Raid-event lookups also combine the device clock with the server time from TALDAREN.Clock.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Newtonsoft.Json;

namespace Worker
{
	/// <summary>
	/// Every caller reaches the tables through the static instance, so Awake must run on one active
	/// component before any Initialize or getter call.
	/// </summary>
	public class WorkerMasterData : MonoBehaviour 
	{
		/// <summary>
		/// Set by the first Awake and never cleared here, so it keeps pointing at that first
		/// component.
		/// </summary>
		public static WorkerMasterData instance = null;

		// Flags
		public bool isInitialized{ get; private set; }

		#region プロパティ：マスターデータ

		/// <summary>
		/// 施設情報
		/// </summary>
		public Dictionary<int, BuildingMaster> buildingMaster{ get; private set; }

		/// <summary>
		/// モンスター情報
		/// </summary>
		public Dictionary<int, MonsterMaster> monsterMaster{ get; private set; }

		/// <summary>
		/// スペル情報
		/// </summary>
		public Dictionary<int, SpellMaster> spellMaster{ get; private set; }

		/// <summary>
		/// 装備
		/// </summary>
		public Dictionary<int, EquipmentDescMaster> equipmentMaster{ get; private set; }

		/// <summary>
		/// 装備(武器)
		/// </summary>
		public Dictionary<int, WeaponMaster> weaponMaster{ get; private set; }

		/// <summary>
		/// 装備(防具)
		/// </summary>
		public Dictionary<int, ArmorMaster> armorMaster{ get; private set; }

		/// <summary>
		/// 装備(装飾品)
		/// </summary>
		public Dictionary<int, AccessoryMaster> accessoryMaster{ get; private set; }

		/// <summary>
		/// 装備(ジェスチャー)
		/// </summary>
		public Dictionary<int, GesturesMaster> gesturesMaster{ get; private set; }

		/// <summary>
		/// 装備 レベルテーブル
		/// </summary>
		public Dictionary<int, EquipmentLvTableMaster> equipmentLvTableMaster{ get; private set; }
		/// <summary>
		/// These three tables are keyed by the entry's type, and each one wraps that entry's exp
		/// array in an EquipmentLvTableDesc. The gold table is filled the same way, from the exp
		/// field.
		/// </summary>
		public Dictionary<int, EquipmentLvTableDesc> equipmentNeedExpTableMaster{ get; private set; }
		public Dictionary<int, EquipmentLvTableDesc> equipmentPartExpTableMaster{ get; private set; }
		public Dictionary<int, EquipmentLvTableDesc> equipmentNeedGoldTableMaster{ get; private set; }

		/// <summary>
		///ユーザーレベルマスター 
		/// </summary>
		public Dictionary<int, UserLevelMaster> userLevelMaster{ get; private set; }

		/// <summary>
		/// AttackType情報
		/// </summary>
		public Dictionary<int, AttackTypeMaster> attackTypeMaster{ get; private set; }

		/// <summary>
		/// JOB情報
		/// </summary>
		public Dictionary<int, JobMaster> jobMaster{ get; private set; }

		/// <summary>
		///ジョブタイプマスター 
		/// </summary>
		public Dictionary<int, JobtypeMaster> jobtypeMaster{ get; private set; }

		/// <summary>
		/// スキル情報
		/// </summary>
		public Dictionary<int, SkillMaster> skillMaster{ get; private set; }

		/// <summary>
		/// スキル情報(アクティブ)
		/// </summary>
		Dictionary<string, ActiveSkillMaster> activeSkillMaster{ get; set; }

		/// <summary>
		/// アクティブスキルをカテゴリ分けする
		/// </summary>
		public ActiveSkillMaster[][] activeSkillGroupDevide{ get; private set; }


        /// <summary>
        /// アクティブスキル情報を取得する(スキルIDとレベルを受け取る)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lv"></param>
        /// <returns></returns>
        public ActiveSkillMaster GetActiveSkill(int id, int lv )
		{
			// The composite key matches the one Setup builds, for example skill id 12 at level 3
			// gives "12_3". Before Setup has run, activeSkillMaster is null and ContainsKey throws
			// a NullReferenceException.
			string dic_key = id.ToString() + "_" + lv.ToString();

			if ( activeSkillMaster.ContainsKey( dic_key ) ) {
				return activeSkillMaster[dic_key];
			}

			// A missing id or level combination returns null rather than throwing, so callers must
			// null-check.
			return null;
		}

		/// <summary>
		/// フロア情報
		/// </summary>
		public FloorMaster floorMaster { get; private set; }

		/// <summary>
		/// ショップ情報
		/// </summary>
		public ShopMaster shopMaster { get; private set; }

		/// <summary>
		/// ショップ情報(アイテム)
		/// </summary>
		public Dictionary<int, ShopItem> shopItemMaster { get; private set; }

		/// <summary>
		/// ショップ情報(カテゴリ)
		/// </summary>
		public Dictionary<int, ShopCategory> shopCategoryMaster{ get; private set; }

		/// <summary>
		/// モンスターAI情報
		/// </summary>
		public EnemyAI.EnemyAIJson.JSON_AIMasterData monsterAiMaster{ get; private set; }

		/// <summary>
		/// リーグ情報
		/// </summary>
		public Dictionary<int, LeagueMaster> leagueMaster { get; private set; }

		/// <summary>
		/// リーグ報酬情報
		/// </summary>
		public List<LeagueRewardMaster> leagueRewardMaster{ get; private set; }

		/// <summary>
		/// ステージ情報
		/// </summary>
		public Dictionary<int, ChallengeStageMaster> challengeStageMaster{ get; private set; }
		
		/// <summary>
		/// 定数テーブル
		/// </summary>
		public ConstantsMaster constants{ get; private set; }

		/// <summary>
		/// チュートリアル
		/// </summary>
		public TutorialMaster tutorial{ get; private set; }

		/// <summary>
		/// 初期配置マスター
		/// </summary>
		public InitialFloorUnitsMaster initialFloorUnits{ get; private set; }

		/// <summary>
		/// 装備レベル情報
		/// </summary>
		public Dictionary<int, EquipmentCostLvs> equipmentCostLvsMaster{ get; private set; }

		/// <summary>
		/// 武器ボーナスパラメータ
		/// </summary>
		public Dictionary<int, EquipmentBonusParameters> equipmentBonusParameters{ get; private set; }

		/// <summary>
		/// 素材パラメータマスター
		/// </summary>
		public Dictionary<int, ForgingMaterials> forgingMaterialMaster{ get; private set; }

		/// <summary>
		/// クエストリスト
		/// </summary>
		public Dictionary<int, QuestMaster> questMaster{ get; private set; }

		/// <summary>
		/// ストーリー
		/// </summary>
		public Dictionary<int, StoryMaster> storyMaster{ get; private set; }

		/// <summary>
		/// ヒント
		/// </summary>
		public TipsMaster tipsMaster{ get; private set; }

		/// <summary>
		/// ボスマスター
		/// </summary>
		public Dictionary<int, BossLevelMaster> bossLevelMaster{ get; private set; }

		/// <summary>
		///ボスジョブマスター 
		/// </summary>
		public Dictionary<int, BossJobMaster> bossJobMaster{ get; private set; }

		/// <summary>
		///バランス調整用係数マスター
		/// </summary>
		public Dictionary<int, BalanceCoefficientMaster> balanceCoefficientMaster{ get; private set; }

		/// <summary>
		///言語マスター
		/// </summary>
		public Dictionary<string, LanguageMaster> languageMaster{ get; private set; }
		/// <summary>
		/// Same LanguageMaster objects as languageMaster, but keyed by localization_key instead of
		/// code, so one entry can be found either way.
		/// </summary>
		public Dictionary<string, LanguageMaster> languageMasterLkey{ get; private set; }

		/// <summary>
		///イベントマスター
		/// </summary>
		public Dictionary<uint, EventMaster> eventMaster{ get; private set; }

		/// <summary>
		///スピン報酬マスター
		/// </summary>
		public Dictionary<int, SpinRewardsMaster> spinRewardsMaster{ get; private set; }

		/// <summary>
		///ヘルプメニュー用
		/// </summary>
		public Dictionary<int, string> helpMenuCategoryNames{ get; private set; }
		/// <summary>
		/// Filled alongside helpMenuCategoryNames, keyed by category_no, with items in the order
		/// they appear in the response.
		/// </summary>
		public Dictionary<int, List<HelpMenuMaster>> helpMenuCategoryItems{ get; private set; }

		/// <summary>
		/// かんたんチャット
		/// </summary>
		public Dictionary<int, SimpleChatMaster> simpleChatMaster{ get; private set; }

		/// <summary>
		/// エラーレポート関係
		/// </summary>
		public ErrorReportMaster errorReportMaster{ get; private set; }

		/// <summary>
		///難易度テーブル（塔)
		/// </summary>
		public Dictionary<int, CastleDifficulty> castleDifficulty{ get; private set; }

		/// <summary>
		///階層毎の難易度テーブル
		/// </summary>
		public Dictionary<int, TierCastleDifficulty> tierCastleDifficulty{ get; private set; }

		/// <summary>
		///ギルドシンボル
		/// </summary>
		public Dictionary<uint, GuildSymbolMaster> guildSymbolMaster{ get; private set; }

		/// <summary>
		///レイド
		/// </summary>
		public Dictionary<uint, RaidMaster> raidMaster{ get; private set; }

		/// <summary>
		/// レイドスキン
		/// </summary>
		public Dictionary<int, RaidBossSkinMaster> raidSkinMaster { get; private set; }

        /// <summary>
        /// レイドクエスト
        /// </summary>
        public Dictionary<int, RaidQuestMaster> raidQuestMaster { get; private set; }

		/// <summary>
		/// レイドイベント
		/// </summary>
		public Dictionary<int, RaidEventMaster> raidEventMaster { get; private set; }
		
		/// <summary>
		/// レイドスキル
		/// </summary>
		public Dictionary<string, RaidSkillMaster> raidSkillMaster { get; private set; }

        /// <summary>
        /// レイドランキング報酬
        /// </summary>
        public List<RaidRankingRewardsMaster> raidRankingRewardsMaster { get; private set; }

		/// <summary>
		/// レイドボスAIテーブル
		/// </summary>
		public Dictionary<uint, RaidBossAITable> raidBossAITable { get; private set; }

		/// <summary>
		/// アイテムマスタ
		/// </summary>
		public Dictionary<CommonDefine.ItemID, ItemMaster> itemMaster { get; private set; }

		#endregion プロパティ：マスターデータ
    
		// Use this for initialization
		void Awake () {
			// The first component to wake becomes the singleton. Any later one only loses this
			// component through Destroy(this), and its GameObject is left in place.
			if (instance == null) {
				instance = this;
				isInitialized = false;
			} else {
				// これ以上あってはならない
				Destroy(this);
			}
		}

		/// <summary>
		/// key and vec are Base64 strings for the AES key and IV. An empty key means the file is
		/// plain gzip. When change is false and data is already loaded, nothing is read.
		/// </summary>
		public void Initialize( bool change, string key, string vec)
		{
			string jsonString = string.Empty;
			byte[] data = null;
			// Loading, decompressing and parsing happen on first use or when change is requested.
			// A requested change clears the initialized flag so Setup applies the new data.
			if (isInitialized == false || change == true) {
				// The file always comes from the same fixed path, so a reload with change=true
				// re-reads whatever was last saved there.
				string filePath = System.IO.Path.Combine (DataSaveUtil.AppExtPath, CommonDefine.MasterDataFileName);
				data = DataSaveUtil.LoadPathComplete ( filePath );
				if (string.IsNullOrEmpty (key)) {
					jsonString = GZipManager.DecompressString ( data );
				} else {
					// Decryption failures, such as a wrong key or an IV length that does not match
					// a valid block size, throw from here, and the current tables are left
					// untouched.
					jsonString = Decompress ( data, key, vec );
				}

				// Deserialization finishes before any table is touched. This means a malformed
				// JSON string throws here and leaves the previous data in place.
				var res = JsonConvert.DeserializeObject<MasterDataResponse>(jsonString);

				// Setup returns at once when isInitialized is true, so the flag must be cleared
				// first for a forced reload to take effect.
				isInitialized = false;
				Setup(res);
			}
		}

		/// <summary>
		/// Can also be called directly with an already parsed response. Every table gets a new
		/// collection instead of being cleared, so code that still holds an earlier dictionary
		/// keeps seeing the old data. If any step throws, isInitialized stays false and the tables
		/// built so far remain replaced.
		/// </summary>
		public void Setup(MasterDataResponse data)
		{
			// すでにセットアップされている場合は何もしない
			if(isInitialized == true)
			{
				return;
			}

			// マスターデータの展開
			this.buildingMaster = new Dictionary<int, BuildingMaster>(data.building_master.Length);
			foreach (BuildingMaster pData in data.building_master)
			{
				// Indexer assignment means a duplicate building_id silently keeps the last entry.
				// The same last-wins rule applies wherever the loops below use the [] setter.
				this.buildingMaster[pData.building_id] = pData;
			}

			// マスターデータの展開
			this.monsterMaster = new Dictionary<int, MonsterMaster>(data.monster_master.Length);
			foreach (MonsterMaster pData in data.monster_master)
			{
				this.monsterMaster[pData.monster_id] = pData;
			}

			// スペルマスタの展開
			this.spellMaster = new Dictionary<int, SpellMaster>(data.spell_master.Length);
			foreach (SpellMaster pData in data.spell_master)
			{
				this.spellMaster[pData.spell_id] = pData;
			}

			// フロアマスタ
			this.floorMaster = data.floor_master;
            // Called right after the assignment, so floorMaster is extended before anything else
            // in Setup runs.
            this.floorMaster.Extension();

			// ショップ情報
			this.shopMaster = data.shop_master;
            
            // Items and categories are indexed from the same shop_master object that is stored
            // whole in shopMaster, so both views share one set of entries.
            this.shopItemMaster = new Dictionary<int, ShopItem> ( data.shop_master.items.Length );
            foreach ( ShopItem pData in data.shop_master.items ) {
                this.shopItemMaster[pData.id] = pData;
			}
			this.shopCategoryMaster = new Dictionary<int, ShopCategory>( data.shop_master.categories.Length);
			foreach (ShopCategory pData in data.shop_master.categories) {
				this.shopCategoryMaster[pData.id] = pData;
			}

			// 装備
			equipmentMaster = new Dictionary<int, EquipmentDescMaster>(data.equipment_master.weapons.Length + data.equipment_master.armors.Length + data.equipment_master.accessories.Length);
			weaponMaster = new Dictionary<int, WeaponMaster>(data.equipment_master.weapons.Length);
			foreach (var pData in data.equipment_master.weapons)
			{
				weaponMaster[pData.id] = pData;
				// Weapons are inserted first. If an armor or accessory uses the same id, it
				// overwrites the weapon here: accessory beats armor, and armor beats weapon.
				equipmentMaster[pData.id] = pData as EquipmentDescMaster;
			}

			armorMaster = new Dictionary<int, ArmorMaster>(data.equipment_master.armors.Length);
			foreach (var pData in data.equipment_master.armors)
			{
				armorMaster[pData.id] = pData;
				equipmentMaster[pData.id] = pData as EquipmentDescMaster;
			}

			accessoryMaster = new Dictionary<int, AccessoryMaster>(data.equipment_master.accessories.Length);
			foreach (var pData in data.equipment_master.accessories)
			{
				accessoryMaster[pData.id] = pData;
				equipmentMaster[pData.id] = pData as EquipmentDescMaster;
			}

			gesturesMaster = new Dictionary<int, GesturesMaster>(data.equipment_master.gestures.Length);
			if( gesturesMaster != null ){
				foreach (var pData in data.equipment_master.gestures)
				{
					gesturesMaster[pData.id] = pData;
				}
			}

			// Each level table is keyed by type. For example, two rows with type 1 leave only the
			// later row's exp data.
			equipmentNeedExpTableMaster = new Dictionary<int, EquipmentLvTableDesc>(data.equipment_master.need_exp_table.Length);
			foreach (var pData in data.equipment_master.need_exp_table) {
				var desc = new EquipmentLvTableDesc( pData.exp);
				equipmentNeedExpTableMaster[pData.type] = desc;
			}

			equipmentPartExpTableMaster = new Dictionary<int, EquipmentLvTableDesc>(data.equipment_master.part_exp_table.Length);
			foreach (var pData in data.equipment_master.part_exp_table) {
				var desc = new EquipmentLvTableDesc( pData.exp);
				equipmentPartExpTableMaster[pData.type] = desc;
			}

			equipmentNeedGoldTableMaster = new Dictionary<int, EquipmentLvTableDesc>(data.equipment_master.need_gold_table.Length);
			foreach (var pData in data.equipment_master.need_gold_table) {
				var desc = new EquipmentLvTableDesc (pData.exp);
				equipmentNeedGoldTableMaster [pData.type] = desc;
			}

			// ユーザーレベルマスター
			userLevelMaster = new Dictionary<int, UserLevelMaster>(data.user_lvs_master.Length);
			foreach (var pData in data.user_lvs_master)
			{
				// Keyed by level number, so lookups use the user's level directly rather than an
				// array index.
				userLevelMaster[pData.lv] = pData;
			}

			// Job情報
			jobMaster = new Dictionary<int, JobMaster>(data.job_master.Length);
			foreach (JobMaster pData in data.job_master) {
				jobMaster[pData.id] = pData;
			}

			// ジョブタイプマスター
			jobtypeMaster = new Dictionary<int, JobtypeMaster>(data.jobtypes.Length);
			foreach (JobtypeMaster pData in data.jobtypes) {
				jobtypeMaster [pData.id] = pData;
			}
			
			#region クエスト、ストーリー、ヒント情報

			// クエスト情報
			questMaster = new Dictionary<int, QuestMaster>(data.quest_master.Length);
			foreach (var pData in data.quest_master) {
				// Quest and story ids are cast to int to fit the shared int-keyed dictionary type.
				questMaster[(int)pData.id] = pData;
			}

			// ストーリー情報
			storyMaster = new Dictionary<int, StoryMaster>(data.story_master.Length);
			foreach (var pData in data.story_master) {
				storyMaster[(int)pData.id] = pData;
			}

			// ヒント情報
			this.tipsMaster = data.tips_master;
			#endregion

			#region スキル情報
			// スキル情報
			skillMaster = new Dictionary<int, SkillMaster>(data.skill_master.Length);
			foreach (SkillMaster pData in data.skill_master)
			{
				skillMaster[pData.id] = pData;
			}

			// スキル情報(アクティブ)
			activeSkillMaster = new Dictionary<string, ActiveSkillMaster>(data.active_skills.Length);
			foreach ( ActiveSkillMaster pData in data.active_skills ) {
				// Built exactly like the key in GetActiveSkill. The two must stay in the same
				// "id_lv" format or lookups will miss.
				string key = pData.skill_id.ToString() + "_" + pData.skill_lv.ToString();
				activeSkillMaster[key] = pData;
			}

			{
				// Eleven buckets, one per index. Every SkillGroupCategory value used below must
				// fall between 0 and 10, or the Add throws IndexOutOfRangeException.
				List<ActiveSkillMaster>[] active_skill_category_list = new List<ActiveSkillMaster>[11];
				for (int i = 0; i < active_skill_category_list.Length; i++) {
					active_skill_category_list[i] = new List<ActiveSkillMaster>();
				}

				foreach( var pData in activeSkillMaster ) {
					// A skill marked for all groups goes into every bucket and skips the
					// individual flags. Otherwise it goes into each bucket whose flag is set, so
					// one skill can appear in several buckets or in none.
					if( pData.Value.skill_group_all == true ) {
						for (int i = 0; i < active_skill_category_list.Length; i++) {
							active_skill_category_list[i].Add(pData.Value);
						}
					}
					else {
						if( pData.Value.skill_group_attack == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.Attack].Add(pData.Value);
						}
						if( pData.Value.skill_group_except_attack == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.ExceptAttack].Add(pData.Value);
						}
						if( pData.Value.skill_group_close_range_attack == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.CloseRangeAttack].Add(pData.Value);
						}
						if( pData.Value.skill_group_middle_range_attack == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.MiddleRangeAttack].Add(pData.Value);
						}
						if( pData.Value.skill_group_long_range_attack == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.LongRangeAttack].Add(pData.Value);
						}
						if( pData.Value.skill_group_perimeter_attack == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.PerimeterAttack].Add(pData.Value);
						}
						if( pData.Value.skill_group_bad_status == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.BadStatus].Add(pData.Value);
						}
						if( pData.Value.skill_group_good_status == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.GoodStatus].Add(pData.Value);
						}
						if( pData.Value.skill_group_good_status_power == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.GoodStatusPower].Add(pData.Value);
						}
						if( pData.Value.skill_group_good_status_defence == true ) {
							active_skill_category_list[(int)CommonDefine.SkillGroupCategory.GoodStatusDefence].Add(pData.Value);
						}
					}
				}

				// リストデータを配列に移し替え、参照できるようにしておく
				this.activeSkillGroupDevide = new ActiveSkillMaster[active_skill_category_list.Length][];
				// The order inside each bucket follows the dictionary's enumeration order, not the
				// order of the source array.
				for (int i = 0; i < this.activeSkillGroupDevide.Length; i++) {
					this.activeSkillGroupDevide[i] = active_skill_category_list[i].ToArray();
				}
			}
			#endregion

			monsterAiMaster = data.monster_ai_master;

			// AttackType情報
			attackTypeMaster = new Dictionary<int, AttackTypeMaster>(data.attack_types_master.Length);

			foreach (AttackTypeMaster pData in data.attack_types_master) {
				attackTypeMaster[pData.id] = pData;
			}

			// 装備レベル
			equipmentCostLvsMaster = new Dictionary<int, EquipmentCostLvs>(data.equipment_cost_lvs.Length);
			foreach( EquipmentCostLvs pData in data.equipment_cost_lvs ) {
				equipmentCostLvsMaster[pData.lv] = pData;
			}
			// 武器ボーナスパラメータ
			equipmentBonusParameters = new Dictionary<int, EquipmentBonusParameters> ();
			foreach( EquipmentBonusParameters pData in data.equipment_bonus_parameters ) {
				// Unlike the other tables, the first entry wins for a repeated bonus_type. Later
				// duplicates are ignored.
				if (!equipmentBonusParameters.ContainsKey (pData.bonus_type)) {
					equipmentBonusParameters [pData.bonus_type] = pData;
				}
			}
			// 鍛冶
			forgingMaterialMaster = new Dictionary<int, ForgingMaterials>(data.forging_master.materials.Length);
			foreach( ForgingMaterials pData in data.forging_master.materials ) {
				forgingMaterialMaster[pData.id] = pData;
			}

			//　リーグマスター
			leagueMaster = new Dictionary<int, LeagueMaster>(data.league_master.Length);
			foreach( LeagueMaster pData in data.league_master ) {
				leagueMaster[pData.id] = pData;
			}

			//　リーグ報酬マスター
			leagueRewardMaster = new List<LeagueRewardMaster>(data.league_reward_master.Length);
			foreach( LeagueRewardMaster pData in data.league_reward_master ) {
				leagueRewardMaster.Add(pData);
			}

			//　チャレンジステージマスター
			challengeStageMaster = new Dictionary<int, ChallengeStageMaster>(data.challenge_stage_master.Length);
			foreach( ChallengeStageMaster pData in data.challenge_stage_master ) {
				challengeStageMaster[pData.id] = pData;
			}
			
			//　定数テーブル
			constants = data.constants;

			//　チュートリアル
			tutorial = data.tutorial;

			//　初期配置マスター
			initialFloorUnits = data.initial_floor_units_master;

			//　ボスマスター
			bossLevelMaster = new Dictionary<int, BossLevelMaster>(data.boss_lvs_master.Length);
			foreach( var pData in data.boss_lvs_master ) {
				bossLevelMaster[pData.lv] = pData;
			}

			// When boss_job_master is absent, bossJobMaster is not reassigned and keeps the
			// previous load's value, which is null on first load.
			if( data.boss_job_master!=null ){
				bossJobMaster = new Dictionary<int, BossJobMaster>(data.boss_job_master.Length);
				foreach (var pData in data.boss_job_master) {
					// Keyed by job_type, not by an id, so there is one boss job entry per job
					// type.
					bossJobMaster[pData.job_type] = pData;
				}
			}

			// バランス調整用係数マスター
			balanceCoefficientMaster = new Dictionary<int, BalanceCoefficientMaster> (data.balance_coefficient_master.Length);
			foreach (var pData in data.balance_coefficient_master) {
				balanceCoefficientMaster[pData.id] = pData;
			}

			// 言語マスター
			languageMaster = new Dictionary<string, LanguageMaster> (data.language_master.Length);
			languageMasterLkey = new Dictionary<string, LanguageMaster> (data.language_master.Length);
			// Each language entry is indexed twice. A repeated code or localization_key keeps the
			// last entry in that index.
			foreach (var pData in data.language_master) {
				languageMaster [pData.code] = pData;
				languageMasterLkey [pData.localization_key] = pData;
			}

			// イベントマスター
			eventMaster = new Dictionary<uint, EventMaster>(data.event_master.Length);
			foreach (var pData in data.event_master) {
				// Add, unlike the indexer, throws ArgumentException on a duplicate event_id. The
				// same applies to every table below that uses Add.
				eventMaster.Add( pData.event_id, pData );
			}

			// スピン報酬マスター
			spinRewardsMaster = new Dictionary<int, SpinRewardsMaster>(data.spin_reward_master.Length);
			foreach (var pData in data.spin_reward_master) {
				spinRewardsMaster.Add(pData.id, pData);
			}

			//ヘルプメニュー
			this.helpMenuCategoryNames = new Dictionary<int, string>() ;
			this.helpMenuCategoryItems = new Dictionary<int, List<HelpMenuMaster>>( );
			// When helpmenu_master is missing, both help dictionaries stay empty rather than null.
			if( data.helpmenu_master!=null ){
				foreach( var helpItem in data.helpmenu_master ){
					if( !this.helpMenuCategoryItems.ContainsKey ( helpItem.category_no ) ) {
						this.helpMenuCategoryItems.Add( helpItem.category_no, new List<HelpMenuMaster>( ) );
						// A category's name comes from the first item seen with that category_no.
						// Names on later items of the same category are ignored.
						this.helpMenuCategoryNames.Add( helpItem.category_no, helpItem.category_name );
					}
					this.helpMenuCategoryItems[helpItem.category_no].Add(helpItem); 
				}
			}

			// かんたんチャットマスター
			this.simpleChatMaster = new Dictionary<int, SimpleChatMaster>(data.simple_chat_master.Length);
			foreach (var pData in data.simple_chat_master) {
				this.simpleChatMaster.Add(pData.id, pData);
			}

			//エラーレポートマスタ
			errorReportMaster = data.error_report_master;


			//難易度テーブル(塔)
			castleDifficulty = new Dictionary<int, CastleDifficulty>(data.castle_difficulty.Length);
			foreach( var data_ in data.castle_difficulty ){
				castleDifficulty.Add (data_.id, data_);
			}

			//階層毎の難易度テーブル
			tierCastleDifficulty = new Dictionary<int, TierCastleDifficulty>(data.tier_castle_difficulty.Length);
			foreach( var data_ in data.tier_castle_difficulty ){
				// Keyed by tier, so each tier appears once. A repeated tier throws.
				tierCastleDifficulty.Add(data_.tier, data_);
			}

			//ギルドシンボルマスター
			guildSymbolMaster = new Dictionary<uint, GuildSymbolMaster> (data.guild_symbols.Length);
			foreach (var pData in data.guild_symbols) {
				guildSymbolMaster.Add (pData.id, pData);
			}

			//レイドマスター
			raidMaster = new Dictionary<uint, RaidMaster> (data.raid_master.Length);
			foreach (var pData in data.raid_master) {
				raidMaster.Add (pData.id, pData);
			}

			//レイドスキンマスター
			raidSkinMaster = new Dictionary<int, RaidBossSkinMaster> (data.raid_skin_master.Length);
			foreach (var pData in data.raid_skin_master) {
				raidSkinMaster.Add (pData.skin_id, pData);
			}

            //レイドクエストマスター
            raidQuestMaster = new Dictionary<int, RaidQuestMaster>(data.raid_quest_master.Length);
            foreach (var pData in data.raid_quest_master)
            {
                raidQuestMaster.Add(pData.id, pData);
            }

			//レイドイベントマスター
			raidEventMaster = new Dictionary<int, RaidEventMaster>(data.raid_event_master.Length);
			foreach (var pData in data.raid_event_master) {
				raidEventMaster.Add( pData.id, pData );
			}
			
			//レイドスキルマスター
			raidSkillMaster = new Dictionary<string, RaidSkillMaster>(data.raid_skill_master.Length);
			foreach( var pData in data.raid_skill_master ){
				// Same "id_lv" key format as the active skill table, for example skill 7 at level
				// 2 gives "7_2".
				raidSkillMaster[pData.skill_id.ToString()+"_"+pData.skill_lv.ToString()] = pData;
			}
			
			//レイドランキング報酬マスター
			raidRankingRewardsMaster = new List<RaidRankingRewardsMaster>(data.raid_ranking_rewards_master);
			// Sorted ascending by rank, so index 0 holds the lowest rank value. List.Sort is not
			// stable, so rows with equal rank can end up in any order.
			raidRankingRewardsMaster.Sort((a, b) => a.rank.CompareTo(b.rank));
			
			//レイドボス制御テーブル
			raidBossAITable = new Dictionary<uint, RaidBossAITable> (data.raid_boss_ai_table.Length);
			// A row's id can list several raid ids separated by commas. For example, "101,102"
			// maps both 101 and 102 to the same table.
			Array.ForEach(data.raid_boss_ai_table, (RaidBossAITable t) =>
				{
					Array.ForEach(t.id.Split(','), (string id) =>
					{
						// uint.Parse accepts surrounding spaces but throws FormatException on an
						// empty segment or a non-numeric one, and OverflowException on negative
						// values.
						var key = uint.Parse(id);
						// If a raid id appears in more than one row, the first row keeps it.
						if (!raidBossAITable.ContainsKey(key))
							raidBossAITable.Add(key, t);
					});
				});
			
			//アイテムマスター
			itemMaster = new Dictionary<CommonDefine.ItemID, ItemMaster>(data.item_master.Length);
			// Keyed by the ItemID enum. A duplicate id throws ArgumentException because Add is
			// used.
			foreach( var pData in data.item_master )
				itemMaster.Add(pData.id,pData);

			// 初期化
			isInitialized = true;
		}

		#region 取得系関数

		/// <summary>
		/// Looks only in the combined equipment index, so gesture ids return null. A null result
		/// also covers any id not in the data.
		/// </summary>
		public EquipmentDescMaster GetEquipmentInfo(int equipmentID)
		{
			if (equipmentMaster.ContainsKey(equipmentID))
			{
				return equipmentMaster[equipmentID];
			}
			return null;
		}

		/// <summary>
		/// Reads the drop caps through the static instance rather than this. Solo play always uses
		/// material_drop_0 and ignores PlayerNum. In co-op, 1 to 4 players pick the matching
		/// constant, and any other count returns -1. For example, co-op with 3 players gives
		/// material_drop_3, and with 5 players gives -1.
		/// </summary>
		public int GetCoopMaterialMax( bool isCoop, int PlayerNum ){
			if (isCoop) {
				switch (PlayerNum) {
				case 1:
					return (int)WorkerMasterData.instance.constants.material_drop_1;
				case 2:
					return (int)WorkerMasterData.instance.constants.material_drop_2;
				case 3:
					return (int)WorkerMasterData.instance.constants.material_drop_3;
				case 4:
					return (int)WorkerMasterData.instance.constants.material_drop_4;
				default:
					return -1;
				}
			} else {
				return (int)WorkerMasterData.instance.constants.material_drop_0;
			}
		}

		/// <summary>
		/// 現在のレイドイベントを取得
		/// </summary>
		/// <returns>The current raid event.</returns>
		public RaidEventMaster GetCurrentRaidEvent() {
			// DateTime ticks are 100 ns, so ten million ticks make one second. Dividing by this
			// turns tick values into whole seconds.
			long TICK_FIX_SECONDS = 1000 * 10000;
			long sever_time = TALDAREN.Clock.instance.GetTime();
			// clock is local seconds minus server time. For example, a local time of 1000 and a
			// server time of 1010 give -10.
			var clock = DateTime.Now.Ticks / TICK_FIX_SECONDS - sever_time;		// サーバータイムを、Unityの時間にする(ローカルタイム +-時差)
			
			foreach (RaidEventMaster raidEvent in raidEventMaster.Values)
			{
				RaidEventMaster e = raidEvent as RaidEventMaster;
				// Both bounds are shifted by the same offset before being compared with
				// sever_time. Continuing the example, a start_at of 1005 s gives 1015, which is
				// not <= 1010, so that event has not begun.
				long start = e.start_at.Ticks / TICK_FIX_SECONDS - clock;
				long end = e.end_at.Ticks / TICK_FIX_SECONDS - clock;
				// The start is inclusive and the end exclusive, so an event ending exactly at the
				// current second is no longer current. If events overlap, the first one found in
				// dictionary enumeration order is returned.
				if (start <= sever_time && sever_time < end) { 		//　イベント期間中	
					return raidEvent;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns the current event if one is running. Otherwise it returns the ended event with
		/// the latest end_at, or null when every event is still in the future.
		/// </summary>
		public RaidEventMaster GetLastRaidEvent() {
			RaidEventMaster last = GetCurrentRaidEvent();
			if ( last != null) {
				return last;
			}
			
			long TICK_FIX_SECONDS = 1000 * 10000;
			long sever_time = TALDAREN.Clock.instance.GetTime();
			var clock = DateTime.Now.Ticks / TICK_FIX_SECONDS - sever_time;
			foreach (RaidEventMaster raidEvent in raidEventMaster.Values) {
				var e = raidEvent as RaidEventMaster;
				long end = e.end_at.Ticks / TICK_FIX_SECONDS - clock;
				// Uses the same offset conversion as GetCurrentRaidEvent. An event counts as ended
				// once its shifted end is strictly earlier than sever_time.
				if (end < sever_time) {
					// Finished events are compared by raw end_at ticks, so the most recently
					// finished one wins.
					if (last == null || e.end_at.Ticks > last.end_at.Ticks) {
						last = raidEvent;
					}
				}
			}
			return last;
		}

		#endregion 取得系関数

		#region マスターデータ解凍
		/// <summary>
		/// When key is set, the data is AES-decrypted in CBC mode with PKCS7 padding before being
		/// gunzipped. Otherwise the bytes are gunzipped as they are.
		/// </summary>
		private string Decompress( byte[] data, string key, string vec ){
			string ret = string.Empty;

			byte[] gzipData = data;

			if (!string.IsNullOrEmpty (key)) {
				RijndaelManaged crypto = new RijndaelManaged ();
				byte[] aesKey = StringToBytes (key);
				byte[] aesIV = StringToBytes (vec);
				crypto.Padding = PaddingMode.PKCS7;
				crypto.Mode = CipherMode.CBC;
				// Sizes come from the decoded lengths. For example, a 32-byte key sets 256 bits
				// and a 16-byte IV sets a 128-bit block. RijndaelManaged rejects lengths other
				// than 16, 24 or 32 bytes with a CryptographicException.
				crypto.KeySize = ( aesKey.Length * 8 );
				crypto.BlockSize = ( aesIV.Length * 8 );
				var decrypto = crypto.CreateDecryptor( aesKey, aesIV );
				// Decrypts the whole file in one call, and the final padding is checked and
				// stripped here.
				gzipData = decrypto.TransformFinalBlock( data, 0, data.Length );
			}
			ret = GZipManager.DecompressString ( gzipData );
			return ret;
		}

		private byte[] StringToBytes(string src)
		{
			// Throws FormatException when the input is not valid Base64.
			return Convert.FromBase64String(src) ;
		}
		#endregion

		/// <summary>
		/// Follows raid to skin_id to skin_lv and returns 0 when either lookup misses. A negative
		/// raidID wraps around when cast to uint, so it fails to match and also gives 0.
		/// </summary>
		public int GetRaidSkinLv( int raidID ){
			uint raidKey = (uint)raidID;
			if( raidMaster.ContainsKey( raidKey ) ){
				int skinID = raidMaster[raidKey].skin_id;
				if( raidSkinMaster.ContainsKey( skinID ) ){
					return raidSkinMaster[skinID].skin_lv;
				}
			}
			return 0;
		}
	}
}

/// <summary>
/// マスターデータレスポンスのルートオブジェクト
/// </summary>
[System.Serializable]
public class MasterDataResponse
{
	/// <summary>
	/// Newtonsoft maps JSON keys onto these public fields by name. Array members that Setup reads
	/// with .Length must be present, or Setup throws NullReferenceException. The exceptions are
	/// helpmenu_master and boss_job_master, which Setup checks for null.
	/// </summary>
	public BuildingMaster[] building_master;
	public MonsterMaster[] monster_master;
	public SpellMaster[] spell_master;
	public ShopMaster shop_master;
	public FloorMaster floor_master;
	public EquipmentMaster equipment_master;
	public UserLevelMaster[] user_lvs_master;
	public JobMaster[] job_master;
	public JobParamMaster[] job_param_master;
	public JobtypeMaster[] jobtypes;
	public SkillMaster[] skill_master;
	public AttackTypeMaster[] attack_types_master;
	public ActiveSkillMaster[] active_skills;
	public EnemyAI.EnemyAIJson.JSON_AIMasterData monster_ai_master;
	public LeagueMaster[] league_master;
	public LeagueRewardMaster[] league_reward_master;
	public ChallengeStageMaster[] challenge_stage_master;
	public ConstantsMaster constants;
	public TutorialMaster tutorial;
	public InitialFloorUnitsMaster initial_floor_units_master;
	public EquipmentCostLvs[] equipment_cost_lvs;
	public EquipmentBonusParameters[] equipment_bonus_parameters;
	public ForgingMaster forging_master;
	public QuestMaster[] quest_master;
	public StoryMaster[] story_master;
	public TipsMaster tips_master;
	public BossLevelMaster[] boss_lvs_master;
	public BossJobMaster[] boss_job_master;
	public BalanceCoefficientMaster[] balance_coefficient_master;
	public LanguageMaster[] language_master;
	public EventMaster[] event_master;
	public SpinRewardsMaster[] spin_reward_master;
	public HelpMenuMaster[] helpmenu_master;
	public SimpleChatMaster[] simple_chat_master;
	public ErrorReportMaster error_report_master;
	public CastleDifficulty[] castle_difficulty;
	public TierCastleDifficulty[] tier_castle_difficulty;
	public GuildSymbolMaster[] guild_symbols;
	public RaidMaster[] raid_master;
	public RaidBossSkinMaster[] raid_skin_master;
	public RaidQuestMaster[] raid_quest_master;
	public RaidEventMaster[] raid_event_master;
	public RaidSkillMaster[] raid_skill_master;
	public RaidRankingRewardsMaster[] raid_ranking_rewards_master;
	public RaidBossAITable[] raid_boss_ai_table;
	public ItemMaster[] item_master;
}


/// <summary>
/// One language row. Setup indexes it both by code and by localization_key.
/// </summary>
[Serializable]
public class LanguageMaster {
	public string code;
	public string localization_key;
	public string option_text_key;
	public uint disp_order;
}
