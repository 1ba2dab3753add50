using System;
using System.Collections.Generic;

/// <summary>床のマスターデータ</summary>
[Serializable]
public class FloorMaster
{
	/// <summary>床の形。添字 = 床ID - 1</summary>
	public List<FloorItem> list;
	public List<FloorPrice> floor_costs;
	public List<MaxNum> maxnums;
	public FloorSampleMapDesc[] sample_map;
	public List<FloorSkinMaster> skin;

	/// <summary>床の形(IDの文字列で引く)。Extensionで作る</summary>
	[NonSerialized]
	public Dictionary<string, FloorItem> items;
	/// <summary>床のスキン(IDの文字列で引く)。Extensionで作る</summary>
	[NonSerialized]
	public Dictionary<string, FloorSkinMaster> skinTable;

	/// <summary>
	/// Builds the look-up tables from the lists that the master data holds.
	/// </summary>
	public void Extension()
	{
		items = new Dictionary<string, FloorItem>();
		if (list != null)
		{
			foreach (FloorItem item in list)
			{
				items[item.id.ToString()] = item;
			}
		}
		skinTable = new Dictionary<string, FloorSkinMaster>();
		if (skin != null)
		{
			foreach (FloorSkinMaster s in skin)
			{
				skinTable[s.id.ToString()] = s;
			}
		}
	}

	/// <summary>
	/// The grid value of floor pattern floorPatternID at (x, z) inside the floor.
	/// </summary>
	public int GetRoomGrid(int floorPatternID, int x, int z)
	{
		return items[floorPatternID.ToString()].pattern[z][x];
	}
}
