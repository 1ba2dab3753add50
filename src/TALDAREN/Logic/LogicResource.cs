/*
 * Central access point for player resources. Stock is read from the LogicDataBase player object,
 * and capacity is summed over storage buildings from UnitManager that are neither under
 * construction nor broken. Pay and Add send gems to the gem methods and other types to the balance
 * methods, and Add clamps to capacity. UI labels register by guid and are redrawn by RefreshInfos
 * after each change. ResourceInfo maps each type to a localisation key and sprite name, and the
 * first entry is the fallback for unknown types.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TALDAREN.Logic
{
	//---------------------------------
	//  プレイヤーのリソースを扱うクラス.
	//---------------------------------
	public class LogicResource : Singleton<LogicResource>
	{
		public enum PayState
		{
			Enable,
			CapacityShortage,
		}
	
		/// <summary>
		/// GetResourceInfo returns entry 0 for an unmatched type, so it must stay first.
		/// </summary>
		private ResourceInfo[] resourceInfoList = new ResourceInfo[]
			{
			new ResourceInfo(	(int)ResourceType.None		,	"Common_999_011"	,	string.Empty	),
			new ResourceInfo(	(int)ResourceType.Gem		,	"Resources_004"		,	"icon_GEM"		),
			new ResourceInfo(	(int)ResourceType.Gold		,	"Resources_001"		,	"icon_gold"		),
			new ResourceInfo(	(int)ResourceType.Mana		,	"Resources_002"		,	"icon_mana"		),
			new ResourceInfo(	(int)ResourceType.DarkMana	,	"Resources_003"		,	"icon_darkmana"	),
		};

		// ラベルを簡易でもちます
		private Dictionary< string, ResourceLabelDesc> resouceLabelList = new Dictionary< string, ResourceLabelDesc>();

		//---------------------------------
		//  リソースが一杯か
		//---------------------------------
		public bool IsFullStorage( int resourceType)
		{
			// With no active storage building the capacity is 0, so any stock counts as full.
			long stock = GetStock( resourceType);
			long cap = GetCapacity( (ResourceType)resourceType);

			if( stock >= cap)
			{
				return true;	
			}
			return false;
		}

		public void Register( ResourceLabelDesc desc)
		{
			// A second registration with the same guid is ignored and the first label is kept.
			if( !resouceLabelList.ContainsKey( desc.guid))
			{
				resouceLabelList.Add( desc.guid, desc);
			}
		}
		public void ClearInfos()
		{
			// Drops every label, so RefreshInfos redraws nothing until labels register again.
			resouceLabelList.Clear();
		}
	
		//---------------------------------
		//  初期化
		//---------------------------------
		public void Initialize()
		{
		}

		//---------------------------------
		//  リソースの名前を取得する.
		//  @args	(ResourceType)
		//			リソースタイプ.
		//---------------------------------
		public string GetLocalizeName( int type)
		{
			return GetResourceInfo( type).name;
		}

		/// <summary>
		/// リソースタイプに紐づいたリソース情報を取得する
		/// </summary>
		/// <param name="resourceType"></param>
		/// <returns></returns>
		public ResourceInfo GetResourceInfo( int resourceType)
		{
			// Linear search over the table; an unmatched type falls back to entry 0 instead of
			// returning null.
			ResourceInfo info = System.Array.Find( resourceInfoList, (item) => {return item.id == resourceType;});
			if( info != null)
			{
				return info;
			}
			return resourceInfoList[ 0];
		}

		/// <summary>
		/// リソースタイプに紐づいたスプライト名を取得する
		/// </summary>
		/// <param name="resourceType"></param>
		/// <returns></returns>
		public string GetResourceSpriteName( ResourceType resourceType)
		{
			return GetResourceSpriteName( (int)resourceType);
		}

		/// <summary>
		/// リソースタイプに紐づいたスプライト名を取得する
		/// </summary>
		/// <param name="resourceType"></param>
		/// <returns></returns>
		public string GetResourceSpriteName( int resourceType)
		{
			return GetResourceInfo( resourceType).spriteName;
		}

		//---------------------------------
		//  リソースの量を取得.
		//  @retrun(int)
		//			リソースの量.
		//---------------------------------
		public long GetStock( int type)
		{
			return GetStock( (ResourceType)type);
		}

		//---------------------------------
		//  リソースの量を取得.
		//  @args	(LogicPlayerData.ResourceType)
		//			リソースタイプ.
		//  @retrun(int)
		//			リソースの量.
		//---------------------------------
		public long GetStock( ResourceType type)
		{
			// Reads from the current player object on every call; nothing is cached here.
			LogicPlayerData playerData = LogicDataBase.instance.GetPlayerData();
			return playerData.GetResource( type);
		}

		//---------------------------------
		//  リソースの最大値を取得.
		//  @retrun(int)
		//			リソースの最大値.
		//---------------------------------
		public long GetCapacity( ResourceType type)
		{
			long resourceCap = 0;

			// Only units of this building type count, and each reports its own capacity for the
			// requested resource.
			List<LogicUnit> allStorages = UnitManager.instance.FindBuildingTyps(201);

			foreach (LogicUnit item in allStorages)
			{
				// 建設中か破壊状態だったらcontinue(カウントしない)
				if (item.status == LogicUnitStatus.UnderConstruction || item.status == LogicUnitStatus.Broken)
				{
					continue;
				}

				long cap = item.GetCapacity( type);
				resourceCap += cap;
			}

			return resourceCap;
		}

		//---------------------------------
		//  リソースを消費する.
		//  @args	(LogicPlayerData.ResourceType)
		//			消費するリソースタイプ.
		//  @args	(int)
		//			消費する量.
		//---------------------------------
		public void Pay( Cost cost)
		{
			Pay( cost.type, cost.value);
		}

		//---------------------------------
		//  リソースを消費する.
		//  @args	(LogicPlayerData.ResourceType)
		//			消費するリソースタイプ.
		//  @args	(int)
		//			消費する量.
		//---------------------------------
		public void Pay( ResourceType type, long value)
		{
			LogicPlayerData playerData = LogicDataBase.instance.GetPlayerData();
			
			// Gems use PayGem's paid-first spending; other types are subtracted directly, with no
			// floor or cap.
			if( type == ResourceType.Gem)
			{
				playerData.PayGem( value);
			}
			else
			{
				playerData.PayResource( type, value);
			}
			RefreshInfos();
		}

		//---------------------------------
		//  リソースを得る
		//---------------------------------
		public void Add( Cost cost)
		{
			Add( cost.type, cost.value);
		}
		public void Add( ResourceType type,long value)
		{
			LogicPlayerData playerData = LogicDataBase.instance.GetPlayerData();
			if( type == ResourceType.Gem)
			{
				// Gems always go to the free pool, and no storage capacity applies to them.
				playerData.AddGem( GemType.Free, value);
			}
			else
			{
				long stock = playerData.GetResource( type);
				long cap = GetCapacity( type);
				long newStock = stock + value;
				// The stock is clamped to the total storage capacity, but never below the current
				// stock, so any excess is lost. For example, stock 900, cap 1000 and +300 give 1000.
				if( cap < newStock)
				{
					newStock = System.Math.Max( cap, stock);
				}
				playerData.SetResource( type, newStock);
				RefreshInfos();
			}
		}

		//---------------------------------
		//  交換値取得
		//---------------------------------
		public long GetValueForExchange( ResourceType type, int percentage)
		{
			long value = 0;
			
			// At 100 percent the result is the exact free space, with no rounding. Any other
			// request above the free share returns 0. For example, cap 1000 and stock 750 give a
			// free share of 25, so 20 returns 200 and 30 returns 0.
			if( percentage == 100)
			{
				value = GetFreeCapacity( type);
			}
			else
			{
				if( percentage > GetPercentageOfFreeSpace( type))
				{
					return 0;
				}
				value = GetValueFromPercentage( type, percentage);
			}
			return value;
		}
		public int GetPercentageOfFreeSpace( ResourceType type)
		{
			long stock = GetStock( type);
			long cap = GetCapacity( type);
			
			// Free share as a whole percent, rounded down.
			int percentage = (int)System.Math.Floor( (1 - (float)stock/cap) * 100);
			return percentage;
		}

		public long GetValueFromPercentage( ResourceType type, int percentage)
		{
			long cap = GetCapacity( type);
			// A percentage of total capacity, not of free space, rounded down.
			int value = (int)System.Math.Floor( cap * ( percentage / 100.0f));
			return value;
		}

		private long GetFreeCapacity( ResourceType type)
		{
			long stock = GetStock( type);
			long cap = GetCapacity( type);
			return cap - stock;		
		}

		//---------------------------------
		//  リソースを保存出来るかどうか.
		//  @args	(LogicPlayerData.ResourceType)
		//			追加するリソースタイプ.
		//  @args	(int)
		//			追加する量.
		//---------------------------------
		public bool HasResourceCapacityToPay( Cost cost)
		{
			long cap = 0;
			// Compares the amount with total capacity, not free space, so it asks whether storage
			// could ever hold the amount; gems always pass.
			switch( cost.type)
			{
			case ResourceType.Gem:
				return true;

			default:
				cap = Singleton<LogicResource>.instance.GetCapacity( cost.type);
				break;
			}
			
			
			if( cap < cost.value)
			{
				return false;	
			}
			return true;
		}

		public bool HasResource( Cost cost)
		{
			return HasResource( cost.type, cost.value);
		}

		//---------------------------------
		//  リソースが足りているかチェックする.
		//  @arge	(ResourceType)
		//			チェックするリソースタイプ.
		//  @arge	(int)
		//			チェックする量.
		//---------------------------------
		public bool HasResource( ResourceType resourceType, long value)
		{
			long stock = 0;
			switch( resourceType)
			{
			// Gems count both the paid and free pools.
			case ResourceType.Gem:
				LogicPlayerData playerData = LogicDataBase.instance.GetPlayerData();
				stock = playerData.GetGem( GemType.Total);
				break;
				
			default:
				stock = Singleton<LogicResource>.instance.GetStock( resourceType);
				break;
			}
			
			
			if( stock < value)
			{
				return false;	
			}
			return true;
		}





		//---------------------------------
		// リソースを貯められる建物の名前取得
		//---------------------------------
		public string GetStorageUnitName( int resourceType)
		{
			string boxName = string.Empty;
			// Types without a storage building, Gem included, return an empty string.
			switch( (ResourceType)resourceType)
			{
				case ResourceType.Gold:
					{
						boxName = BrisanixHelper.GetUnitTypeLocalize( 201001);
					}
					break;
				case ResourceType.Mana:
					{
						boxName = BrisanixHelper.GetUnitTypeLocalize( 201002);
					}
					break;
				case ResourceType.DarkMana:
					{
						boxName = BrisanixHelper.GetUnitTypeLocalize( 201003);
					}
					break;
			}
			return boxName;			
		}



		//---------------------------------
		// 倉庫系レベルアップ
		//---------------------------------
		public void OnResourceUnitLevelUp()
		{
			// Capacity is computed on each read, so a level-up only needs the labels redrawn.
			RefreshInfos();
		}

		public void RefreshInfos()
		{
			// Each registered label redraws itself, so compInfoBase must be set before the label
			// is registered.
			foreach( var iter in resouceLabelList.Values)
			{
				iter.compInfoBase.RefreshView();
			}

		}
	}


	/// <summary>
	/// リソースIDに紐付く情報を扱うクラス
	/// </summary>
	public class ResourceInfo
	{
		/// <summary>
		/// リソースID
		/// </summary>
		public int id;

		private string m_name;	// ローカライズ前の文字列を格納しておく

		/// <summary>
		/// リソースの名前
		/// </summary>
		public string name
		{
			get
			{
				// Localises the stored key each time it is read. GetLocalizeName returns this
				// result as it is.
				return LocalizeManager.Get( m_name);
			}
			set
			{
				m_name = value;
			}
		}
		
		/// <summary>
		/// リソースのスプライト名
		/// </summary>
		public string spriteName;

		public ResourceInfo( int id, string name, string spriteName)
		{
			this.id = id;
			this.m_name = name;
			this.spriteName = spriteName;
		}
	}


	public class ResourceLabelDesc
	{
		/// <summary>
		/// Key that Register uses to reject duplicate labels.
		/// </summary>
		public string guid = string.Empty;
		public BrisanixCommon_ResourceInfoBase compInfoBase;
		public ResourceType type;
		public BrisanixResourceValueType valueType;
	}
}
