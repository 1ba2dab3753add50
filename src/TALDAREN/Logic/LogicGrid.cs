/*
 * Keeps one integer grid, indexed [z, x], where a negative cell is a barrier, zero is free and a
 * positive cell holds the ID of the unit covering it. Floor patterns from master data fill it,
 * units are placed and freed as rectangles bounded by CheckRange, and Revert writes room-template
 * values back. BackupMap, RestoreMap and ChangedMap let a caller try edits and undo them, while
 * RevertBackupmap edits the saved copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Worker;

namespace TALDAREN.Logic
{
    public class LogicGrid
    {
        private const int DefautlSizeX = 41;
        private const int DefautlSizeZ = 41;
        private const int BarrierID = -1;

        private static LogicGrid m_instance;
        /// <summary>
        /// Built on first access as 95 by 95; InitGrid writes through m_instance, which this getter
        /// sets just before calling it.
        /// </summary>
        public static LogicGrid instance
        {
            get
            {
                if(m_instance == null)
                {
                    m_instance = new LogicGrid();
                    m_instance.InitGrid(95, 95);
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Allocated [sizeZ, sizeX], so every access is map[z, x].
        /// </summary>
        public int[,] map { get; private set; }
        public int sizeX { get; private set; }
        public int sizeZ { get; private set; }

        /// <summary>
        /// Null whenever no backup is pending.
        /// </summary>
        int[,] mapBackup;

        /// <summary>
        /// Call before tentative edits; later writes to map leave the clone untouched.
        /// </summary>
        public void BackupMap()
        { mapBackup = (int[,])map.Clone(); }
        /// <summary>
        /// Needs BackupMap first. Array.Copy walks both arrays in row order, so saved cells return
        /// to the same [z, x] when sizes match; the backup is then dropped.
        /// </summary>
        public void RestoreMap()
        { Array.Copy(mapBackup, map, mapBackup.Length); mapBackup = null; }
        /// <summary>
        /// Keeps the current edits by discarding the backup.
        /// </summary>
        public void ChangedMap()
        { mapBackup = null; }
        /// <summary>
        /// False with nothing written when no backup exists or the area leaves the grid; otherwise
        /// the backup's cells change, so a later RestoreMap carries them into map.
        /// </summary>
        public bool RevertBackupmap(int floorPatternID, int x, int z, int unitSizeX, int unitSizeZ)
        {
            if (mapBackup == null)
                return false;
            if (!CheckRange(x, z, unitSizeX, unitSizeZ))
                return false;

            // mapの一部を部屋テンプレートの値に書き換え
            var relativeRoomGrid = FloorGridUtil.LogicGrid2RelativeFloorGrid(x, z);
            for (int i = z; i < (z + unitSizeZ); i++)
            {
                for (int j = x; j < (x + unitSizeX); j++)
                {
                    mapBackup[i, j] = WorkerMasterData.instance.floorMaster.GetRoomGrid(floorPatternID, relativeRoomGrid.roomGridX, relativeRoomGrid.roomGridZ);
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the rectangle, end bounds exclusive, from the floor's pattern anchored at the
        /// start corner, and makes cells past the pattern barriers. floorID counts from 1; a null
        /// entry writes nothing.
        /// </summary>
        public void CopyFloorPattern(int floorID, int startX, int startZ, int endX, int endZ)
        {
            var floorInfo = WorkerMasterData.instance.floorMaster.list[floorID - 1];
            if (floorInfo != null)
            {
                for (int z = startZ; z < endZ; z++)
                {
                    for (int x = startX; x < endX; x++)
                    {
                        // With a 3-row, 4-column pattern at startX 10, startZ 20, cells z 20 to 22
                        // and x 10 to 13 copy it; z 23 or x 14 become barrier.
                        if (z < (startZ + floorInfo.pattern.Length) && x < (startX + floorInfo.pattern[0].Length))
                        {
                            map[z, x] = floorInfo.pattern[z - startZ][x - startX];
                        }
                        else
                        {
                            map[z, x] = BarrierID;
                        }
                    }
                }
            }
        }

        public void SetNonFloorPattern(int startX, int startZ, int endX, int endZ)
        {
            for (int z = startZ; z < endZ; z++)
            {
                for (int x = startX; x < endX; x++)
                {
                    map[z, x] = BarrierID;
                }
            }
        }

        /// <summary>
        /// Covers the 95 by 95 area the instance getter creates.
        /// </summary>
        public void SetAllGridBarrier()
        {
            for (int z = 0; z < 95; z++)
            {
                for (int x = 0; x < 95; x++)
                {
                    map[z, x] = BarrierID;
                }
            }
        }

        /// <summary>
        /// The new array is all zeros, so every cell starts free.
        /// </summary>
        public void InitGrid(int mapSizeX, int mapSizeZ)
        {
            m_instance.map = new int[mapSizeZ, mapSizeX];
            m_instance.sizeX = mapSizeX;
            m_instance.sizeZ = mapSizeZ;
        }

        /// <summary>
        /// With sizeX 95, x 93 and width 2 reach 95 and pass; width 3 reaches 96 and fails.
        /// </summary>
        public bool CheckRange(int x, int z, int unitSizeX, int unitSizeZ)
        {
            if (x < 0 || z < 0)
                return false;
            if (x + unitSizeX > sizeX || z + unitSizeZ > sizeZ)
                return false;

            return true;
        }

        public bool CanPlaceUnit(int x, int z, int unitSizeX, int unitSizeZ, int unitID)
        {
            if (!CheckRange(x, z, unitSizeX, unitSizeZ))
                return false;

            for (int i = z; i < (z + unitSizeZ); i++)
            {
                for (int j = x; j < (x + unitSizeX); j++)
                {
                    // A cell is usable when free or already this unit's, so a unit can be
                    // re-placed over itself: for unitID 7, cells 0 and 7 pass, 3 or -1 refuse.
                    if (map[i, j] < 0 || (map[i, j] > 0 && map[i, j] != unitID))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the cells only when CanPlaceUnit passes for the whole area, so a refused place
        /// leaves the map as it was.
        /// </summary>
        public bool PlaceUnit(int x, int z, int unitSizeX, int unitSizeZ, int unitID)
        {
            if (!CanPlaceUnit(x, z, unitSizeX, unitSizeZ, unitID))
                return false;

            for (int i = z; i < (z + unitSizeZ); i++)
            {
                for (int j = x; j < (x + unitSizeX); j++)
                {
                    if (map[i, j] < 0 || (map[i, j] > 0 && map[i, j] != unitID))
                        return false;
                    map[i, j] = unitID;
                }
            }
            return true;
        }

        /// <summary>
        /// Zeroes positive cells in each unit's rectangle whatever ID they hold, keeping barriers.
        /// Returns false at the first out-of-range unit, with earlier units already cleared.
        /// </summary>
        public bool FreesUnitsPlace(Unit[] units)
        {
            foreach (Unit unit in units)
            {
                var x = unit.logic.x;
                var z = unit.logic.z;
                var unitSizeX = unit.logic.sizeX;
                var unitSizeZ = unit.logic.sizeZ;

                if (!CheckRange(x, z, unitSizeX, unitSizeZ))
                    return false;

                for (int i = z; i < (z + unitSizeZ); i++)
                {
                    for (int j = x; j < (x + unitSizeX); j++)
                    {
                        if (map[i, j] > 0)
                        {
                            map[i, j] = 0;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Barriers in the area are zeroed too.
        /// </summary>
        public bool Free(int x, int z, int unitSizeX, int unitSizeZ)
        {
            if (!CheckRange(x, z, unitSizeX, unitSizeZ))
                return false;

            for (int i = z; i < (z + unitSizeZ); i++)
            {
                for (int j = x; j < (x + unitSizeX); j++)
                {
                    map[i, j] = 0;
                }
            }
            return true;
        }

        public bool Revert(int floorPatternID, int x, int z, int unitSizeX, int unitSizeZ)
        {
            if (!CheckRange(x, z, unitSizeX, unitSizeZ))
                return false;

            // mapの一部を部屋テンプレートの値に書き換え
            var relativeRoomGrid = FloorGridUtil.LogicGrid2RelativeFloorGrid(x, z);
            // Only the corner x, z is converted, so every cell of the area gets the same template
            // value.
            for (int i = z; i < (z + unitSizeZ); i++)
            {
                for (int j = x; j < (x + unitSizeX); j++)
                {
                    map[i, j] = WorkerMasterData.instance.floorMaster.GetRoomGrid(floorPatternID, relativeRoomGrid.roomGridX, relativeRoomGrid.roomGridZ);
                }
            }
            return true;
        }

        // unitIDが一致した要素を０に変更することで、該当ユニットを削除する
        public bool Free(int x, int z, int unitSizeX, int unitSizeZ, int unitID)
        {
            // Other units' cells and barriers in the area stay as they are.
            if (!CheckRange(x, z, unitSizeX, unitSizeZ))
                return false;

            for (int i = z; i < (z + unitSizeZ); i++)
            {
                for (int j = x; j < (x + unitSizeX); j++)
                {
                    if (map[i, j] == unitID)
                    {
                        map[i, j] = 0; //ATTENSION: NOT barrier!!!!
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Barriers are erased as well.
        /// </summary>
        public void ClearAll()
        {
            for (int z = 0; z < sizeZ; z++)
            {
                for (int x = 0; x < sizeX; x++)
                {
                    map[z, x] = 0; //ATTENSION: NOT barrier!!!!
                }
            }
        }
        #region floor

        public class TmpFloorMaster
        {// floor_masterから読み込んだデータを入れるためのクラス
            /// <summary>
            /// Each entry must be a Dictionary&lt;string, object&gt; with an int "id" and an
            /// object[] "pattern" of int[] rows, or the casts below throw.
            /// </summary>
            public object[] list;
            public object[] maxnums;

            public int capacity;
            public int size_x;
            public int size_z;

            /// <summary>
            /// Null with a logged error when either size is zero or negative; otherwise one
            /// FloorInfo per entry, in list order.
            /// </summary>
            public FloorInfo[] GetFloorInfoList()
            {
                if (size_x <= 0 || size_z <= 0)
                {
                    Debug.LogError("ERROR : floor_master : invalid floor size. (" + size_x + "," + size_z + ") config=" + 95 + "," + 95);
                    return null;
                }

                FloorInfo[] floorInfoList = new FloorInfo[list.Length];

                for (int i = 0; i < list.Length; i++)
                {
                    var floorInfo = new FloorInfo();

                    var dict = (Dictionary<string, object>)list[i];
                    floorInfo.id = (int)dict["id"];
                    floorInfo.creation_cost = Utility.TryGetValueInt(dict, "creation_cost");
                    floorInfo.creation_cost_type = Utility.TryGetValueInt(dict, "creation_cost_type");
                    // Allocated as [size_z, size_x] and filled as [z, x], so each of the pattern's
                    // row and column counts must fit inside it.
                    floorInfo.pattern = new int[size_z, size_x];

                    // DBから取得した部屋配置情報(数値)
                    var pattern = ((object[])dict["pattern"]);
                    // Cells past a short row or the last row keep zero.
                    for (int z = 0; z < pattern.Length; z++)
                    {
                        var intArray = ((int[])pattern[z]);
                        for (int x = 0; x < intArray.Length; x++)
                        {
                            floorInfo.pattern[z, x] = intArray[x];
                        }
                    }
                    floorInfoList[i] = floorInfo;
                }
                return floorInfoList;
            }
        }

        public class FloorInfo
        {
            public int id { get; set; }
            public int creation_cost { get; set; }
            public int creation_cost_type { get; set; }
            public int[,] pattern { get; set; }
        }

        #endregion
    }
}
