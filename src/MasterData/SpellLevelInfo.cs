/*
 * One level of a spell: its effect values, the refine cost, and the research cost and time. Each
 * cost is given as a cost type paired with an amount.
 */
using System;

/// <summary>スペルのレベルごとの情報</summary>
[Serializable]
public class SpellLevelInfo
{
	public int lv;
	public float damage;
	public int recovery;
	public float recovery_rate;
	public float reflex_damage;
	public float effect_time;
	public float pray_time;
	public float immune_time;
	public int refine_cost_type;
	public int refine_cost;
	/// <summary>このレベルに上げる研究に必要なエンハンサーのレベル</summary>
	public int enhancer_lv;
	public int research_cost_type;
	public int research_cost;
	public int research_time;
	/// <summary>このレベルを作れる魔法研究所のレベル</summary>
	public int building_lv;
}
