/*
 * Singleton that stores all saved raid maps and moves them between the file and the editor. Write
 * serialises the controller's current floors and units into a map entry and saves the file. Read
 * clears the editor and rebuilds floors and units from an entry, or a default layout for ID 0.
 * Delete removes an entry, and Verify checks the current edit against the raid layout rules.
 */
using TALDAREN;
using TALDAREN.Logic;
using System;
using System.Collections.Generic;
using UnityEngine;
using Worker;

public class DevelopEditMapList : Singleton<DevelopEditMapList> {
    public DevelopEditMapSaveData saveData = new DevelopEditMapSaveData();

    public void SaveFile() {
        DevelopFileSave.JsonWrite(DevelopEditMapFile.RaidMapSaveFileName, saveData);
    }

    public void LoadFile() {
        var loaded = DevelopEditMapFile.Import<DevelopEditMapSaveData>(DevelopEditMapFile.RaidMapSaveFileName);
        if(loaded != null) {
            saveData = loaded;
        }
    }

    public void Write(int mapID, string mapName) {
        // An ID of zero or below creates a new entry under last_map_id_count and then advances it.
        // Any other ID must already exist, or the dictionary lookup throws.
        if (mapID <= 0) {
            mapID = saveData.last_map_id_count;
            saveData.meta_data_list.Add(mapID, new DevelopRaidMapMetaData());
            saveData.maps.Add(mapID, new DevelopRaitMapInfo());
            ++saveData.last_map_id_count;
        }
        var meta = saveData.meta_data_list[mapID];
        meta.map_id = mapID;
        meta.title = mapName;
        // The verified flag reflects the editor state at write time and is what the exporter later
        // checks.
        meta.verify = Verify();
        var mapInfo = saveData.maps[mapID];
        mapInfo.Clear();

        var floorMap = SingletonMonoBehaviour<DevelopEditMapController>.instance.editFlooMap;
        var units    = SingletonMonoBehaviour<DevelopEditMapController>.instance.units;

        // The whole map stores one skin, taken from the first floor, so at least one floor is
        // needed.
        mapInfo.floor_skin_id = floorMap[0].skin;

        // Units are sorted by portal order and renumbered from 1, which mutates the controller's
        // list. Read relies on this by restoring portal order from the saved unit ID.
        units.Sort((DevelopUnit a, DevelopUnit b) => a.raidPortalOrder - b.raidPortalOrder);
        int unitID = 1;
        foreach (var unit in units) {
            unit.unitID = unitID++;
            var serialUnit = new DevelopRaidMapUnitList(unit);
            mapInfo.unit_list.Add(serialUnit);
        }
        foreach (var floor in floorMap) {
            var serial = new DevelopRaidMapFloorList(floor);
            mapInfo.floor_list.Add(serial);
        }
        SaveFile();
    }

    public void Read(int mapID) {
        SingletonMonoBehaviour<DevelopEditMapController>.instance.ClearCurrentMap();
        DevelopFloorCreater.floorIDCounter = 1;
        DevelopFloorCreater.unitIDCounter = 1;
        if (mapID == 0) {
            // The default map stacks floor patterns 1, 4, 2 at gridX 2, gridZ 1 to 3, with IDs 1
            // to 3.
            int[] floorSeq = { 1, 4, 2 };
            for (int i = 0; i < 3; ++i) {
                var desc = new FloorDesc() { id = DevelopFloorCreater.floorIDCounter++, patternID = floorSeq[i], gridX = 2, gridZ = 1 + i, skin = SingletonMonoBehaviour<DevelopEditMapController>.instance.currentSkinID };
                DevelopFloorCreater.CreateFloor(desc);
            }
        } else {
            DevelopRaitMapInfo mapInfo = saveData.maps[mapID];
            foreach (var serialFloor in mapInfo.floor_list) {
                FloorDesc desc = serialFloor.Export();
                desc.skin = mapInfo.floor_skin_id;
                DevelopFloorCreater.CreateFloor(desc);
                // Tracks the highest loaded ID and then steps past it. Example: floor IDs 1 and 3
                // leave the counter at 3, then 4.
                if (desc.id > DevelopFloorCreater.floorIDCounter)
                    DevelopFloorCreater.floorIDCounter = desc.id;
            }
            ++DevelopFloorCreater.floorIDCounter;
            foreach (var serialUnit in mapInfo.unit_list) {
                FloorDesc floorDesc = SingletonMonoBehaviour<DevelopEditMapController>.instance.FindFloor(serialUnit.user_floor_id);
                // Saved unit coordinates are relative to their floor, so the floor's logic-grid
                // top-left is added. The floor must have been created above.
                var floorGridOfUnitLogicalTopLeft = FloorGridUtil.FloorGrid2LogicGrid(floorDesc.gridX, floorDesc.gridZ); 
                var unit = DevelopFloorCreater.CreateUnit(serialUnit.unit_id, serialUnit.building_id, serialUnit.level,
                    floorGridOfUnitLogicalTopLeft.x + serialUnit.x, floorGridOfUnitLogicalTopLeft.z + serialUnit.z, serialUnit.direction);
                unit.ApplyPosition();
                foreach (var monster in serialUnit.monsters) {
                    unit.SetupMonster(monster.monster_id, monster.lv, monster.num, forceEditUpdate: true);
                }
                if (unit.unitType == (int)BrisanixUnitTypes.RaidPortal) {
                    unit.raidPortalOrder = serialUnit.unit_id;
                }
                if (unit.unitID > DevelopFloorCreater.unitIDCounter)
                    DevelopFloorCreater.unitIDCounter = unit.unitID;
            }
            ++DevelopFloorCreater.unitIDCounter;
        }
    }

    public void Delete(int mapID) {
        // ID 0 is the built-in default layout and cannot be deleted.
        if (mapID <= 0) return;
        saveData.meta_data_list.Remove(mapID);
        saveData.maps.Remove(mapID);
        SaveFile();
    }

    /// <summary>
    /// The map is valid only if all of these hold: at least one raid portal exists, every unit is
    /// placed, each raid boss building has monsters, at most one raid entrance sits on each floor,
    /// every boss floor has an entrance, and all floors are connected.
    /// </summary>
    public bool Verify() {
        var editUnits = SingletonMonoBehaviour<DevelopEditMapController>.instance.units;
        var editFloors = SingletonMonoBehaviour<DevelopEditMapController>.instance.editFlooMap;

        var portalIndex = editUnits.FindIndex(u => u.unitType == (int)BrisanixUnitTypes.RaidPortal);

        if (portalIndex == -1) return false;

        var allPositioned = editUnits.FindAll(u => u.appliedPosition);
        if (editUnits.Count != allPositioned.Count) return false;

        var targets = editUnits.FindAll(u => u.buildingType == (int)BuildingType.RaidBossBuilding);
        var withDefender = targets.Find(u => u.IsMonsterEmpty());
        if (withDefender != null) return false;

        var portals = editUnits.FindAll(u => u.buildingType == (int)BuildingType.RaidEntranceBuilding);

        var floorIDSet = new HashSet<int>();
        foreach (var p in portals) {
            if (floorIDSet.Add(p.fixedPosition.floorID) == false) return false;
        }

        foreach (var rsp in targets) {
            var found = portals.Find(rp => rp.fixedPosition.floorID == rsp.fixedPosition.floorID);
            if (found == null) return false;
        }

        var floorVerify = FloorChecker.IsAllFloorConnected(editFloors);
        if(floorVerify == false) return false;

        return true;
    }
}
