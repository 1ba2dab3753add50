// Stands in for Photon PUN's PhotonHandler, the hidden behaviour whose frame update hands the client's callbacks to the game.
public class PhotonHandler : UnityEngine.MonoBehaviour
{
	private void Update()
	{
		PhotonNetwork.DispatchCallbacks();
	}
}
