/*
 * Registers this GameObject as the ranking page container and sets the ranking controller as the
 * reward controller's previous page.
 */
using UnityEngine;
using TALDAREN;

public class Ranking_Container : PageContainerBehaviour {
	
	void Awake() {
		RankingController.instance.pageContainer = gameObject;
		
		RankingRewardController.instance.beforePageController = RankingController.instance;
	}
}
