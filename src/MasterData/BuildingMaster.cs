/*
 * Master row for one building kind, with level_info ordered from level 1. A new building's cost,
 * time and town-hall requirement all read level_info[0]. GetLevelInfo finds a row by its lv value,
 * while the range getters take an array index. GetBuildingMaxNum maps a town-hall level to a
 * limit, with -1 when none is listed.
 */
using System;
using TALDAREN;

/// <summary>施設のマスターデータ</summary>
[Serializable]
public class BuildingMaster
{
	public int building_id;
	/// <summary>施設種別(BrisanixUnitCategory)</summary>
	public int building_type_id;
	public string name;
	public string description;
	public string atlas;
	public string sprite_name;
	public string prefabs;
	/// <summary>戦闘で使うネットワークオブジェクトのプレハブ</summary>
	public string battle_prefabs;
	public int size_x;
	public int size_z;
	/// <summary>本丸のレベルごとの建設上限(添字 = 本丸レベル - 1)</summary>
	public int[] building_maxnum;
	/// <summary>1なら移動できる</summary>
	public int movable;
	/// <summary>1なら戦闘で壊せる</summary>
	public int breakable;
	public int floor_cost;
	public float drop_rate;
	/// <summary>レベル1から順に並ぶ(添字 = レベル - 1)</summary>
	public BuildingLevelInfo[] level_info;

	/// <summary>建設費用 (レベル1の作成費用)</summary>
	public Cost buildingCost
	{
		// Throws when level_info is null or empty, as buildingTime and buildTriggerLv do too.
		get { return new Cost(level_info[0].creation_cost_type, level_info[0].creation_cost); }
	}

	/// <summary>本丸レベルでの建設上限、その本丸レベルの値がなければ -1</summary>
	public int GetBuildingMaxNum(int townhallLv)
	{
		// Town-hall level 1 reads index 0. With three entries, level 4 or level 0 gives -1, and so
		// does a null array.
		if (building_maxnum != null && townhallLv > 0 && townhallLv <= building_maxnum.Length)
		{
			return building_maxnum[townhallLv - 1];
		}
		return -1;
	}

	/// <summary>建設時間(秒) (レベル1の作成時間)</summary>
	public int buildingTime
	{
		get { return level_info[0].creation_time; }
	}

	/// <summary>ローカライズ済みの名前</summary>
	public string localizeName
	{
		get { return LocalizeManager.Get(name); }
	}

	/// <summary>建設に必要なオブリメ石のレベル</summary>
	public uint buildTriggerLv
	{
		get { return level_info[0].townhall_lv; }
	}

	/// <summary>レベルのモデル ("[level]" は2桁のレベルになる)</summary>
	public string GetPrefabName(int lv)
	{
		// For prefabs "Tower_[level]" and lv 3 this yields "Buildings/Tower_03". D2 only pads, so
		// lv 100 gives three digits.
		return ("Buildings/" + prefabs).Replace("[level]", string.Format("{0:D2}", lv));
	}

	/// <summary>表示範囲 (添字 lv の性能)</summary>
	public float GetEffectMaxRange(int lv, int buildingType)
	{
		switch (buildingType)
		{
			// lv is an array index here, so level 1 is lv 0. An index past the end throws.
			case 103: return level_info[lv].search_range;
			case 300: return level_info[lv].search_range;
			case 500: return level_info[lv].radius;
			default: return level_info[lv].max_atk_range;
		}
	}

	public float GetEffectMinRange(int lv)
	{
		return level_info[lv].min_atk_range;
	}

	/// <summary>そのレベルの情報 (行がなければnull)</summary>
	public BuildingLevelInfo GetLevelInfo(uint lv)
	{
		// Linear search that returns the first match, so a duplicate level resolves to the earlier
		// row.
		foreach (BuildingLevelInfo info in level_info)
		{
			if (info.lv == lv)
			{
				return info;
			}
		}
		return null;
	}
}
