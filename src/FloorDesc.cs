/*
 * Holds one floor's ID, pattern, skin and floor-grid cell, and works out everything else on
 * demand. Master data is looked up by patternID, skin data by skin with a fallback to entry "0",
 * and unit cost is read from FloorManager's grid state at the floor's own cell. Nothing is cached,
 * so each property reflects the current tables and grid state.
 */
using System;

public class FloorDesc
{
	public int id;			// フロアID
	public int patternID;	// 種類
	public int gridX;		// X絶対座標
	public int gridZ;		// Z絶対座標（床全体のGrid）
    public int skin;

	public int totalUnitCost
	{
		get
		{
            return TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.floorGridState[gridX, gridZ].totalUnitCost;
		}
	}

    // マスター情報
	public FloorItem master
	{
		get
		{
			// Keyed by patternID as a string, with no fallback entry the way skinMaster has one.
			return Worker.WorkerMasterData.instance.floorMaster.items[patternID.ToString()];
		}
	}

    public FloorSkinMaster skinMaster
    {
        get
        {
            if (Worker.WorkerMasterData.instance.floorMaster.skinTable.ContainsKey(skin.ToString()))
            {
                return Worker.WorkerMasterData.instance.floorMaster.skinTable[skin.ToString()];
            }
            return Worker.WorkerMasterData.instance.floorMaster.skinTable["0"];
        }
    }

    public uint maxUnitsCost
    {
        get
        {
            return master.max_units_cost;
        }
    }

    public string prefabName
    {
        get
        {
            // The "[floor_type]" placeholder becomes patternID padded to two digits, so 3 gives
            // "03" and 12 gives "12".
            return skinMaster.prefab_name.Replace("[floor_type]", String.Format("{0:D2}", patternID));
        }
    }

    public string defaultPrefabName
    {
        get
        {
            // Same substitution, but always taken from skin "0" whatever this floor's skin is.
            return Worker.WorkerMasterData.instance.floorMaster.skinTable["0"].prefab_name.Replace("[floor_type]", String.Format("{0:D2}", patternID));
        }
    }


    public string floorMaterial
    {
        get
        {
            // patternID 1 and 3 use the skin's boss material, the same split FloorGate.Create uses
            // to pick gate material type 2.
            if (patternID == 1 || patternID == 3)
            {
                return skinMaster.floor_material_boss;
            }
            return skinMaster.floor_material;
        }
    }

    // 指定の方向に通行可能か
    public bool IsPassable(int direction)
	{
		// direction is used directly as an index into the pattern's passableFlags.
		return this.master.passableFlags[direction];
	}

    // 他の床から通行可能か
    public bool IsPassableFrom(CommonDefine.FloorDirection otherFloorDirection)
    {
        // Mirrors the neighbour's direction onto this floor's facing side: a neighbour at Top is
        // checked against Bottom, Left against Right, and so on; any value outside the four cases
        // keeps the Top default.
        CommonDefine.FloorDirection passableDirection = CommonDefine.FloorDirection.Top;
        switch (otherFloorDirection)
        {
            case CommonDefine.FloorDirection.Top: passableDirection = CommonDefine.FloorDirection.Bottom; break;
            case CommonDefine.FloorDirection.Left: passableDirection = CommonDefine.FloorDirection.Right; break;
            case CommonDefine.FloorDirection.Bottom: passableDirection = CommonDefine.FloorDirection.Top; break;
            case CommonDefine.FloorDirection.Right: passableDirection = CommonDefine.FloorDirection.Left; break;
        }

        return this.master.passableFlags[(int)passableDirection];
    }
}
