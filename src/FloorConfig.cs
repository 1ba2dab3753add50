/*
 * Fixed sizes for the floor layout: a 5×5 grid of rooms, each 19×19 room cells, with gate and
 * object sizes. The float getters return the room, object and gate sizes multiplied by
 * RoomGridScale 2: 19·2 = 38, 16·2 = 32 and 3·2 = 6.
 */
using TALDAREN;
using UnityEngine;

public class FloorConfig
{
    public static Vector3 gridOrigine
    {
        get
        {
            // Delegates to the shared TALDAREN grid origin.
            return TALDARENConfig.gridOrigine;
        }
    }

    //フロアのグリッド
    public const int FloorGridSizeX = 5;
    public const int FloorGridSizeZ = 5;

    //各ルーム一つ辺りのグリッド
    public const int RoomGridSizeX = 19;
    public const int RoomGridSizeZ = 19;
    public const int RoomGridScale = 2;

    public const int FloorGateGridSize = 3;

    public const int FloorObjectSizeX = 16;
    public const int FloorObjectSizeZ = 16;
	static public float GetFloorWidth()
	{
		return (38);
	}
	static public float GetFloorHeight()
	{
		return (38);
	}

	static public float GetFloorObjectWidth()
	{
        return (32);
	}
	static public float GetFloorObjectHeight()
	{
		return (32);
	}

	static public float GetFloorGateSizeX()
	{
		return (6);
	}

	static public float GetFloorGateSizeZ()
	{
		return (6);
	}
}
