/*
 * Runs the shop's singleton state machine and answers item and category queries. MoveState routes
 * most requests through startState until isFinishedStartState is true. Items come from
 * ShopDataHelper and categories from LogicDataBase's shop category table. The unshown-item counts
 * drop items that are locked, items a caller's checker rejects, and items already in the
 * view-history set. RegisterViewHistory writes to that set under "id_lv" keys and IsAlreadyView
 * reads them back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace TALDAREN
{
	public class LogicShop:Singleton<LogicShop>
	{
		public int currentState
		{
			get
			{
				return fsm.currentState;
			}
		}
		
		public bool isStateChanged
		{
			get
			{
				return fsm.isStateChanged;
			}
		}
		
		public global::ShopItemInfo[] lineupList = null;

		public int startState = 0;
		public int nextStateAfterStart = 0;
		public bool isFinishedStartState = false;
		
		protected Fsm fsm = new Fsm();
		public void RegisterState( Fsm fsm )
		{
			this.fsm = fsm;
		}
		public void MoveState( int nextState )
		{
			// States 0 and 4 bypass the start gate and clear isFinishedStartState, so the next
			// request for any other state goes through startState again.
			if( nextState == 0 || nextState == 4 )
			{
				fsm.nextState = nextState;
				isFinishedStartState = false;
			}
			else
			{
				// Nothing in this class sets isFinishedStartState to true, so the flag must be set
				// from outside before other states can be reached directly.
				if( isFinishedStartState == true )
				{
					fsm.nextState = nextState;					
				}
				else
				{
					// For example, MoveState(2) before the start state has finished moves the
					// machine to startState and stores 2 in nextStateAfterStart.
					fsm.nextState = startState;
					nextStateAfterStart = nextState;
				}
			}
		}
		public void UpdateFsm()
		{
			fsm.Update();
		}


		/// <summary>
		/// ショップの未購入商品数を取得する
		/// </summary>
		/// <returns></returns>
		public int GetAllUnshownItemNum(GetUnshownItemNumExtendCheck extendChecker = null)
		{
			// An empty item list returns 0 straight away.
			global::ShopItemInfo[] items = ShopDataHelper.GetAllItem().ToArray();
			if (items == null ||
				items.Length == 0)
			{
				return 0;
			}

			global::ShopItemInfo[] resultItems = Array.FindAll(items, item =>
			{
				//カテゴリに存在しない or アイテムがアンロックされていない or すでに購入済みならばShowItemCell生成を行わない
				bool isCategory = false;
				// The category array is rebuilt from the table for every item, and an item whose
				// category ID is absent from it is not counted.
				global::ShopCategoryInfo[] categorys = GetAllCategoryInfo();
				foreach (var category in categorys)
				{
					if (category.id == item.category)
					{
						isCategory = true;
						break;
					}
				}
				if (!isCategory) // カテゴリに設定がない商品は未だ販売していない
				{
					return false;
				}
				
				if (false == isUnlock(item)) // ショップ商品がアンロックされていないものは未だ販売していない
				{
					return false;
				}

				// The checker returns true to exclude an item, so a null checker excludes nothing.
				if (extendChecker != null && true == extendChecker(item)) // 外部で購入可能か判定できる処理が登録されいて、購入不可判定
				{
					return false;
				}
				
				// The view-history key uses the item's building max count as its level half. For
				// example, item 12 with a count of 3 checks "12_3", so a change in that count
				// makes the item unshown again.
				if (true == IsAlreadyView(item.id, item.GetBuildingMaxNum())) // 購入済みか
				{
					return false;
				}

				return true;
			});

			return resultItems.Length;
		}

		/// <summary>
		/// 指定カテゴリの「ショップリストに表示している商品の中で未購入のもの」の数を取得する
		/// </summary>
		/// <param name="categoryID"></param>
		/// <returns></returns>
		public int GetCategoryUnshownItemNum(int categoryID, GetUnshownItemNumExtendCheck extendChecker = null)
		{
			global::ShopItemInfo[] items = ShopDataHelper.GetAllItem().ToArray();

			// Unlike GetAllUnshownItemNum, this count matches categoryID directly and does not
			// check that the category exists in the category table.
			global::ShopItemInfo[] resultItems = Array.FindAll(items, item =>
			{
				if (item.category != categoryID)
				{
					return false;
				}
				
				if (!isUnlock(item))
					return false;

				if (extendChecker != null && true == extendChecker(item)) // 外部で購入可能か判定できる処理が登録されいて、購入不可判定
				{
					return false;
				}

				if (IsAlreadyView(item.id, item.GetBuildingMaxNum()) == true) // ログイン連動からすでに表示しているアイテム
				{
					return false;
				}
				return true;
			});
			return resultItems.Length;
		}

		/// <summary>
		/// 商品情報の取得をします。
		/// </summary>
		/// <param name="itemID">商品ID</param>
		/// <returns>商品情報</returns>
		public global::ShopItemInfo GetItemInfo(int itemID)
		{
			global::ShopItemInfo[] itemList = ShopDataHelper.GetAllItem().ToArray();
			
			// Array.Find returns null when no item has the ID.
			return Array.Find(itemList, (item) =>
			{
				return (item.id == itemID);
			});
		}

		/// <summary>
		/// 商品一覧の取得をします。
		/// </summary>
		/// <param name="categoryID">商品カテゴリ</param>
		/// <returns>商品情報の一覧</returns>
		public List<global::ShopItemInfo> GetItemListByCategoryType(int categoryID)
		{
			global::ShopItemInfo[] itemList = ShopDataHelper.GetAllItem().ToArray();
			
			global::ShopItemInfo[] retList = Array.FindAll(itemList, (item) =>
			{
				return (item.category == categoryID);
			});
			
			return new List<global::ShopItemInfo>(retList);
		}

		/// <summary>
		/// カテゴリ情報の取得をします。
		/// </summary>
		/// <returns>カテゴリ情報一覧</returns>
		public global::ShopCategoryInfo[] GetAllCategoryInfo()
		{
			// Copies the table's values into a new array on each call, in the dictionary's
			// enumeration order.
			return new List<global::ShopCategoryInfo>(TALDAREN.Logic.LogicDataBase.instance.GetShopCategoryTabel().Values).ToArray();
		}
		
		/// <summary>
		/// 指定カテゴリのカテゴリ情報の取得をします。
		/// </summary>
		/// <param name="categoryID">カテゴリID</param>
		/// <returns>カテゴリ情報</returns>
		public global::ShopCategoryInfo GetCategoryInfo(int categoryID)
		{
			global::ShopCategoryInfo[] itemList = GetAllCategoryInfo();
			
			return Array.Find(itemList, (category) =>
			{
				return (category.id == categoryID);
			});
		}


		/// <summary>
		/// 表示したアイテムの履歴を保存します。
		/// </summary>
		public void RegisterViewHistory(int id, int lv)
		{
			var set = TALDAREN.Logic.LogicDataBase.instance.GetShopViewHistoryTabel();
			// The ID and level are joined with "_". For example, id 7 at level 2 is stored as
			// "7_2", the same form IsAlreadyView looks up.
			set.Add(id + "_" + lv);
			return;
		}
		
		/// <summary>
		/// 商品情報がすでに表示されいてるかを判定をします。
		/// </summary>
		/// <param name="id">商品ID</param>
		/// <param name="lv">商品Lv</param>
		/// <returns>判定結果（true:表示済/false:未表示）</returns>
		public bool IsAlreadyView(int id, int lv)
		{
			var set = TALDAREN.Logic.LogicDataBase.instance.GetShopViewHistoryTabel();
			if (set.Contains(id + "_" + lv))
				return true;
			return false;
		}
		
		/// <summary>
		/// 商品ラインナップの登録をします。
		/// </summary>
		/// <param name="items">登録するショップリスト</param>
		public void SetLineup(global::ShopItemInfo[] items)
		{
			lineupList = items;
		}
		
		/// <summary>
		/// 商品ラインナップをカテゴリより登録をします。
		/// </summary>
		/// <param name="categoryID">商品カテゴリ</param>
		public void SetLineupFromCategoryID(int categoryID)
		{
			lineupList = GetItemListByCategoryType(categoryID).ToArray();
		}

		
		/// <summary>
		/// ショップ商品がアンロック済みかどうか判定を行います
		/// </summary>
		/// <param name="item">ショップ商品</param>
		/// <returns>アンロック判定</returns>
		/// <remarks>マスターデータに基づいて条件を判定しているだけ。機能解放条件はマスターデータによる。</remarks>
		public bool isUnlock(global::ShopItemInfo item)
		{
			// An item is unlocked when the highest BrisanixStone level is at least townhallLv. For
			// example, a max level of 4 locks an item with townhallLv 5.
			if( Singleton<TALDAREN.Logic.LogicUnitUtility>.instance.GetMaxLevel( (int)BrisanixUnitTypes.BrisanixStone ) < item.townhallLv )
				return false;
			return true;
		}
		
		/// <summary>
		/// A true return means the item is excluded from the unshown counts.
		/// </summary>
		public delegate bool GetUnshownItemNumExtendCheck(global::ShopItemInfo item);
	}
}
