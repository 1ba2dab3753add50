using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary the engine can keep in a scene: a list of key and value pairs, read as a
/// dictionary through GetTable.
/// </summary>
public static class SerializeDictionary
{
	[Serializable]
	public class KeyAndValue<TKey, TValue>
	{
		public TKey Key;
		public TValue Value;

		public KeyAndValue(TKey key, TValue value)
		{
			Key = key;
			Value = value;
		}
	}

	[Serializable]
	public class TableBase<TKey, TValue, Type> where Type : KeyAndValue<TKey, TValue>
	{
		[SerializeField]
		private List<Type> list = new List<Type>();
		private Dictionary<TKey, TValue> table;

		public Dictionary<TKey, TValue> GetTable()
		{
			if (table == null)
			{
				table = new Dictionary<TKey, TValue>();
				foreach (Type pair in list)
				{
					table[pair.Key] = pair.Value;
				}
			}
			return table;
		}
	}
}
