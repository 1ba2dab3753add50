/*
 * On Awake, hands its GameObject to the invite controller singleton as pageContainer.
 */
using UnityEngine;
using TALDAREN;

public class BattleMenuLobbyInvite_Container : PageContainerBehaviour 
{
	private void Awake()
	{
		SingletonMonoBehaviour<BattleMenuLobbyInviteController>.instance.pageContainer = gameObject;
	}
}
