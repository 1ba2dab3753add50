using UnityEngine;
using TALDAREN.Network;

/// <summary>
/// Development settings put in a scene: which game server to use. Without one in the scene the
/// release settings stand.
/// </summary>
public class DevelopConfigure : MonoBehaviour
{
	public static DevelopConfigure instance { get; private set; }

	public NetworkConnector.SERVERNAME serverSelect = NetworkConnector.SERVERNAME.RELEASE;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
