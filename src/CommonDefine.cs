/*
 * Holds shared constants and enums for units, conditions, equipment, skills, bonuses and presents.
 * It also holds static helpers that turn a present's type and id into a resource type, an atlas
 * path, a sprite name or a display name, reading names from the master data singleton.
 */
using TALDAREN;

/// <summary>
/// ゲーム共通の定数と種別
/// </summary>
public class CommonDefine
{
	/// <summary>マスターデータのファイル名(gzip圧縮したJSON)</summary>
	public const string MasterDataFileName = "masterdata.json.gz";

	/// <summary>床1枚あたりのグリッド数</summary>
	public const int FLOOR_GRID_WIDTH = 19;
	public const int FLOOR_GRID_HEIGHT = 19;

	public enum UnitType
	{
		Player = 0,
		Enemy = 1,
		Institution = 2,
		Mine = 3,
		Trap = 4,
		RaidBoss = 5,
		UnionPlayer = 6
	}

	/// <summary>
	/// CharacterType and Type take their only value from UnitType.Player, so casting between the
	/// three keeps 0.
	/// </summary>
	public enum CharacterType
	{
		PLAYER = UnitType.Player
	}

	public enum Type
	{
		PLAYER = UnitType.Player
	}

	public enum Gender
	{
		Male = 0,
		Female = 1,
		/// <summary>
		/// FEMALE shares the value 1 with Female, so ToString on 1 is not guaranteed to give either
		/// particular name.
		/// </summary>
		FEMALE = Female
	}

	/// <summary>状態</summary>
	public enum Condition
	{
		/// <summary>
		/// Values count up from None = 0 in declaration order, so Num is 37 and equals the number
		/// of members before it. Inserting a member renumbers every member after it.
		/// </summary>
		None = 0,
		Confusion,
		Paralyze,
		Blind,
		Poisoning,
		HateUp,
		AttackDown,
		DefenceDown,
		SpeedDown,
		SkillBind,
		StateDown,
		/// <summary>
		/// CheckConditionST treats everything from Confusion through Swoon as one contiguous range.
		/// A member inserted between them joins that range.
		/// </summary>
		Swoon,
		AttackUp,
		DefenceUp,
		SpeedUp,
		CriticalUp,
		DodgeUp,
		HPRegen,
		MPRegen,
		ElementalUp,
		ComboUp,
		AvoidNockback,
		AvoidTrap,
		Counter,
		CriticalDamageUp,
		DamageGivenHPDrain,
		DamageTakenAttackUp,
		Reflection,
		PersistentReflectDamage,
		StateImmune,
		TrapImmune,
		TempInvincible,
		Freeze,
		KnockBack,
		Change,
		Animation,
		InfectionTiny,
		Num
	}

	public const int ConditionNum = (int)Condition.Num;

	/// <summary>状態異常(付与率・耐性率の並び)</summary>
	public enum ConditionST
	{
		/// <summary>
		/// Each of these values is one less than the Condition member of the same meaning. For
		/// example, Confusion is 0 here and 1 in Condition, and Swoon is 10 here and 11 there.
		/// </summary>
		Confusion = 0,
		Paralyze = 1,
		Blind = 2,
		Poison = 3,
		HateUp = 4,
		AttackDown = 5,
		DefenseDown = 6,
		SpeedDown = 7,
		SkillBind = 8,
		StateDown = 9,
		Swoon = 10,
		None = 11
	}

	/// <summary>その場限りの状態(ビット)</summary>
	public enum LocalCondition
	{
		None = 0,
		/// <summary>
		/// Immune and Seek are separate bits, so they combine: Immune | Seek is 3.
		/// </summary>
		Immune = 1,
		Seek = 2
	}

	/// <summary>状態異常(ConditionSTにあたるもの)かどうか</summary>
	public static bool CheckConditionST(Condition condition)
	{
		// For example, Confusion (1) and Swoon (11) pass, while None (0) and AttackUp (12) fail.
		return condition >= Condition.Confusion && condition <= Condition.Swoon;
	}

	/// <summary>すでにかかっている時は重ねがけしない状態かどうか</summary>
	public static bool CheckOverlapCondition(Condition condition)
	{
		// This delegates to CheckConditionST, so changing that range changes this test too.
		return CheckConditionST(condition);
	}

	public enum EquipAttribute
	{
		Normal = 0,
		Fire = 1,
		Water = 2,
		Forest = 3,
		Light = 4,
		Dark = 5,
		/// <summary>
		/// The upper-case names are aliases with the same values. The six sprite names must stay in
		/// the order Normal through Dark.
		/// </summary>
		NORMAL = Normal,
		FIRE = Fire,
		WATER = Water,
		FOREST = Forest,
		LIGHT = Light,
		DARK = Dark
	}

	/// <summary>属性アイコンのスプライト名(EquipAttributeの値で引く)</summary>
	public static readonly string[] EquipAttrSpriteNames = new string[]
	{
		"icon_attr_normal",
		"icon_attr_fire",
		"icon_attr_water",
		"icon_attr_forest",
		"icon_attr_light",
		"icon_attr_dark"
	};

	public enum AttributeRelevance
	{
		None = 0,
		Profitable = 1,
		Disadvantage = 2,
		Special = 3
	}

	public enum EquipCategory
	{
		WEAPON = 1,
		HELM = 2,
		BODY_ARMOR = 3,
		GLOVE_ARMOR = 4,
		BOOTS_ARMOR = 5,
		ACCESSORY = 6
	}

	public enum WeaponCategory
	{
		Sword = 1,
		Axe = 2,
		TwinBlade = 3,
		Knuckles = 4,
		Bow = 5,
		Staff = 6,
		TwoSword = 7,
		Spear = 8
	}

	public enum SkillTarget
	{
		Enemy = 0,
		Supporter = 1,
		OwnerOnly = 2
	}

	public enum SkillParamUpTiming
	{
		Hit = 0,
		EndMotion = 1
	}

	public enum SkillGroupCategory
	{
		Attack = 0,
		ExceptAttack = 1,
		CloseRangeAttack = 2,
		MiddleRangeAttack = 3,
		LongRangeAttack = 4,
		PerimeterAttack = 5,
		BadStatus = 6,
		GoodStatus = 7,
		GoodStatusPower = 8,
		GoodStatusDefence = 9
	}

	public enum ActiveSkillFreeParamType
	{
		None = 0,
		ConsumeHP,
		ConvertHPRate,
		ConvertMPRate,
		ResorbHPRate,
		HitNum,
		ArrowNum,
		InfectNum,
		InfectRate,
		ChainLimitTime,
		CounterSuccessRate,
		CounterDamageRate,
		DamageTakenAttackUp,
		DummyAttackInterval,
		FinishBrowHPRate,
		HateDecreaseRate,
		AddConditonTime,
		AddDamageBoost,
		RandomConditionEffect,
		SupportHpRecover
	}

	public enum PassiveSkillType
	{
		/// <summary>
		/// Only the first member is given a value, so the rest follow it: DefenseUp is 2, and
		/// UnitDamageUp is 31.
		/// </summary>
		AttackUp = 1,
		DefenseUp,
		MaxHpUp,
		MaxMpUp,
		CriticalRateUp,
		EvasionUp,
		AttackAttributeUp,
		DefenceAttribiteUp,
		RecoverUp,
		CoolTimeDown,
		NoConsumeMP,
		DecreaseConsumeHP,
		DecreaseConsumeHPAndIncreaseDamage,
		IncreaseAttribute,
		IncreaseEffectTime,
		IncreaseHitCount,
		IncreaseHitProbability,
		IncreaseRecoveryHP,
		IncreaseTriggerPercentage,
		InvalidateDamage,
		AttackUpAtMaximumMP,
		DefenceUpAtMaximumHP,
		DyingAttackUp,
		DyingDefenseUp,
		DyingDamageGuard,
		ChainDamageUp,
		Combo3DamaeUp,
		CondisionEvasionUp,
		DamageUpAtCondition,
		SwoonAtHit,
		UnitDamageUp
	}

	/// <summary>装備のボーナスパラメータ種別(EquipmentBonusParameters.bonus_type)</summary>
	public enum BonusParam
	{
		/// <summary>
		/// Values are implicit from None = 0. Inserting a member shifts the bonus_type number of
		/// every member after it.
		/// </summary>
		None = 0,
		AttackUp,
		DefenseUp,
		MaxHpUp,
		MaxMpUp,
		CriticalUp,
		EvasionUp,
		AttackAttributeUp,
		DefenseAttributeUp,
		AllUnitDamageUp,
		AllUnitDefenseUp,
		AllUnitMaxHpUp,
		DefenseUnitAttackUp,
		DefenseUnitDamageUp,
		DefenseUnitDefenseUp,
		ProductionUnitDamageUp,
		ProductionUnitDefenseUp,
		StrengthenUnitDamageUp,
		StrengthenUnitDefenseUp,
		TwoLegDamageUp,
		FourLegDamageUp,
		BoneDamageUp,
		DragonDamageUp,
		PlanktonDamageUp,
		BossNPCDamageUp,
		TrapAttackUp,
		TrapCircleTimeUp,
		TrapConditionTimeUp,
		DyingAttackUp,
		ConditionConfusionAttack,
		ConditionParalyzeAttack,
		ConditionBlindAttack,
		ConditionPoisonAttack,
		ConditionAttackDownAttack,
		ConditionDefenseDownAttack,
		ConditionSpeedDownAttack,
		ConditionConfusionDefense,
		ConditionParalyzeDefense,
		ConditionBlindDefense,
		ConditionPoisonDefense,
		ConditionAttackDownDefense,
		ConditionDefenseDownDefense,
		ConditionSpeedDownDefense,
		ConditionSeekAlways,
		ConditionSeekPercent,
		ConditionSpeedUpPercent,
		DontKnokbackAlways,
		DontKnokbackPercent,
		DontTrapPercent,
		ReflectionPercent,
		RessurectionPercent,
		RETURN_GEM_EQUIP,
		PLUS_ATTACK,
		PLUS_DEFENSE,
		PLUS_CRITICAL_RATE,
		PLUS_EVASION_RATE,
		MonsterParamAllUp,
		MonsterAttackUp,
		MonsterDefenseUp,
		MonsterMaxHpUp,
		MonsterAttributeAttack,
		MonsterAttributeDefense,
		MonsterCriticalUp,
		StrengthenDefenceMonsters
	}

	/// <summary>ダメージボーナスの対象になる敵の種類</summary>
	public enum EnemyKind
	{
		None = 0,
		AllUnit,
		DefenseUnit,
		ProductionUnit,
		StrengthenUnit,
		TwoLeg,
		FourLeg,
		Bone,
		Dragon,
		Plankton,
		BossNPC
	}

	/// <summary>MonsterMaster.enemy_category のビット</summary>
	public enum EnemyCategory
	{
		Enemy = 1
	}

	public enum DamageStage
	{
		NONE = 0,
		BLOCK = 1,
		DAMAGED_1 = 2,
		DAMAGED_2 = 3
	}

	public enum FloorDirection
	{
		Top = 0,
		Right = 1,
		Bottom = 2,
		Left = 3
	}

	public enum BuildingType
	{
		Obstacle = 700
	}

	public enum SortOrder
	{
		AscendingOrder = 0,
		DescendingOrder = 1
	}

	public enum MaterialCategoryType
	{
		NORMAL = 0,
		SPECIAL = 1,
		BOSS = 2,
		MVP = 3
	}

	public enum ItemID
	{
		EnergyDrink = 1,
		EnergyDrinkLarge = 2
	}

	public enum ItemType
	{
		ENERGY = 1
	}

	public enum SpinTweenGroup
	{
		SpinEffect01 = 1,
		SpinEffect02 = 2
	}

	public enum BattleSEList
	{
		SEunit_fireAcid01 = 0,
		SEunit_fireAcid02 = 1
	}

	/// <summary>プレゼントの種類</summary>
	public enum PresentType
	{
		RESOURCE = 1,
		EQUIPMENT = 2,
		MATERIAL = 3,
		ITEM = 4,
		ORB = 5,
		POUCH = 6,
		SKILLPOINT = 7
	}

	/// <summary>RESOURCEのプレゼントのeach_id</summary>
	public enum PresentEachIdType
	{
		PAYED_GEM = 1,
		GOLD = 2,
		MANA = 3,
		DARKMANA = 4,
		FREE_GEM = 10
	}

	/// <summary>
	/// Only GOLD, MANA and DARKMANA have their own cases. PAYED_GEM, FREE_GEM and any other id map
	/// to Gem.
	/// </summary>
	public static ResourceType PresentTypeToResourceType(PresentEachIdType eachId)
	{
		switch (eachId)
		{
			case PresentEachIdType.GOLD: return ResourceType.Gold;
			case PresentEachIdType.MANA: return ResourceType.Mana;
			case PresentEachIdType.DARKMANA: return ResourceType.DarkMana;
			default: return ResourceType.Gem;
		}
	}

	/// <summary>プレゼントのアイコンを持つアトラスのパス</summary>
	public static string PresentIconAtlasPath(PresentType presentType, uint eachId)
	{
		switch (presentType)
		{
			case PresentType.EQUIPMENT: return "Atlas/Equipments/EquipmentAtlas";
			case PresentType.MATERIAL: return "Atlas/MaterialAtlas";
			case PresentType.RESOURCE:
			case PresentType.ITEM:
			case PresentType.ORB:
			case PresentType.POUCH:
			case PresentType.SKILLPOINT: return "Atlas/CommonAtlas";
			default: return string.Empty;
		}
	}

	/// <summary>プレゼントのアイコンのスプライト名</summary>
	public static string PresentIconSpriteName(PresentType presentType, uint eachId)
	{
		switch (presentType)
		{
			// The id is cast to PresentEachIdType and lower-cased. For example, 2 gives
			// "icon_resource_gold", and 10 gives "icon_resource_free_gem". An id with no member
			// gives its digits, as in "icon_resource_5".
			case PresentType.RESOURCE: return "icon_resource_" + ((PresentEachIdType)eachId).ToString().ToLower();
			// For example, EQUIPMENT with id 42 gives "icon_equipment_42".
			default: return "icon_" + presentType.ToString().ToLower() + "_" + eachId;
		}
	}

	/// <summary>プレゼントの名前(マスターデータの名前)</summary>
	public static string PresentTextLabelName(PresentType presentType, uint eachId)
	{
		// The master data instance is read before the switch, including for the types that do not
		// use it.
		var master = Worker.WorkerMasterData.instance;
		switch (presentType)
		{
			case PresentType.RESOURCE:
				// The name of the resulting ResourceType is returned. For example, id 3 gives
				// "Mana", and both gem ids give "Gem".
				return PresentTypeToResourceType((PresentEachIdType)eachId).ToString();
			case PresentType.EQUIPMENT:
				{
					EquipmentDescMaster equipment = master.GetEquipmentInfo((int)eachId);
					// If no equipment is found, this returns string.Empty instead of null.
					return equipment != null ? equipment.name : string.Empty;
				}
			case PresentType.MATERIAL:
				{
					ForgingMaterials material;
					return master.forgingMaterialMaster.TryGetValue((int)eachId, out material) ? material.name : string.Empty;
				}
			case PresentType.ITEM:
				{
					ItemMaster item;
					// The id is looked up through an ItemID cast, so the dictionary key is ItemID.
					return master.itemMaster.TryGetValue((ItemID)eachId, out item) ? item.name : string.Empty;
				}
			default:
				// ORB, POUCH, SKILLPOINT and any other type return the type's own name, for
				// example "POUCH".
				return presentType.ToString();
		}
	}
}
