// Stands in for NGUI's UIDrawCall: nothing is drawn here, so there are no inactive draw calls to release.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public static void ReleaseInactive()
	{
	}
}
