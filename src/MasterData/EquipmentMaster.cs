/*
 * Container for every equipment master array: weapons, armour, accessories and gestures. It also
 * holds three level tables for needed experience, material experience and needed gold.
 */
using System;

/// <summary>装備のマスターデータ一式</summary>
[Serializable]
public class EquipmentMaster
{
	public WeaponMaster[] weapons;
	public ArmorMaster[] armors;
	public AccessoryMaster[] accessories;
	public GesturesMaster[] gestures;
	public EquipmentLvTableMaster[] need_exp_table;
	public EquipmentLvTableMaster[] part_exp_table;
	public EquipmentLvTableMaster[] need_gold_table;
}
