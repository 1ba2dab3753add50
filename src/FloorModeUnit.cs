/*
 * Places a unit model in the floor edit view from a cached unit descriptor. Its logic position is
 * the owning floor's logic-grid origin plus the unit's room offset, recomputed on every read.
 * Setup stores the descriptor that every other member reads, so it must run first, and it centers
 * the transform over the unit's footprint. Units with a builder at work get a fence child sized to
 * the footprint, and listeners on the object receive OnUnitStart and OnCreated messages.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

public class FloorModeUnit : MonoBehaviour,IUnit {
    public int floorID { get { return this.cacheUnitDesc.floorID; } }

    public int unitID { get { return this.cacheUnitDesc.unitID; } }

    public int unitType { get { return this.cacheUnitDesc.unitType; } }

    public int level { get { return cacheUnitDesc.lv; } }

    public Transform unitTransform { get { return this.transform; } }

    /// <summary>
    /// For example, a floor whose logic origin is (20, 10) with roomGrid (3, 4) gives (23, 14).
    /// </summary>
    public GridVector2 logicGrid{
        get{
            FloorDesc desc = FloorDataHelper.GetFloorDesc( this.cacheUnitDesc.floorID );
            GridVector2 floorLogicPos = FloorGridUtil.FloorGrid2LogicGrid( desc.gridX, desc.gridZ );
            floorLogicPos.x += this.cacheUnitDesc.roomGrid.x;
            floorLogicPos.z += this.cacheUnitDesc.roomGrid.z;
            return floorLogicPos;
        }
    }

    public EditFloorProcess.CacheFloorInfo.UnitDesc cacheUnitDesc;

    /// <summary>
    /// Stock divided by capacity for the logic unit with this unitID; returns 1.0 when no such unit
    /// exists and 0 when capacity is zero or less.
    /// </summary>
    public float GetStockCapacityRatio( ResourceType resourceType ){
        LogicUnit unit = LogicDataBase.instance.GetUnitObject( this.unitID );
        if( unit == null ){
            return 1.0f;
        }

        float capacity = unit.GetCapacity( resourceType );
        float stock = unit.GetStock( resourceType );
        if(capacity <= 0){
            return 0;
        }
        return stock / capacity;
    }
    
    private void Start(){
        this.SendMessage( "OnUnitStart", this.unitType, SendMessageOptions.DontRequireReceiver );
    }

    public void Setup( EditFloorProcess.CacheFloorInfo.UnitDesc desc ){
        this.cacheUnitDesc = desc;

        // The half-size offset puts the model at the footprint's center: a 2x3 unit at (23, 14) is
        // placed at grid (24, 15.5).
        this.transform.position = GridUtil.Grid2World(this.logicGrid.x + cacheUnitDesc.sizeX * 0.5f, this.logicGrid.z + cacheUnitDesc.sizeZ * 0.5f);

        if( cacheUnitDesc.isBuilderWorking ){
            this.InstanceFence();
        }

        if( cacheUnitDesc.buildingType != -1 ){
            this.SendMessage( "OnCreated", SendMessageOptions.DontRequireReceiver );
        }
    }

    /// <summary>
    /// A given grid is taken as the floor's logic origin and roomGrid is added to it; with no
    /// argument, the model goes back to its stored floor's position.
    /// </summary>
    public void FollowPosition( GridVector2? grid = null ){
        GridVector2 floorLogicPos = new GridVector2();
        if ( grid != null ) {
            floorLogicPos = new GridVector2(grid.Value.x + this.cacheUnitDesc.roomGrid.x, grid.Value.z + this.cacheUnitDesc.roomGrid.z );
        }  else {
            floorLogicPos = this.logicGrid;
        }
        this.transform.position = GridUtil.Grid2World(floorLogicPos.x + cacheUnitDesc.sizeX * 0.5f, floorLogicPos.z + cacheUnitDesc.sizeZ * 0.5f);
    }

    private bool InstanceFence(){
        string path = "Buildings/Bld_fence_[size_x]x[size_z]_prefab";
        // Facing NorthWest swaps the sizes in the path, so a 2x3 unit loads the 3x2 fence prefab.
        if (cacheUnitDesc.direction == GridDirection.NorthWest) {
            path = path.Replace("[size_x]", this.cacheUnitDesc.sizeZ.ToString());
            path = path.Replace("[size_z]", this.cacheUnitDesc.sizeX.ToString());
        }else {
            path = path.Replace("[size_x]", this.cacheUnitDesc.sizeX.ToString());
            path = path.Replace("[size_z]", this.cacheUnitDesc.sizeZ.ToString());
        }
        GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(path);
        if (null == prefab) {
            return false;
        }
        GameObject fence = Object.Instantiate(prefab) as GameObject;
        if (null == fence)
            return false;

        fence.transform.parent = this.gameObject.transform;
        fence.name = "Fence";
        
        Utility.SetDirection(fence.transform, cacheUnitDesc.direction);
        // Keeps the prefab's height and centers it horizontally on the unit.
        fence.transform.localPosition = new Vector3(0,fence.transform.localPosition.y,0);
        return true;
    }
}
