/*
 * Builds a debug page that shows one button per level of the building master whose building_id
 * matches the given unit type. Each button carries its BuildingLevelInfo. A click asks
 * DebugBattleCheckOperator to spawn that defensive object at that level and, on success, points
 * the camera at it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DebugBattlePageDefensiveObjLvSelect : DebugBattlePageBase
{
	private List<DebugButtomEventListener<BuildingLevelInfo>> m_DebugButtons = new List<DebugButtomEventListener<BuildingLevelInfo>>();
	
	private BrisanixUnitTypes m_BrisanixUnitType = BrisanixUnitTypes.AcidCannon;
	
	public DebugBattlePageDefensiveObjLvSelect(BrisanixUnitTypes type)
		: base("DebugBattlePageScrollCommon.prefab")
	{
		m_DebugButtons.ForEach(btn =>
		{
			if (null != btn)
			{
				btn.Dispose();
			}
		});
		m_DebugButtons.Clear();
		
		m_BrisanixUnitType = type;
		if (null == Worker.WorkerMasterData.instance)
		{
			throw new NullReferenceException();
		}
		if (null == Worker.WorkerMasterData.instance.buildingMaster)
		{
			throw new NullReferenceException();
		}
		
		BuildingMaster buildingMaster = null;
		
		// Every entry is scanned, so if several share the building_id, the last one enumerated is
		// kept.
		foreach (KeyValuePair<int, BuildingMaster> obj in Worker.WorkerMasterData.instance.buildingMaster)
		{
			if (obj.Value.building_id != (int)type)
			{
				continue;
			}
			
			buildingMaster = obj.Value;
		}
		
		// With no matching entry the constructor throws, and no page is built.
		if (null == buildingMaster)
		{
			throw new NullReferenceException();
		}
		
		foreach (BuildingLevelInfo level in buildingMaster.level_info)
		{
			UnityEngine.UI.Button btn = behaviour.AddButton("Lv = "+level.lv);
			m_DebugButtons.Add(new DebugButtomEventListener<BuildingLevelInfo>(btn, level));
		}
		
		// Each callback receives the level bound to its button at creation.
		m_DebugButtons.ForEach(btn =>
		{
			btn.callbacks.Add(OnClick);
		});
		
		if (null == behaviour.panelRect)
		{
			return;
		}
		// Keeps the current height and sets the width to 250.
		behaviour.panelRect.sizeDelta = new Vector3(250, behaviour.panelRect.sizeDelta.y);
	}
	
	//----------------------------------------------------------------------------------
	
	public override string GetName()
	{
		return "防衛施設Lv設定画面.";
	}
	
	//----------------------------------------------------------------------------------
	
	private void OnClick(BuildingLevelInfo level)
	{
		if (null == DebugBattleCheckOperator.instance)
		{
			return;
		}
		
		// Stops if spawning fails, so the camera is only retargeted after a successful spawn.
		if (!DebugBattleCheckOperator.instance.InstantiateDefensiveObject(m_BrisanixUnitType, level.lv))
		{
			return;
		}
		
		if (null == DebugBattleCheckOperator.instance.targetObject)
		{
			return;
		}
		
		DebugBattleCheckOperator.instance.qvc.SetLookTarget(DebugBattleCheckOperator.instance.targetObject.transform);
	}
}
