/*
 * Holds a spell's ID, per-player level and training end time. The table-backed properties are
 * virtual defaults, returning 1, an empty string or false, so a subclass can override them with
 * values from the spell table. An instance of this base type reports those defaults.
 */
using UnityEngine;

namespace TALDAREN
{
namespace Logic
{
	public class LogicSpellInfo
	{
		public virtual string name { get { return string.Empty; } }
		public int level = 0;		// 現レベル

		public int spell_id;		// スペルID
		public long researchEndTime = 0;	// 修練終了時間

		// -- LogicSpellInfoTableからのアクセス用
		public virtual string sprite_name { get { return string.Empty; } }
		/// <summary>
		/// Without an override, the refining time, research time and max level all read as 1.
		/// </summary>
		public virtual int refining_time { get { return 1; } }
		public virtual string description { get { return string.Empty; } }
		public virtual bool auto_spell { get { return false; } }
		public virtual int building_lv { get { return 1; } }
		public virtual int disp_order { get { return 1; } }
		public virtual int enhancer_lv { get { return 1; } }
		public virtual int effect_time { get { return 1; } }
		public virtual int spell_factory_lv { get { return 1; } }
		public virtual int research_cost { get { return 1; } }
		public virtual int research_cost_type { get { return 1; } }
		public virtual int research_time { get { return 1; } }
		public virtual int refine_cost { get { return 1; } }
		public virtual int refine_cost_type { get { return 1; } }
		public virtual int maxLv { get { return 1; } }
		// -- LogicSpellInfoTableからのアクセス用ここまで
	}
}
}
