// Stands in for Photon's SupportClass helper that lists the methods of a type marked with an attribute.
using System;
using System.Collections.Generic;
using System.Reflection;

public class SupportClass
{
	/// <summary>
	/// Instance methods of the type and its base classes (private ones included) that carry the attribute,
	/// most derived first; an override hides the method it overrides.
	/// </summary>
	public static List<MethodInfo> GetMethods(Type type, Type attribute)
	{
		List<MethodInfo> methods = new List<MethodInfo>();
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (!Attribute.IsDefined(m, attribute, true) || methods.Exists(seen => seen.GetBaseDefinition() == m.GetBaseDefinition()))
				{
					continue;
				}
				methods.Add(m);
			}
		}
		return methods;
	}
}
