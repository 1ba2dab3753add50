/*
 * Registers its GameObject as the GuildInfoController page container when it wakes.
 */
using UnityEngine;
using TALDAREN;
using GameServer.Protocol;
using Worker;
using Brisanix;
using UnityEngine.Events;

public class GuildInfo_Container : PageContainerBehaviour
{
	void Awake()
	{
		SingletonMonoBehaviour<GuildInfoController>.instance.pageContainer = gameObject;
	}
}
