/*
 * When this component awakes, it registers its GameObject as the page container of the challenge
 * matching controller singleton.
 */
using TALDAREN;
using TALDAREN.Logic;

public class BattleMenuChallengeMatching_Container : PageContainerBehaviour {

	private void Awake () {
		SingletonMonoBehaviour<BattleMenuChallengeMatchingController>.instance.pageContainer = gameObject;
	}

}
