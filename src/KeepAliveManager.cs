/*
 * Sends a rooms keep-alive request through the game server connection every 60 seconds, but only
 * while enabled: Run sets the flag, and Stop and each level load clear it.
 */
using System.Collections;

using UnityEngine;


public class KeepAliveManager : TALDAREN.SingletonMonoBehaviour<KeepAliveManager>
{
	private const int keepAliveTime = 60;
    bool isEnable = false;
    GameServer.Protocol.RoomsKeepAlive.Request request = new GameServer.Protocol.RoomsKeepAlive.Request();
	void Start()
	{
		StartCoroutine(KeepAliveCoroutine());
	}
	
    void OnLevelWasLoaded()
    {
        isEnable = false;
    }

    public void Run()
    {
        isEnable = true;
    }

    public void Stop()
    {
        isEnable = false;
    }

	IEnumerator KeepAliveCoroutine()
	{
		while(true)
		{
			// The wait comes before the check, so a Run call takes effect only at the next
			// 60-second tick.
			yield return new WaitForSeconds(keepAliveTime);

			if(isEnable)
			{
				BrisanixServiceManager.service.gsConnection.RoomsKeepAlive(request, (response, err) => { });
			}
		}
	}

}
