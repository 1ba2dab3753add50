// Stands in for NGUI's UIRoot: the top of a UI tree, holding the virtual screen height the layout is made for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
