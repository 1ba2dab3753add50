/*
 * Wraps shop master records for the shop screens. Both classes store only the id and read every
 * other field from the WorkerMasterData category or item tables on each access. ShopItemInfo also
 * carries per-player state: the shield repurchase time, the purchase count, the exchange offer and
 * a cost array. It derives the display type, price, visibility and new-mark flags by combining its
 * record with live game singletons such as the floor editor, unit levels, the clock and the
 * in-game store's product list.
 */
using System;


    public class ShopCategoryInfo
    {
        /// <summary>
        /// Key into shopCategoryMaster; every other property looks the record up again through it.
        /// </summary>
        public int		id;

        public ShopCategoryInfo( ShopCategory master )
        {
            id = master.id;
        }

        private ShopCategory master
        {
            get{ return Worker.WorkerMasterData.instance.shopCategoryMaster[ id ]; }
        }

        public string name
        {
            get { return master.name; }
        }

        public string atlas
        {
            get { return master.atlas; }
        }

        public string sprite
        {
            get { return master.sprite; }
        }

        public int disp_order
        {
            get { return master.disp_order; }
        }

        public bool shop_display
        {
            get { return master.shop_display; }
        }
        
        public int newItemNum
        {
            get
            {
                // Returns 0 whatever the category holds.
                return 0;
            }
        }
    }


    public class ShopItemInfo
    {
        public Int32	    id;
        public Int64	    shieldRepurchaseTime;
        public GameServer.Protocol.TimeLimitedShopItemDesc pixieDesc = null;
        public TALDAREN.ExchangeInfo exchangeInfo = null;
        public int purchased_count = 0;
        /// <summary>
        /// Filled in the constructor, one entry per master cost value, each typed with costType.
        /// </summary>
        public TALDAREN.Cost[] cost = null;

        public ShopItemInfo( ShopItem master )
        {
            id = master.id;

            if( master.cost != null )
            {
                cost = new TALDAREN.Cost[ master.cost.Length ];

                for( int i = 0; i < cost.Length; ++i )
                {
                    // costType reads the master record through id, so id must be assigned before
                    // this loop runs.
                    cost[ i ] = new TALDAREN.Cost( costType, (long)master.cost[ i ] );
                }
            }
            else
            {
                cost = new TALDAREN.Cost[ 1 ];
                // A master record without a cost list gets a single cost of 1 Gem.
                cost[ 0 ] = new TALDAREN.Cost( TALDAREN.ResourceType.Gem, 1 );
            }
        }

        // 二元管理しているデータのコピーが欲しいとき用
        public ShopItemInfo Clone()
        {
            // 浅いコピー
            ShopItemInfo	clone = (ShopItemInfo)this.MemberwiseClone();

            clone.pixieDesc = null;

            return clone;
        }


        public ShopItemType type
        {
            get
            {
                // Several cases depend on live state: the builder bench building becomes
                // SpawnBuilder, product_type 1 gives Gem2, the floor editor mode picks replace or
                // buy, and an already-owned skin gives FloorSkinSelect. Unmapped event types give
                // Error.
                switch( (ShopItemEventType)master.event_type )
				{
				case ShopItemEventType.Building:			return	master.building_id == (int)BrisanixUnitTypes.PixiesBench ? ShopItemType.SpawnBuilder : ShopItemType.BuildingBuy;
				case ShopItemEventType.InAppPurchase:		return	master.product_type == 1 ? ShopItemType.Gem2 : ShopItemType.Gem;
				case ShopItemEventType.ExchangeResource:	return	ShopItemType.ExchangeResource;
				case ShopItemEventType.Shield:				return	ShopItemType.Shield;
				case ShopItemEventType.Floor:				return	TALDAREN.SingletonMonoBehaviour<EditFloorProcess>.instance.currentMode == EditFloorMode.Replace ? ShopItemType.ReplaceFloor : ShopItemType.BuyFloor;
				case ShopItemEventType.Orb:					return	ShopItemType.Orb;
				case ShopItemEventType.Material:			return	ShopItemType.Material;
				case ShopItemEventType.FloorSkin:			return	FloorDataHelper.GetFloorSkinInfo( master.skin_id ).isPurchased ? ShopItemType.FloorSkinSelect : ShopItemType.FloorSkinBuy;
				case ShopItemEventType.Pouchi:				return	ShopItemType.Pouch;
				case ShopItemEventType.Item:				return	ShopItemType.Item;
                }

                return	ShopItemType.Error;
            }
        }

        public bool isGem
        {
            get
            {
                return master.product_type == 1 ? true : false;
            }
        }

		public bool	isLineupVisible
		{
			get
			{
				// A sold_num of 0 means no limit; otherwise the item hides once purchases reach
				// it, for example sold_num 3 with purchased_count 3 gives false.
				if( master.sold_num == 0 )
					return	true;

				if( purchased_count >= master.sold_num )
					return	false;

				return	true;
			}
		}

		public bool	isNewMarkVisiable
		{
			get
			{
				// The new mark shows only for an item missing from the view history that is also
				// level-unlocked.
				if( isAlreadyDisplayed == false && isOSLvUnlock == true )
					return	true;

				return	false;
			}
		}

		// 城が必要レベル以上か
		public bool	isOSLvUnlock
		{
			get
			{
				// Compares the highest level among BrisanixStone units with townhallLv; a max
				// level of 4 against a townhall_lv of 5 keeps the item locked.
				if( TALDAREN.Singleton<TALDAREN.Logic.LogicUnitUtility>.instance.GetMaxLevel( (int)BrisanixUnitTypes.BrisanixStone ) < townhallLv )
					return	false;

				return	true;
			}
		}

		public bool	isAlreadyDisplayed
		{
			get
			{
				// The history lookup takes both the id and the building's current max count.
				return	ShopDataHelper.ContainsViewHistory( id, GetBuildingMaxNum() );
			}
		}

		public ShopItem	master
		{
			// Indexes shopItemMaster on every access, with no cached record.
			get	{ return Worker.WorkerMasterData.instance.shopItemMaster[ id ];	}
		}
		
		public virtual int category
		{
			get	{ return master.category; }
		}

		public TALDAREN.Cost	price
		{
			get
			{
				TALDAREN.Cost cost = new TALDAREN.Cost();
				// The builder bench takes its cost from BuildersManager. Floors in replace mode
				// use replaceFloorCost. Floors in buy mode cost zero at the floor cap and
				// otherwise use FloorUtility's price for the current floor count. All other items
				// use the first cost entry.
				switch((ShopItemEventType)eventType)
				{
					case ShopItemEventType.Building:
						if (buildingID == (int)BrisanixUnitTypes.PixiesBench) // スポーン建築ID
							cost = TALDAREN.SingletonMonoBehaviour<TALDAREN.BuildersManager>.instance.GetUpgradeCost();
						else
							cost = this.cost[0];
						break;
					case ShopItemEventType.Floor:
						if(TALDAREN.SingletonMonoBehaviour<EditFloorProcess>.instance.currentMode == EditFloorMode.Replace)
						{
							// フロア建て替え
							cost =  replaceFloorCost;
						}
						else
						{
							// フロア購入
							if(FloorChecker.isFloorCap)
							{
								// At the floor cap the price is zero, still typed with costType.
								cost.value = 0;
								cost.type = costType;
							}
							else
							{
								cost = FloorUtility.GetBuyPrice(FloorChecker.currentFloorNum, master.property.floor_id);
							}
						}
						break;
					default:
						cost = this.cost[0];
						break;
				}
				return cost;
			}
		}

		// フロア建て替え価格
		public TALDAREN.Cost	replaceFloorCost
		{
			get
			{
				// Stays null for any item that is not a floor.
				TALDAREN.Cost cost = null;
				if(eventType == (int)ShopItemEventType.Floor)
				{
					cost = FloorUtility.GetReplacePrice(FloorChecker.currentFloorNum, master.property.floor_id);
				}
				return cost;
			}
		}

        // 課金制御
        public float priceUSD
        {
            get
            {
                return master.price_USD;
            }
        }

        public TALDAREN.ResourceType	costType
        {
            get
            {
                return (TALDAREN.ResourceType)master.cost_type;
            }
        }

        public virtual Int32   townhallLv
        {
            get
            {
                return master.townhall_lv;
            }
        }

        public virtual Int32   userLv
        {
            get
            {
                return master.user_lv;
            }
        }

        public virtual Int32   eventType
        {
            get
            {
                return master.event_type;
            }
        }

        public virtual string  sprite
        {
            get
            {
                return master.sprite;
            }
        }

        public virtual string  name
        {
            get
            {
                return TALDAREN.LocalizeManager.Get( master.name );
            }
        }

        public virtual string  description
        {
            get
            {
                return master.description;
            }
        }

        public virtual Int32    disp_order
        {
            get
            {
                return master.disp_order;
            }
        }

        public virtual Int32 buildingID
        {
            get
            {
                return master.building_id;
            }
        }

        public bool canShieldPurchase
        { 
            get
            {
                // The comparison is strict, so at exactly shieldRepurchaseTime the shield cannot
                // yet be bought.
                if (TALDAREN.Clock.instance.GetTime() > shieldRepurchaseTime)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }
        public Int32 GetBuildingMaxNum()
        {
            return TALDAREN.Singleton<TALDAREN.Logic.LogicUnitUtility>.instance.GetBuildingMaxNum(buildingID);
        }

        public string formattedPrice
        {
            get
            {
            
                if (TALDAREN.SingletonMonoBehaviour<InGameStoreProcess>.instance.productDataResponse != null)
                {
                    // Looks for the store product whose productIdentifier equals this item's
                    // productID; the price is an empty string when the store has no response or no
                    // match.
                    var MasterProductData = Array.Find(TALDAREN.SingletonMonoBehaviour<InGameStoreProcess>.instance.productDataResponse.products, (InGameStore.Protocol.RequestProductData.Response.Product product) =>
                    {
                        // 対象の製品IDを検索
                        return (productID == product.productIdentifier);
                    }
                    );
                    return MasterProductData == null ? string.Empty : MasterProductData.formattedPrice;
                }
                 
                return string.Empty;
            }
        }
        public bool isInGameStoreItem
        {
            get
            {
                // Only in-app purchase items count as in-game store items.
                if (master.event_type == (int)ShopItemEventType.InAppPurchase)
                    return true;
                return false;
            }
        }

		public void	GetExchangeInfo( out TALDAREN.ResourceType type, out int percentage )
		{
			type = (TALDAREN.ResourceType)master.resource_type;
			percentage = master.percent;
		}
		
		public void	SetExchangeInfo()
		{
			exchangeInfo = new TALDAREN.ExchangeInfo();
			// First gets the resource amount that master.percent stands for, then the gem price of
			// that amount, and stores both in a new ExchangeInfo.
			long value = TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.GetValueForExchange( (TALDAREN.ResourceType)master.resource_type, master.percent );
			
			exchangeInfo.payGem = TALDAREN.LogicCost.GetGemForExchange( (TALDAREN.ResourceType)master.resource_type, value );
			exchangeInfo.getResource.type = (TALDAREN.ResourceType)master.resource_type;
			exchangeInfo.getResource.value = value;
		}

        public string productID
        {
            get
            {
                string product = string.Empty;
                product = master.product_id;
                return product;
            }
        }

        public Int32 gem
        {
            get
            {
                return master.gem;
            }
        }

        public Int32 freeGem
        {
            get
            {
                return master.free_gem;
            }
        }

        public Int64 shiledTime
        {
            get
            {
                // Converts days to seconds: 3 days gives 259200.
                return master.days * 86400;
            }
        }
        public Int64 shiledCoolTime
        {
            get
            {
                
                // Converts cool_days to seconds in the same way.
                return master.cool_days * 86400;
            }
        }
        public Int32 floorID
        {
            get
            {
                return master.floor_id;
            }
        }
        public Int32 orb
        {
            get
            {
                return master.orb_num;
            }
        }

        public Int32 materialID
        {
            get
            {
                return master.material_id;
            }
        }
        public Int32 materialNum
        {
            get
            {
                return master.material_num;
            }
        }
    }
