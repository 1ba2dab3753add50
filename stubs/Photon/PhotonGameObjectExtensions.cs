// Stands in for Photon PUN's GameObject extension GetPhotonView.
using UnityEngine;

public static class PhotonGameObjectExtensions
{
	public static PhotonView GetPhotonView(this GameObject go)
	{
		return go.GetComponent<PhotonView>();
	}
}
