/*
 * Holds a floor ID and a cell offset relative to that floor.
 */
using UnityEngine;

/// <summary>
/// フロア内での相対ルームグリッド
/// </summary>
public class RelativeRoomGrid
{
    public int floorID;
    public int roomGridX;
    public int roomGridZ;
}
