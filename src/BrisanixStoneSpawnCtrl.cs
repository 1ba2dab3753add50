/*
 * Trigger that starts disabled; once the stone arms it, the first collider of any kind to enter
 * requests the boss and disarms it.
 */
using UnityEngine;

[RequireComponent(typeof(BrisanixStoneCtrl))]
public class BrisanixStoneSpawnCtrl : MonoBehaviour
{
	public BrisanixStoneCtrl ctrl;

	public void Start()
	{
		GetComponent<Collider>().enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		ctrl.BossGenerate();
		GetComponent<Collider>().enabled = false;
	}
}
