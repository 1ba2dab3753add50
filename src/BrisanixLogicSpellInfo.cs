/*
 * Wraps one spell the player owns: the base class carries spell_id and level, and each value is
 * read on demand from the spell master by that id. Current-level data supplies building level,
 * effect time and refine cost. Next-level data supplies enhancer level and research cost and time.
 * GetInfoParameterDescs turns the current level's nonzero values into rows for the info dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// A spell as the player has it: its level and research state, with the values of that level
/// read from the spell master.
/// </summary>
public class BrisanixLogicSpellInfo : LogicSpellInfo
{
	public BrisanixLogicSpellInfo(SpellMaster master)
	{
		this.spell_id = master.spell_id;
	}

	public SpellMaster master
	{
		get { return Worker.WorkerMasterData.instance.spellMaster[spell_id]; }
	}

	/// <summary>今のレベルの情報(レベル0の時は1レベルの情報)</summary>
	public SpellLevelInfo nowLevelInfo
	{
		// level_info index 0 holds level 1, so level 3 of 5 reads index 2, and level 0 is clamped
		// up to index 0.
		get { return master.level_info[Mathf.Clamp(level - 1, 0, maxLv - 1)]; }
	}

	/// <summary>次のレベルの情報(最大レベルの時は最大レベルの情報)</summary>
	public SpellLevelInfo nextLevelInfo
	{
		// The level number is already the index of the next level: level 3 of 5 reads index 3
		// (level 4), and at level 5 the clamp holds it at index 4.
		get { return master.level_info[Mathf.Clamp(level, 0, maxLv - 1)]; }
	}

	public override int maxLv { get { return master.level_info.Length; } }
	public override string name { get { return master.name; } }
	public override string description { get { return master.description; } }
	public override string sprite_name { get { return master.sprite_name; } }
	public override int refining_time { get { return (int)master.refining_time; } }
	public override int disp_order { get { return master.disp_order; } }
	public override int building_lv { get { return nowLevelInfo.building_lv; } }
	public override int effect_time { get { return (int)nowLevelInfo.effect_time; } }
	public override int refine_cost { get { return nowLevelInfo.refine_cost; } }
	public override int refine_cost_type { get { return nowLevelInfo.refine_cost_type; } }
	/// <summary>
	/// Research values come from the next level, the one a research would reach; at max level they
	/// repeat the last level's.
	/// </summary>
	public override int enhancer_lv { get { return nextLevelInfo.enhancer_lv; } }
	public override int research_cost { get { return nextLevelInfo.research_cost; } }
	public override int research_cost_type { get { return nextLevelInfo.research_cost_type; } }
	public override int research_time { get { return nextLevelInfo.research_time; } }

	public bool isMaxLv { get { return level >= maxLv; } }

	/// <summary>1つ作る費用</summary>
	public Cost refineCost
	{
		get { return new Cost(refine_cost_type, refine_cost); }
	}

	public string localizeName
	{
		// The key pads spell_id to four digits, so spell 7 gives "Magic_Name_0007".
		get { return LocalizeManager.Get(String.Format("Magic_Name_{0:0000}", spell_id)); }
	}

	public string localizeDescription
	{
		get { return LocalizeManager.Get(description); }
	}

	public UIAtlas atlas
	{
		get
		{
			// Loaded through the assets manager's cache by the master's atlas name; null when the
			// object isn't found or has no UIAtlas component.
			GameObject go = AssetsManager.instance.LoadResourceFromCache<GameObject>("Atlas/" + master.atlas);
			return go != null ? go.GetComponent<UIAtlas>() : null;
		}
	}

	/// <summary>
	/// The values of the current level that this spell has, for the spell's info dialog.
	/// </summary>
	public DefenceDialogContainerHelperBase.ParameterDesc[] GetInfoParameterDescs()
	{
		SpellLevelInfo info = nowLevelInfo;
		var descs = new List<DefenceDialogContainerHelperBase.ParameterDesc>();
		if (info.damage != 0f)
		{
			descs.Add(new DefenceDialogContainerHelperBase.ParameterDesc(LocalizeManager.Get("Magic_Param_Damage"), info.damage, info.damage.ToString()));
		}
		if (info.recovery != 0)
		{
			descs.Add(new DefenceDialogContainerHelperBase.ParameterDesc(LocalizeManager.Get("Magic_Param_Recovery"), info.recovery, info.recovery.ToString()));
		}
		if (info.recovery_rate != 0f)
		{
			// Rates are stored as fractions and shown as percent: 0.25 becomes the value 25 and
			// the text "25%".
			descs.Add(new DefenceDialogContainerHelperBase.ParameterDesc(LocalizeManager.Get("Magic_Param_RecoveryRate"), info.recovery_rate * 100f, (info.recovery_rate * 100f) + "%"));
		}
		if (info.reflex_damage != 0f)
		{
			descs.Add(new DefenceDialogContainerHelperBase.ParameterDesc(LocalizeManager.Get("Magic_Param_ReflexDamage"), info.reflex_damage * 100f, (info.reflex_damage * 100f) + "%"));
		}
		if (info.effect_time != 0f)
		{
			descs.Add(new DefenceDialogContainerHelperBase.ParameterDesc(LocalizeManager.Get("Magic_Param_EffectTime"), info.effect_time, info.effect_time.ToString()));
		}
		// The refine cost row is added even when the cost is zero.
		descs.Add(new DefenceDialogContainerHelperBase.ParameterDesc(LocalizeManager.Get("Magic_Param_RefineCost"), info.refine_cost, info.refine_cost.ToString()));
		return descs.ToArray();
	}
}
