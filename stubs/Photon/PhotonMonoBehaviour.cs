// Stands in for Photon PUN's Photon.MonoBehaviour, a behaviour that reaches the PhotonView of its object.
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return this.GetComponent<PhotonView>(); }
		}
	}
}
