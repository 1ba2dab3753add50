/*
 * On Awake, installs a BrisanixLogicPlayerData only when no player data exists yet, then
 * initializes the Currency singleton.
 */
using UnityEngine;

public class TaldarenOverride : MonoBehaviour
{
    private void Awake()
    {
        TALDAREN.Logic.LogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        if (playerData == null)
        {
            TALDAREN.Logic.LogicDataBase.instance.SetPlayerData(new BrisanixLogicPlayerData());
        }
        TALDAREN.Singleton<Currency>.instance.Initialize();
    }
}
