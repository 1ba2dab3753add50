/*
 * Debug page that edits the gold, mana and dark mana held by the targeted defensive unit through
 * three sliders. The constructor finds the unit's resource record and its building level entry
 * from master data. It then binds each slider to a handler that scales the slider value by that
 * level's capacity and asks the target to refresh its animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using TALDAREN;
using TALDAREN.Logic;
using TALDAREN.Network;
using TALDAREN.Network.CommonResponse.SubDescription;
using Worker;

public class DebugBattlePageDefensiveObjResource : DebugBattlePageBase
{
	BrisanixUnitTypes m_BrisanixUnitType = BrisanixUnitTypes.AcidCannon;
	ResourceData m_ResourceData;
	BuildingLevelInfo m_BuildingLevelInfo;

	public DebugBattlePageDefensiveObjResource(BrisanixUnitTypes type) : base("DebugBattlePageDefensiveObjResource.prefab")
	{
		m_BrisanixUnitType = type;

		// Needs a target object with an EnemyUnitCtrl; its unit ID keys both the resource lookup
		// and the unit's level.
		var targetCtrl = DebugBattleCheckOperator.instance.targetObject.GetComponent<EnemyUnitCtrl>();
		m_ResourceData = BattleSceneCtrl.instance.battleResources.GetResource(targetCtrl.GetUnitID());
		foreach (var pair in WorkerMasterData.instance.buildingMaster) {
			// Entries for other building ids are skipped; if several share the id, the last one's
			// level entry is kept.
			if (pair.Value.building_id != (int)type) {
				continue;
			}
			var unit = LogicDataBase.instance.GetUnitObject(targetCtrl.GetUnitID());
			m_BuildingLevelInfo = pair.Value.level_info[unit.level];
		}
		if (m_BuildingLevelInfo == null) {
			// With no matching master entry the page cannot scale values, so construction stops
			// here.
			throw new NullReferenceException();
		}

		var trans = behaviour.contentRoot;
		var goldSlider = trans.GetComponentDeep<Slider>("GoldSlider");
		var manaSlider = trans.GetComponentDeep<Slider>("ManaSlider");
		var dmanaSlider = trans.GetComponentDeep<Slider>("DarkManaSlider");

		goldSlider.value = m_ResourceData.gold;
		manaSlider.value = m_ResourceData.mana;
		dmanaSlider.value = m_ResourceData.darkmana;

		// Listeners are attached only after the initial values are set, so those assignments don't
		// run the handlers.
		goldSlider.onValueChanged.AddListener(OnValueChangedGoldSlider);
		manaSlider.onValueChanged.AddListener(OnValueChangedManaSlider);
		dmanaSlider.onValueChanged.AddListener(OnValueChangedDarkManaSlider);
	}

	public override string GetName()
	{
		return "防衛施設リソース設定画面.";
	}

	void OnClick(BuildingLevelInfo level)
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}

		if (!DebugBattleCheckOperator.instance.InstantiateDefensiveObject(m_BrisanixUnitType, level.lv)) {
			return;
		}

		if (null == DebugBattleCheckOperator.instance.targetObject) {
			return;
		}

		DebugBattleCheckOperator.instance.qvc.SetLookTarget(
			DebugBattleCheckOperator.instance.targetObject.transform
		);
	}

	private void OnValueChangedGoldSlider(float value)
	{
		// Truncates toward zero: capacity 1000 and a slider value of 0.375 store 375.
		m_ResourceData.gold = (int)((float)m_BuildingLevelInfo.capacity * value);

		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.targetObject) {
			return;
		}
		// DontRequireReceiver lets the message pass silently when nothing on the target handles
		// it.
		DebugBattleCheckOperator.instance.targetObject.SendMessage("AnimationUpdate", SendMessageOptions.DontRequireReceiver);
	}
	private void OnValueChangedManaSlider(float value)
	{
		m_ResourceData.mana = (int)((float)m_BuildingLevelInfo.capacity * value);

		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.targetObject) {
			return;
		}
		DebugBattleCheckOperator.instance.targetObject.SendMessage("AnimationUpdate", SendMessageOptions.DontRequireReceiver);
	}
	private void OnValueChangedDarkManaSlider(float value)
	{
		m_ResourceData.darkmana = (int)((float)m_BuildingLevelInfo.capacity * value);

		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.targetObject) {
			return;
		}
		DebugBattleCheckOperator.instance.targetObject.SendMessage("AnimationUpdate", SendMessageOptions.DontRequireReceiver);
	}
}
