/*
 * Keeps named pages of keyboard shortcuts, each naming a method plus string-encoded arguments, and
 * runs a shortcut by reflection. InvokeMethod turns each "prefix:value" parameter into a typed
 * argument, resolves the page name as a type in the assembly holding DebugBattleDragRotator, finds
 * that type's own instance method by name and invokes it on the given object. GetCategory and
 * AddCategory manage the serialized category list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;

public class DebugBattleCheckShortcut : MonoBehaviour
{
	/// <summary>
	/// Matches the signature of double.TryParse, float.TryParse and int.TryParse so those method
	/// groups can be passed to AddParameters2List.
	/// </summary>
	private delegate bool TryParse<T>(string str, out T value);

	[Serializable]
	public class ShortcutCategory
	{
		public string page;
		public List<ShortcutMethod> shortcuts;              
	}

	[Serializable]
	public class ShortcutMethod
	{
		public KeyCode[] keys;
		public string methodName;
		/// <summary>
		/// Each entry reads "prefix:value": "d", "f" and "i" parse to double, float and int; any
		/// other prefix passes the value on as a string.
		/// </summary>
		public string[] parameters;
	}

	public List<ShortcutCategory> shortcutCategorys = new List<ShortcutCategory>();

	public ShortcutCategory GetCategory(string page)
	{
		for(int n = 0; n < this.shortcutCategorys.Count; ++n)
		{
			ShortcutCategory category = this.shortcutCategorys[n];
			if ( category.page != page )
				continue;
			return category;
		}
		return null;
	}

	public ShortcutCategory AddCategory(string page)
	{
		// A duplicate page yields null, not the existing category.
		if ( 0 < this.shortcutCategorys.Count((ShortcutCategory c) => c.page == page) )
			return null;

		ShortcutCategory category = new ShortcutCategory();
		category.page = page;
		category.shortcuts = new List<ShortcutMethod>();
		this.shortcutCategorys.Add(category);
		return category;
	}

	#region static 

	private static Dictionary<string, int> bbb;

	#endregion

	/// <summary>
	/// Empty or unparsable values are dropped silently, so later arguments shift one position
	/// earlier.
	/// </summary>
	private static void AddParameters2List<T>(ref List<object> list, string param, TryParse<T> parser)
	{
		if ( string.IsNullOrEmpty(param) )
			return;

		T value = default(T);
		if ( !parser(param, out value) )
			return;

		list.Add(value);
	}

	public static void InvokeMethod(string pageName, ShortcutMethod shortcut, object invoker)
	{
		if ( shortcut == null )
			return;

		if ( invoker == null )
			return;

		List<object> result = new List<object>();

		//param to list
		foreach( string p in shortcut.parameters )
		{
			if ( string.IsNullOrEmpty(p) )
				continue;

			// "f:1.5" adds 1.5f and "i:x" adds nothing; only the text between the first and second
			// colon is kept, so "s:a:b" adds "a".
			string[] parms = p.Split(':');
			if ( parms.Length < 2 )
				continue;

			switch(parms[0])
			{
				case "d":
					AddParameters2List<double>(ref result, parms[1], double.TryParse);
					break;
				case "f":
					AddParameters2List<float>(ref result, parms[1], float.TryParse);
					break;
				case "i":
					AddParameters2List<int>(ref result, parms[1], int.TryParse);
					break;
				case "s":
					result.Add(parms[1]);
					break;
				default:
					result.Add(parms[1]);
					break;
			}
		}

		Type t = GetType(pageName);
		if ( t == null )
			return;

		MethodInfo info = GetMethod(t, shortcut.methodName);
		if ( info == null )
			return;

		// Throws if the argument count or types do not fit the method's parameters.
		info.Invoke(invoker, result.ToArray());
	}

	public static Type GetType(string name)
	{            
		// Qualifying the name with this assembly lets Type.GetType search it rather than only the
		// calling assembly and mscorlib.
		AssemblyName an = typeof(DebugBattleDragRotator).Assembly.GetName();
		return Type.GetType(name + ", " + an);
	}

	/// <summary>
	/// DeclaredOnly leaves out inherited methods, and GetMethod throws if several declared
	/// overloads share a name.
	/// </summary>
	private static readonly BindingFlags METHOD_BIND_ATTRIBUTE =   BindingFlags.Instance | 
	                                                               BindingFlags.Public | 
	                                                               BindingFlags.NonPublic | 
	                                                               BindingFlags.DeclaredOnly;

	public static MethodInfo[] GetMethods(Type type)
	{
		if ( type == null )
			return new MethodInfo[]{};

		return type.GetMethods(METHOD_BIND_ATTRIBUTE);
	}

	public static MethodInfo GetMethod(Type type, string name)
	{
		if ( type == null || string.IsNullOrEmpty(name) )
			return null;

		return type.GetMethod(name, METHOD_BIND_ATTRIBUTE);
	}
}
