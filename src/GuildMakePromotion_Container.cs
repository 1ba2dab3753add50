using UnityEngine;
using TALDAREN;
using Network;
using Brisanix;

public class GuildMakePromotion_Container : PageContainerBehaviour
{
	void Awake()
	{
		SingletonMonoBehaviour<GuildMakePromotionController>.instance.pageContainer = gameObject;
		// Back from the announcement returns to the guild page.
		SingletonMonoBehaviour<GuildMakePromotionController>.instance.beforePageController = SingletonMonoBehaviour<GuildController>.instance;
	}
}
