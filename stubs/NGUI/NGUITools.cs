// Stands in for NGUI's NGUITools: helpers to add children, test and set activity, and destroy objects.
using UnityEngine;

public static class NGUITools
{
	// Instantiates the prefab under the parent, keeping the prefab's local placement.
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null)
		{
			go.name = prefab.name;
			if (parent != null)
			{
				Transform t = go.transform;
				Transform p = prefab.transform;
				t.parent = parent.transform;
				t.localPosition = p.localPosition;
				t.localRotation = p.localRotation;
				t.localScale = p.localScale;
				go.layer = parent.layer;
			}
		}
		return go;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	/// <summary>
	/// This stub always calls Object.Destroy, even outside play mode, whereas NGUI's
	/// NGUITools.Destroy uses DestroyImmediate when the application is not playing.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj != null)
		{
			if (obj is Transform)
			{
				Transform t = (Transform)obj;
				GameObject go = t.gameObject;
				t.parent = null;
				Object.Destroy(go);
			}
			else if (obj is GameObject)
			{
				((GameObject)obj).transform.parent = null;
				Object.Destroy(obj);
			}
			else
			{
				Object.Destroy(obj);
			}
		}
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
		{
			Object.DestroyImmediate(obj);
		}
	}
}
