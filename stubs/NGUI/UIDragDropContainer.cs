// Stands in for NGUI's UIDragDropContainer: marks a place that dragged items are dropped into.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;
}
