/*
 * Looks up a unit type's building master entry and returns its localized name.
 */
using UnityEngine;

public class BrisanixHelper
{
    public static string GetUnitTypeLocalize(int unitType)
    {
        return TALDAREN.LocalizeManager.Get(Worker.WorkerMasterData.instance.buildingMaster[unitType].name);
    }
}
