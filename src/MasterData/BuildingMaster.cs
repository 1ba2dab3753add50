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
	public int building_maxnum;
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

	/// <summary>そのレベルの情報 (行がなければnull)</summary>
	public BuildingLevelInfo GetLevelInfo(uint lv)
	{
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
