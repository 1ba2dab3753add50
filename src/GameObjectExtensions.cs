/*
 * Exposes the Utility and NGUIBridge helpers as extension methods on GameObject or UIButton. Every
 * method except GetActive only forwards its arguments to the helper of the same name and returns
 * that helper's result unchanged. Behaviour such as what happens when a named child is missing
 * therefore comes from those helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// The NGUIBridge and Utility helpers in the form of extension methods on the object they act on.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// False for a missing object.
	/// </summary>
	public static bool GetActive(this GameObject go)
	{
		// Uses activeSelf, not activeInHierarchy, so an object under an inactive parent still
		// reports true. A destroyed object compares equal to null in Unity and gives false.
		return go != null && go.activeSelf;
	}

	public static GameObject FindChild(this GameObject parent, string childName)
	{
		return Utility.FindChild(parent, childName);
	}

	public static T FindComponentAll<T>(this GameObject go, string name) where T : Component
	{
		// The overload with a name forwards it as the child name to look for; the overload below
		// passes only the object.
		return Utility.FindComponentAll<T>(go, name);
	}

	public static T FindComponentAll<T>(this GameObject go) where T : Component
	{
		return Utility.FindComponentAll<T>(go);
	}

	public static T GetComponentDeep<T>(this GameObject parent, string childName) where T : Component
	{
		// Same split as above: one overload takes a child name and the other passes the object
		// alone.
		return Utility.GetComponentDeep<T>(parent, childName);
	}

	public static T GetComponentDeep<T>(this GameObject parent) where T : Component
	{
		return Utility.GetComponentDeep<T>(parent);
	}

	public static void ChangeLabel(this GameObject obj, string text)
	{
		NGUIBridge.ChangeLabel(obj, text);
	}

	public static void ChangeLabel(this GameObject parent, string childName, string text)
	{
		NGUIBridge.ChangeLabel(parent, childName, text);
	}

	public static void ChangeLabelInChildren(this GameObject parent, string childName, string text)
	{
		NGUIBridge.ChangeLabelInChildren(parent, childName, text);
	}

	public static void ChangeSprite(this GameObject parent, string childName, string spriteName)
	{
		NGUIBridge.ChangeSprite(parent, childName, spriteName);
	}

	public static void ChangeActive(this GameObject parent, string childName, bool display)
	{
		NGUIBridge.ChangeActive(parent, childName, display);
	}

	public static void ChangeChildrenActive(this GameObject parent, bool display)
	{
		NGUIBridge.ChangeChildrenActive(parent, display);
	}

	public static void ChangeChildrenActive(this GameObject parent, string[] targetObjectNames, int activateIndex)
	{
		// The names and index are forwarded as given, so the helper decides which named child
		// counts as active.
		NGUIBridge.ChangeChildrenActive(parent, targetObjectNames, activateIndex);
	}

	public static void ChangeDisabled(this GameObject parent, string childName, bool display)
	{
		NGUIBridge.ChangeDisabled(parent, childName, display);
	}

	public static void ChangeColor<T>(this GameObject parent, string childName, Color color) where T : UIWidget
	{
		NGUIBridge.ChangeColor<T>(parent, childName, color);
	}

	public static void ChangeButtonDisabled(this GameObject parent, string buttonName, bool display)
	{
		NGUIBridge.ChangeButtonDisabled(parent, buttonName, display);
	}

	public static void ChangeButtonDisabled(this UIButton btn, bool display)
	{
		// This overload takes the button itself rather than a parent and a button name.
		NGUIBridge.ChangeButtonDisabled(btn, display);
	}

	/// <summary>
	/// Puts child under the object.
	/// </summary>
	public static void ChangeParent(this GameObject parent, GameObject child)
	{
		NGUIBridge.ChangeParent(parent, child);
	}

	public static void PlayChildUITween(this GameObject parent)
	{
		NGUIBridge.PlayChildUITween(parent);
	}

	public static void StopChildUITween(this GameObject parent)
	{
		NGUIBridge.StopChildUITween(parent);
	}

	public static List<T> StableSortBy<T>(this List<T> origin, Func<T, int> evaluator)
	{
		// Returns whatever Utility.StableSortBy returns for the list, ordered by the evaluator's
		// integer key.
		return Utility.StableSortBy(origin, evaluator);
	}
}
