/*
 * Holds integer X and Y offsets and scales set on the component. Nothing here reads them.
 */
using UnityEngine;

public class LayoutItemParam : MonoBehaviour {
	public int offsetX;
	public int offsetY;
	public int scaleX;
	public int scaleY;
}
