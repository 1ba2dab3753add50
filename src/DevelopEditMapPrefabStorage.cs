/*
 * Singleton holding the unit box and monster cell panel prefabs.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

public class DevelopEditMapPrefabStorage : SingletonMonoBehaviour<DevelopEditMapPrefabStorage> {
    public GameObject developUnitBoxPrefab;
    public GameObject MonsterCellPanelPrefab;
}
