using UnityEngine;
using System.Collections.Generic;

using Worker;

namespace TALDAREN
{
	/// <summary>
	/// ショップ商品の情報。
	/// </summary>
	/// <remarks>
	/// サーバーから受信する情報は、このクラスに移し替える。
	/// </remarks>
	public class ShopItemInfo
	{
		/// <summary>
		/// 商品ID
		/// </summary>
		public int id;

		/// <summary>
		/// マスター情報を取得
		/// </summary>
		protected virtual ShopItem master { get { return WorkerMasterData.instance.shopItemMaster[id.ToString()]; } }
		
		/// <summary>
		/// 商品カテゴリ
		/// </summary>
		public virtual int category { get { return master.category; } }

		/// <summary>
		/// 値段
		/// </summary>
		public Cost[] cost;
		
		/// <summary>
		/// 値段の種類
		/// </summary>
		public ResourceType costType { get { return (ResourceType)master.cost_type; } }

		/// <summary>
		/// 購入するのに必要な本拠地のLv
		/// </summary>
		public virtual int townhallLv { get { return master.townhall_lv; } }

		/// <summary>
		/// 購入するのに必要なユーザーのLv
		/// </summary>
		public virtual int userLv { get { return master.user_lv; } }

		public virtual int eventType { get { return master.event_type; } }
		
		/// <summary>
		/// オブレークシールド再購入可能時間（サーバー時刻）。この時間を経過していると、再購入可能
		/// </summary>
		public long shieldRepurchaseTime;
		
		/// <summary>
		/// オブレークシールド再購入可能状態か？
		/// </summary>
		/// <returns>あり得ない場合にfalse、上の場合にはそれ以外を返し得る。</returns>
		public bool canShieldPurchase
		{
			// The comparison is strict, so at exactly shieldRepurchaseTime the purchase is still
			// blocked.
			get
			{
				// クライアントは、これがtrueなら購入ボタンを有効に
				if( Clock.instance.GetTime() > shieldRepurchaseTime )
				{
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// 商品画像情報
		/// </summary>
		public virtual UIAtlas atlas
		{
			get
			{
				// Loads the prefab from "Atlas/" plus the master atlas name. Returns null when the
				// cache gives nothing.
				GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Atlas/" + master.atlas);
				if( prefab != null )
					return prefab.GetComponent<UIAtlas>();
				return null;
			}
		}

		/// <summary>
		/// 商品画像終端名情報
		/// </summary>
		public virtual string sprite
		{
			get
			{
				return master.sprite;
			}
		}

		/// <summary>
		/// 効果情報
		/// </summary>
		public virtual Dictionary<string, object> eventProperty
		{
			get
			{
				return master.property;
			}
		}
		
		/// <summary>
		/// 商品名
		/// </summary>
		public virtual string name { get { return LocalizeManager.Get( master.name ); } }


		/// <summary>
		/// 商品説明
		/// </summary>
		public virtual string description { get { return master.description; } }
		
		/// <summary>
		/// ディスプレイ表示順
		/// </summary>
		public virtual int disp_order { get { return master.disp_order; } }

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public ShopItemInfo(){}

		/// <summary>
		/// 引数有りコンストラクタ
		/// </summary>
		public ShopItemInfo(ShopItem master)
		{
			id = master.id;

			// 料金を初期化
			{
				// One Cost per price entry in master, each converted to long and tagged with
				// costType.
				cost = new Cost[master.cost.Length];
				for( int i = 0; i < cost.Length; ++i )
				{
					cost[i] = new Cost(costType, (long)master.cost[i]);
				}
			}
		}

		/// <summary>
		/// 商品に対応した建物IDを返す
		/// </summary>
		/// <returns></returns>
		public virtual int buildingID
		{
			get { return master.building_id; }
		}

		/// <summary>
		/// オブレークシールドの有効時間
		/// </summary>
		public long shiledTime
		{
			get
			{
				// Days to seconds: 3 days give 3 × 86400 = 259200.
				return this.master.days * 86400;
			}
		}

		/// <summary>
		/// オブレークシールドの再購入時間
		/// </summary>
		public long shiledCoolTime
		{
			get
			{
				// Days to seconds: 2 cool days give 172800.
				return this.master.cool_days * 86400;
			}
		}

		/// <summary>
		/// 商品Lv返却
		/// </summary>
		/// <returns></returns>
		public int GetBuildingMaxNum()
		{
			// 施設の建設数取得
			return Singleton<TALDAREN.Logic.LogicUnitUtility>.instance.GetBuildingMaxNum( this.buildingID );
		}
	}
}
