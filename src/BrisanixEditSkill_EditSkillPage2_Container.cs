/*
 * On Awake, hands its GameObject to the singleton page-2 controller as pageContainer.
 */
using UnityEngine;

public class BrisanixEditSkill_EditSkillPage2_Container : PageContainerBehaviour {

	void Awake()
	{
		TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.pageContainer = this.gameObject;
	}
}
