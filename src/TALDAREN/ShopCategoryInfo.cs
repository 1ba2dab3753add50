using UnityEngine;
using System.Collections.Generic;

namespace TALDAREN
{
	/// <summary>
	/// ショップカテゴリ情報。
	/// </summary>
	/// <remarks>
	/// サーバーから受信する情報は、このクラスに移し替える。
	/// </remarks>
	public class ShopCategoryInfo
	{
		/// <summary>
		/// 商品カテゴリID
		/// </summary>
		public int id;

		/// <summary>
		/// カテゴリ名
		/// </summary>
		public string name;

		/// <summary>
		/// アイコンファイルパス
		/// </summary>
		public string icon;

		/// <summary>
		/// アトラスID
		/// </summary>
		public string atlas;

		/// <summary>
		/// スプライトID
		/// </summary>
		public string sprite;

		public ShopCategoryInfo() {}
		/// <summary>
		/// Fills fields from a server dictionary. The "assets" key must be present, because the
		/// indexer throws KeyNotFoundException otherwise. icon is not set here.
		/// </summary>
		public ShopCategoryInfo(object obj)
		{
			Dictionary<string, object> d = (Dictionary<string, object>)obj;
			id = TALDAREN.Utility.TryGetValueInt(d, "id");
			name = TALDAREN.Utility.TryGetValueString(d, "name");
			
			// 画像はassetsフィールド
			Dictionary<string, object> assets = (Dictionary<string, object>)d["assets"];
			atlas = TALDAREN.Utility.TryGetValueString(assets, "atlas");
			sprite = TALDAREN.Utility.TryGetValueString(assets, "sprite");
		}
	}
}
