/*
 * Keeps the unique IDs of equipment marked as new in
 * GameInfoBrisanix.instance.newEquipmentUniqueIDs and stores them in PlayerPrefs as a
 * comma-separated string. Init clears the list and reloads it from prefs, dropping entries that
 * don't parse or that the given player's equipment doesn't know. AddEquipment adds an ID without
 * duplicating it and then saves. RemoveEquipment only changes the list in memory, so a removal is
 * kept only after the next Save.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StoredNewEquipments
{
	private static readonly string PLAYER_PREFS_NEW_EQUIPMENTS_KEY = "NewEquipments.UniqueIDs";
	private static readonly string VALUE_SEPARATOR = ",";
	
	public static void Init(TALDAREN.Logic.LogicPlayerData.TmpBrisanixEquipments playerEquipments)
	{
		GameInfoBrisanix.instance.newEquipmentUniqueIDs.Clear();
		
		string prefsValue = PlayerPrefs.GetString(PLAYER_PREFS_NEW_EQUIPMENTS_KEY, string.Empty);
		// RemoveEmptyEntries drops the empty piece after the trailing separator. For example,
		// "12,34," gives "12" and "34".
		string[] storedNewEquipmentUniqueIdStrings = prefsValue.Split(new string[] { VALUE_SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (string uniqueIdStr in storedNewEquipmentUniqueIdStrings)
		{
			ulong parsedUniqueIdValue = 0;
			if (!ulong.TryParse(uniqueIdStr, out parsedUniqueIdValue))	//数値化に失敗した場合
			{
				continue;
			}
			if (0 == playerEquipments.GetMasterID(parsedUniqueIdValue)) //他プレイヤーのデータを参照している場合
			{
				continue;
			}
			GameInfoBrisanix.instance.newEquipmentUniqueIDs.Add(parsedUniqueIdValue);
		}
	}
	
	public static void AddEquipment(ulong uniqueID)
	{
		bool alreadyRegistered = (GameInfoBrisanix.instance.newEquipmentUniqueIDs.Exists((ulong newUniqueId) => newUniqueId == uniqueID));
		if (!alreadyRegistered)
		{
			GameInfoBrisanix.instance.newEquipmentUniqueIDs.Add(uniqueID);
		}
		Save();
	}
	
	public static bool RemoveEquipment(ulong uniqueID)
	{
		// Returns whether the ID was in the list.
		return GameInfoBrisanix.instance.newEquipmentUniqueIDs.Remove(uniqueID);
	}
	
	public static bool IsExistEquipment(ulong uniqueID)
	{
		return GameInfoBrisanix.instance.newEquipmentUniqueIDs.Exists((ulong newUniqueId) => newUniqueId == uniqueID);
	}
	
	public static List<ulong> GetCategoryEquipments(BrisanixEquipmentCategoryType category, TALDAREN.Logic.LogicPlayerData.TmpBrisanixEquipments playerEquipments)
	{
		List<ulong> result = new List<ulong>();
		
		foreach (ulong newUniqueId in GameInfoBrisanix.instance.newEquipmentUniqueIDs)
		{
			TALDAREN.Logic.LogicPlayerData.TmpBrisanixEquipments.Equipment equipment = playerEquipments.GetEquipment(newUniqueId);
			if (equipment != null)
			{
				// The equipment's master record supplies its type, which is compared with the
				// category's int value.
				EquipmentDescMaster master = Worker.WorkerMasterData.instance.equipmentMaster[equipment.master_id];
				if (master.equipment_type == (int)category)
				{
					result.Add(newUniqueId);
				}
			}
		}
		
		return result;
	}
	
	public static void Save()
	{
		// Calls no PlayerPrefs.Save, unlike the camera parameters.
		PlayerPrefs.SetString(PLAYER_PREFS_NEW_EQUIPMENTS_KEY, GetPlayerPrefsValue());
	}
	
	private static string GetPlayerPrefsValue()
	{
		string value = string.Empty;
		foreach (ulong uniqueID in GameInfoBrisanix.instance.newEquipmentUniqueIDs)
		{
			// Every ID gets a trailing separator, and an empty list writes an empty string.
			value += (uniqueID.ToString() + VALUE_SEPARATOR);
		}
		return value;
	}
}
