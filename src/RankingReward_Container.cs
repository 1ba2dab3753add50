/*
 * Registers this GameObject as the ranking reward controller's page container.
 */
using UnityEngine;
using TALDAREN;

public class RankingReward_Container : PageContainerBehaviour {

	void Awake() {
		RankingRewardController.instance.pageContainer = gameObject;
	}
}
