/*
 * Each frame, enables all child widgets unless EditFloorProcess is in Replace mode, in which case
 * it disables them.
 */
using UnityEngine;
using TALDAREN;

public class ObjectEditMode_CancelButton : MonoBehaviour
{
	private bool init;

	private bool isVisible;

	private UIWidget[] widgets;

	void Start ()
	{
		widgets = transform.GetComponentsInChildren<UIWidget>();
	}

	void Update ()
	{
		ChangeEnable ();
	}

	void ChangeEnable ()
	{
		var v = SingletonMonoBehaviour<EditFloorProcess>.instance;
		var b = v.currentMode == EditFloorMode.Replace ? false : true;

		// init forces the first pass even when b matches isVisible's default of false; after that,
		// widgets are touched only when visibility changes.
		if (init == false || isVisible != b)
		{
			int length = widgets.Length;
			for (int i = 0; i < length; ++i)
			{
				widgets[i].enabled = b ;
			}
			
			init = true;
		}
		isVisible = b;			
	}
}
