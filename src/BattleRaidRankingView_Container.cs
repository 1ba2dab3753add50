/*
 * Hands this GameObject to the ranking controller as its page container on Awake.
 */
using TALDAREN;

public partial class BattleRaidRankingView_Container : PageContainerBehaviour
{
	private void Awake ( )
	{
		SingletonMonoBehaviour<BattleRaidRankingViewController>.instance.pageContainer = this.gameObject ;
	}
}
