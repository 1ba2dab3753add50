/*
 * Groups the whole shop as two arrays, its items and its categories.
 */
using System;

/// <summary>ショップのマスターデータ</summary>
[Serializable]
public class ShopMaster
{
	public ShopItem[] items;
	public ShopCategory[] categories;
}
