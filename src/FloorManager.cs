/*
 * Keeps the player's floor layout in step across three stores: a per-cell grid state array, a
 * dictionary of spawned Floor objects keyed by ID string, and the descriptors held by
 * FloorDataHelper. Server or master data fill the descriptors, and Load rebuilds the grid, spawns
 * the floors, copies their patterns into LogicGrid and then refreshes gates and unit costs. The
 * grid array exists only after InitializeFromServerData or Load, so cost and move queries must
 * come after one of them. The edit and skin views switch scene roots through uiDirectory and
 * rebuild their children, and cost checks compare the summed floor_cost of units on a cell against
 * that floor's maxUnitsCost.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using GameServer;
using GameServer.Protocol;
using Worker;

public class FloorManager : SingletonMonoBehaviour<FloorManager> {
    /// <summary>
    /// Members are listed in the same order as the five paths given to uiDirectory below, and the
    /// class reaches each scene root through these members.
    /// </summary>
    public enum Directory {
        FloorRoot,
        EditModeRoot,
        SampleMap,
        PlayerMap,
        UnitFolder
    }

    /// <summary>
    /// The floorID that marks a cell with no floor; Move writes it to the vacated cell and
    /// HasFloorCostForSetUnit treats it as no floor there.
    /// </summary>
    private const int Empty = 0;

    /// <summary>
    /// Indexed [floorX, floorZ] and null until ClearGridSate runs, which happens in
    /// InitializeFromServerData and Load.
    /// </summary>
    public FloorGridState[,] floorGridState;

    public UICachedDirectory<Directory> uiDirectory = 
        new UICachedDirectory<Directory>(new string[] {
            "World/Floor",
            "World/Floor/EditMode",
            "World/Floor/SkinMode/SampleMap",
            "World/Floor/SkinMode/PlayerMap",
            "World/UnitFolder"
    });

    /// <summary>
    /// Sample descriptors built in Initialize from master sample_map, given IDs 1, 2, 3 and so on
    /// in list order; OpenFloorSkin and ChangeFloorView show them as the sample map.
    /// </summary>
    private List<FloorDesc> sampleFlooMap = new List<FloorDesc>();

    /// <summary>
    /// Spawned floors keyed by descriptor id as a string, so id 7 is stored under "7". FixedBuild,
    /// Load and ReplaceFloorObject all use Add, so a key that is already present throws.
    /// </summary>
    private Dictionary<string, Floor> floorObjects = new Dictionary<string, Floor>();

    /// <summary>
    /// Makes repeated CreateEditFloorMap calls return early; OnLevelWasLoaded and OpenFloorSkin
    /// clear it so the edit map is rebuilt next time.
    /// </summary>
    public bool isEditFloorMapInitialized = false;
    
    /// <summary>
    /// Floor id mapped to the summed floorCost of counted units, filled by
    /// RefreshInventoryFloorCost; a floor with no counted unit has no entry.
    /// </summary>
    public Dictionary<int, int> inventoryFloorCosts = new Dictionary<int, int>();

    /// <summary>
    /// Output of HasFloorCostForSetUnit: the cost the target floor would carry, or 0 when the
    /// target cell is off the grid or has no floor.
    /// </summary>
    public int destFloorCost;

    /// <summary>
    /// Output of HasFloorCostForSetUnit: the target floor's maxUnitsCost, 0 in the same cases as
    /// destFloorCost.
    /// </summary>
    public int destFloorCapacity;

    /// <summary>
    /// Static id for the next created floor. InitializeFromServerData replaces it with the server
    /// value and only FixedBuild advances it, so CreateNewFloor calls without FixedBuild in between
    /// reuse the same id.
    /// </summary>
    private static int last_user_floor_id = 1;

    #region System Methods
    void LateUpdate(){
    }

    /// <summary>
    /// Lets uiDirectory react to the newly loaded level and makes the next CreateEditFloorMap call
    /// rebuild the edit map.
    /// </summary>
    void OnLevelWasLoaded(){
        uiDirectory.OnLevelWasLoaded();

        this.isEditFloorMapInitialized = false;
    }
    #endregion

    public void TitleInitialize(){
        EditFloorProcess.instance.Reset();
    }

    /// <summary>
    /// Drops the old grid and allocates a FloorGridSizeX by FloorGridSizeZ array in which every
    /// cell has floorID 0 (Empty) and cost 0.
    /// </summary>
    private void ClearGridSate(){
        floorGridState = new FloorGridState[FloorConfig.FloorGridSizeX, FloorConfig.FloorGridSizeZ];
        for( int x=0; x< floorGridState.GetLength(0); ++x ){
            for( int z=0; z< floorGridState.GetLength(1); ++z ){
                floorGridState[x, z] = new FloorGridState();
            }
        }
    }

    /// <summary>
    /// Each call appends another set of samples to sampleFlooMap and registers every master skin
    /// again.
    /// </summary>
    public void Initialize(){
        int id = 1;
        foreach (FloorSampleMapDesc floor in WorkerMasterData.instance.floorMaster.sample_map) {
            FloorDesc desc = new FloorDesc();
            desc.id = id++;
            desc.patternID = floor.id;
            desc.gridX = floor.x;
            desc.gridZ = floor.z;
            this.sampleFlooMap.Add( desc );
        }

        foreach (FloorSkinMaster skin in WorkerMasterData.instance.floorMaster.skin) {
            FloorDataHelper.RegisterSkin(new FloorSkinInfo {skinID = skin.id} );
        }
    }

    /// <summary>
    /// Resets the grid and takes the next floor id from the response. Outside battle mode the
    /// stored descriptors are cleared and replaced by the response's floor list. In battle mode the
    /// loop builds descriptors but registers none, so FloorDataHelper keeps its current floors.
    /// Unit costs are recomputed in both cases.
    /// </summary>
    public void InitializeFromServerData(UserUnitsList.Response response, bool isBattleMode) {
        ClearGridSate( );
        last_user_floor_id = response.last_user_floor_id;
        if (isBattleMode == false) {
            FloorDataHelper.ClearFloorDesc();
        }
        for (int i=0; i<response.floor_list.Length; ++i) {
            FloorDesc desc = new FloorDesc();
            desc.id = response.floor_list[i].user_floor_id;
            desc.patternID = response.floor_list[i].mst_floor_id;
            desc.gridX = response.floor_list[i].x;
            desc.gridZ = response.floor_list[i].z;
            if (isBattleMode == false) {
                FloorDataHelper.RegisterFloorDesc( desc );
            }
        }
        this.RefreshFloorCost();
    }

    /// <summary>
    /// Places the new floor on whatever cell FloorGridUtil.FindGridForNewFloor returns.
    /// </summary>
    public GameObject CreateNewFloor(int createFloorPatternID ){
        GridVector2 grid = FloorGridUtil.FindGridForNewFloor();
        return this.CreateNewFloor(createFloorPatternID, grid.x, grid.z);
    }

    /// <summary>
    /// Spawns a floor with the pending last_user_floor_id and the player's current skin. Nothing
    /// here stores it in floorObjects or advances the id; FixedBuild does both.
    /// </summary>
    public GameObject CreateNewFloor(int createFloorPatternID, int gridX, int gridZ ){
        BrisanixLogicPlayerData playerData = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

        Floor floor = Floor.Create( new FloorDesc {
            id = last_user_floor_id,
            patternID = createFloorPatternID,
            gridX = gridX,
            gridZ = gridZ,
            skin = playerData.floor_skin_id
        });
        return floor.gameObject;
    }

    /// <summary>
    /// Commits a floor made by CreateNewFloor by advancing the id counter and storing the floor
    /// under its id string; committing the same id twice throws on Add.
    /// </summary>
    public void FixedBuild(Floor floor){
        last_user_floor_id += 1;
        this.floorObjects.Add(floor.desc.id.ToString(), floor);
    }

    /// <summary>
    /// Rebuilds every floor from FloorDataHelper's descriptors. A skinID of -1 means the player's
    /// own skin, and any other value is written into each descriptor in its place. LogicGrid is
    /// first set entirely to barrier, and then each floor's pattern is copied over the rectangle
    /// running from its logic origin to the origin plus FLOOR_GRID_WIDTH by FLOOR_GRID_HEIGHT. Gate
    /// parts are refreshed only after every floor has been spawned.
    /// </summary>
    public void Load(int skinID = -1){
        List<FloorDesc> floors = FloorDataHelper.GetAlllFloorDesc();
        BrisanixLogicPlayerData playerData = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
        this.ClearGridSate();
        this.floorObjects.Clear();

        LogicGrid.instance.SetAllGridBarrier();

        foreach (FloorDesc desc in floors) {
            desc.skin = (skinID == -1) ? playerData.floor_skin_id : skinID;

            Floor floor = Floor.Create(desc);
            // A descriptor whose cell lies outside the array throws IndexOutOfRangeException here.
            this.floorGridState[desc.gridX, desc.gridZ].floorID = desc.id;
            this.floorObjects.Add(desc.id.ToString(), floor);

            //ロジックの基礎データを作成
            GridVector2 logicGrid = FloorGridUtil.FloorGrid2LogicGrid(desc.gridX, desc.gridZ);
            LogicGrid.instance.CopyFloorPattern(desc.patternID, logicGrid.x, logicGrid.z, logicGrid.x + CommonDefine.FLOOR_GRID_WIDTH, logicGrid.z + CommonDefine.FLOOR_GRID_HEIGHT);
        }
        this.RefreshAllGate();
        this.RefreshFloorCost();
    }

    public void RefreshAllGate() {
        foreach (Floor floor in this.floorObjects.Values) {
            floor.UpdateParts();
        }
    }

    /// <summary>
    /// Only floorID changes: the destination gets desc.id and the source becomes Empty, and nothing
    /// changes when IsEmptyGrid rejects the destination. totalUnitCost stays with the old cell
    /// until RefreshFloorCost runs.
    /// </summary>
    public bool Move(FloorDesc desc, int srcX, int srcZ, int destX, int destZ) {
        bool isSuccess = false;
        if (FloorGridUtil.IsEmptyGrid(destX, destZ)) {
            this.floorGridState[destX, destZ].floorID = desc.id;
            this.floorGridState[srcX, srcZ].floorID = Empty;
            isSuccess = true;
        }
        return isSuccess;
    }


    /// <summary>
    /// Closes the skin view, clears and hides both skin maps, clears the edit root, reloads the
    /// floors with the player's skin, and opens the edit scene and unit models before centering on
    /// the boss floor. Both skin maps are hidden first, so ShowUnitModel receives false.
    /// </summary>
    public void CreateEditFloorMap() {
        if (this.isEditFloorMapInitialized) {
            return;
        }

        FloorSkinController.instance.Close();

        Utility.DestroyChildren(uiDirectory[Directory.SampleMap]);
        Utility.DestroyChildren(uiDirectory[Directory.PlayerMap]);
        uiDirectory[Directory.SampleMap].SetActive(false);
        uiDirectory[Directory.PlayerMap].SetActive(false);

        uiDirectory[Directory.EditModeRoot].SetActive(true);

        EditFloorProcess.instance.ShowUnitModel( uiDirectory[Directory.PlayerMap].activeSelf );

        Utility.DestroyChildren(uiDirectory[Directory.EditModeRoot]);

        this.Load();
        EditFloorSceneController.instance.Open();

        EditFloorProcess.instance.CreateUnitModel();

        FloorManager.instance.SetCameraToBossFloor();
        this.isEditFloorMapInitialized = true;
    }

    /// <summary>
    /// Switches to the skin preview. It marks the edit map for rebuilding, hides the edit root, and
    /// fills the player map and the sample map with floors in the skin of the shop item being
    /// viewed. Only the player map is left active. Each floor's parts are updated against its own
    /// list, so gates follow the layout of that map.
    /// </summary>
    public void OpenFloorSkin(bool isFirst = false) {
        isEditFloorMapInitialized = false;
        uiDirectory[Directory.EditModeRoot].SetActive(false);

        EditFloorSceneController.instance.Close();

        Utility.DestroyChildren(uiDirectory[Directory.SampleMap]);
        Utility.DestroyChildren(uiDirectory[Directory.PlayerMap]);

        FloorSkinController.instance.Open();

        Transform parent;

        uiDirectory[Directory.SampleMap].SetActive(false);
        uiDirectory[Directory.PlayerMap].SetActive(true);

        EditFloorProcess.instance.ShowUnitModel( uiDirectory[Directory.PlayerMap].activeSelf );

        List<FloorDesc> playerList = FloorDataHelper.GetAlllFloorDesc();
        foreach (FloorDesc desc in playerList) {
            // The preview skin is written into each descriptor; Load sets the skin again on its
            // next run.
            desc.skin = EditFloorProcess.instance.shopItemInfo.master.skin_id;
            parent = uiDirectory[Directory.PlayerMap].transform;
            Floor floor = Floor.Create(desc, parent);
            floor.UpdateParts( playerList );
        }

        foreach (FloorDesc sample in this.sampleFlooMap) {
            sample.skin = EditFloorProcess.instance.shopItemInfo.master.skin_id;
            parent = uiDirectory[Directory.SampleMap].transform;
            Floor floor = Floor.Create(sample, parent);
            floor.UpdateParts( this.sampleFlooMap );
        }

        EditFloorProcess.instance.CreateUnitModel();

        SetCameraToBossFloor();
    }

    /// <summary>
    /// Flips the active state of both maps, so from OpenFloorSkin's layout (player map on, sample
    /// map off) it swaps them. The camera then uses the sample list when the sample map is visible,
    /// and passes null otherwise.
    /// </summary>
    public void ChangeFloorView(){

        uiDirectory[Directory.SampleMap].SetActive(!uiDirectory[Directory.SampleMap].activeSelf);
        uiDirectory[Directory.PlayerMap].SetActive(!uiDirectory[Directory.PlayerMap].activeSelf);

        EditFloorProcess.instance.ShowUnitModel( uiDirectory[Directory.PlayerMap].activeSelf );

        SetCameraToBossFloor(uiDirectory[Directory.SampleMap].activeSelf ? this.sampleFlooMap : null);
    }

    /// <summary>
    /// A selected unit gets ApplyPosition before the request is built. The request carries every
    /// descriptor's id and [gridX, gridZ] only, not its pattern. The spinner is stopped and the
    /// callback runs only when the reply's err is None.
    /// </summary>
    public void SaveFloor(System.Action callback) {
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        // When saving is refused the spinner started above is stopped and the callback is not
        // called.
        if (!FloorChecker.CanSave()) {
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            return;
        }

        // 編集中のユニットがあったらクリアしておく
        if (TALDAREN.FloorController.instance.selected != null) {
            TALDAREN.FloorController.instance.selected.ApplyPosition();
        }

        UserFloorsEdit.Request request = new UserFloorsEdit.Request();
        request.time = Clock.instance.GetTime();

        List<FloorDesc> alllFloorDesc = FloorDataHelper.GetAlllFloorDesc();
        foreach (FloorDesc desc in alllFloorDesc) {
            UserFloorsEdit.Floors floors = new UserFloorsEdit.Floors();
            floors.user_floor_id = desc.id;
            floors.place = new int[] { desc.gridX, desc.gridZ };
            request.floors.Add( floors );
        }


        BrisanixServiceManager.service.gsConnection.UserFloorsEdit(request, (response, err) => {
            if (err == AsyncRequestError.None) {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                callback.Invoke();
            }
        });
    }

    /// <summary>
    /// Changes a placed floor's pattern by setting patternID on its descriptor, destroying the old
    /// object and spawning a new one under the same key. A key missing from floorObjects throws
    /// KeyNotFoundException at the indexer. Only the object and descriptor change; grid state and
    /// LogicGrid are left as they are.
    /// </summary>
    public void ReplaceFloorObject(int floorID, int floorType) {
        string key = floorID.ToString();
        Floor floor = this.floorObjects[key];
       FloorDesc desc = floor.GetComponent<Floor>().desc;
        desc.patternID = floorType;

        this.floorObjects.Remove(key);
        Destroy(floor.gameObject);

        Floor newFloor = Floor.Create(desc);
        this.floorObjects.Add(key, newFloor);
        newFloor.UpdateParts();
    }

    /// <summary>
    /// Passes targetMap (null by default) to FindFloorDesc for the Boss pattern and aims the camera
    /// at that floor's cell.
    /// </summary>
    public void SetCameraToBossFloor( List<FloorDesc> targetMap = null ){
        FloorDesc bossDesc = FloorDataHelper.FindFloorDesc(FloorPatternType.Boss, targetMap);
        SetCameraToTarger(bossDesc.gridX, bossDesc.gridZ);
    }

    /// <summary>
    /// Looks up the floor by id and aims the camera at the world center of its cell at the camera's
    /// maxAngle.
    /// </summary>
    public void SetCameraToTarger(int floorID) {
        FloorDesc desc = FloorDataHelper.GetFloorDesc(floorID);
        Vector3 position = FloorGridUtil.GridCenter2World(desc.gridX, desc.gridZ);
        CameraCtrl.instance.LookAt(position, CameraCtrl.instance.maxAngle);

    }

    public void SetCameraToTarger(int x, int z) {
        Vector3 position = FloorGridUtil.GridCenter2World(x, z);
        CameraCtrl.instance.LookAt(position, CameraCtrl.instance.maxAngle);

    }

    #region Floor Cost
    /// <summary>
    /// Zeroes totalUnitCost in every cell and leaves floorID untouched.
    /// </summary>
    private void ClearGridCost(){
        for (int x = 0; x < floorGridState.GetLength(0); ++x) {
            for (int z = 0; z < floorGridState.GetLength(1); ++z) {
                floorGridState[x, z].totalUnitCost = 0;
            }
        }
    }

    /// <summary>
    /// Rebuilds each cell's totalUnitCost from scratch. Every logic unit adds its building's
    /// floor_cost to the floor cell that contains its logic position; for example, units with
    /// floor_cost 3 and 5 on one cell give a total of 8. A unit whose floor cell falls outside the
    /// array throws IndexOutOfRangeException.
    /// </summary>
    public void RefreshFloorCost(){
        this.ClearGridCost();
        List<LogicUnit> allUnit = LogicDataBase.instance.GetAllUnit();
        foreach (LogicUnit unit in allUnit) {
            BuildingMaster buildingMaster = WorkerMasterData.instance.buildingMaster[unit.unitType];
            GridVector2 floorGrid = FloorGridUtil.LogicGrid2FloorGrid(unit.x, unit.z);
            this.floorGridState[floorGrid.x, floorGrid.z].totalUnitCost += buildingMaster.floor_cost;
        }
    }

    /// <summary>
    /// Tells whether the unit, at its current gridX/gridZ, fits within the capacity of the floor
    /// under it, and stores the resulting cost and capacity in the dest fields. An off-grid or
    /// floorless cell returns false with both fields set to 0.
    /// </summary>
    public bool HasFloorCostForSetUnit(Unit unit) {
        GridVector2 floorGrid = FloorGridUtil.LogicGrid2FloorGrid(unit.gridX, unit.gridZ);
        if (FloorGridUtil.IsInsideGrid(floorGrid.x, floorGrid.z) == false) {
            this.destFloorCost = 0;
            this.destFloorCapacity = 0;
            return false;
        }

        int floorID = this.floorGridState[floorGrid.x, floorGrid.z].floorID;
        if (floorID == Empty) {
            this.destFloorCost = 0;
            this.destFloorCapacity = 0;
            return false;
        }

        int destFloorCost = 0;
        BuildingMaster buildingMaster = WorkerMasterData.instance.buildingMaster[unit.unitType];
        // A temporary unit's cost is added to the cell total unconditionally.
        if (unit.isTemporary) {
            destFloorCost = this.floorGridState[floorGrid.x, floorGrid.z].totalUnitCost + buildingMaster.floor_cost;
        } else {
            // A placed unit is already counted at its logic position, so its cost is added only
            // when the target floor cell differs. For a cost-3 unit, a target cell totalling 8
            // stays 8 if the unit is already there and becomes 11 otherwise.
            int logicX = 0, logicZ = 0;
            logicX = unit.logic.x;
            logicZ = unit.logic.z;

            GridVector2 currentFloorGrid = FloorGridUtil.LogicGrid2FloorGrid(logicX, logicZ);
            destFloorCost = this.floorGridState[floorGrid.x, floorGrid.z].totalUnitCost;
            if (currentFloorGrid.x != floorGrid.x || currentFloorGrid.z != floorGrid.z) {
                destFloorCost += buildingMaster.floor_cost;
            }
        }
        this.destFloorCost = destFloorCost;

        uint maxUnitsCost = FloorDataHelper.GetFloorDesc(floorID).maxUnitsCost;
        this.destFloorCapacity = (int)maxUnitsCost;
        // Inclusive check: a cost of 10 fits a maxUnitsCost of 10.
        if (destFloorCost <= maxUnitsCost) {
            return true;
        }
        return false;
    }
    #endregion

    #region bottom button.
    /// <summary>
    /// Returns null when no floor is stored under id's string.
    /// </summary>
    public GameObject GetFloorObject( int id ){
        if (this.floorObjects == null) {
            return null;
        }
        Floor findFloor = null;
        this.floorObjects.TryGetValue(id.ToString(), out findFloor);
        return findFloor == null ? null : findFloor.gameObject;
    }

    /// <summary>
    /// Converts the stored descriptors into master floor rows, with y taken from gridZ and rotation
    /// fixed at 0. It returns null when there are no floors or when any descriptor is null, and any
    /// rows already built are then discarded.
    /// </summary>
    public InitialFloorUnitsMaster.Floor[] ConvertFloorInfo2InitFloorMasterData(){
        if (FloorDataHelper.GetAlllFloorDesc().Count <= 0) {
            return null;
        }
        List<InitialFloorUnitsMaster.Floor> list = new List<InitialFloorUnitsMaster.Floor>();
        List<FloorDesc> allFloorDesc = FloorDataHelper.GetAlllFloorDesc();
        foreach (FloorDesc desc in allFloorDesc) {
            if (desc == null) {
                return null;
            }

            InitialFloorUnitsMaster.Floor floor = new InitialFloorUnitsMaster.Floor();
            floor.id = desc.id;
            floor.floor_id = desc.patternID;
            floor.x = desc.gridX;
            floor.y = desc.gridZ;
            floor.rotation = 0;
            list.Add(floor);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Floors with no entry report 0.
    /// </summary>
    public int GetInventoryFloorCost(int floorID){
        int result = 0;
        if (this.inventoryFloorCosts.ContainsKey(floorID)) {
            result = this.inventoryFloorCosts[floorID];
        }
        return result;
    }

    public uint GetMaxUnitsCost( int floorID ){
        return FloorDataHelper.GetFloorDesc( floorID ).maxUnitsCost;
    }

    /// <summary>
    /// Rebuilds inventoryFloorCosts from the BrisanixUnit components under the default unit folder.
    /// Units without a floor cost, units in the inventory, and units over a cell with floor id 0
    /// are skipped. When the folder is null, the previous totals are kept.
    /// </summary>
    public void RefreshInventoryFloorCost(){
        GameObject unitFolder = UnitManager.instance.GetDefaultUnitFolder();

        if( unitFolder != null ){
            this.inventoryFloorCosts.Clear();

            BrisanixUnit[] units = unitFolder.GetComponentsInChildren<BrisanixUnit>();

            foreach( BrisanixUnit u in units ){
                if( !u.hasFloorCost || u.inInventory )
                    continue;

                GridVector2 fGridPos = FloorGridUtil.LogicGrid2FloorGrid( u.gridX, u.gridZ );
                int fID = FloorGridUtil.GetFloorID( fGridPos.x, fGridPos.z );
                
                if( fID == 0 )
                    continue;
                
                if( !this.inventoryFloorCosts.ContainsKey( fID ) )
                    this.inventoryFloorCosts.Add( fID, 0 );
                
                this.inventoryFloorCosts[ fID ] = this.inventoryFloorCosts[ fID ] +  u.logic.floorCost;
            }
        }
    }

    /// <summary>
    /// True when no floor's summed cost exceeds its maxUnitsCost; equal values pass, and an empty
    /// dictionary gives true.
    /// </summary>
    public bool CanSaveInventory(){
        bool canSave = true;

        foreach( KeyValuePair< int, int > kp in this.inventoryFloorCosts ){
            if( kp.Value > FloorDataHelper.GetFloorDesc( kp.Key ).maxUnitsCost ){
                canSave = false;
                break;
            }
        }

        return canSave;
    }
    #endregion
}
