/*
 * Item row keyed by CommonDefine enums, with an effect amount and a maximum amount.
 */
using System;

/// <summary>アイテムのマスターデータ</summary>
[Serializable]
public class ItemMaster
{
	public CommonDefine.ItemID id;
	public string name;
	public CommonDefine.ItemType item_type;
	/// <summary>使った時の効果量</summary>
	public uint value;
	public int max_amount;
}
