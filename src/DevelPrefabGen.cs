/*
 * Holds one prefab reference assigned in the Inspector; no behaviour.
 */
using UnityEngine;

public class DevelPrefabGen : MonoBehaviour
{
	public GameObject prefab = null;
}
