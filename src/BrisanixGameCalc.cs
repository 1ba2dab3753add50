/*
 * Computes equipment values from master data. One method interpolates stats by level; the other
 * previews an enhancement by summing the materials' experience and gold and stepping the target
 * through its level table.
 */
using System.Collections.Generic;
using TALDAREN.Logic;
using Worker;

/// <summary>
/// ゲーム内の計算 (装備のレベルごとのパラメータ、装備強化の事前計算)
/// </summary>
public static class BrisanixGameCalc
{
	/// <summary>
	/// 装備のレベルごとのパラメータ。Lv1 で基本値、最大レベルで max_ 値になるよう線形に補間する。
	/// </summary>
	public static EquipmentLvParam CalcEquipmentLvParam(int lv, int masterId)
	{
		EquipmentDescMaster master = WorkerMasterData.instance.GetEquipmentInfo(masterId);
		EquipmentLvParam param = new EquipmentLvParam();
		if (master == null)
		{
			return param;
		}
		float t = 0.0f;
		if (master.max_lv > 1)
		{
			// Maps levels 1 to max_lv onto 0 to 1 and clamps the result; for example max_lv 11 at
			// lv 6 gives 0.5. When max_lv is 1 or less, t stays 0 and the base values are used.
			t = (float)(lv - 1) / (float)(master.max_lv - 1);
			if (t < 0.0f)
			{
				t = 0.0f;
			}
			if (t > 1.0f)
			{
				t = 1.0f;
			}
		}
		param.atk = LerpInt(master.atk, master.max_atk, t);
		param.def = LerpInt(master.def, master.max_def, t);
		param.attr_value = LerpInt(master.attr_value, master.max_attr_value, t);
		param.critical_rate = master.critical_rate + (master.max_critical_rate - master.critical_rate) * t;
		param.evasion_rate = master.evasion_rate + (master.max_evasion_rate - master.evasion_rate) * t;
		return param;
	}

	static int LerpInt(int from, int to, float t)
	{
		// The cast truncates toward zero: 100 to 151 at 0.5 gives 100 + 25 = 125.
		return from + (int)((to - from) * t);
	}

	/// <summary>
	/// 装備強化の事前計算。素材の経験値と費用を合計し、強化対象のレベルと経験値を進める。
	/// </summary>
	public static EquipmentEnhanceCalcResult EquipmentEnhance(LogicPlayerData.TmpBrisanixEquipments.Equipment target, List<LogicPlayerData.TmpBrisanixEquipments.Equipment> materials)
	{
		EquipmentEnhanceCalcResult result = new EquipmentEnhanceCalcResult();
		if (target == null)
		{
			return result;
		}
		if (materials != null)
		{
			foreach (var material in materials)
			{
				result.getExp += material.basePartExp;
				result.needGold += material.needGold;
			}
		}

		EquipmentLvTableDesc table = target.needExpTableDesc;
		result.maxLv = target.master.max_lv;
		result.needExpStage = (table != null) ? table.stage : null;
		int lv = target.lv;
		int exp = target.exp + result.getExp;
		// Each pass spends stage[lv] experience to gain a level. Example: lv 1, exp 30, stage[1]
		// 20 and stage[2] 50 give lv 2 with 10 left. The loop stops at max level, at the end of
		// the table, at a negative entry, or when experience runs short.
		while (lv < result.maxLv && result.needExpStage != null && lv < result.needExpStage.Length && result.needExpStage[lv] >= 0 && exp >= result.needExpStage[lv])
		{
			exp -= result.needExpStage[lv];
			lv++;
		}
		// Experience left over at max level is discarded.
		if (lv >= result.maxLv)
		{
			exp = 0;
		}
		result.afterLv = lv;
		result.afterExp = exp;
		return result;
	}
}
