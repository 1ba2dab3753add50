/*
 * Holds the client's in-memory game state as one lazily created shared instance. This covers the
 * player, placed units with a per-type count, spells, monsters, shop items, categories and view
 * history, time-limited shop items, tombs, equipment and floor data. Units go in and out through
 * methods that keep the per-type count in step with the unit table. Most other tables are handed
 * out by reference for callers to fill and read. The shop view history is saved to and restored
 * from an encrypted local file.
 */
using System.Collections;
using System.Collections.Generic;
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	public class LogicDataBase 
	{
		/// <summary>
		/// Created on first access to instance; the private constructor below keeps it the only
		/// one.
		/// </summary>
		private static LogicDataBase m_instance;

	    public static LogicDataBase instance
	    {
	        get
	        {
	            if (m_instance == null)
	            {
	                m_instance = new LogicDataBase();
	            }
	            return m_instance;
	        }
	    }
		
		private LogicPlayerData playerData;
		
		private Hashtable unitObjectHash = new Hashtable();
		
		/// <summary>
		/// Keyed by spell_id converted to a string, so every lookup must convert the int id the
		/// same way.
		/// </summary>
		private Hashtable spellInfoHash = new Hashtable();
		
		private Dictionary<string, BrisanixLogicMonsterInfo> monsterInfoTable = new Dictionary<string, BrisanixLogicMonsterInfo>();
		
		private Dictionary<string, global::ShopItemInfo> shopItemTable = new Dictionary<string, global::ShopItemInfo>();
		private Dictionary<string, global::ShopCategoryInfo> shopCategoryTable = new Dictionary<string, global::ShopCategoryInfo>();
		private HashSet<string> shopViewHistoryTable = new HashSet<string>();
		
		private Dictionary<string, TimeLimitedShopItemDesc> pixieShopItemTable = new Dictionary<string, TimeLimitedShopItemDesc>();
		
		private List<TombInfo> tombInfoTabel = new List<TombInfo>();
		
		private Dictionary<string, EquipmentInfo> equipmentInfoTable = new Dictionary<string, EquipmentInfo>();
		
		private Dictionary<string, FloorDesc> floorDescTable = new Dictionary<string, FloorDesc>();
		
		private Dictionary<string, FloorSkinInfo> floorSkinInfoTable = new Dictionary<string, FloorSkinInfo>();
		
		/// <summary>
		/// Count of units per unitType, keyed by the type's decimal string; AddLogicUnit and
		/// RemoveUnitObject keep it in step with unitObjectHash.
		/// </summary>
		private Dictionary<string, int> unitsNum = new Dictionary<string, int>();
		
		private LogicDataBase()
		{}
		
		#region CLEAR LOGIC DATA
		public void Clear()
		{			
			//Player.
			playerData.Clear(playerData);
			
			//BuildingList
			ClearUnitObjectHash ();
			
			//Spell List.
			spellInfoHash.Clear();
			
			unitsNum.Clear();
			
			//Monster Info.
			monsterInfoTable.Clear();
			
			//Shop.
			shopCategoryTable.Clear();
			shopItemTable.Clear();
			
			//PixieShopItem.
			pixieShopItemTable.Clear();
			
			//Equipment forge.
			tombInfoTabel.Clear();
			
			floorDescTable.Clear();
			floorSkinInfoTable.Clear();
		}
		#endregion
		
		/// <summary>
		/// This and the other Get...Tabel methods return the live collection, so callers fill and
		/// modify the stored data directly rather than a copy.
		/// </summary>
		public Dictionary<string, FloorDesc> GetFloorDescTabel()
		{
			return floorDescTable;
		}

		
		public Dictionary<string, FloorSkinInfo> GetFloorSkinTabel()
		{
			return floorSkinInfoTable;
		}
		#region SHOP
		public Dictionary<string, global::ShopItemInfo> GetShopItemTabel()
		{
			return shopItemTable;
		}
		
		public Dictionary<string, global::ShopCategoryInfo> GetShopCategoryTabel()
		{
			return shopCategoryTable;
		}
		
		/// <summary>
		/// Copies the item values into a new array and casts each to T; if any item is not a T, the
		/// cast throws InvalidCastException.
		/// </summary>
		public T[] GetShopItemList<T>() where T : ShopItemInfo
		{
			return new List<ShopItemInfo>(shopItemTable.Values).ConvertAll(item => (T)item).ToArray();
		}

		public ShopCategoryInfo[] GetShopCategoryList()
		{
			return new List<ShopCategoryInfo>(shopCategoryTable.Values).ToArray();
		}

		public HashSet<string> GetShopViewHistoryTabel()
		{
			return shopViewHistoryTable;
		}
		
		public Dictionary<string, TimeLimitedShopItemDesc> GetPixieShopItemTabel()
		{
			return pixieShopItemTable;
		}

		public Dictionary<string, EquipmentInfo> GetEquipmentInfoTabel()
		{
			return equipmentInfoTable;
		}
				
		public string shopItemViewHistoryListFileName
		{
			get { return "NNe0NYXsUCWcM6kW"; }
		}
		
		public void FileSaveShopItemViewHistoryList()
		{
			HashSet<string> viewHistory = LogicDataBase.instance.GetShopViewHistoryTabel();
			LocalFileSave.JsonEcryptWrite(shopItemViewHistoryListFileName, viewHistory, null, null);
		}
		
		public void FileLoadShopItemViewHistoryList()
		{
			// The history is read back as a string array. When the read returns null, nothing is
			// registered; otherwise each id goes through ShopDataHelper.RegisterViewHistory rather
			// than straight into the set.
			var shopItemViewHistoryList =LocalFileSave.JsonDecryptRead<string[]>(shopItemViewHistoryListFileName, null, null);
			
			if(shopItemViewHistoryList != null)
			{
				for(int i=0; i<shopItemViewHistoryList.Length; i++)
				{
					ShopDataHelper.RegisterViewHistory(shopItemViewHistoryList[i]);
				}
			}
		}
		#endregion
		#region UNIT
		
		/// <summary>
		/// Returns 0 for a type with no entry; for example, after two type-5 units are added, the
		/// key "5" holds 2.
		/// </summary>
		public int GetUnitTypeNum (int unitType)
		{
			int num = 0;
			if (unitsNum.TryGetValue (unitType.ToString (), out num)) {
				return num;
			}
			return 0;
		}
		
		public bool AddLogicUnit (LogicUnit unit)
		{
			// A unit whose id is already present is refused and not counted, so the per-type count
			// rises only for units actually stored.
			if (unitObjectHash.ContainsKey (unit.unitID)) {
						return false;
				}
	
				unitObjectHash.Add (unit.unitID, unit);
		
				//count
		unitsNum[unit.unitType.ToString()] = GetUnitTypeNum(unit.unitType) + 1;
		
		return true;
		}
		
		public void ClearUnitObjectHash()
		{
		    // Both tables are cleared together so counts never outlive the units they describe.
		    unitObjectHash.Clear();
			unitsNum.Clear();
		}
				
		public LogicUnit GetUnitObject(int unitID)
		{
			// A missing id logs a warning and returns null, so callers must null-check.
			if(unitObjectHash.ContainsKey(unitID))
				return unitObjectHash[unitID] as LogicUnit;
			LogicLog.LogWarning("Can't find unit");
			return null;
		}
		
		/// <summary>
		/// 施設の種類ごとの情報 (建設・解体時間など)
		/// </summary>
		public LogicUnitInfo GetUnitInfo(int unitType)
		{
			// Builds a new LogicUnitInfo from the master building entry on every call.
			return new LogicUnitInfo(Worker.WorkerMasterData.instance.buildingMaster[unitType]);
		}

		public bool RemoveUnitObject(int unitID)
		{
			if(unitObjectHash.ContainsKey(unitID))
			{
				LogicUnit unit = unitObjectHash[unitID] as LogicUnit;
				//count
				if(unitsNum.ContainsKey(unit.unitType.ToString()))
				{
					unitsNum[unit.unitType.ToString()] = GetUnitTypeNum(unit.unitType) -1;
				}
				
				unitObjectHash.Remove(unitID);
				return true;
			}
			return false;
		}
		
		public List<LogicUnit> GetAllUnit()
		{
			List<LogicUnit> ret = new List<LogicUnit>();
			// Values come back in the Hashtable's own order, which is not guaranteed to follow
			// insertion order.
			foreach(object unit in unitObjectHash.Values)
				ret.Add(unit as LogicUnit);
			return ret;
		}

		public List<LogicUnit> FindAllLogicUnitsByUnitType(int unitType)
		{
			List<LogicUnit> ret = new List<LogicUnit>();
			foreach(LogicUnit unit in unitObjectHash.Values)
			{
				if(unit.unitType == unitType)
				{
					ret.Add(unit);
				}
			}
			return ret;
		}

		public List<LogicUnit> FindAllLogicUnitsByBuildingType(int buildingType)
		{
			List<LogicUnit> ret = new List<LogicUnit>();
			foreach(LogicUnit unit in unitObjectHash.Values)
			{
				if(unit.buildingType == buildingType)
					ret.Add(unit);
			}
			return ret;
		}
		
		#endregion
		
		public LogicPlayerData GetPlayerData()
		{
			return playerData;
		}
		
		public void SetPlayerData(LogicPlayerData data)
		{
			playerData = data;
		}
		
		public Dictionary<string, BrisanixLogicMonsterInfo> GetMonsterInfoTabel()
		{
			return monsterInfoTable;
		}
			
		#region SPELLS
		public List<BrisanixLogicSpellInfo> getAllSpellInfo()
		{
			List<BrisanixLogicSpellInfo> ret = new List<BrisanixLogicSpellInfo>();
			foreach (object spellInfo in spellInfoHash.Values) {
				ret.Add(spellInfo as BrisanixLogicSpellInfo);
			}
			
			return ret;
		}
		
		public void AddSpellInfo(BrisanixLogicSpellInfo spellInfo)
		{
			// Assigning through the indexer replaces an existing entry with the same spell_id
			// instead of throwing.
			spellInfoHash[spellInfo.spell_id.ToString()] = spellInfo;
		}
		
		public BrisanixLogicSpellInfo GetSpellInfo(int type)
		{
			string str = type.ToString();
			if(spellInfoHash.ContainsKey(str))
			{
				return spellInfoHash[str] as BrisanixLogicSpellInfo;
			}
			return null;
		}
		#endregion

		#region TOMB

		public List<TombInfo> GetTombInfoTabel()
		{
			return tombInfoTabel;
		}
		#endregion
	}	
}
