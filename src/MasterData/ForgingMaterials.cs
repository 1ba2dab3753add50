/*
 * Forge material row: name, type, tier and sprite, the time, cost type, cost and required count
 * for training, and a type label.
 */
using System;

/// <summary>鍛冶の素材のマスターデータ</summary>
[Serializable]
public class ForgingMaterials
{
	public int id;
	public string name;
	public int material_type;
	public int tier;
	public string sprite_name;
	public int training_time;
	public int training_cost_type;
	public int training_cost;
	public int training_required_num;
	public string material_type_label;
}
