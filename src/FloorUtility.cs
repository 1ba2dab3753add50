/*
 * Prices floor purchases and pattern changes from floor master data: the currency type comes from
 * the target pattern's item entry and the amount from the floor_costs row matched by floor count.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

public class FloorUtility {
    private static FloorMaster master { get { return WorkerMasterData.instance.floorMaster; } }

    /// <summary>
    /// Uses change_cost from the row whose num equals the current count; returns null when the item
    /// or the row is missing.
    /// </summary>
    public static TALDAREN.Cost GetReplacePrice(int currentFloorNum, int changeFloorType) {
        int type = -1;
        int cost = -1;

        string key = changeFloorType.ToString();
        if (master.items.ContainsKey(key)) {
            type = master.items[key].creation_cost_type;

            FloorPrice price = master.floor_costs.Find(f => currentFloorNum == f.num);
            if (price != null) {
                cost = price.change_cost;
            }
        }

        if (type == -1 || cost == -1) {
            return null;
        }
        return new TALDAREN.Cost(type, cost);
    }

    /// <summary>
    /// Uses cost from the row for one more floor than now, so owning 4 floors reads the row with
    /// num 5.
    /// </summary>
    public static TALDAREN.Cost GetBuyPrice(int currentFloorNum, int changeFloorType) {
        int type = -1;
        int cost = -1;

        string key = changeFloorType.ToString();
        if (master.items.ContainsKey(key)) {
            type = master.items[key].creation_cost_type;

            FloorPrice price = master.floor_costs.Find(f => currentFloorNum + 1 == f.num);
            if (price != null) {
                cost = price.cost;
            }
        }

        if (type == -1 || cost == -1) {
            return null;
        }
        return new TALDAREN.Cost(type, cost);
    }
}
