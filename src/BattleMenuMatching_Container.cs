/// <summary>
/// On Awake, registers this page's game object with the matching controller and sets the lobby
/// controller as its previous page.
/// </summary>
public class BattleMenuMatching_Container : PageContainerBehaviour
{
	private void Awake()
	{
		TALDAREN.SingletonMonoBehaviour<BattleMenuMatchingController>.instance.pageContainer = base.gameObject;
		TALDAREN.SingletonMonoBehaviour<BattleMenuMatchingController>.instance.beforePageController = TALDAREN.SingletonMonoBehaviour<BattleMenuLobbyController>.instance;
	}
}
