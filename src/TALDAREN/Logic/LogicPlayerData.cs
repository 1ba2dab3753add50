/*
 * Holds the client-side player state: profile values, currency balances, paid and free gems, a
 * shield expiry time, owned equipment and battle decks. TmpBrisanixEquipments.Setup fills three
 * dictionaries from the server status response, one per equipment category, each keyed by the
 * item's unique id. Forge, reinforce and remove calls then change those dictionaries in place.
 * Each Equipment looks up its level tables in WorkerMasterData on every read. SetResource,
 * AddResource, AddGem and PayGem ask the LogicResource singleton to refresh its registered labels,
 * while PayResource leaves that to its caller. Gem spending takes paid gems before free ones.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.Logic
{
	//---------------------------------
	//  プレイヤーの情報クラス.
	//---------------------------------
	public class LogicPlayerData
	{

		/// <summary>
		/// Owns the player's equipment in three dictionaries, all keyed by unique item id. They
		/// stay null until Setup runs with a non-null response, so every lookup and listing method
		/// except Count needs Setup first.
		/// </summary>
		public class TmpBrisanixEquipments
		{
			// 武器装備
			public Dictionary<ulong, Weapon> weapons;

			// 防具装備
			public Dictionary<ulong, Armor> armors;

			// アクセサリー装備
			public Dictionary< ulong, Accessory> accessories;

			/// <summary>
			/// State of one owned item. master_id must exist in the equipment master, because the
			/// table properties below read master without a null check.
			/// </summary>
			public class Equipment
			{
				/// <summary>
				/// Unique per owned item and used as the dictionary key; master_id is the separate
				/// master-data key.
				/// </summary>
				public ulong id = 0;
				public int master_id;
				public bool is_favorite;
				public TALDAREN.Network.CommonResponse.SubDescription.BonusParam[] bonusParam;
				public BrisanixEquipmentLargeCategory type;
				public int exp = 0;
				public int lv = 0;

				public EquipmentDescMaster master
				{
					get
					{
						// Returns null instead of throwing when the master id is unknown.
						if( Worker.WorkerMasterData.instance.equipmentMaster.ContainsKey(master_id))
						{
							return Worker.WorkerMasterData.instance.equipmentMaster[master_id];
						}
						return null;
					}
				}
			
				public EquipmentLvTableDesc needExpTableDesc
				{
					get
					{
						int needExpType = master.need_exp_type;
						if( Worker.WorkerMasterData.instance.equipmentNeedExpTableMaster.ContainsKey( needExpType))
						{
							return Worker.WorkerMasterData.instance.equipmentNeedExpTableMaster[ needExpType];
						}
						return null;
					}
				}
			
				public EquipmentLvTableDesc partExpTableDesc
				{
					get
					{
						int partExpType = master.part_exp_type;
						if( Worker.WorkerMasterData.instance.equipmentPartExpTableMaster.ContainsKey( partExpType))
						{
							return Worker.WorkerMasterData.instance.equipmentPartExpTableMaster[ partExpType];
						}
						return null;
					}
				}
			
				public EquipmentLvTableDesc needGoldTableDesc
				{
					get
					{
						int needGoldType = master.part_exp_type;
						if( Worker.WorkerMasterData.instance.equipmentNeedGoldTableMaster.ContainsKey( needGoldType))
						{
							return Worker.WorkerMasterData.instance.equipmentNeedGoldTableMaster[ needGoldType];
						}
						return null;
					}
				}

				//素材になった時のEXPを求める.
				public int basePartExp
				{
					get
					{
						// Indexed by the current level, so lv must lie within the table's stage
						// array.
						return partExpTableDesc.stage[ lv];
					}
				}

				//強化に必要なゴールド.
				public int needGold
				{
					get
					{
						return needGoldTableDesc.stage[ lv];
					}
				}

				//レベルが上がっていくイメージ.
				public int totalExp
				{
					get
					{
						// Cumulative experience is the table's total up to the current level plus
						// progress inside it. For example, total[3] = 500 and exp = 40 give 540.
						return needExpTableDesc.total[ lv] + exp;
					}
				}

				//今のレベルアップにどのくらい経験値があるか
				public float GetNormalizedExp()
				{
					// Three cases report a full bar: the level is at or above the master cap, the
					// table has no entry for the next level, or the current level's stage cost is
					// negative.
					if( lv >= master.max_lv)
					{
						return 1.0f;
					}
					if( (lv + 1) >= needExpTableDesc.stage.Length)
					{
						return 1.0f;
					}
					if( needExpTableDesc.stage[ lv] < 0)
					{
						return 1.0f;
					}
					// Progress is exp over the current level's cost, clamped to 0..1 below. For
					// example, exp 30 with stage[lv] 120 gives 0.25, and exp 150 gives 1.
					float normalized = (float)(exp) / (float)(needExpTableDesc.stage[ lv]);

					if( normalized < 0.0f)
					{
						normalized = 0.0f;
					}
					if( normalized > 1.0f)
					{
						normalized = 1.0f;
					}

					return normalized;
				}

				public bool isMaxLv
				{
					get
					{
						// True once lv reaches master.max_lv; GetExpBarValue uses it to choose the
						// full-bar branch.
						return lv >= master.max_lv;
					}
				}

				public void GetExpBarValue( ref int currentExp, ref int nextExp)
				{
					// Levels below 1 are read as 1, so stage[0] is never read here, while
					// GetNormalizedExp indexes stage[lv] directly.
					int curr_lv = lv < 1 ? 1 : lv;
					if( isMaxLv)
					{
						// At max level both outputs take the previous level's cost, or level 1's
						// cost, which shows a full bar. For example, curr_lv 10 writes stage[9]
						// into both.
						int next_lv = (curr_lv <= 1) ? 1 : curr_lv - 1;
						nextExp = needExpTableDesc.stage[ next_lv];
						currentExp = nextExp;
					}
					else
					{
						// Below max level the bar shows raw exp against the cost at curr_lv.
						nextExp = needExpTableDesc.stage[ curr_lv];
						currentExp = exp;
					}
				}

			}
		
			//
			public class Weapon : Equipment
			{
				/// <summary>
				/// Alias for master_id, so the server's category-specific id and the shared lookups
				/// use the same field; Armor and Accessory follow the same pattern.
				/// </summary>
				public int mst_weapon_id
				{
					get
					{
						return this.master_id;
					}
					set
					{
						this.master_id = value;
					}
				}
			
			}

			//
			public class Armor : Equipment
			{
				public int mst_armor_id
				{
					get
					{
						return this.master_id;
					}
					set
					{
						this.master_id = value;
					}
				}
			}

			//
			public class Accessory : Equipment
			{
				public int mst_accessory_id
				{
					get
					{
						return this.master_id;
					}
					set
					{
						this.master_id = value;
					}
				}
			}
		
			/// <summary>
			/// Rebuilds each dictionary from the server status and discards earlier contents. A
			/// null response returns early and leaves the dictionaries as they were. Bonus params
			/// are copied and sorted, and level and exp are narrowed to int.
			/// </summary>
			public void Setup( GameServer.Protocol.PlayersStatus.Response.Equipment equipments)
			{
				if( equipments == null)
				{
					return;
				}
			
				//
				weapons = new Dictionary< ulong, Weapon>();
				for( int i = 0; i < equipments.weapons.Length; i++)
				{
					Weapon item = new Weapon();
					item.id = equipments.weapons[i].id;
					item.mst_weapon_id = (int)equipments.weapons[i].mst_weapon_id;
					item.is_favorite = equipments.weapons[i].is_favorite;
					item.bonusParam = SortBonusParams( equipments.weapons[i].bonus_params);
					item.type = BrisanixEquipmentLargeCategory.Weapon;
					item.lv = (int)equipments.weapons[i].lv;
					item.exp = (int)equipments.weapons[i].exp;
					// Dictionary.Add throws if the response repeats an id, which stops the rebuild
					// and leaves the later dictionaries as they were before this call.
					weapons.Add( item.id, item);
				}
			
				//
				armors = new Dictionary< ulong, Armor>();
				for( int i = 0; i < equipments.armors.Length; i++)
				{
					Armor item = new Armor();
					item.id = equipments.armors[i].id;
					item.mst_armor_id = (int)equipments.armors[i].mst_armor_id;
					item.is_favorite = equipments.armors[i].is_favorite;
					item.bonusParam = SortBonusParams( equipments.armors[i].bonus_params);
					item.type = BrisanixEquipmentLargeCategory.Armor;
					item.lv = (int)equipments.armors[i].lv;
					item.exp = (int)equipments.armors[i].exp;
					armors.Add( item.id, item);
				}
			
				//
				accessories = new Dictionary< ulong, Accessory>();
				for( int i = 0; i < equipments.accessories.Length; i++)
				{
					Accessory item = new Accessory();
					item.id = equipments.accessories[i].id;
					item.mst_accessory_id  = (int)equipments.accessories[i].mst_accessory_id;
					item.is_favorite = equipments.accessories[i].is_favorite;
					item.bonusParam = SortBonusParams( equipments.accessories[i].bonus_params);
					item.type = BrisanixEquipmentLargeCategory.Accessory;
					item.lv = (int)equipments.accessories[i].lv;
					item.exp = (int)equipments.accessories[i].exp;
					accessories.Add( item.id, item);
				}
			}

			/// <summary>
			/// Total items across the three categories. A dictionary not yet built counts as zero,
			/// so this works before Setup.
			/// </summary>
			public int Count
			{
				get
				{
					int count = 0;
					if( weapons != null)
					{
						count += weapons.Keys.Count;
					}
					if( armors != null)
					{
						count += armors.Keys.Count;
					}
					if( accessories != null)
					{
						count += accessories.Keys.Count;
					}
				
					return count;
				}
			}

			/// <summary>
			/// Adds a newly forged item. The target dictionary comes from the master record's large
			/// category, not from the response. The master indexer throws if mst_equipment_id is
			/// unknown, and the dictionaries must already exist from Setup.
			/// </summary>
			public void AddForgeItem( TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO response)
			{
				EquipmentDescMaster master = Worker.WorkerMasterData.instance.equipmentMaster[ response.mst_equipment_id];
				switch( master.largeCategory)
				{
				case BrisanixEquipmentLargeCategory.Weapon:
				{
					Weapon item = new Weapon();
					item.id = response.id;
					item.mst_weapon_id =  response.mst_equipment_id;
					// New items start unfavourited; the response has no favourite flag read here.
					item.is_favorite = false;
					item.bonusParam = SortBonusParams( response.bonus_params);
					item.type = master.largeCategory;
					item.lv = (int)response.lv;
					item.exp = (int)response.exp;
					weapons.Add( item.id, item);
				}
					break;
				
				case BrisanixEquipmentLargeCategory.Armor:
				{
					Armor item = new Armor();
					item.id = response.id;
					item.mst_armor_id =  response.mst_equipment_id;
					item.is_favorite = false;
					item.bonusParam = SortBonusParams( response.bonus_params);
					item.type = master.largeCategory;
					item.lv = (int)response.lv;
					item.exp = (int)response.exp;
					armors.Add( item.id, item);
				}
					break;
				
				case BrisanixEquipmentLargeCategory.Accessory:
				{
					Accessory item = new Accessory();
					item.id = response.id;
					item.mst_accessory_id =  response.mst_equipment_id;
					item.is_favorite = false;
					item.bonusParam = SortBonusParams( response.bonus_params);
					item.type = master.largeCategory;
					item.lv = (int)response.lv;
					item.exp = (int)response.exp;
					accessories.Add( item.id, item);
				}
					break;
				
				// Categories other than the three are dropped without being stored.
				default:
					break;
				}
			}

			/// <summary>
			/// Applies a reinforce result by updating only lv and exp of an existing item. Bonus
			/// params and the favourite flag stay unchanged, and an id that isn't owned returns
			/// false.
			/// </summary>
			public bool SetReinforceItem( TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO response)
			{
				//武器もしくはアーマーを探す
				Equipment eq = GetEquipment( response.id);
				if( eq == null)
				{
					return false;
				}

				eq.exp = (int)response.exp;
				eq.lv = (int)response.lv;
				return true;
			}

			public void Remove(ulong uniqueID)
			{
				// Removes the id from every category; Dictionary.Remove ignores a missing key, so
				// an unknown id changes nothing.
				weapons.Remove( uniqueID);
				armors.Remove( uniqueID);
				accessories.Remove( uniqueID);
			}

			// ワールドツール関連　ここから

			public TALDAREN.Network.CommonResponse.SubDescription.EquipInfo GetEquipInfo( ulong uniquieID)
			{
				// Never returns null: an unknown id yields an EquipInfo whose fields are not set
				// here.
				Equipment item = GetEquipment( uniquieID);
				TALDAREN.Network.CommonResponse.SubDescription.EquipInfo info = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo();
				if( item != null)
				{
					info.id = item.master_id;
					info.lv = item.lv;
					info.bonus_params = item.bonusParam;
				}

				return info;
			}
		
			public Equipment GetEquipment(ulong uniquieID)
			{
				Equipment item = null;
			
				// Searches weapons, then armors, then accessories, and returns the first hit or
				// null.
				item = GetWeapon( uniquieID);
				if( item != null)
				{
					return item;
				}
			
				item = GetArmor( uniquieID);
				if( item != null)
				{
					return item;
				}
			
				item = GetAccessory( uniquieID);
				if( item != null)
				{
					return item;
				}
			
				return null;
			}
		
			public Weapon GetWeapon(ulong uniquieID)
			{
				Weapon item = null;
				// TryGetValue returns null for a missing id, where the indexer would throw.
				return weapons.TryGetValue( uniquieID, out item) ? item : null;
			}
			public Armor GetArmor(ulong uniquieID)
			{
				Armor item = null;
				return armors.TryGetValue( uniquieID, out item) ? item : null;
			}
			public Accessory GetAccessory(ulong uniquieID)
			{
				Accessory item = null;
				return accessories.TryGetValue( uniquieID, out item) ? item : null;
			}
		
			//
			public int GetMasterID(ulong uniquieID)
			{
				// 0 means not found, so an item whose master id is 0 reads as absent and the
				// search moves on to the next category.
				int result = 0;
			
				result = GetWeaponMasterID( uniquieID);
				if( result != 0)
				{
					return result;
				}
			
				result = GetArmorMasterID( uniquieID);
				if( result != 0)
				{
					return result;
				}
			
				result = GetAccessoryMasterID( uniquieID);
				if( result != 0)
				{
					return result;
				}
			
				return 0;
			}
			public int GetWeaponMasterID(ulong uniquieID)
			{
				Equipment equipment = GetWeapon( uniquieID);
				return equipment != null ?equipment.master_id : 0;
			}
			public int GetArmorMasterID(ulong uniquieID)
			{
				Equipment equipment = GetArmor( uniquieID);
				return equipment != null ? equipment.master_id : 0;
			}
			public int GetAccessoryMasterID(ulong uniquieID)
			{
				Equipment equipment = GetAccessory( uniquieID);
				return equipment != null ? equipment.master_id : 0;
			}

			//
			public TALDAREN.Network.CommonResponse.SubDescription.BonusParam[] GetBonusParameter(ulong uniquieID)
			{
				Equipment equipment = GetEquipment( uniquieID);
				// Returns the item's own array, so a caller that changes it changes the owned
				// item; null means not found.
				return equipment != null ? equipment.bonusParam : null;
			}
		
			//
			public int[] GetEquipmentMasterIDs()
			{
				// One entry per owned item, in category order, so a master id repeats when several
				// items share it.
				List<int> result = new List<int>();
				foreach( var iter in weapons)
				{
					if( iter.Value != null)
					{
						result.Add( iter.Value.mst_weapon_id);
					}
				}
				foreach( var iter in armors)
				{
					if( iter.Value != null)
					{
						result.Add( iter.Value.mst_armor_id);
					}
				}
				foreach( var iter in accessories)
				{
					if( iter.Value != null)
					{
						result.Add( iter.Value.mst_accessory_id);
					}
				}
			
				return result.ToArray();
			}

			//すべての装備データを取得する
			public List<Equipment> GetAll()
			{
				// Returns the live item objects, not copies, in weapon, armor, accessory order;
				// editing them edits the owned state.
				List<Equipment> result = new List<Equipment>();
				foreach( var iter in weapons)
				{
					if( iter.Value != null)
					{
						result.Add( iter.Value);
					}
				}
				foreach( var iter in armors)
				{
					if (iter.Value != null)
					{
						result.Add( iter.Value);
					}
				}
				foreach( var iter in accessories)
				{
					if( iter.Value != null)
					{
						result.Add( iter.Value);
					}
				}

				return result;
			}

			/// <summary>
			/// Builds a new array of new BonusParam objects sorted by type, leaving the input array
			/// and its elements untouched; null gives an empty array. With isCompact, entries of
			/// the same type merge by summing value, so [{3,5},{1,2},{3,4}] gives [{1,2},{3,9}].
			/// Without it the result is [{1,2},{3,5},{3,4}], with equal types in no guaranteed
			/// order.
			/// </summary>
			public static TALDAREN.Network.CommonResponse.SubDescription.BonusParam[] SortBonusParams( TALDAREN.Network.CommonResponse.SubDescription.BonusParam[] bonusParam, bool isCompact = false)
			{
				if( bonusParam == null)
				{
					return new TALDAREN.Network.CommonResponse.SubDescription.BonusParam[ 0];
				}
				
				// IDの若い順になるようにソートする
				List<TALDAREN.Network.CommonResponse.SubDescription.BonusParam> sortedParams = new List< TALDAREN.Network.CommonResponse.SubDescription.BonusParam>();
				foreach( var param in bonusParam)
				{
					bool isAdded = false;
					//圧縮化有り.
					if( isCompact == true)
					{
						// Linear search over the entries built so far; a merge changes the copy
						// already in sortedParams, never the input.
						foreach( var t_param in sortedParams)
						{
							if( t_param.type == param.type)
							{
								t_param.value += param.value;
								isAdded = true;
								break;
							}
						}
					}

					//圧縮しない.
					if( isAdded == false)
					{
						TALDAREN.Network.CommonResponse.SubDescription.BonusParam addParam = new TALDAREN.Network.CommonResponse.SubDescription.BonusParam();
						addParam.type = param.type;
						addParam.value = param.value;
						sortedParams.Add( addParam);
					}
				}

				sortedParams.Sort(
					delegate( TALDAREN.Network.CommonResponse.SubDescription.BonusParam a, TALDAREN.Network.CommonResponse.SubDescription.BonusParam b)
					{
						return a.type.CompareTo( b.type);
					} );
			
				return sortedParams.ToArray();
			}
		}

		// 共通パラメータ
		public class EquipmentCommonParameter
		{
			public int		atk;
			public int		def;
			public float	crt_rate;
			public float	eva_rate;
		}
	
		// バトル本編
		public class TmpBrisanixDecks
		{
			/// <summary>
			/// Slot number as the server sends it; GetDeckIndex turns it into an array position.
			/// </summary>
			public int deck_slot_id;
			/// <summary>
			/// These fields hold unique equipment ids that match the TmpBrisanixEquipments
			/// dictionary keys, not master ids.
			/// </summary>
			public ulong user_weapon_id;
			public ulong bda_user_armor_id;
			public ulong bts_user_armor_id;
			public ulong glv_user_armor_id;
			public ulong hlm_user_armor_id;
			public ulong user_accessory_id;
			public int[] active_skill_ids;
			public int gesture_id;
			public int[] chat_ids;

			/// <summary>
			/// Copies the deck from the server response; a null deck leaves every field unchanged.
			/// </summary>
			public void Setup( GameServer.Protocol.PlayersStatus.Response.Deck deck)
			{
				if( deck != null)
				{
					deck_slot_id	= deck.deck_slot_id;
					user_weapon_id	= deck.user_weapon_id;
					bda_user_armor_id = deck.bda_user_armor_id;
					bts_user_armor_id = deck.bts_user_armor_id;
					glv_user_armor_id = deck.glv_user_armor_id;
					hlm_user_armor_id = deck.hlm_user_armor_id;
					user_accessory_id = deck.user_accessory_id;
					gesture_id		= deck.gesture_id;
					// An empty skill list keeps the previous active_skill_ids, while chat_ids is
					// always replaced. Both arrays are shared with the response, not copied.
					if( deck.active_skill_ids.Length > 0)
					{
						active_skill_ids= deck.active_skill_ids;
					}
					chat_ids		= deck.chat_ids;
				}
			}

			public TmpBrisanixDecks Clone()
			{
				// MemberwiseClone is shallow, so the clone shares the skill and chat arrays with
				// this deck.
				return (this.MemberwiseClone() as TmpBrisanixDecks);
			}

			/// <summary>
			/// Always six entries in a fixed order: weapon, the four armor fields, then accessory,
			/// zero ids included.
			/// </summary>
			public ulong[] GetAllID()
			{
				List<ulong> result = new List<ulong>();
				result.Add( this.user_weapon_id);
				result.Add( this.bda_user_armor_id);
				result.Add( this.bts_user_armor_id);
				result.Add( this.glv_user_armor_id);
				result.Add( this.hlm_user_armor_id);
				result.Add( this.user_accessory_id);
				return result.ToArray();
			}
	 	}

		public int deck_slot_id
		{
			get{ return _deck_slot_id;}
			set
			{
				// Values outside 1..3 are ignored and the previous slot is kept; for example,
				// setting 4 or 99 changes nothing.
				if( value >= 1 && value <= 3)
				{
					_deck_slot_id = value;
				}
				
			}	
		}

		/// <summary>
		/// Maps slots 1..3 to indices 0..2 and slot 99 to 3. Any other value is shifted down by
		/// one, so 0 gives -1.
		/// </summary>
		public static int GetDeckIndex( int deckSlotID)
		{
			// 3 = Sea's Training
			return (deckSlotID == 99) ? 3 : deckSlotID - 1;
		}

		public string name
		{
			get;
			set;
		}
		public int level
		{
			get;
			set;
		}
		public int exp
		{
			get;
			set;
		}
	
		/// <summary>
		/// Paid gems, capped at 900000000 by AddGem; freeGem holds free gems, capped at 99999999.
		/// Both are protected, so other classes go through GetGem, AddGem and PayGem.
		/// </summary>
		protected long gem = 0;
		protected long freeGem = 0;
		public long gold = 0;
		public long mana = 0;
		public long darkmana = 0;
		public long shield_expire_time = 0;

		/// <summary>
		/// Starts with null dictionaries until Setup fills it.
		/// </summary>
		public TmpBrisanixEquipments brisanixEquipments = new TmpBrisanixEquipments();

		public string ShieldRemainingTime
		{
			get
			{
				if (shield_expire_time == 0)	// 起動時点からシールド時間が0の場合は"不明"と表示する
				{
					return LocalizeManager.Get("Time_no_Display");
				}

				// The remaining time is the expiry minus Clock's current time, narrowed to int
				// before formatting.
				return Clock.instance.ConvertShieldFormatText((int)(shield_expire_time - Clock.instance.GetTime()));
			}
		}

		/// <summary>
		/// Starts null, and Clear resets it to null.
		/// </summary>
		public TmpBrisanixDecks[] brisanixDecks;

		int _deck_slot_id = 1;
	
		public LogicPlayerData Clone()
		{
			// Shallow copy: the clone shares brisanixEquipments and brisanixDecks with this
			// object.
			return (this.MemberwiseClone () as LogicPlayerData);
		}

		public virtual void Clear( LogicPlayerData thisObj)
		{
			// Copies the default values of a new instance into the caller's object.
			LogicPlayerData fresh = new LogicPlayerData();
			thisObj.name = fresh.name;
			thisObj.level = fresh.level;
			thisObj.exp = fresh.exp;
			thisObj.gem = fresh.gem;
			thisObj.freeGem = fresh.freeGem;
			thisObj.gold = fresh.gold;
			thisObj.mana = fresh.mana;
			thisObj.darkmana = fresh.darkmana;
			thisObj.shield_expire_time = fresh.shield_expire_time;
			// The target receives the fresh instance's empty container, so references taken
			// earlier still point at the old items.
			thisObj.brisanixEquipments = fresh.brisanixEquipments;
			thisObj.brisanixDecks = fresh.brisanixDecks;
			thisObj._deck_slot_id = fresh._deck_slot_id;
		}

		/// <summary>
		/// Empty in this class; a derived class can override it to fill the fields from a status
		/// response.
		/// </summary>
		public virtual void SetPlayerData(GameServer.Protocol.PlayersStatus.Response status) {}


		//---------------------------------
		//  お金を消費する.
		//  @args	(LogicPlayerData.ResourceType)
		//			消費するリソースタイプ.
		//  @args	(int)
		//			消費する量.
		//---------------------------------
		public void PayResource( ResourceType type, long value)
		{
			// Subtracts with no lower bound and does not refresh labels. Gem is left alone because
			// LogicResource.Pay sends gems to PayGem.
			switch(type)
			{
				case ResourceType.Gem 		:	break;
				case ResourceType.Gold   	:	gold -= value;break;	
				case ResourceType.Mana   	:	mana -= value;break;	
				case ResourceType.DarkMana :	darkmana -= value;break;	
			}
		}

		//---------------------------------
		//  強制的に値をセットする.
		//  @args	(LogicPlayerData.ResourceType)
		//			リソースタイプ.
		//  @args	(int)
		//			セットする値.
		//---------------------------------
		public void SetResource( ResourceType type, long value)
		{
			// Overwrites the balance with no cap; LogicResource.Add computes the clamped value
			// before calling this.
			switch(type)
			{
				case ResourceType.Gem : break;
				case ResourceType.Gold : gold = value;break;	
				case ResourceType.Mana : mana = value;break;	
				case ResourceType.DarkMana :darkmana = value;break;	
			}
			Singleton<LogicResource>.instance.RefreshInfos();
		}

		//---------------------------------
		//  お金を増やす
		//  @args	(LogicPlayerData.ResourceType)
		//			増やすリソースタイプ.
		//  @args	(int)
		//			増やす値.
		//    
		//---------------------------------
		public void AddResource( ResourceType type, long value)
		{
			// Adds with no storage cap check, unlike LogicResource.Add, and then refreshes the
			// labels.
			switch(type)
			{
				case ResourceType.Gem 	:	break;
				case ResourceType.Gold 	:	gold += value;break;	
				case ResourceType.Mana 	:	mana += value;break;	
				case ResourceType.DarkMana :darkmana += value;break;	
			}

			Singleton<LogicResource>.instance.RefreshInfos();
		}

		//---------------------------------
		//  リソースを取得
		//  @args	(LogicPlayerData.ResourceType)
		//			リソースタイプ.
		//  @return	(int)
		//			リソース数.
		//    
		//---------------------------------
		public long GetResource( ResourceType type)
		{
			long	result = 0;
			switch(type)
			{
				// Gem reports paid plus free.
				case ResourceType.Gem		: result = GetGem( GemType.Total); break;
				case ResourceType.Gold		: result = gold; break;	
				case ResourceType.Mana		: result = mana; break;	
				case ResourceType.DarkMana	: result = darkmana; break;	
			}
			return result;
		}


		public bool canGetGem( int paidGem, int freeGem)
		{
			// Checks the same caps that AddGem enforces. For example, freeGem 99999990 plus 10
			// exceeds 99999999 and returns false.
			if( this.freeGem + freeGem > 99999999 || gem + paidGem > 900000000)
			{
				return false;
			}

			return true;
		}

		public long GetGem()
		{
			return GetGem(GemType.Total);
		}

		//---------------------------------
		//  ジェムを取得
		//  @args	(LogicPlayerData.GemType)
		//			リソースタイプ.
		//  @return	(int)
		//			ジェム数.
		//    
		//---------------------------------
		public long GetGem( GemType type)
		{
			switch(type)
			{
				case GemType.Buy	:	return gem;
				case GemType.Free	:	return freeGem;
				case GemType.Total	:	return gem + freeGem;
				// Unknown types return 0.
				default : 				return 0;
			}
		}


		//---------------------------------
		//  ジェム加算
		//  @args	(LogicPlayerData.GemType)
		//			獲得リソースタイプ.
		//  @args	(int)
		//			加算するジェム数.
		//    
		//---------------------------------
		public void AddGem( GemType type,long value)
		{
			// Any type other than Buy goes to the free pool.
			if( type == GemType.Buy)
				gem += value;
			else
				freeGem += value;

			// Clamps after adding, so the excess is dropped. For example, freeGem 99999990 plus 20
			// ends at 99999999.
			if( gem > 900000000) gem = 900000000;
			if( freeGem > 99999999) freeGem = 99999999;

			Singleton<LogicResource>.instance.RefreshInfos();
		}

		//---------------------------------
		//  ジェム消費
		//  @args	(int)
		//			消費するジェム数.
		//    
		//---------------------------------
		public bool PayGem( long value)
		{
			// リソースが足りない.
			if( value > gem + freeGem)
			{
				// Nothing changes and no refresh happens when the combined pools are short.
				return false;
			}
			
			// 有料ジェムが足りている.
			if( gem >= value)
			{
				gem-= value;
			}
			else // 有料ジェム不足.
			{
				// The remainder comes from free gems. For example, gem 30, freeGem 50 and value 50
				// leave gem 0 and freeGem 30.
				long shortage = value - gem;
				gem = 0;
				freeGem -= shortage;
			}
			Singleton<LogicResource>.instance.RefreshInfos();

			return  true;
		}
	}
}
