/*
 * Keeps a list of values for each key, creating that list on the first Add for the key. The same
 * value can be added twice under one key, and Contains and Remove compare values with List's
 * default equality.
 */
using System;
using System.Collections.Generic;

public class DictionaryList2<TKey, TValue>
{
	Dictionary<TKey, List<TValue>> dic = new Dictionary<TKey, List<TValue>>();

	internal bool Contains(TKey key, TValue val)
	{
		if (!dic.ContainsKey(key))
			return false;

		if (!dic[key].Contains(val))
			return false;

		return true;
	}

	internal void Clear()
	{
		// Loops over a copied key array, so setting entries to null doesn't change the dictionary
		// while its keys are being enumerated.
		foreach (var key in GetKeys())
		{
			if (dic[key] != null)
			{
				dic[key].Clear();
				dic[key] = null;
			}
		}
		dic.Clear();
	}

	internal bool ContainsKey(TKey key)
	{
		return dic.ContainsKey(key);
	}

	internal TKey[] GetKeys()
	{
		TKey[] keys = new TKey[dic.Keys.Count];
		dic.Keys.CopyTo(keys, 0);
		return keys;
	}

	/// <summary>
	/// For a missing key the getter returns a new empty list that is not stored, so adding to it
	/// does not change the map.
	/// </summary>
	internal List<TValue> this[TKey key]
	{
		get
		{
			if (!dic.ContainsKey(key))
				return new List<TValue>(0);

			return dic[key];
		}
		set
		{
			dic[key] = value;
		}
	}

	internal void Add(TKey key, TValue val)
	{
		if (dic.ContainsKey(key))
		{
			dic[key].Add(val);
		}
		else
		{
			List<TValue> newList = new List<TValue>();
			newList.Add(val);
			dic.Add(key, newList);
		}
	}

	/// <summary>
	/// Removes only the first matching value, and leaves an empty list in place, so ContainsKey
	/// stays true after the last value goes.
	/// </summary>
	internal void Remove(TKey key, TValue val)
	{
		if (!dic.ContainsKey(key))
			return;

		if (!dic[key].Contains(val))
			return;

		dic[key].Remove(val);
	}
}
