/*
 * When this component awakes, it registers its GameObject as the challenge controller's page
 * container. It also sets that controller as the matching controller's beforePageController.
 */
using TALDAREN;
using TALDAREN.Logic;

public class BattleMenuChallenge_Container : PageContainerBehaviour {
	
	private void Awake () {
		SingletonMonoBehaviour<BattleMenuChallengeController>.instance.pageContainer = gameObject;
		SingletonMonoBehaviour<BattleMenuChallengeMatchingController>.instance.beforePageController = SingletonMonoBehaviour<BattleMenuChallengeController>.instance;
	}

}
