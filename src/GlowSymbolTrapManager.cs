/*
 * A singleton that turns the active symbol traps into per-floor damage coefficients for monsters.
 * GlowApply keeps only the highest-level trap on each floor. SetGlowEffect writes that trap's
 * coefficients into rates and tells the floor's enemies to start their glow effect. GetDamageRate
 * and IsEffectingFloor then read rates back for a given attacker or floor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GlowSymbolTrapManager : GlowFloorManager<GlowSymbolTrap>
{
	public static GlowSymbolTrapManager instance = null;

	protected override void SetInstance()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// A second manager destroys only its own component, and the first one stays as
			// instance.
			Destroy(this);
		}
	}

	protected override void GlowApply()
	{
		//階層ごとのトラップを整理・レベル一番高いやつを残して消す
		Dictionary<int, List<GlowSymbolTrap>> trapsInFloor = new Dictionary<int, List<GlowSymbolTrap>>();
		foreach (GlowSymbolTrap gt in traps)
		{
			int tfid	= GameInfoBrisanix.instance.SearchFloorID(gt.gameObject);
			if (!trapsInFloor.ContainsKey(tfid))
			{
				trapsInFloor[tfid] = new List<GlowSymbolTrap>();
				trapsInFloor[tfid].Add(gt);
			}
			else if (trapsInFloor[tfid][0].status.level < gt.status.level)
			{
				trapsInFloor[tfid][0] = gt;
			}
		}
		
		//適用
		rates.Clear();
		SetGlowEffect(trapsInFloor);
	}

	protected override void SetGlowEffect(Dictionary<int, List<GlowSymbolTrap>> trapsInFloor)
	{
		foreach (int tfid in trapsInFloor.Keys)
		{
			GlowSymbolTrap gt		= trapsInFloor[tfid][0];
			float effectCoefficient	= Convert.ToSingle(gt.master.level_info[gt.status.level - 1].property.effect_coefficient);
			GlowFloorCoefficientRate coefficientRate	= new GlowFloorCoefficientRate();
			// Each flag picks either the shared coefficient or zero. For example, coefficient 0.2
			// with the attack and attribute flags set and the defence flag unset gives 0.2, 0 and
			// 0.2.
			coefficientRate.coefficients["Attack"]		= Convert.ToBoolean(gt.master.level_info[gt.status.level - 1].property.monster_atk_flag) ? effectCoefficient : 0.0f;
			coefficientRate.coefficients["Defence"]		= Convert.ToBoolean(gt.master.level_info[gt.status.level - 1].property.monster_def_flag) ? effectCoefficient : 0.0f;
			coefficientRate.coefficients["Attribute"]	= Convert.ToBoolean(gt.master.level_info[gt.status.level - 1].property.monster_attr_flag) ? effectCoefficient : 0.0f;

			rates[tfid] = coefficientRate;

			if (EnemyManager.isInstanciated)
			{
				List<EnemyCtrl> list = BattleSceneCtrl.instance.summoningManager.GetEnemys(tfid);
				if (list != null)
				{
					for (int i = 0; i < list.Count; ++i)
					{
						list[i].StartGlowSymbolEffect();
					}
				}
			}
		}
	}

	public void GetDamageRate(GameObject attacker, CommonDefine.UnitType attackerType, out float atk, out float def, out float attr)
	{
		// All three values stay zero for attackers that are not monsters and for floors without a
		// glow symbol.
		atk		= 0.0f;
		def		= 0.0f;
		attr	= 0.0f;
		
		if (attackerType == CommonDefine.UnitType.Enemy || attackerType == CommonDefine.UnitType.RaidBoss)
		{
			int tfid	= GameInfoBrisanix.instance.SearchFloorID(attacker);
			if (rates.ContainsKey(tfid))
			{
				atk		= rates[tfid].coefficients["Attack"];
				def		= rates[tfid].coefficients["Defence"];
				attr	= rates[tfid].coefficients["Attribute"];
			}
		}
	}
	
	// 指定した階層で発光効果が有効になっているかを返す.
	public bool IsEffectingFloor(int tfid)
	{
		return rates.ContainsKey(tfid);
	}
}
