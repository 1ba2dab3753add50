/*
 * Forwards a click to the skill page controller's Back method.
 */
using UnityEngine;
using TALDAREN;

public class BrisanixEditSkill_BackButton : MonoBehaviour {
	void OnClick() {
		SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPageController>.instance.Back();
	}
}
