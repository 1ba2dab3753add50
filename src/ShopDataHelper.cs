using System;
using System.Collections.Generic;
using UnityEngine;
using GameServer.Protocol;
using TALDAREN.Logic;

/// <summary>
/// Look-ups in the shop tables of the logic database: the items and categories made from the
/// shop master, the items the player has seen and the pixie shop's line-up.
/// </summary>
public static class ShopDataHelper
{
	/// <summary>
	/// Forgets the items and categories made from the shop master (before they are made again).
	/// </summary>
	public static void Clear()
	{
		LogicDataBase.instance.GetShopItemTabel().Clear();
		LogicDataBase.instance.GetShopCategoryTabel().Clear();
	}

	public static void RegisterItem(ShopItemInfo item)
	{
		LogicDataBase.instance.GetShopItemTabel()[item.id.ToString()] = item;
	}

	public static void RegisterCategory(ShopCategoryInfo category)
	{
		LogicDataBase.instance.GetShopCategoryTabel()[category.id.ToString()] = category;
	}

	public static List<ShopItemInfo> GetAllItem()
	{
		return new List<ShopItemInfo>(LogicDataBase.instance.GetShopItemTabel().Values);
	}

	public static ShopItemInfo FindItem(int id)
	{
		return FindItem(id, false);
	}

	/// <summary>
	/// Returns null for an unknown id; with isErrorLog set that is also logged.
	/// </summary>
	public static ShopItemInfo FindItem(int id, bool isErrorLog)
	{
		ShopItemInfo item;
		if (LogicDataBase.instance.GetShopItemTabel().TryGetValue(id.ToString(), out item))
		{
			return item;
		}
		if (isErrorLog)
		{
			Debug.LogWarning("ShopDataHelper: no shop item " + id);
		}
		return null;
	}

	public static ShopItemInfo FindItem(Predicate<ShopItemInfo> match, bool isErrorLog)
	{
		ShopItemInfo item = GetAllItem().Find(match);
		if (item == null && isErrorLog)
		{
			Debug.LogWarning("ShopDataHelper: no shop item matches");
		}
		return item;
	}

	public static List<ShopItemInfo> FindAllItem(ShopItemEventType eventType)
	{
		return GetAllItem().FindAll(item => item.master.event_type == (int)eventType);
	}

	public static List<ShopItemInfo> FindAllItem(Predicate<ShopItemInfo> match)
	{
		return GetAllItem().FindAll(match);
	}

	public static List<ShopItemInfo> FindAllItem(CategoryType category)
	{
		return GetAllItem().FindAll(item => item.category == (int)category);
	}

	/// <summary>
	/// Remembers that an item was shown; the key is "id_lv" (lv: the item's building max count).
	/// </summary>
	public static void RegisterViewHistory(string key)
	{
		LogicDataBase.instance.GetShopViewHistoryTabel().Add(key);
	}

	public static bool ContainsViewHistory(int id, int lv)
	{
		return LogicDataBase.instance.GetShopViewHistoryTabel().Contains(id + "_" + lv);
	}

	public static void RegisterPixieShopItem(TimeLimitedShopItemDesc desc)
	{
		LogicDataBase.instance.GetPixieShopItemTabel()[desc.no.ToString()] = desc;
	}

	public static void ClearPixieShopItem()
	{
		LogicDataBase.instance.GetPixieShopItemTabel().Clear();
	}

	/// <summary>Returns null when the line-up has no slot number no.</summary>
	public static TimeLimitedShopItemDesc GetPixieShopItem(int no)
	{
		TimeLimitedShopItemDesc desc;
		LogicDataBase.instance.GetPixieShopItemTabel().TryGetValue(no.ToString(), out desc);
		return desc;
	}

	/// <summary>The pixie shop's line-up in slot order.</summary>
	public static List<TimeLimitedShopItemDesc> GetAllPixieShopItem()
	{
		var list = new List<TimeLimitedShopItemDesc>(LogicDataBase.instance.GetPixieShopItemTabel().Values);
		list.Sort((a, b) => a.no.CompareTo(b.no));
		return list;
	}
}
