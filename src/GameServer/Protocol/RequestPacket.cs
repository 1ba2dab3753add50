/*
 * Defines the generic packet envelopes and the request and response types for many server calls.
 * RequestPacket<T> and ResponsePacket<T> wrap any message type T, adding protocol and session
 * fields or error fields. Most calls nest a Request class and a Response class, empty or with
 * fields, inside a class named for the call. Several responses reuse shared types by inheritance,
 * and PlayersStatus.Response embeds a whole UserUnitsList.Response. Many requests carry a long or
 * uint time beside their ids.
 */
using UnityEngine;
using System.Collections.Generic;
using GameServer.Protocol;

namespace GameServer.Protocol
{
	/// <summary>
	/// Request envelope: message holds the call-specific object, and authenticity_token, login_id
	/// and request_id use the same names as the fields UsersLogin.Response returns.
	/// </summary>
	public class RequestPacket<T>
	{
	    public int	proto_ver;
	    public string	authenticity_token;
	    public string	login_id;
	    public string	request_id;
	    /// <summary>
	    /// default(T) is null when T is a class, so message stays null until something is assigned
	    /// to it.
	    /// </summary>
	    public T message = default(T);
	}

	/// <summary>
	/// Reply envelope that pairs error_id, error_message and is_same_request with the call's object
	/// in message.
	/// </summary>
	public class ResponsePacket<T>
	{
	    public int	error_id;
	    public bool	is_same_request;
	    /// <summary>
	    /// Starts as an empty string rather than null, so a packet built with new has a non-null
	    /// string here.
	    /// </summary>
	    public string	error_message	= string.Empty;
	    /// <summary>
	    /// As in RequestPacket, this is null for a class type until set, so check it before reading
	    /// its members.
	    /// </summary>
	    public T message = default(T);
	}

	/// <summary>
	/// Both classes are empty, so this call carries no data in either direction.
	/// </summary>
	public class CheatsUseTraps
	{
		public class Request
		{
		}

		public class Response
		{
		}

	}

	/// <summary>
	/// Creates an account from appearance ints, job, gesture and starting floors; the reply returns
	/// the same user_id and password pair that UsersLogin.Request sends.
	/// </summary>
	public class UsersCreater
	{
		public class Request
		{
		    /// <summary>
		    /// Starts empty rather than null, while language_code and the other strings here start
		    /// as null.
		    /// </summary>
		    public string	country_code	= string.Empty;
		    public string	language_code;
		    public string	name;
		    public int	sex;
		    public int	skin_color;
		    public int	face_type;
		    public int	hair_color;
		    public int	hair_type;
		    public int	job_type;
		    public int	gesture_id;
		    public Floor[]	floors;
		    public string	tutorial_user_id;
		}

		public class Response
		{
		    public string	user_id;
		    public string	password;
		}

		public class Floor
		{
		    public int	user_floor_id;
		    /// <summary>
		    /// Preset to two zeros, so place[0] and place[1] exist before any assignment.
		    /// </summary>
		    public int[]	place	= new int[2];
		}

	}

	/// <summary>
	/// Login call whose response returns authenticity_token, login_id and request_id under the same
	/// names RequestPacket&lt;T&gt; sends, plus defense logs, restrictions and event data.
	/// </summary>
	public class UsersLogin
	{
		public class DefenseIndoLog
		{
		    public int	second;
		    public bool	win;
		    public string	leader_name;
		    public int	other_num;
		}

		public class DefenseInfo
		{
		    public int	total_honor_point;
		    public DefenseIndoLog[]	logs;
		}

		public class Restriction
		{
		    public uint	type;
		}

		public class Request
		{
		    public string	user_id;
		    public string	password;
		    public string	device_token;
		    public uint	device_query;
		    public uint	device_code;
		    public string	language_code;
		    public string	language_serialize;
		    public string	language_class;
		    public string	language_attribute;
		    public string	language_first;
		}

		public class Response
		{
		    public string	authenticity_token;
		    public string	name;
		    public int	unlock_second;
		    public string	login_id;
		    public string	request_id;
		    public DefenseInfo	defense_info;
		    public uint	event_id;
		    public Restriction[]	restrictions;
		    public int	rookie_login_bonus_days;
		}

	}

	/// <summary>
	/// Version check keyed by user_id; the reply nests AppInfo for the latest build and adds a base
	/// URL for assets.
	/// </summary>
	public class AppVersion
	{
		public class Request
		{
		    public string	user_id;
		}

		public class Response
		{
			public class AppInfo
			{
			    /// <summary>
			    /// Same int type as RequestPacket&lt;T&gt;.proto_ver, so the two can be compared
			    /// directly.
			    /// </summary>
			    public int	proto_ver;
			    public string	app_ver;
			    public string	app_url;
			    public string	override_url;
			}

		    public AppInfo	latest;
		    public string	asset_base_url;
		}

	}

	/// <summary>
	/// The request is empty; the reply gives a hash, a url, and key and iv values carried as
	/// strings.
	/// </summary>
	public class MasterVersion
	{
		public class Request
		{
		}

		public class Response
		{
		    public string	hash;
		    public string	url;
		    public string	key_base64;
		    public string	iv_base64;
		}

	}

	public class ServerTime
	{
		public class Request
		{
		}

		public class Response
		{
		    /// <summary>
		    /// As a uint this value ranges from 0 to 4294967295.
		    /// </summary>
		    public uint	server_unixtime;
		}

	}

	/// <summary>
	/// Fetches a player's full status by target_user_id. The response nests a helper class for each
	/// part and embeds UserUnitsList.Response in building, so unit and floor data arrive in the
	/// same reply.
	/// </summary>
	public class PlayersStatus
	{
		public class Request
		{
		    public string	target_user_id;
		}

		public class Response
		{
			public class PurchasedShops
			{
			    public int	shop_id;
			    public int	purchased_count;
			    public int	updated_at;
			}

			public class BattleLog
			{
			    public uint	attack;
			    public uint	defense;
			    public uint	guild;
			}

			public class Resource
			{
			    public long	gold;
			    public long	mana;
			    public long	darkmana;
			    public long	gem;
			    public long	free_gem;
			}

			public class Carpenter
			{
			    public int	unit_id;
			    public int	target_unit_id;
			    public int	available_time;
			}

			public class Monster
			{
			    public int	monster_id;
			    public int	lv;
			    public int	research_end_time;
			}

			public class Spell
			{
			    public int	spell_id;
			    public int	lv;
			    public int	research_end_time;
			}

			public class Equipment
			{
			    public TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO[]	weapons;
			    public TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO[]	armors;
			    public TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO[]	accessories;
			}

			public class Materials
			{
			    public int	material_id;
			    public int	num;
			}

			/// <summary>
			/// Holds equipped item ids as ulong, the same type UserDecksEquip.Request uses for each
			/// slot.
			/// </summary>
			public class Deck
			{
			    public int	deck_slot_id;
			    public ulong	user_weapon_id;
			    public ulong	bda_user_armor_id;
			    public ulong	bts_user_armor_id;
			    public ulong	glv_user_armor_id;
			    public ulong	hlm_user_armor_id;
			    public ulong	user_accessory_id;
			    public int[]	active_skill_ids;
			    public int[]	chat_ids;
			    /// <summary>
			    /// Starts at 1 rather than 0, so a Deck built in code with no gesture set still
			    /// names gesture 1.
			    /// </summary>
			    public int	gesture_id = 1;
			}

			public class Skill
			{
			    public int	lv;
			    public int	skill_id;
			}

			public class EquipmentCostLv
			{
			    public int	lv;
			    public long	research_end_time;
			}

			public class ChallengeStageRecord
			{
			    public int	stage_id;
			    public int	gold;
			    public int	mana;
			    public int	darkmana;
			    public bool	is_clear;
			    public int	clear_num;
			    public int	star_num;
			}

			/// <summary>
			/// Used for both orb and energy, each a count paired with a calculated_at value.
			/// </summary>
			public class Orb
			{
			    public uint	num;
			    public ulong	calculated_at;
			}

			public class PushSettings
			{
			    public int	no;
			    public bool	on;
			}

			public class WaitConcede
			{
			    public string	user_id;
			    public long	created_at;
			}

			public class Item
			{
			    public CommonDefine.ItemID	mst_item_id;
			    public int	amount;
			}

		    public string	name;
		    public int	lv;
		    public int	exp;
		    public int	hp;
		    public int	mp;
		    public int	max_bag_num;
		    public int	deck_slot_id;
		    public int	used_skill_point;
		    public int	add_skill_point;
		    public int	honor_point;
		    public TALDAREN.Network.CommonResponse.SubDescription.Figure	figure;
		    /// <summary>
		    /// Shield is declared beside Response rather than inside it, so its full name is
		    /// PlayersStatus.Shield.
		    /// </summary>
		    public Shield	shield;
		    public BattleLog	battle_logs;
		    public Resource	resource;
		    public Equipment	equipments;
		    public Carpenter[]	carpenter_unit_list;
		    public Monster[]	monster_lvs;
		    public Spell[]	spell_lvs;
		    public Deck[]	decks;
		    public Skill[]	skills;
		    public EquipmentCostLv	equipment_cost_lv;
		    public Materials[]	materials;
		    public MessagesList.Counts	messages;
		    public string	profile_comment;
		    public uint	league_id;
		    public uint	league_period_id;
		    public ChallengeStageRecord[]	challenge_stages;
		    public Orb	orb;
		    public Orb	energy;
		    public uint	multi_attack_win;
		    public uint	single_attack_win;
		    public uint	attack_win;
		    public uint	attack_lose;
		    public uint	defense_win;
		    public uint	defense_lose;
		    public uint[]	clear_event_tutorials;
		    /// <summary>
		    /// Nullable, so a missing value is null rather than 0; test HasValue before reading it.
		    /// </summary>
		    public long?	next_free_spin_at;
		    public USER_ID_WITH_CREATED_AT[]	friend_list;
		    public USER_ID_WITH_CREATED_AT[]	wait_approval_list;
		    public int[]	simple_chat_ids;
		    public PushSettings[]	push_settings;
		    public TALDAREN.Network.CommonResponse.SubDescription.GuildInfoWithMemberType	guild;
		    public WaitConcede[]	guild_wait_concede_list;
		    public int	mst_floor_skin_id;
		    public int[]	purchased_floor_skin_ids;
		    public PurchasedShops[]	purchased_shops;
		    public int	pouch_num;
		    public int	bonus_pass_days;
		    public Item[]	items;
		    public long	start_dash_end_at;
		    /// <summary>
		    /// Reuses the whole UserUnitsList.Response, so any change to that class also changes
		    /// this reply.
		    /// </summary>
		    public UserUnitsList.Response	building;
		}

		public class Shield
		{
			public class Info
			{
			    public int	shop_id;
			    public long	purchasable_at;
			}

		    public long	expire_time;
		    public Info[]	shop_infos;
		}

	}

	/// <summary>
	/// Lists a player's units and floors by target_user_id. Unit and Floor both carry a
	/// user_floor_id, and last_unit_id and last_user_floor_id sit beside the two lists.
	/// </summary>
	public class UserUnitsList
	{
		public class Request
		{
		    public string	target_user_id;
		}

		public class Response
		{
		    public int	last_unit_id;
		    public Unit[]	unit_list;
		    public int	last_user_floor_id;
		    public Floor[]	floor_list;
		}

		/// <summary>
		/// The Monsters, Spells, Enhancer, Forge and Grave members are class types, so each is null
		/// unless it is assigned.
		/// </summary>
		public class Unit
		{
		    public int	unit_id;
		    public int	building_id;
		    public int	building_type_id;
		    public int	level;
		    public int	user_floor_id;
		    public int	x;
		    public int	z;
		    public int	direction;
		    public int	status;
		    public long	build_end_time;
		    public long	boost_start_time;
		    public long	boost_end_time;
		    public long	remove_end_time;
		    public long	resource_stocked_sec;
		    public long	resource_collected_time;
		    public int	gem;
		    public bool	is_used;
		    public bool	is_destroyed;
		    public Monsters	monsters;
		    public Spells	spells;
		    public Enhancer	enhancer;
		    public Forge	forge;
		    public Grave	grave;
		    public TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS	summon_player_status;
		}

		public class Monsters
		{
			public class Stocked
			{
			    public int	monster_id;
			    public int	num;
			}

			public class Refinings
			{
			    public int	monster_id;
			    public int	num;
			}

			/// <summary>
			/// Unlike Stocked and Refinings, History stores num as a uint, and Spells.History does
			/// the same.
			/// </summary>
			public class History
			{
			    public int	monster_id;
			    public uint	num;
			}

		    public long	refining_start_time;
		    public int	re_refine_monster_id;
		    public Stocked[]	stocked;
		    public Refinings[]	refinings;
		    public History[]	history;
		}

		public class Spells
		{
			public class Stocked
			{
			    public int	spell_id;
			    public int	num;
			}

			public class Refinings
			{
			    public int	spell_id;
			    public int	num;
			}

			public class History
			{
			    public int	spell_id;
			    public uint	num;
			}

		    public long	refining_start_time;
		    public Stocked[]	stocked;
		    public Refinings[]	refinings;
		    public History[]	history;
		}

		public class Enhancer
		{
		    public int	research_type;
		    public int	research_id;
		    public int	research_end_time;
		}

		public class Forge
		{
		    public int	equipment_id;
		    public int	material_id;
		    public long	end_at;
		    public bool	is_new;
		    public TALDAREN.Network.CommonResponse.SubDescription.BonusParam[]	bonus_params;
		}

		public class Floor
		{
		    public int	user_floor_id;
		    public int	mst_floor_id;
		    public int	rotation;
		    public int	x;
		    public int	z;
		}

		public class Grave
		{
		    public int	drop_type;
		    public int	drop_value;
		    public int	weapon_id;
		    public string	name;
		    public uint	lv;
		}

	}

	/// <summary>
	/// Batches commands: each entry has a time, a type string and a free-form dictionary. The reply
	/// returns result flags and a command_result dictionary.
	/// </summary>
	public class Command
	{
		public class Request
		{
		    /// <summary>
		    /// Created empty, so entries can be added with Add straight away.
		    /// </summary>
		    public List<Commands>	commands	= new List<Commands>();
		}

		public class Response
		{
		    public int	request_id;
		    public bool	result;
		    public int	error_id;
		    /// <summary>
		    /// Not initialized, so it is null until filled; its values are object and need casting
		    /// before use.
		    /// </summary>
		    public Dictionary<string, object>	command_result;
		}

		public class Commands
		{
		    public long	time;
		    public string	type;
		    /// <summary>
		    /// Preset to an empty dictionary, so keys can be set at once; values are object, so
		    /// each type can store its own shape.
		    /// </summary>
		    public Dictionary<string, object>	command	= new Dictionary<string, object>();
		}

	}

	public class UserUnitsNotifyCompletion
	{
		public class Request
		{
		    public int	unit_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserResourcesExchangeGem
	{
		public class Request
		{
		    public int	resource_type;
		    public long	value;
		    public long	time;
		}

		public class Response
		{
		    public uint	exchanged_gem;
		}

	}

	/// <summary>
	/// The monster calls name a building by unit_id and pass a long time; Rerefine instead sends
	/// unit_id and monster_id pairs.
	/// </summary>
	public class UserMonstersRefine
	{
		public class Request
		{
		    public int	unit_id;
		    public int	monster_id;
		    public long	time;
		    public bool	exchange_gem;
		}

		public class Response
		{
		}

	}

	public class UserMonstersCancel
	{
		public class Request
		{
		    public int	unit_id;
		    public int	monster_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserMonstersFinish
	{
		public class Request
		{
		    public int	unit_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserMonstersRemove
	{
		public class Request
		{
		    public int	unit_id;
		    public int	monster_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserMonstersRemoves
	{
		public class Request
		{
		    public int	unit_id;
		    public long	time;
		    public Monsters[]	monsters;
		}

		public class Response
		{
		}

		/// <summary>
		/// Inside UserMonstersRemoves this name resolves to this nested class, not to
		/// UserUnitsList.Monsters.
		/// </summary>
		public class Monsters
		{
		    public int	monster_id;
		    public int	num;
		}

	}

	public class UserMonstersRerefine
	{
		public class Request
		{
		    public long	time;
		    public UnitMonsters[]	unit_monsters;
		}

		public class Response
		{
		}

		public class UnitMonsters
		{
		    public int	unit_id;
		    public int	monster_id;
		}

	}

	/// <summary>
	/// The spell calls follow the monster ones, with spell_id in place of monster_id.
	/// </summary>
	public class UserSpellRefine
	{
		public class Request
		{
		    public int	unit_id;
		    public int	spell_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserSpellCancel
	{
		public class Request
		{
		    public int	unit_id;
		    public int	spell_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserSpellFinish
	{
		public class Request
		{
		    public int	unit_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserSpellsUse
	{
		public class Request
		{
		    public int	spell_id;
		}

		public class Response
		{
		}

	}

	public class UserEnhancersResearch
	{
		/// <summary>
		/// No member has the value 0, so a research_type left at its int default of 0 matches none
		/// of them; for example, 3 casts to EquipmentCost.
		/// </summary>
		public enum ResearchType
		{
		    Monster = 1,
		    Spell = 2,
		    EquipmentCost = 3,
		}

		public class Request
		{
		    public int	unit_id;
		    public int	research_type;
		    public int	research_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserEnhancersFinish
	{
		public class Request
		{
		    public int	unit_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	/// <summary>
	/// StoresBefore, StoresBegin and StoresEnd all send product_id and currency_code. StoresBegin's
	/// reply holds verify_id and verify_key, the same fields StoresEnd.Request sends.
	/// </summary>
	public class StoresBefore
	{
		public class Request
		{
		    public string	product_id;
		    public string	currency_code;
		}

		public class Response
		{
		    public string	developerPayload;
		}

	}

	public class StoresBegin
	{
		public class Request
		{
		    public string	product_id;
		    public string	currency_code;
		    public string	purchase_data;
		    public string	purchase_sign;
		}

		public class Response
		{
		    public string	verify_id;
		    public string	verify_key;
		}

	}

	public class StoresEnd
	{
		/// <summary>
		/// Response.payment_status is an int, read against these values: 0 Process, 1 Success, 2
		/// FaildCanCloseTransaction, 3 FaildNotCloseTransaction.
		/// </summary>
		public enum PaymentStatus
		{
		    Process = 0,         // 処理中
		    Success,            // 成功
		    FaildCanCloseTransaction,          // サーバ処理エラー(购入クローズ可能)
		    FaildNotCloseTransaction,		// 一時エラー(要リトライ化)
		}

		/// <summary>
		/// The values count up from 0 to InvalidPublicKey at 11, and Unknown jumps to 99. So 12
		/// through 98 name no member, although casting such an int still succeeds in C#.
		/// </summary>
		public enum PaymentCode
		{
		    Success = 0, 		    // 成功
		    VerifyError,       // 検証失敗
		    AppleServerError,   //アップルサーバーエラー
		    AppleServerNoResponse,  // アップルに返信がない
		    ReceiptProcessed,   // 領収書は正当ですが、処理済みです。
		    VerifyIdProcessed,  // 検証コードが既に完了している
		    PluginBug,          // プラグインデータが壊れている
		    InvalidReceiptProductId,   // レシートのプロダクトIDが調整ファイルのものと不一致
		    InvalidReceiptBundleId,     // レシートのバンドルIDが調整ファイルのものと不一致
		    InvalidProductId,   // プロダクトIDが不正
		    InvalidDeveloperPayload,    //  デベロパペイロードが不正
		    InvalidPublicKey,   // パブリックキーが不正
		    Unknown = 99,		// 不明
		}

		public class Request
		{
		    public string	product_id;
		    public string	currency_code;
		    public string	verify_id;
		    public string	verify_key;
		}

		public class Response
		{
		    /// <summary>
		    /// Cast this to PaymentStatus, and payment_code to PaymentCode, to compare them with
		    /// the named values.
		    /// </summary>
		    public int	payment_status;
		    public int	payment_code;
		    public int	user_gem;
		    public int	user_free_gem;
		    public int	purchased_gem;
		    public int	purchased_free_gem;
		    public int	bonus_pass_days;
		}

	}

	public class ShieldsPurchase
	{
		public class Request
		{
		    public int	shop_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class UserItemsPurchase
	{
		public class Request
		{
		    public int	shop_id;
		    public long	amount;
		}

		public class Response
		{
		}

	}

	/// <summary>
	/// Sends the same five appearance ints as PlayersChangeFigure.Request, plus a name.
	/// </summary>
	public class CharacterEdit
	{
		public class Request
		{
		    public string	name;
		    public int	sex;
		    public int	skin_color;
		    public int	face_type;
		    public int	hair_color;
		    public int	hair_type;
		}

		public class Response
		{
		}

	}

	/// <summary>
	/// UserPlatformInfo and UserPlatformMigration both return a user_id and password, the same pair
	/// UsersCreater returns.
	/// </summary>
	public class UserPlatformInfo
	{
		public class Request
		{
		    public string	platform_user_id;
		}

		public class Response
		{
		    public string	user_id;
		    public string	password;
		}

	}

	public class UserPlatformRegist
	{
		public class Request
		{
		    public string	platform_user_id;
		}

		public class Response
		{
		}

	}

	public class UserPlatformMigration
	{
		public class Request
		{
		    public string	platform_user_id;
		    public string	migration_code;
		}

		public class Response
		{
		    public string	user_id;
		    public string	password;
		}

	}

	public class UserPlatformIssueMigrationCode
	{
		public class Request
		{
		}

		public class Response
		{
		    public string	migration_code;
		    /// <summary>
		    /// A string, unlike the numeric times elsewhere, so it must be parsed before it can be
		    /// compared.
		    /// </summary>
		    public string	expire_at;
		}

	}

	public class UserFacebookAccountConnect
	{
		public class Request
		{
		    public string	facebook_id;
		}

		public class Response
		{
		}

	}

	public class UserFacebookAccountDisconnect
	{
		public class Request
		{
		}

		public class Response
		{
		}

	}

	/// <summary>
	/// Shared by the TimeLimitedShopsItems and TimeLimitedShopsReset replies, which have the same
	/// three fields.
	/// </summary>
	public class TimeLimitedShopItemDesc
	{
	    public uint	no;
	    public int	shop_id;
	    public bool	soldout;
	}

	public class TimeLimitedShopsItems
	{
		public class Request
		{
		    public long	time;
		}

		public class Response
		{
		    public long	time_limited_shop_at;
		    public long	next_reset_time;
		    public TimeLimitedShopItemDesc[]	list;
		}

	}

	public class TimeLimitedShopsPurchase
	{
		public class Request
		{
		    public uint	no;
		    /// <summary>
		    /// uint here but int in TimeLimitedShopItemDesc, so passing a list entry's shop_id
		    /// needs a cast.
		    /// </summary>
		    public uint	shop_id;
		    public long	time;
		}

		public class Response
		{
		}

	}

	public class TimeLimitedShopsReset
	{
		public class Request
		{
		    public long	time;
		}

		public class Response
		{
		    public long	time_limited_shop_at;
		    public long	next_reset_time;
		    public TimeLimitedShopItemDesc[]	list;
		}

	}

	/// <summary>
	/// Response adds nothing to MATCHING_USER_INFO, the same base that AttackFindMatch.Response and
	/// RoomsMyself.Response use.
	/// </summary>
	public class CheatsMatchingUserInfo
	{
		public class Request
		{
		    public string	matching_user_id;
		}

		public class Response : TALDAREN.Network.CommonResponse.MATCHING_USER_INFO
		{
		}

	}

	/// <summary>
	/// The forge calls name the building by unit_id and send time as a uint, unlike the long time
	/// used by the monster and spell calls.
	/// </summary>
	public class UserForgesForge
	{
		public class Request
		{
		    public int	unit_id;
		    public int	material_id;
		    public uint	time;
		}

		public class Response
		{
		    public int	mst_equipment_id;
		    public TALDAREN.Network.CommonResponse.SubDescription.BonusParam[]	bonus_params;
		}

	}

	public class UserForgesFinish
	{
		public class Request
		{
		    public int	unit_id;
		    public uint	time;
		}

		public class Response
		{
		}

	}

	public class UserForgesGet
	{
		public class Request
		{
		    public int	unit_id;
		    public uint	time;
		}

		/// <summary>
		/// Adds no members, so the reply is exactly a USER_EQUIPMENT_INFO.
		/// </summary>
		public class Response : TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO
		{
		}

	}

	public class UserForgesApart
	{
		public class Request
		{
		    public int	unit_id;
		    public uint	time;
		}

		public class Response
		{
		    public int	material_id;
		    /// <summary>
		    /// Comparing the two counts shows the change; for example, 3 before and 5 after means
		    /// two were gained.
		    /// </summary>
		    public int	before_material_num;
		    public int	after_material_num;
		}

	}

	public class UserForgesDownNewFlag
	{
		public class Request
		{
		    public int	unit_id;
		    public uint	time;
		}

		public class Response
		{
		}

	}

	/// <summary>
	/// The request is empty; the reply is a bare int array.
	/// </summary>
	public class UserForgesAcquiredList
	{
		public class Request
		{
		}

		public class Response
		{
		    public int[]	list;
		}

	}
}
