/*
 * On Start, sets this GameObject's equipment button sprite from equipMasterId.
 */
using UnityEngine;

public class EquipIconSetter : MonoBehaviour {
	public int equipMasterId;

	void Start () {
		BattleMenuUtility.SetEquipButtonSprite(gameObject, equipMasterId, null);
	}
}
