/*
 * Converts between floor-grid cells, logic-grid cells, room offsets and world space, and answers
 * per-floor queries. Logic coordinates are floor coordinates multiplied by FLOOR_GRID_WIDTH and
 * FLOOR_GRID_HEIGHT, and room coordinates are the remainder inside one floor. Grid2World scales
 * (x, z) by 38 and adds gridOrigine, and WoldToGrid reverses it. Unit queries read every LogicUnit
 * from LogicDataBase and keep those whose logic position divides down to the floor's cell.
 * Placement queries read floor data through FloorDataHelper, from the current map or from a
 * supplied targetMap.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;


/// <summary>
/// フロア、及びユニットの座標計算に使用されるUtilクラス。
/// ワールド座標系とグリッド座標系の計算を行い、座標を扱うメソッドはすべてここを通して計算を行う。
/// よくあるX,Y,Zの3軸ではなく、X,Z平面のみを扱う計算方式なので注意する必要がある。
/// </summary>
public class FloorGridUtil
{
    #region ワールド座標取得

    /// <summary>
    /// ワールド座標系では1グリッドが何Unityワールド座標系の単位で表されるか
    /// </summary>
    public static float gridSize { get { return 2f; } }

    /// <summary>
    /// ワールド座標系におけるグリッドの原点。
    /// この座標を見ればわかるように、グリッド座標系とワールド座標系の空間は重なっておらず、
    /// 移し替えをしないとグリッドからワールドへ変換できない。
    /// </summary>
    public static Vector3 gridOrigine { get { return TALDARENConfig.gridOrigine; } }

    //床関係
    /// <summary>
    /// 指定したグリッド座標がマップ範囲内かどうか
    /// </summary>
    /// <param name="floorGridX">フロアの横グリッド位置</param>
    /// <param name="floorGridZ">フロアの縦グリッド位置</param>
    /// <returns>マップ範囲内ならtrue、それ以外はfalseを返す</returns>
    public static bool IsInsideGrid(int floorGridX, int floorGridZ)
    {
        // Valid cells run from 0 to size - 1 on each axis; for a size of 5, both x = 5 and x = -1
        // fail.
        if (floorGridX >= FloorConfig.FloorGridSizeX || floorGridZ >= FloorConfig.FloorGridSizeZ || floorGridX < 0 || floorGridZ < 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 指定したグリッド座標に、床が存在しないかどうか。
    /// </summary>
    /// <param name="floorGridX">フロアの横グリッド位置</param>
    /// <param name="floorGridZ">フロアの縦グリッド位置</param>
    /// <param name="hackGridOver">空の判定をする場合に、グリッド外空間を空グリッド扱いに切り替える。現在は通常挙動は「絶対グリッド範囲内にあるグリッド」扱いになる</param>
    /// <returns>
    /// 床が存在しなければtrue、それ以外はfalseを返す
    /// </returns>
    public static bool IsEmptyGrid(int floorGridX, int floorGridZ, bool hackGridOver = false, List<FloorDesc> targetMap = null)
    {
        // Outside the map the answer is hackGridOver itself, so by default an off-map cell counts
        // as occupied and is never offered as free. Inside the map, a cell is empty when no
        // Floor-type desc is found there.
        if (!IsInsideGrid(floorGridX, floorGridZ))
        {
            // 床は選択外なら空白扱い
            if (hackGridOver)
            {
                return true;
            }
            return false;
        }
        FloorDesc floorDesc = FloorDataHelper.FindFloorDesc(GridType.Floor, floorGridX, floorGridZ, targetMap);
        return floorDesc == null ? true : false;
    }

    /// <summary>
    /// 指定したグリッド座標にある床のIDを返す
    /// </summary>
    /// <param name="floorGridX">フロアの横グリッド位置</param>
    /// <param name="floorGridZ">フロアの縦グリッド位置</param>
    /// <returns>
    /// 床があれば床のID、存在しなければ0を返す。
    /// </returns>
    public static int GetFloorID(int floorGridX, int floorGridZ, List<FloorDesc> targetMap = null)
    {
        // An empty cell yields 0.
        FloorDesc floorDesc = FloorDataHelper.FindFloorDesc(GridType.Floor, floorGridX, floorGridZ, targetMap);
        return floorDesc == null ? 0 : floorDesc.id;
    }

    /// <summary>
    /// 床のLogicGridからフロアIDを返す
    /// </summary>
    /// <param name="logicGrid"></param>
    /// <returns></returns>
    public static int GetFloorID(GridVector2 logicGrid, List<FloorDesc> targetMap = null)
    {
        // Logic coordinates are first divided down to the floor cell; with width W, logic x = 2W +
        // 5 lands on floor x = 2.
        var grid = LogicGrid2FloorGrid(logicGrid.x, logicGrid.z);
        FloorDesc floorDesc = FloorDataHelper.FindFloorDesc(GridType.Floor, grid.x, grid.z, targetMap);
        return floorDesc == null ? 0 : floorDesc.id;
    }

    /// <summary>
    /// 指定グリッドのワールド座標系を取得
    /// </summary>
    public static Vector3 Grid2World(float x, float z)
    {
        // Scales the plane coordinates by 38 and offsets them by gridOrigine, so the result's y
        // equals gridOrigine.y; for example (1, 2) gives origin + (38, 0, 76).
        return (new Vector3(x, 0, z) * 38f) + gridOrigine;
    }

    public static Vector3 GridCenter2World(float x, float z)
    {
        // Adds half of FloorConfig's floor width and height to the cell corner from Grid2World.
        var pos = Grid2World(x, z);
        return pos + new Vector3(FloorConfig.GetFloorWidth() / 2.0f, 0, FloorConfig.GetFloorHeight() / 2.0f);
    }

    /// <summary>
    /// グリッド座標系からワールド座標系に変換する。
    /// </summary>
    /// <param name="gridPos">変換したいグリッド座標系の座標</param>
    /// <returns>
    /// 指定したグリッド座標をワールド座標系に変換して返却する。Y座標は0。
    /// </returns>
    public static Vector3 Grid2World(GridVector2 gridPos)
    {
        return Grid2World(gridPos.x, gridPos.z);
    }

    /// <summary>
    /// ワールド座標系からグリッド座標に変換する。
    /// </summary>
    /// <param name="pos">変換したいワールド座標系の座標指定</param>
    /// <returns>変換したいワールド座標系の指定座標をグリッド座標系に変換して返却する。指定したワールド座標がマイナス値だった場合、グリッド座標系に変換するとマイナスになるので注意。</returns>
    public static GridVector2 WoldToGrid(Vector3 pos)
    {
        // Inverse of Grid2World: subtract gridOrigine, divide by 38, then let the int casts
        // truncate toward zero and drop y. An offset of (100, 0, 57) gives (2.63, 1.5), so cell
        // (2, 1).
        var p = (pos - TALDARENConfig.gridOrigine) / 38f;
        return new GridVector2((int)p.x, (int)p.z);
    }

    /// <summary>
    /// FloorGridから床の中心はワールド座標に変換する
    /// 今はCoverFloorの位置によって　ワールド座標の原点になっているので、原点を基準で計算している
    /// </summary>
    /// <param name="floorGridX"></param>
    /// <param name="floorGridZ"></param>
    /// <returns></returns>
    public static Vector3 GetWorldPosition(int floorGridX, int floorGridZ)
    {
        // Same corner as Grid2World, offset by half of FloorConfig's floor object size rather than
        // the floor width and height used by GridCenter2World.
        return Grid2World(floorGridX, floorGridZ) + new Vector3(FloorConfig.GetFloorObjectWidth() / 2.0f, 0, FloorConfig.GetFloorObjectHeight() / 2.0f);
    }

    /// <summary>
    /// グリッドサイズを取得
    /// </summary>
    /// <param name="width"></param>
    /// <param name="length"></param>
    public static void GetGridSize(out int width, out int length)
    {
        width = FloorConfig.FloorGridSizeX;
        length = FloorConfig.FloorGridSizeZ;
    }

    /// <summary>
    /// Centres on a 38 by 38 footprint by adding 19 to x and z, and builds a new vector so y is 0
    /// rather than gridOrigine.y.
    /// </summary>
    public static Vector3 Grid2WorldObjectCenter(int x, int z)
    {
        int object_width = 38;
        int object_light = 38;

        Vector3 world_pos = Grid2World(x, z);
        world_pos.x += object_width * 0.5f;
        world_pos.z += object_light * 0.5f;

        Vector3 world_center_pos = new Vector3(world_pos.x, 0, world_pos.z);

        return world_center_pos;
    }

    /// <summary>
    /// Takes the floor's cell from its desc, scales it to the logic-grid origin, then adds the room
    /// offset; a floor at (1, 2) with room (3, 4) gives (W + 3, 2H + 4). floorID must resolve to a
    /// desc, because its fields are read without a check.
    /// </summary>
    public static GridVector2 RelativeGrid2LogicGrid(int floorID, int roomGridX, int roomGridZ)
    {
        FloorDesc info = FloorDataHelper.GetFloorDesc(floorID);
        var base_grid = FloorGrid2LogicGrid(info.gridX, info.gridZ);

        var logic_grid = new GridVector2()
        {
            x = base_grid.x + roomGridX,
            z = base_grid.z + roomGridZ,
        };

        return logic_grid;
    }

    /// <summary>
    /// Float version of RelativeGrid2LogicGrid that converts through TALDAREN.GridUtil.Grid2World
    /// rather than this class's Grid2World, so fractional room positions are kept.
    /// </summary>
    public static Vector3 RelativeGrid2World(int floorID, float roomGridX, float roomGridZ)
    {
        FloorDesc info = FloorDataHelper.GetFloorDesc(floorID);
        var base_grid = FloorGrid2LogicGrid(info.gridX, info.gridZ);

        var logic_grid_x = base_grid.x + roomGridX;
        var logic_grid_z = base_grid.z + roomGridZ;

        Vector3 world_pos = GridUtil.Grid2World(logic_grid_x, logic_grid_z);
        return world_pos;
    }

    /// <summary>
    /// フロアのグリッド座標系から、生活空間ロジック(19x19)座標系に変換する。
    /// </summary>
    public static GridVector2 FloorGrid2LogicGrid(int floorGridX, int floorGridZ)
    {
        return new GridVector2()
        {
            x = floorGridX * CommonDefine.FLOOR_GRID_WIDTH,
            z = floorGridZ * CommonDefine.FLOOR_GRID_HEIGHT
        };
    }

    /// <summary>
    /// Centres on a 32 by 32 footprint by adding 16 to x and z, with y forced to 0.
    /// </summary>
    public static Vector3 FloorGrid2FloorCenterWorldPosition(GridVector2 floorGrid)
    {
        int object_width = 32;
        int object_light = 32;

        Vector3 world_pos = Grid2World(floorGrid.x, floorGrid.z);
        world_pos.x += object_width * 0.5f;
        world_pos.z += object_light * 0.5f;

        Vector3 world_center_pos = new Vector3(world_pos.x, 0, world_pos.z);

        return world_center_pos;
    }

    /// <summary>
    /// Integer division maps a logic cell to the floor that contains it. Because C# division
    /// truncates toward zero, small negative logic coordinates also map to floor 0.
    /// </summary>
    public static GridVector2 LogicGrid2FloorGrid(int logicGridX, int logicGridZ)
    {
        return new GridVector2
        {
            x = logicGridX / CommonDefine.FLOOR_GRID_WIDTH,
            z = logicGridZ / CommonDefine.FLOOR_GRID_HEIGHT
        };
    }

    /// <summary>
    /// ロジックグリッド座標をフロア内相対位置に変換する
    /// </summary>
    /// <param name="logicGridX"></param>
    /// <param name="logicGridZ"></param>
    /// <returns></returns>
    public static RelativeRoomGrid LogicGrid2RelativeFloorGrid(int logicGridX, int logicGridZ)
    {
        var floorGrid = LogicGrid2FloorGrid(logicGridX, logicGridZ);

        var relative = new RelativeRoomGrid();
        // Without grid state there is no floor to look up, so floorID is 0 and the logic
        // coordinates pass through unchanged as room coordinates.
        if (SingletonMonoBehaviour<FloorManager>.instance.floorGridState != null)
        {

            // The floor ID comes from FloorManager's state at the containing cell, and the room
            // offset is the remainder; with width W, logic x = 2W + 3 gives room x 3.
            relative.floorID = TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.floorGridState[floorGrid.x, floorGrid.z].floorID;
            //相対Grid (0-18)
            relative.roomGridX = logicGridX % CommonDefine.FLOOR_GRID_WIDTH;
            relative.roomGridZ = logicGridZ % CommonDefine.FLOOR_GRID_HEIGHT;

        }
        else
        {
            relative.floorID = 0;
            relative.roomGridX = logicGridX;
            relative.roomGridZ = logicGridZ;
        }

        return relative;
    }
    /// <summary>
    /// ロジックグリッド座標をRoomGridに変換する
    /// </summary>
    /// <param name="logicGridX"></param>
    /// <param name="logicGridZ"></param>
    /// <returns></returns>
    public static GridVector2 LogicGrid2RoomGrid(int logicGridX, int logicGridZ)
    {
        // Takes only the remainder, without consulting floor state; for negative input, C#'s %
        // gives a remainder of zero or less.
        return new GridVector2
        {
            x = logicGridX % CommonDefine.FLOOR_GRID_WIDTH,
            z = logicGridZ % CommonDefine.FLOOR_GRID_HEIGHT
        };
    }

    /// <summary>
    /// Returns the scene Unit components for every logic unit on the floor. Logic units with no
    /// GameObject in UnitManager are left out, so the array can be shorter than the logic count.
    /// </summary>
    public static Unit[] FindUnitsOnFloor(int floorID)
    {
        List<LogicUnit> allUnits = LogicDataBase.instance.GetAllUnit();
        return FindUnits(floorID, allUnits.ToArray());
    }

    // グリッド座標と床IDから配置状態のオブジェクトを検索
    public static bool ExistsObstaclesOnFloor(int floorID)
    {
        // Returns true at the first unit whose buildingType is Obstacle and whose logic position
        // falls in the floor's cell; units of other types are skipped.
        var floorDesc = FloorDataHelper.GetFloorDesc(floorID);

        var allUnits = LogicDataBase.instance.GetAllUnit();
        foreach (var unit in allUnits)
        {
            var buildID = unit.buildingType;
            if (buildID == (int)CommonDefine.BuildingType.Obstacle)
            {
                var floorGrid = FloorGridUtil.LogicGrid2FloorGrid(unit.x, unit.z);
                if (floorGrid.x == floorDesc.gridX && floorGrid.z == floorDesc.gridZ)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool ExistsTombOnFloor(int floorID)
    {
        var tombList = TombDataHelper.FindAllByFloorID(floorID);
        if (tombList.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Collects every logic unit of any building type whose position divides down to this floor's
    /// cell, in LogicDataBase's order.
    /// </summary>
    public static List<LogicUnit> FindLogicUnits(int floorID)
    {
        var floorDesc = FloorDataHelper.GetFloorDesc(floorID);
        var retUnits = new List<LogicUnit>();
        var allUnits = LogicDataBase.instance.GetAllUnit();
        foreach (var unit in allUnits)
        {
            var floorGrid = FloorGridUtil.LogicGrid2FloorGrid(unit.x, unit.z);
            if (floorGrid.x == floorDesc.gridX && floorGrid.z == floorDesc.gridZ)
            {
                retUnits.Add(unit);
            }
        }

        return retUnits;
    }

    private static Unit[] FindUnits(int floorID, LogicUnit[] units)
    {
        List<Unit> recUnits = new List<Unit>();
        FloorDesc floor = FloorDataHelper.GetFloorDesc(floorID);
        foreach (var unit in units)
        {
            GridVector2 floorGrid = LogicGrid2FloorGrid(unit.x, unit.z);
            if (floorGrid.x == floor.gridX && floorGrid.z == floor.gridZ)
            {
                GameObject obj = UnitManager.instance.FindUnit(unit.unitID);
                if (obj != null)
                {
                    recUnits.Add(obj.GetComponent<Unit>());
                }
            }
        }
        return recUnits.ToArray();
    }

    /// <summary>
    /// 引数に与えられた座標を含むフロアの中心座標を返す
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static Vector3 World2FloorCenter(Vector3 pos)
    {
        // The world position goes through TALDAREN.GridUtil.WoldToGrid to a logic cell and is
        // divided down to its floor cell. That floor cell then goes through this class's
        // Grid2World, is offset by 16 on x and z, and gets y set to 0.
        var grid = TALDAREN.GridUtil.WoldToGrid(pos);
        var floorGrid = LogicGrid2FloorGrid(grid.x, grid.z);

        int object_width = 32;
        int object_light = 32;

        Vector3 world_pos = Grid2World(floorGrid.x, floorGrid.z);
        world_pos.x += object_width * 0.5f;
        world_pos.z += object_light * 0.5f;

        Vector3 world_center_pos = new Vector3(world_pos.x, 0, world_pos.z);

        return world_center_pos;
    }

    /// <summary>
    /// ワールド座標から対象フロアの左下のグリッド座標、幅、高さを返す
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static void GetFloorGridArea(Vector3 pos, out int x, out int z, out int width, out int height)
    {
        // x and z are the logic-grid corner of the floor that contains pos, while width and height
        // are fixed at 16 rather than taken from FLOOR_GRID_WIDTH and FLOOR_GRID_HEIGHT.
        var grid = TALDAREN.GridUtil.WoldToGrid(pos);
        var floorGrid = LogicGrid2FloorGrid(grid.x, grid.z);
        x = floorGrid.x * CommonDefine.FLOOR_GRID_WIDTH;
        z = floorGrid.z * CommonDefine.FLOOR_GRID_HEIGHT;
        width = 16;
        height = 16;
    }

    /// <summary>
    /// Same result, starting from a floor cell that is already known.
    /// </summary>
    public static void GetFloorGridArea(GridVector2 floorGrid, out int x, out int z, out int width, out int height)
    {
        x = floorGrid.x * CommonDefine.FLOOR_GRID_WIDTH;
        z = floorGrid.z * CommonDefine.FLOOR_GRID_HEIGHT;
        width = 16;
        height = 16;
    }

    /// <summary>
    /// 指定フロアに存在する住人の数取得
    /// </summary>
    /// <param name="floorID"></param>
    /// <returns></returns>
    public static int GetNumOfUnitsOnFloor(int floorID)
    {
        // Counts all logic units in the floor's cell, obstacles included, since no buildingType
        // filter is applied.
        int cnt = 0;
        FloorDesc floor = FloorDataHelper.GetFloorDesc(floorID);
        var units = LogicDataBase.instance.GetAllUnit();
        foreach (var unit in units)
        {
            var floorGrid = LogicGrid2FloorGrid(unit.x, unit.z);
            if (floorGrid.x == floor.gridX && floorGrid.z == floor.gridZ)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// 新規フロア生成に適したグリッド座標を返す
    /// </summary>
    /// <returns></returns>
    public static GridVector2 FindGridForNewFloor(List<FloorDesc> targetMap = null)
    {
        // Candidates come from targetMap when it is given, otherwise from all floor descs.
        List<FloorDesc> source = targetMap == null ? FloorDataHelper.GetAlllFloorDesc() : targetMap;

        GridVector2? nullableGrid = null;

        // A free neighbour of the Boss floor is preferred; other floors are tried only when it has
        // none.
        FloorDesc bossFloor = FloorDataHelper.FindFloorDesc(FloorPatternType.Boss, targetMap);
        if (bossFloor != null)
        {
            nullableGrid = FindEmptyGridAroundTarget(bossFloor.id, targetMap);
        }

        if (nullableGrid != null)
        {
            return (GridVector2)nullableGrid;
        }

        // The first floor in list order that has any free neighbour wins.
        foreach (var floorDesc in source)
        {
            nullableGrid = FindEmptyGridAroundTarget(floorDesc.id, targetMap);
            if (nullableGrid != null)
            {
                break;
            }
        }

        if (nullableGrid != null)
        {
            return (GridVector2)nullableGrid;
        }

        // When no floor has a free in-map neighbour, or there are no floors, (0, 0) is returned
        // without checking whether it is free.
        return new GridVector2(0, 0);
    }

    private static GridVector2? FindEmptyGridAroundTarget(int floorID, List<FloorDesc> targetMap = null)
    {
        // Tests the four neighbours in the order +Z, -Z, +X, -X, and each hit overwrites the
        // previous one, so the last free one wins: -X beats +X, which beats -Z, which beats +Z.
        // Off-map neighbours count as occupied because hackGridOver is false. Returns null when
        // all four are taken.
        GridVector2? result = null;
        FloorDesc targetFloorDesc = FloorDataHelper.GetFloorDesc(floorID, targetMap);
        int targetX = targetFloorDesc.gridX;
        int targetZ = targetFloorDesc.gridZ;

        // 上下左右の順番で空グリッドを探す
        if (FloorGridUtil.IsEmptyGrid(targetX, targetZ + 1, false, targetMap))
        {
            result = new GridVector2(targetX, targetZ + 1);
        }
        if (FloorGridUtil.IsEmptyGrid(targetX, targetZ - 1, false, targetMap))
        {
            result = new GridVector2(targetX, targetZ - 1);
        }
        if (FloorGridUtil.IsEmptyGrid(targetX + 1, targetZ, false, targetMap))
        {
            result = new GridVector2(targetX + 1, targetZ);
        }
        if (FloorGridUtil.IsEmptyGrid(targetX - 1, targetZ, false, targetMap))
        {
            result = new GridVector2(targetX - 1, targetZ);
        }
        return result;
    }
    #endregion
}
