/*
 * Describes one shop product: its display data, the levels that unlock it, what it grants, a list
 * of prices by purchase count, a sales cap and store product fields. Property is a nested
 * serializable record for the purchase effect, and it is held in the property field.
 */
using System;

/// <summary>ショップの商品のマスターデータ</summary>
[Serializable]
public class ShopItem
{
	/// <summary>購入時の効果の内容</summary>
	[Serializable]
	public class Property
	{
		public int floor_id;
		public int item_id;
		/// <summary>
		/// Unsigned here, unlike the int counts on the outer item.
		/// </summary>
		public uint amount;
	}

	public int id;
	public string name;
	public string description;
	public string atlas;
	public string sprite;
	public int disp_order;
	public int category;
	/// <summary>表示する印(ShopMarkType)</summary>
	public int mark;
	/// <summary>購入時の効果(ShopItemEventType)</summary>
	public int event_type;
	public int cost_type;
	/// <summary>買うたびの値段(回数順)</summary>
	public int[] cost;
	public int townhall_lv;
	public int user_lv;
	public int building_id;
	public int skin_id;
	public int floor_id;
	public int material_id;
	public int material_num;
	public int orb_num;
	public int pouch_num;
	public int resource_type;
	public int percent;
	public int gem;
	public int free_gem;
	public int days;
	public int cool_days;
	/// <summary>販売数の上限(0なら無制限)</summary>
	public int sold_num;
	public int product_type;
	public string product_id;
	public float price_USD;
	public Property property;
}
