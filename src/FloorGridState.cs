/*
 * Per-cell floor grid record: the floor ID placed there and the summed unit cost.
 */
using UnityEngine;

public class FloorGridState {
    public int floorID;
    public int totalUnitCost;
    public int connectCheckFloorID;
}
