/*
 * Forwards a click to the skill page controller's unequip-all handler.
 */
using UnityEngine;
using TALDAREN;

public class BrisanixEditSkill_AllUnequipButton : MonoBehaviour {
	void OnClick() {
		SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPageController>.instance.OnAllUneuipButtonClicked();
	}
}
