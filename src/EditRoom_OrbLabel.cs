/*
 * Shows the player's orb and pouch counts in two header labels. Awake finds the labels named
 * OrbLabel and PouchLabel under this object, and each refresh method writes one count as plain
 * integer text. A refresh does nothing while the player or its label is missing.
 */
using UnityEngine;

/// <summary>
/// The orb and pouch counts in the room's header.
/// </summary>
public class EditRoom_OrbLabel : MonoBehaviour
{
	private UILabel compOrbLabel;
	private UILabel compPouchLabel;

	void Awake()
	{
		compOrbLabel = TALDAREN.Utility.FindComponentAll<UILabel>(gameObject, "OrbLabel");
		compPouchLabel = TALDAREN.Utility.FindComponentAll<UILabel>(gameObject, "PouchLabel");
	}

	public void RefreshOrbLabel(BrisanixLogicPlayerData player)
	{
		if (player == null || compOrbLabel == null)
			return;
		compOrbLabel.text = player.orb_num.ToString();
	}

	public void RefreshPouchLabel(BrisanixLogicPlayerData player)
	{
		if (player == null || compPouchLabel == null)
			return;
		compPouchLabel.text = player.pouch_num.ToString();
	}
}
