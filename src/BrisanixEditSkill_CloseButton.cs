/*
 * Forwards a click to the skill page controller's Close method.
 */
using UnityEngine;
using TALDAREN;

public class BrisanixEditSkill_CloseButton : MonoBehaviour {
	void OnClick() {
		SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPageController>.instance.Close();
	}
}
