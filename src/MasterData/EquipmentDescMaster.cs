using System;
using TALDAREN;

/// <summary>装備(武器・防具・装飾品)のマスターデータ</summary>
[Serializable]
public class EquipmentDescMaster
{
	public int id;
	public string name;
	public string atlas_name;
	public string sprite_name;
	public int prefab_id;
	/// <summary>装備の部位(BrisanixEquipmentCategoryType)</summary>
	public int equipment_type;
	/// <summary>武器を使うジョブ(BrisanixJobType)</summary>
	public int job_type;
	public int armor_type;
	public int accessory_type;
	public int tier;
	public int material_type;
	public int max_lv;
	public int equipment_cost;
	/// <summary>属性(CommonDefine.EquipAttribute)</summary>
	public int attr;
	public int attr_value;
	public int max_attr_value;
	public int atk;
	public int max_atk;
	public int def;
	public int max_def;
	public int hp;
	public int mp;
	public float critical_rate;
	public float max_critical_rate;
	public float evasion_rate;
	public float max_evasion_rate;
	public int atk_attr_value;
	public int def_attr_value;
	public uint[] base_parameters;
	/// <summary>必要経験値テーブルの種類</summary>
	public int need_exp_type;
	/// <summary>素材にした時の経験値・費用テーブルの種類</summary>
	public int part_exp_type;

	public BrisanixEquipmentLargeCategory largeCategory
	{
		get
		{
			switch ((BrisanixEquipmentCategoryType)equipment_type)
			{
				case BrisanixEquipmentCategoryType.WEAPON: return BrisanixEquipmentLargeCategory.Weapon;
				case BrisanixEquipmentCategoryType.ACCESSORY: return BrisanixEquipmentLargeCategory.Accessory;
				default: return BrisanixEquipmentLargeCategory.Armor;
			}
		}
	}

	public string localizeName
	{
		get { return LocalizeManager.Get(name); }
	}
}
