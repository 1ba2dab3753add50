/*
 * A button that gets or levels up a skill, hidden at the maximum level, that passes the skill id
 * and level it was last given to the skill page controller.
 */
using UnityEngine;
using TALDAREN;

public class BrisanixEditSkill_SkillupButton : MonoBehaviour {
	private UILabel compLabel;
	private int skillID;
	private int skillLv;

	void Awake() {
		this.compLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "Label");
	}
	public void SetState(int skillID, int skillLv) {
		this.skillID = skillID;
		this.skillLv = skillLv;
		// Example: with a maximum of 5, level 5 hides the button, level 0 shows "Get" and level 3
		// shows "Level Up".
		if (skillLv >= BrisanixSkillManager.instance.GetMaxSkillLv(skillID)) {
			this.gameObject.SetActive(false);
		} else {
			this.gameObject.SetActive(true);
			if (skillLv == 0) {
				compLabel.text = "Get";
			} else {
				compLabel.text = "Level Up";
			}
		}
	}

	void OnClick() {
		SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPageController>.instance.OnSkillupButtonClicked(skillID, skillLv);
	}
}
