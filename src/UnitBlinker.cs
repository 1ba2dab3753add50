/*
 * Makes a selected unit or floor pulse by driving the _Brightness shader value on its mesh and
 * skinned mesh renderers, and can lift its children toward the camera. Awake hooks OnSelect and
 * OnDeselect to whichever of TALDAREN.Unit and Floor is present; OnSelect starts the pulse, Update
 * animates it, and OnDeselect restores brightness 1.
 */
using System;
using TALDAREN;
using UnityEngine;

public class UnitBlinker : MonoBehaviour
{
	float blinkTime;
	float blinkCycleTime = 1f;
	Renderer[] renderers;
	bool blink;

	[System.NonSerialized]
	public float currentHoverVal = 0f;
	public float hoverLength = 20f;

	public bool hover = false;

	protected virtual void Awake()
	{
		TALDAREN.Unit unit = GetComponent<TALDAREN.Unit>();

		if (unit != null)
		{
			unit.OnSelect += new TALDAREN.Unit.Action(OnSelect);
			unit.OnDeselect += new TALDAREN.Unit.Action(OnDeselect);
		}

		Floor floor = GetComponent<Floor>();
		if (floor != null)
		{
			floor.OnSelect += new Action(OnSelect);
			floor.OnDeselect += new Action(OnDeselect);
		}

		// Awake collects the renderers and keeps blink off, so the unit starts
		// with no blink and OnDeselect never finds a null renderers array.
		renderers = GetComponentsInChildren<Renderer>();

		blink = false;
	}

	public void OnSelect()
	{
		blink = true;
		blinkTime = 0f;

		// Collected again on each selection, so renderers added since Awake also blink.
		renderers = GetComponentsInChildren<Renderer>();

		if (hover)
			Hover(hoverLength);
	}

	private void OnDeselect()
	{
		blink = false;

		string props = "_Brightness";
		foreach (Renderer rend in renderers)
		{
			if (rend == null)
				continue;
			// Exact type checks, so other renderer kinds keep their materials untouched.
			if (rend.GetType() == typeof(MeshRenderer) || rend.GetType() == typeof(SkinnedMeshRenderer))
			{
				try
				{
					foreach (Material mat in rend.materials)
					{
						if (mat.HasProperty(props))
						{
							mat.SetFloat (props, 1f);
						}
					}
				}
				catch { }
			}
		}

		if (hover)
			Hover(0f);
	}

	void Hover(float val)
	{
		// Every child is placed at this object's position moved toward the camera by val. Example:
		// hoverLength 20 lifts the children 20 units; 0 puts them back.
		Vector3 dir = -Camera.main.transform.forward * val;

		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).transform.position = transform.position + dir;
		}

		this.currentHoverVal = val;
	}

	void Hover()
	{
		Vector3 dir = -Camera.main.transform.forward * this.currentHoverVal;

		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).transform.position = transform.position + dir;
		}

		this.currentHoverVal = this.currentHoverVal;
	}

	void Update()
	{
		if (blink)
		{
			// Cosine scaled into the range 1 to 2: brightness 2 at blinkTime 0 and 1 halfway
			// through the one-second cycle.
			float blinkValue = Mathf.Cos(blinkTime / blinkCycleTime * Mathf.PI * 2.0f) * 0.5f + 0.5f + 1f;

			string props = "_Brightness";
			foreach (Renderer rend in renderers)
			{
				if (rend.GetType() == typeof(MeshRenderer) || rend.GetType() == typeof(SkinnedMeshRenderer))
				{
					try
					{
						foreach (Material mat in rend.materials)
						{
							if (mat.HasProperty(props))
							{
								mat.SetFloat (props, blinkValue);
							}
						}
					}
					catch { }
				}
			}

			// Wraps within the cycle, so blinkTime stays between 0 and blinkCycleTime.
			blinkTime = Mathf.Repeat(blinkTime + Time.deltaTime, blinkCycleTime);
		}
	}
}
