/*
 * One equipment row shared by weapons, armour and accessories, with display and filter helpers.
 * equipment_type gives largeCategory: weapon, accessory, or armour for anything else. IsMatch and
 * localizeSmallCategory use it for forge filters. Accessory IDs in base_parameters become
 * localized name and value text. GetConditionInfo always returns an object, using rate 0 when the
 * condition is absent.
 */
using System;
using UnityEngine;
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
	/// <summary>アクセサリーの状態異常の付与・耐性の率</summary>
	public ConditionInfo[] conditions;
	/// <summary>必要経験値テーブルの種類</summary>
	public int need_exp_type;
	/// <summary>素材にした時の経験値・費用テーブルの種類</summary>
	public int part_exp_type;

	/// <summary>アイコンのアトラス (Atlas/Equipments/ の atlas_name)</summary>
	public UIAtlas atlas
	{
		get
		{
			// The as cast gives null for a missing asset or a non-GameObject, and the getter then
			// returns null instead of throwing.
			GameObject prefab = AssetsManager.instance.LoadResourceFromCache("Atlas/Equipments/" + atlas_name) as GameObject;
			return prefab != null ? prefab.GetComponent<UIAtlas>() : null;
		}
	}

	/// <summary>ローカライズ済みの小分類名 (鍛冶屋のフィルタ名、material_type がなければ大分類名)</summary>
	public string localizeSmallCategory
	{
		get
		{
			string[] labels;
			// Falls back to the label set for the large category when material_type has no entry.
			// The indexer throws if that key is also missing, and labels[0] needs a non-empty
			// array.
			if (!BrisanixForge_ForgingMaterialPage.FilterLabelTable.TryGetValue((ForgingMaterialSort)material_type, out labels))
			{
				labels = BrisanixForge_ForgingMaterialPage.FilterLabelTable[(ForgingMaterialSort)largeCategory];
			}
			return LocalizeManager.Get(labels[0]);
		}
	}

	/// <summary>鍛冶屋のフィルタに合うか (大分類か material_type で比べる)</summary>
	public bool IsMatch(ForgingMaterialSort sortType)
	{
		switch (sortType)
		{
			case ForgingMaterialSort.All: return true;
			case ForgingMaterialSort.Weapon:
			case ForgingMaterialSort.Armor:
			// Compares numeric values, so it matches only when the large category's number equals
			// the sort's number.
			case ForgingMaterialSort.Accessory: return (int)largeCategory == (int)sortType;
			// Any other filter compares material_type with the sort's numeric value.
			default: return material_type == (int)sortType;
		}
	}

	/// <summary>装飾品の基礎パラメータの表示 (id は AccessoryParameter)</summary>
	public class AccessoryBaseParameterInfo
	{
		/// <summary>
		/// id keeps the raw value even when it is not a defined AccessoryParameter.
		/// </summary>
		public uint id;
		public string localizeName;
		public string parameterText;
	}

	/// <summary>base_parameters の順の表示</summary>
	public AccessoryBaseParameterInfo[] GetAccessoryBaseParameterInfo()
	{
		// A null base_parameters gives an empty result, never null. Output order follows
		// base_parameters.
		uint[] ids = base_parameters ?? new uint[0];
		AccessoryBaseParameterInfo[] infos = new AccessoryBaseParameterInfo[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			infos[i] = GetAccessoryBaseParameterInfo(ids[i]);
		}
		return infos;
	}

	public AccessoryBaseParameterInfo GetAccessoryBaseParameterInfo(uint baseParameter)
	{
		AccessoryBaseParameterInfo info = new AccessoryBaseParameterInfo();
		info.id = baseParameter;
		// Undefined numbers still cast and fall to the default branch. There the key uses the
		// enum's ToString, which is the number itself for an undefined value.
		AccessoryParameter parameter = (AccessoryParameter)baseParameter;
		switch (parameter)
		{
			case AccessoryParameter.Atk: SetAccessoryParameterText(info, "AboutUser_003_011", "AboutUser_003_012", atk); break;
			case AccessoryParameter.Critical_Rate: SetAccessoryParameterText(info, "AboutUser_003_013", "AboutUser_003_014", Utility.ConvertParcentTextWithoutMark(critical_rate)); break;
			case AccessoryParameter.Def: SetAccessoryParameterText(info, "AboutUser_003_015", "AboutUser_003_016", def); break;
			case AccessoryParameter.Evasion_Rate: SetAccessoryParameterText(info, "AboutUser_003_017", "AboutUser_003_018", Utility.ConvertParcentTextWithoutMark(evasion_rate)); break;
			case AccessoryParameter.Atk_Attr_Value: SetAccessoryParameterText(info, "AboutUser_003_023", "AboutUser_003_024", atk_attr_value); break;
			case AccessoryParameter.Def_Attr_Value: SetAccessoryParameterText(info, "AboutUser_003_025", "AboutUser_003_026", def_attr_value); break;
			default:
				// Hp と Mp は値をそのまま、状態異常の付与・耐性は名前だけ
				info.localizeName = LocalizeManager.Get("AccessoryParameter_" + parameter);
				info.parameterText = parameter == AccessoryParameter.Hp ? hp.ToString() : parameter == AccessoryParameter.Mp ? mp.ToString() : string.Empty;
				break;
		}
		return info;
	}

	private static void SetAccessoryParameterText(AccessoryBaseParameterInfo info, string nameKey, string valueKey, object value)
	{
		info.localizeName = LocalizeManager.Get(nameKey);
		info.parameterText = LocalizeManager.Get(valueKey, value);
	}

	public BrisanixEquipmentLargeCategory largeCategory
	{
		get
		{
			// Every value other than WEAPON or ACCESSORY, unknown numbers included, counts as
			// armour.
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

	/// <summary>状態異常の付与・耐性の率 (id は AccessoryParameter)</summary>
	[Serializable]
	public class ConditionInfo
	{
		public uint id;
		public float rate;
	}

	/// <summary>その状態異常の率 (マスターになければ率 0)</summary>
	public ConditionInfo GetConditionInfo(uint id)
	{
		// A null conditions array counts as empty. Array.Find returns the first entry with the id,
		// so a duplicate resolves to the earliest one.
		ConditionInfo info = conditions == null ? null : Array.Find(conditions, c => c.id == id);
		// The fallback has the requested id and rate 0. It is a new object each call and is not
		// added to conditions.
		return info ?? new ConditionInfo { id = id };
	}

	/// <summary>その職業が装備できるか</summary>
	public bool CheckJobType(int jobType)
	{
		// Exact equality, so an item fits only the single job_type it names.
		return job_type == jobType;
	}
}
