/*
 * Shows a selection cursor on the floor that FloorController has selected, and moves it to that
 * floor's position each frame. When the selection changes, it re-enables the child renderers,
 * activates the four arrows, places them around a fixed area and sizes the quad to match.
 * beforeInstanceID records whether a floor was active on the last frame, so the renderers are
 * switched off once on deselection. The grid quad is shown only while a floor is active.
 */
using UnityEngine;

namespace TALDAREN
{
    public class CursorFloor: MonoBehaviour
	{
		private Renderer[] renderers;
		public Transform[] arrows;
		public Transform quad;
		private Floor activeUnit;
		private int beforeInstanceID = 0;
		public GameObject gridQuad;
	
		[SerializeField]
		private GameObject quadPlane_develop;


	    void Start ()
		{
		
			// Collected once, so renderers added as children later are not toggled.
			renderers = GetComponentsInChildren<Renderer>();
        }
	    void Update ()
		{
			if (FloorController.instance.selected != null)
			{
				if (activeUnit == null || activeUnit != FloorController.instance.selected)
				{
					activeUnit = FloorController.instance.selected;

                    foreach (var renderer in this.renderers)
                    {
						renderer.enabled = true;
					}

					int width = 16;
					int height = 16;
					float displayScale = 2f;

					foreach (var arrow in arrows)
					{
						arrow.gameObject.SetActive(true);
					}
					// Half of 16 times the scale of 2 puts arrows 0 and 1 at +16 and -16 on X and
					// arrows 2 and 3 at ±16 on Z. The quad becomes 32 by 32. At least four arrows
					// must be assigned.
					arrows[0].localPosition = new Vector3(width * 0.5f, 0, 0) * displayScale;
					arrows[0].eulerAngles = new Vector3(0, 0, 0);
					arrows[1].localPosition = new Vector3(-width * 0.5f, 0, 0) * displayScale;
					arrows[1].eulerAngles = new Vector3(0, 180, 0);
					arrows[2].localPosition = new Vector3(0, 0, height * 0.5f) * displayScale;
					arrows[2].eulerAngles = new Vector3(0, -90, 0);
					arrows[3].localPosition = new Vector3(0, 0, -height * 0.5f) * displayScale;
					arrows[3].eulerAngles = new Vector3(0, 90, 0);
					quad.localScale = new Vector3(width, 1, height) * displayScale;
				}
				transform.position = FloorController.instance.selected.transform.position;
			}
			else if (activeUnit != null)
			{
				activeUnit = null;
			}

			if (activeUnit == null)
			{
				if (beforeInstanceID != 0)
				{
	                foreach (var renderer in this.renderers)
	                {
	                    renderer.enabled = false;
	                }
				}
				beforeInstanceID = 0;
            }else
			{
				beforeInstanceID = activeUnit.GetInstanceID();
			}

			if (activeUnit != null)
			{
				gridQuad.SetActive(true);
			}else
			{
				gridQuad.SetActive(false);
			}
		}

        public void ChangeColor(Color color)
        {
			// Reading .material gives this renderer its own material copy, so the color change
			// does not reach other objects sharing the asset.
			quadPlane_develop.GetComponent<Renderer>().material.color = color;
		}
	}
}
