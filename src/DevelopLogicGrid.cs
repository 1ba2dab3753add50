/*
 * Keeps a 95 by 95 occupancy grid, indexed map[z,x], for placing units on editor floors. Each cell
 * holds -1 for a barrier, 0 for a cell a unit may take, or another value copied from a floor
 * pattern or written as a unit id. Floors are stamped in with CopyFloorCell and swapped with
 * MoveFloor. Units are checked with CheckRange and CanPlaceUnit, written by PlaceUnit, and removed
 * with Free (back to 0) or Revert (back to the floor pattern value).
 */
using TALDAREN;

public class DevelopLogicGrid
{
    /// <summary>
    /// Any negative cell blocks placement in CanPlaceUnit and PlaceUnit; this value fills grid that
    /// no floor covers.
    /// </summary>
    private const int BarrierID = -1;

    /// <summary>
    /// The grid starts fully blocked, so only cells later stamped from a floor pattern or freed can
    /// host a unit.
    /// </summary>
    public DevelopLogicGrid()
    {
        map	= new int[95,95];	// とりあえず 19 * 5.
        sizeX	= 95;
        sizeZ	= 95;
        
        // 論理グリッドを障害物で初期化する.
        SetAllGridBarrier();
    }

    public int[,]   map { get; private set; }
    public int      sizeX { get; private set; }
    public int      sizeZ { get; private set; }
    
    //フロアパターンデータから論理グリッド情報を構築する.
    //フロアが存在しない場合は障害物とする.
    public void CopyFloorCell(int floorID, int startX, int startZ, int endX, int endZ)
    {
        // End coordinates are exclusive; a barrier id fills the whole rectangle.
        if(floorID == BarrierID) {    // 障害物とする.
            for (int z = startZ; z < endZ; z++) {
                for (int x = startX; x < endX; x++) {
                    map[z,x] = BarrierID;
                }
            }
            return;
        }

        // フロアデータ読み込み.
        FloorItem floorItem = Worker.WorkerMasterData.instance.floorMaster.list[floorID-1];
        // floorID indexes the list 1-based, so floor 1 reads list[0]. A null entry leaves the
        // rectangle unchanged.
        if(floorItem == null) return;
        
        for (int z = startZ; z < endZ; z++) {
            for (int x = startX; x < endX; x++) {
                // Cells of the rectangle beyond the pattern's row count or first-row width become
                // barriers. For example, start (0,0), end (19,19) and a 10 by 10 pattern fill rows
                // and columns 10 to 18 with -1.
                if(z < (startZ + floorItem.pattern.Length) && x < (startX + floorItem.pattern[0].Length))
                {
                    map[z,x]    = floorItem.pattern[z - startZ][x - startX];
                }else {
                    map[z,x]    = BarrierID;
                    
                }
            }
       }
    }

    // フロアの座標を移動する(入れ替える)
    public void MoveFloor(int floorID, GridVector2 oldFloorPos, GridVector2 newFloorPos)
    {
        // Here floors are looked up by string key rather than by list index; the item only gates
        // the move, and its pattern is not read.
        FloorItem floorItem = Worker.WorkerMasterData.instance.floorMaster.items[floorID.ToString()];
        if(floorItem == null) {
            return;
        }
        GridVector2 oldLGridPos = FloorGridUtil.FloorGrid2LogicGrid(oldFloorPos.x, oldFloorPos.z);
        GridVector2 newLGridPos = FloorGridUtil.FloorGrid2LogicGrid(newFloorPos.x, newFloorPos.z);

        // -------
        // 更新したフロアデータを退避する領域を作る.
        // -------
        int[,]  move_old_data = new int[19, 19];
        // Both 19 by 19 blocks are copied before either is written. Writing the old area first
        // without these copies would overwrite its content before it reached the new area.
        int[,]  move_new_data = new int[19, 19];
        int     idxZ = 0;
        for( int logic_z = oldLGridPos.z; logic_z < oldLGridPos.z+19; logic_z++ )
        {   // 19 old.
            int idxX = 0;
            for( int logic_x = oldLGridPos.x; logic_x < oldLGridPos.x+19; logic_x++ )
            {
                move_old_data[idxZ,idxX] = map[logic_z,logic_x];
                idxX++;
            }
            idxZ++;
        }

        int idxZ2 = 0;
        for( int logic_z = newLGridPos.z; logic_z < newLGridPos.z+19; logic_z++ )
        {   // 19 new.
            int idxX2 = 0;
            for( int logic_x = newLGridPos.x; logic_x < newLGridPos.x+19; logic_x++ )
            {
                move_new_data[idxZ2,idxX2] = map[logic_z,logic_x];
                idxX2++;
            }
            idxZ2++;
        }

        //----
        // 入れ替える(old).
        //----
        int idxOld_Z = 0;
        for( int logic_z = oldLGridPos.z; logic_z < oldLGridPos.z + 19; logic_z++ )
        {   // 19 old.
            int idxOld_X = 0;
            for( int logic_x = oldLGridPos.x; logic_x < oldLGridPos.x + 19; logic_x++ )
            {
                // The old area receives what was at the new area, and the loop below does the
                // reverse, so the cells inside each floor, unit ids included, travel with it.
                map[logic_z,logic_x] = move_new_data[idxOld_Z,idxOld_X];
                idxOld_X++;
            }
            idxOld_Z++;
        }

        //----
        // 入れ替える(new).
        //----
        int idxNew_Z = 0;
        for( int logic_z = newLGridPos.z; logic_z < newLGridPos.z + 19; logic_z++ )
        {   // 19 new.
            int idxNew_X = 0;
            for( int logic_x = newLGridPos.x; logic_x < newLGridPos.x + 19; logic_x++ )
            {
                map[logic_z,logic_x] = move_old_data[idxNew_Z,idxNew_X];
                idxNew_X++;
            }
            idxNew_Z++;
        }
    }

    // 行と列からマップのインデックスを求める.
    public int ConvertMapIndex(GridVector2 pos)
    {
        // Gives a row-major flat index: pos (x 3, z 2) yields 2*95+3 = 193.
        return pos.z * (sizeX) + (pos.x);
    }
    public void SetAllGridBarrier()
    {
        for (int z = 0; z < sizeZ; z++) {
            for (int x = 0; x < sizeX; x++) {
                map[z,x] = BarrierID;
            }
        }
    }

    // ユニットが配置される論理グリッドの点検(論理グリッドからのはみ出しが内か外だけを調べる).
    public bool CheckRange(int x, int z, int unitSizeX, int unitSizeZ)
    {
        // The footprint spans x to x+unitSizeX-1. So x 90 with size 5 fits (95 <= 95), but size 6
        // does not.
        if(x < 0 || z < 0)  return false;
        if(x + unitSizeX > sizeX || z + unitSizeZ > sizeZ)  return false;
        return true;
    }

    // ユニットが置ける(障害物,個体,別ユニットが置かれていない)かどうかの判定.
    public bool CanPlaceUnit(int x, int z, int unitSizeX, int unitSizeZ, int unitID)
    {
        if(!CheckRange(x, z, unitSizeX, unitSizeZ))	return false;

        for (int posZ = z; posZ < z+unitSizeZ; posZ++)
        {
            for (int posX = x; posX < x+unitSizeX; posX++)
            {
                // A cell is usable only when it is 0 or already holds this unitID, so a unit can
                // be re-placed over cells it already owns.
                if(map[posZ,posX] < 0 || (map[posZ,posX] != 0 && map[posZ,posX] != unitID))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Only the new footprint is range-checked. First the old footprint is refilled from the old
    /// floor's pattern, which happens only when oldPos.floorID is found in editFlooMap. Then the
    /// new footprint is claimed cell by cell with the same test as CanPlaceUnit.
    /// </summary>
    public bool PlaceUnit(int unitID, UnitPosition oldPos, UnitPosition newPos)
    {
        if(!CheckRange(newPos.grid.x, newPos.grid.z, newPos.sizeX, newPos.sizeZ))
            return false;

        FloorDesc oldFloor	= DevelopEditMapController.instance.editFlooMap.Find(delegate(FloorDesc desc) { return desc.id == oldPos.floorID; });
        if(oldFloor != null)
        {
            // GetRoomGrid is called with the old floor's patternID and the room-grid position
            // converted from the old footprint's origin.
            GridVector2	floorPos = FloorGridUtil.LogicGrid2RoomGrid(oldPos.grid.x, oldPos.grid.z);

            for(int z = oldPos.grid.z; z < oldPos.grid.z + oldPos.sizeZ; z++)
            {
                for(int x = oldPos.grid.x; x < oldPos.grid.x + oldPos.sizeX; x++)
                {
                    map[z, x] = Worker.WorkerMasterData.instance.floorMaster.GetRoomGrid(oldFloor.patternID, floorPos.x, floorPos.z);
                }
            }
        }

        for (int z = newPos.grid.z; z < newPos.grid.z+newPos.sizeZ; ++z)
        {
            for (int x = newPos.grid.x; x < newPos.grid.x+newPos.sizeX; ++x)
            {
                if(map[z,x] < 0 || (map[z,x] != 0 && map[z,x] != unitID))
                {
                    return false;
                }
                map[z,x] = unitID;
            }
        }
        
        return true;
    }
    
    // 論理グリッドを開放する.
    public bool Free(int x, int z, int unitSizeX, int unitSizeZ)
    {
        // Zeroes the rectangle without any condition, so barriers and other units' cells are
        // cleared too; the unitID overload touches only one unit's cells.
        if(!CheckRange(x, z, unitSizeX, unitSizeZ))
            return false;

        for (int posZ = z; posZ < z+unitSizeZ; posZ++)
        {
            for (int posX = x; posX < x+unitSizeX; posX++)
            {
                map[posZ,posX] = 0;
            }
        }
        return true;
    }

    /// <summary>
    /// Works like Free but writes a value from the floor pattern instead of 0. The value is looked
    /// up with floorPatternID at the room-grid position converted from (x, z).
    /// </summary>
    public bool Revert(int floorPatternID, int x, int z, int unitSizeX, int unitSizeZ)
    {
        if(!CheckRange(x, z, unitSizeX, unitSizeZ))
            return false;

        GridVector2	floorPos = FloorGridUtil.LogicGrid2RoomGrid(x, z);

        for (int posZ = z; posZ < z+unitSizeZ; posZ++)
        {
            for (int posX = x; posX < x+unitSizeX; posX++)
            {
                map[posZ,posX] = Worker.WorkerMasterData.instance.floorMaster.GetRoomGrid(floorPatternID, floorPos.x, floorPos.z);
            }
        }
        return true;
    }

    // ユニットIDがマッチしているマスのみ開放する.
    public bool Free(int x, int z, int unitSizeX, int unitSizeZ, int unitID)
    {
        if(!CheckRange(x, z, unitSizeX, unitSizeZ))
            return false;

        for (int posZ = z; posZ < z+unitSizeZ; posZ++)
        {
            for (int posX = x; posX < x+unitSizeX; posX++)
            {
                // Cells holding anything else, such as another unit or a barrier, are left as they
                // are.
                if(map[posZ,posX] == unitID)
                {
                    map[posZ,posX] = 0;
                }
            }
        }
        return true;
    }
}
