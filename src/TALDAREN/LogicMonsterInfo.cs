/*
 * Holds a monster's per-player level and research end time. The master-table properties are
 * virtual defaults returning 1, an empty string or "1", and CanResearch returns false, so a
 * subclass can override them with real table values. Code that reads an instance of this base type
 * gets those defaults, not table data.
 */
using UnityEngine;

namespace TALDAREN
{
namespace Logic
{
	public class LogicMonsterInfo
	{
		public virtual int monsterID { get; set; }

		public int level = 0;		// 現レベル

		public long researchEndTime = 0;	// 研究終了時間

		// -- BrisanixMasterMonsterTableからのアクセス用
		public virtual string name { get { return string.Empty; } }
		/// <summary>
		/// With these defaults a base instance reports housing cost, refining time and max level of
		/// 1.
		/// </summary>
		public virtual int housingCost { get { return 1; } }
		public virtual int refiningTime { get { return 1; } }
		public virtual string spriteName { get { return string.Empty; } }
		public virtual int atk { get { return 1; } }
		public virtual int attr { get { return 1; } }
		public virtual int attr_sub { get { return 1; } }
		public virtual int def { get { return 1; } }
		public virtual int enhancer_lv { get { return 1; } }
		public virtual int hp { get { return 1; } }
		public virtual string prefab { get { return "1"; } }
		public virtual int refine_cost { get { return 1; } }
		public virtual int refine_cost_type { get { return 1; } }
		public virtual int research_cost { get { return 1; } }
		public virtual int research_cost_type { get { return 1; } }
		public virtual int research_time { get { return 1; } }
		public virtual float spd { get { return 1f; } }
		public virtual int exp { get { return 1; } }
		public virtual int disp_order { get { return 1; } }
		public virtual int maxLv { get { return 1; } }

		// -- BrisanixMasterMonsterTableからのアクセス用ここまで

		/** 索敵が可能がどうか? */
		public virtual bool CanResearch(){ return false; }
	}
}
}
