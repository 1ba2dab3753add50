/*
 * Carries the eraceHead flag that EquipmentChanger2 reads from loaded head1 prefabs.
 */
using UnityEngine;

public class EquipmentProperty : MonoBehaviour {

	[SerializeField]
	private bool m_eraceHead;

	public bool eraceHead { 
		get{ return m_eraceHead; }
		set{ m_eraceHead = value ; }
	}
}
