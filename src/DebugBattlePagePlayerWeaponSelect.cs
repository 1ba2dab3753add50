/*
 * Builds one button for each weapon master entry whose ID lies between minId and maxId, both ends
 * included. Each button carries its ID through DebugButtomEventListener. A click writes that
 * weapon into the operator's equipment settings, applies them and makes the player again.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using Worker;

/// <summary>
/// Lists the weapons whose master ID lies in one family's range; a click equips the weapon and
/// makes the player again.
/// </summary>
public class DebugBattlePagePlayerWeaponSelect : DebugBattlePageBase
{
	private string m_Title;
	private List<DebugButtomEventListener<int>> m_DebugButtons = new List<DebugButtomEventListener<int>>();

	public DebugBattlePagePlayerWeaponSelect(string title, int minId, int maxId) : base("DebugBattlePageScrollCommon.prefab")
	{
		m_Title = title;
		var ids = new List<int>();
		foreach (var id in WorkerMasterData.instance.weaponMaster.Keys) {
			if (minId <= id && id <= maxId) {
				ids.Add(id);
			}
		}
		// The buttons follow ID order: for example, IDs 1003 and 1001 in the range give the button
		// for 1001 first, then the one for 1003.
		ids.Sort();
		foreach (var id in ids) {
			Button btn = behaviour.AddButton(id + " " + WorkerMasterData.instance.weaponMaster[id].name);
			var listener = new DebugButtomEventListener<int>(btn, id);
			listener.callbacks.Add(this.OnClick);
			m_DebugButtons.Add(listener);
		}
	}

	public override string GetName()
	{
		return m_Title + "を選択してください.";
	}

	private void OnClick(int weaponID)
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		PlayerGen.EquipmentsDesc setting = DebugBattleCheckOperator.instance.equipments;
		setting.weapon = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo(weaponID);
		DebugBattleCheckOperator.instance.SetupPlayerEquipments(setting);
		DebugBattleCheckOperator.instance.InstantiatePlayer();
	}
}
