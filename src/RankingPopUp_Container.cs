/*
 * Registers this GameObject as the ranking popup controller's page container.
 */
using UnityEngine;
using TALDAREN;

public class RankingPopUp_Container : PageContainerBehaviour {

	void Awake() {
		RankingPopUpController.instance.pageContainer = gameObject;
	}
}
