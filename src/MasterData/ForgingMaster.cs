/*
 * Holds the forge's material rows in one array.
 */
using System;

/// <summary>鍛冶のマスターデータ</summary>
[Serializable]
public class ForgingMaster
{
	public ForgingMaterials[] materials;
}
