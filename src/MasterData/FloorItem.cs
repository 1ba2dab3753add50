/*
 * One floor shape: its cost resource, placement grid, passability to neighbours and a cap on floor
 * cost. FloorMaster.GetRoomGrid reads pattern[z][x], so each outer entry is a row along z.
 */
using System;

/// <summary>床の形(パターン)のマスターデータ</summary>
[Serializable]
public class FloorItem
{
	public int id;
	/// <summary>購入・変更に使う資源(ResourceType)</summary>
	public int creation_cost_type;
	/// <summary>床の中のグリッド([z][x])。0は置ける、それ以外は置けない</summary>
	public int[][] pattern;
	/// <summary>上・右・下・左(CommonDefine.FloorDirection)の隣の床へ通れるか</summary>
	public bool[] passableFlags;
	/// <summary>この床に置ける施設の床コストの合計</summary>
	public uint max_units_cost;
}
