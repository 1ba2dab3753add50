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
	public int size_x;
	public int size_z;
	/// <summary>建設上限数 (オブリメ石のレベルごと、レベル1が先頭)</summary>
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
		get { return new Cost(level_info[0].creation_cost_type, level_info[0].creation_cost); }
	}

	/// <summary>オブリメ石のレベルでの建設上限数 (LogicUnitInfo.GetBuildingMaxNum)</summary>
	public int GetBuildingMaxNum(int townhallLv)
	{
		return new TALDAREN.Logic.LogicUnitInfo(this).GetBuildingMaxNum(townhallLv);
	}

	/// <summary>ローカライズ済みの名前</summary>
	public string localizeName
	{
		get { return LocalizeManager.Get(name); }
	}
}
