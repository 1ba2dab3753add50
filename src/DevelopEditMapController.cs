/*
 * Singleton that drives the raid map editor scene and holds the map being edited: logic grid,
 * floor descriptors, floor objects by ID and placed units. Awake passes the request and response
 * keys to the network layer and registers the floor and unit object groups. Start then runs
 * Initialize, which loads master data, reads the save file, builds the default map and opens the
 * edit panel. Floor move, replace and destroy events are forwarded to every unit whose fixed
 * position lies on that floor.
 */
using TALDAREN;
using TALDAREN.Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DevelopEditMapController : SingletonMonoBehaviour<DevelopEditMapController> {

    public enum EditTarget {
        Floor,
        Unit
    }

    public bool isInitialized = false;

    public EditTarget currentMode;

    public int currentSkinID = 0;

    public List<GameObject> editFloorObjects;
    public List<GameObject> editUnitObjects;

    [NonSerialized]
    public int raidPortalOrderCounter = 1;

    /// <summary>
    /// Switches between edit modes by activating the objects registered for one target and
    /// deactivating all others.
    /// </summary>
    public class GameObjectGroup {
        public Dictionary<EditTarget, List<GameObject>> goTable = new Dictionary<EditTarget, List<GameObject>>();
        public void Register(EditTarget t, List<GameObject> goList) {
            goTable[t] = goList;
        }
        public void SetGroup(EditTarget t) {
            foreach (var pair in goTable) {
                var isCurrent = pair.Key == t;
                foreach (var go in pair.Value) {
                    // Null entries, such as destroyed objects, are skipped rather than throwing.
                    if (go != null)
                        go.SetActive(isCurrent);
                }
            }
        }
    }

    public GameObjectGroup targetGroup = new GameObjectGroup();

    public DevelopLogicGrid logicGrid = new DevelopLogicGrid();
    public List<FloorDesc> editFlooMap = new List<FloorDesc>();
    public Dictionary<int, DevelopFloor> goFloorTable = new Dictionary<int, DevelopFloor>();
    public List<DevelopUnit> units = new List<DevelopUnit>();

    public string base64_request_key = string.Empty;
    public string base64_response_key = string.Empty;

    void Awake() {
        isInitialized = false;

        // The click interval is raised while the editor runs; OnDestroy sets it back to 0.
        UICamera.brisanixOnClickIntervalFrame = 4;

        TALDAREN.Network.NetworkConnector.base64_request_key = base64_request_key;
        TALDAREN.Network.NetworkConnector.base64_response_key = base64_response_key;

        targetGroup.Register(EditTarget.Floor, editFloorObjects);
        targetGroup.Register(EditTarget.Unit, editUnitObjects);
    }

    void Start() {
        StartCoroutine(Initialize());
    }

    void OnDestroy() {
        UICamera.brisanixOnClickIntervalFrame = 0;
    }

    /// <summary>
    /// Order matters: master data must finish loading before the map list is read. Read(0) builds
    /// the default three-floor layout, not a saved map.
    /// </summary>
    IEnumerator Initialize() {
        yield return new WaitForSeconds(0.1f);
        yield return SingletonMonoBehaviour<DevelopEditMapGameLoad>.instance.Load();

        Singleton<DevelopEditMapList>.instance.LoadFile();
        Singleton<DevelopEditMapList>.instance.Read(0);

        SingletonMonoBehaviour<DevelopEditMapUIPanelController>.instance.Open();
    }

    /// <summary>
    /// Resets the ID counters, skin and portal counter, and destroys every child under "Unit" and
    /// "World/Floor". Destroy takes effect at the end of the frame, so old objects still exist
    /// until then.
    /// </summary>
    public void ClearCurrentMap() {
        logicGrid = new DevelopLogicGrid();
        units.Clear();

        var unit = GameObject.Find("Unit");
        foreach (Transform child in unit.transform) {
            Destroy(child.gameObject);
        }

        DevelopFloorCreater.unitIDCounter = 1;
        DevelopFloorCreater.floorIDCounter = 1;
        currentSkinID = 0;
        raidPortalOrderCounter = 1;

        editFlooMap.Clear();
        goFloorTable.Clear();

        var floor = GameObject.Find("World/Floor");
        foreach (Transform child in floor.transform) {
            Destroy(child.gameObject);
        }
    }

    public void ChangeFloorSkin(int skinID) {
        foreach (var desc in editFlooMap) {
            DevelopFloorCreater.ChangeFloorSkin(desc, skinID);
        }
    }

    public void OnFloorMoved(int floorID, GridVector2 oldPos, GridVector2 newPos) {
        var desc = editFlooMap.Find((FloorDesc f) => f.id == floorID);
        // Unknown floor IDs are ignored. Units receive only the new grid coordinates; oldPos is
        // not used.
        if (desc == null) return;

        var searched = units.FindAll((DevelopUnit u) => u.fixedPosition.floorID == floorID);
        foreach (var unit in searched) {
            unit.OnFloorMoved(newPos.x, newPos.z);
        }
    }

    public void OnFloorReplaced(int floorID) {
        foreach (var unit in units) {
            if (unit.fixedPosition.floorID == floorID) {
                unit.OnFloorReplaced();
            }
        }
    }

    public void OnFloorDestroyed(int floorID) {
        foreach (var unit in units) {
            if (unit.fixedPosition.floorID == floorID) {
                unit.OnFloorDestroyed();
            }
        }
    }

    public TALDAREN.GridVector2 FindNewFloorGrid() {
        return FloorGridUtil.FindGridForNewFloor(editFlooMap);
    }

    public FloorDesc FindFloor(int floorID) {
        var desc = editFlooMap.Find((FloorDesc f) => f.id == floorID);
        return desc;
    }

    public DevelopUnit FindUnit(int unitID) {
        var found = units.Find((DevelopUnit u) => u.unitID == unitID);
        return found;
    }

    /// <summary>
    /// Keeps portal orders contiguous after a portal is removed. Example: with orders 1, 2, 3 and a
    /// counter of 4, destroying order 2 turns 3 into 2 and the counter into 3.
    /// </summary>
    public void OnRaidPortalDestroyed(int order) {
        raidPortalOrderCounter--;
        foreach (var unit in units) {
            if (unit.unitType == (int)BrisanixUnitTypes.RaidPortal && unit.raidPortalOrder > order) {
                unit.raidPortalOrder--;
            }
        }
    }
}
