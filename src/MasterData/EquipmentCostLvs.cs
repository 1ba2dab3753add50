/*
 * Per-level equipment cost row: the cost value plus the enhancer level, cost type, cost and time
 * for research.
 */
using System;

/// <summary>装備コストのレベルごとのマスターデータ</summary>
[Serializable]
public class EquipmentCostLvs
{
	public int lv;
	public int equipment_cost;
	/// <summary>研究に必要なエンハンサーのレベル</summary>
	public int enhancer_lv;
	public int research_cost_type;
	public int research_cost;
	public int research_time;
}
