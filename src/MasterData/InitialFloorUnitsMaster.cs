/*
 * Starting layout for a new player. It places floors by shape ID, position and rotation, and
 * places buildings with a floor reference, a position inside it, a rotation and a gem value.
 */
using System;

/// <summary>新しいプレイヤーの最初の床と施設の配置</summary>
[Serializable]
public class InitialFloorUnitsMaster
{
	[Serializable]
	public class Floor
	{
		public int id;
		/// <summary>床の形のID</summary>
		public int floor_id;
		public int x;
		public int y;
		public int rotation;
	}

	[Serializable]
	public class Unit
	{
		public int id;
		public int building_id;
		public int initial_floor_id;
		/// <summary>床の中の位置</summary>
		public int x;
		public int y;
		/// <summary>向き(1から)</summary>
		public int rotation;
		public int gem;
	}

	public Floor[] mst_initial_floors;
	public Unit[] mst_initial_units;
}
