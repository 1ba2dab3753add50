/*
 * Hands this GameObject to the replay controller as its page container on Awake.
 */
using TALDAREN;

public partial class BattleRaidReplayView_Container : PageContainerBehaviour
{
	private void Awake ( )
	{
		SingletonMonoBehaviour<BattleRaidReplayViewController>.instance.pageContainer = this.gameObject ;
	}
}
