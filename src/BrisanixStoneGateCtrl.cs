/*
 * Trigger that starts disabled and, once the stone enables it after the boss dies, reports the
 * local player's arrival to the master client and then switches itself off.
 */
using UnityEngine;

[RequireComponent(typeof(BrisanixStoneCtrl))]
public class BrisanixStoneGateCtrl : MonoBehaviour
{
	public BrisanixStoneCtrl ctrl;

	public void Start()
	{
		GetComponent<Collider>().enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		PlayerCtrl component = other.transform.root.GetComponent<PlayerCtrl>();
		// Only the locally owned player object counts, so each client reports only its own player.
		if (component != null && component.photonView.isMine && BattleSceneCtrl.instance.myPlayer == other.transform.root.gameObject)
		{
			GetComponent<Collider>().enabled = false;
			RPCManager.RPC(BattleSceneCtrl.instance.photonView, "ArrivedGateMasterSide", PhotonTargets.MasterClient, PhotonNetwork.player.ID);
		}
	}
}
