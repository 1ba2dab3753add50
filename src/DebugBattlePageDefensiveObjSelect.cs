/*
 * Scrolling list page that offers one button per defensive building and trap type. Clicking a type
 * spawns that unit at level 1, spawns the player below and in front of it with colliders off, aims
 * the camera at the unit and opens the confirm page for that type. OnBackInvisible destroys the
 * current target object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Collections.Generic;
using TALDAREN;

public class DebugBattlePageDefensiveObjSelect : DebugBattlePageBase
{
	List<DebugButtomEventListener<BrisanixUnitTypes>> m_DebugButtons = new List<DebugButtomEventListener<BrisanixUnitTypes>>();
	Dictionary<string, BrisanixUnitTypes> m_DefensiveObjInitialDic;

	public DebugBattlePageDefensiveObjSelect() : base("DebugBattlePageScrollCommon.prefab")
	{
		// Keys are button labels and must be unique, since a duplicate key in the initializer
		// throws; the two divider labels therefore differ, and both map to None so clicks on them
		// are ignored.
		m_DefensiveObjInitialDic = new Dictionary<string, BrisanixUnitTypes>()
		{
			{ "--------Defence--------", BrisanixUnitTypes.None },

			{ "BrisanixStone", BrisanixUnitTypes.BrisanixStone },
			{ "PixiesBench", BrisanixUnitTypes.PixiesBench },
			{ "GuildPortal", BrisanixUnitTypes.GuildPortal },
			{ "Forge", BrisanixUnitTypes.Forge},
			{ "Mine", BrisanixUnitTypes.Mine },
			{ "ManaProcessor", BrisanixUnitTypes.ManaProcessor },
			{ "EqualProcessor", BrisanixUnitTypes.EqualProcessor },
			{ "GoldVault", BrisanixUnitTypes.GoldVault },
			{ "ManaVault", BrisanixUnitTypes.ManaVault },
			{ "EqualVault", BrisanixUnitTypes.EqualVault },
			{ "SummoningPortal", BrisanixUnitTypes.SummoningPortal },
			{ "MiniSummoningPortal", BrisanixUnitTypes.MiniSummoningPortal },
			{ "MagicLab", BrisanixUnitTypes.MagicLab },
			{ "Enhancer", BrisanixUnitTypes.Enhancer },
			{ "AcidCannon", BrisanixUnitTypes.AcidCannon },
			{ "FireStatue", BrisanixUnitTypes.FireStatue },
			{ "MagneticTower", BrisanixUnitTypes.MagneticTower },
			{ "LightningTower", BrisanixUnitTypes.LightningTower },
			{ "SpikeBallTower", BrisanixUnitTypes.SpikeBallTower },
			{ "GroundSaw", BrisanixUnitTypes.GroundSaw },


			{ "---------Trap---------", BrisanixUnitTypes.None },
			{ "SlowMine", BrisanixUnitTypes.SlowMine },
			{ "GrowthSymbol", BrisanixUnitTypes.GrowthSymbol },
			{ "SpyEye", BrisanixUnitTypes.SpyEye },
			{ "SilentChain", BrisanixUnitTypes.SilentChain },
			{ "LightningTrap", BrisanixUnitTypes.LightningTrap },
			{ "Flag", BrisanixUnitTypes.Flag_USA },
			{ "Plant01", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant01 },
			{ "Plant02", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant02 },
			{ "Plant03", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant03 },
			{ "Plant04", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant04 },
			{ "Plant05", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant05 },
			{ "Plant06", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant06 },
			{ "Plant07", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant07 },
			{ "Plant08", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant08 },
			{ "Plant09", (BrisanixUnitTypes)TALDAREN.Logic.UnitTypes.Plant09 },
		};

		m_DebugButtons.ForEach(btn => { if (btn != null) { btn.Dispose(); } });
		m_DebugButtons.Clear();

		foreach (var pair in m_DefensiveObjInitialDic) {
			// ボタンの生成.
			var button = behaviour.AddButton(pair.Key);
			// Each listener pairs a button with the unit type it reports on click.
			m_DebugButtons.Add(new DebugButtomEventListener<BrisanixUnitTypes>(button, pair.Value));
		}

		// ボタンの登録.
		m_DebugButtons.ForEach(btn =>  {
			// OnClick is registered on every listener, divider buttons included; it filters None
			// itself.
			btn.callbacks.Add(OnClick);
		});

		// パネル幅の調整.
		if (null == behaviour.panelRect) {
			return;
		}
		behaviour.panelRect.sizeDelta = new Vector3(400f, behaviour.panelRect.sizeDelta.y);
	}

	void OnClick(BrisanixUnitTypes type)
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		// Divider entries map to None and stop here, before anything is spawned.
		if (BrisanixUnitTypes.None == type) {
			return;
		}

		// Always spawns at level 1; if that fails nothing else happens.
		if (!DebugBattleCheckOperator.instance.InstantiateDefensiveObject(type, 1)) {
			return;
		}

		DebugBattleCheckOperator.instance.InstantiatePlayer();

		if (null != DebugBattleCheckOperator.instance.targetCharacter) {
			var chara = DebugBattleCheckOperator.instance.targetCharacter;
			// Passing true also collects colliders on inactive children, so none of the player's
			// colliders stay enabled.
			var colliders = chara.GetComponentsInChildren<Collider>(true);
			foreach (var col in colliders) {
				col.enabled = false;
			}
			var pos = chara.transform.localPosition;
			// Offset from the player's spawn position: 5 units down and 3 forward on local z.
			pos += new Vector3(0f, -5f, 3f);
			chara.transform.localPosition = pos;
			// LookRotation(Vector3.back) turns the player to face local -z, a half turn from the
			// default facing.
			chara.transform.localRotation = Quaternion.LookRotation(Vector3.back);
		}

		if (null == DebugBattleCheckOperator.instance.targetObject) {
			return;
		}

		DebugBattleCheckOperator.instance.qvc.SetLookTarget(
			DebugBattleCheckOperator.instance.targetObject.transform
		);

		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}
		// The confirm page receives the same type, which it hands on to its level and resource
		// pages.
		DebugBattleCheckOperator.instance.gui.AddPage(() => { return new DebugBattlePageDefensiveObjConfirmTop(type); });
	}

	public override string GetName() { return "防衛施設選択画面."; }

	protected override void OnBackInvisible()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		DebugBattleCheckOperator.instance.DestroyObject(DebugBattleCheckOperator.instance.targetObject);
	}
}
