/*
 * Keeps a grid-placed unit's scene object in step with its logic model: it places the transform at
 * the centre of the unit's footprint, rotates the model, fence and collider by direction, and
 * pushes moves to or pulls positions from the logic object. Selection can run a unit-specific
 * action first, such as a forge animation or a resource collection. While that action is pending,
 * isSelectActionSemaphore blocks further selection. A static counter hands out unit IDs.
 */
using UnityEngine;
using System.Collections;
using Worker;
using TALDAREN.Logic;


namespace TALDAREN
{
	public class Unit : UnitStatus
	{
		/// <summary>
		/// Shared by every unit. GetNewUnitID returns the current value and then increments it, so
		/// the first call returns 1000 and leaves 1001.
		/// </summary>
		static int newUnitID = 1000;	// original value is 1000.

        public delegate void Action();

        /// <summary>
        /// Select raises OnSelect only when the unit changes from unselected to selected. Deselect
        /// raises OnDeselect on every call.
        /// </summary>
        public event Action OnSelect;
        public event Action OnDeselect;

		private BoxCollider colliderCache = null;
		/// <summary>
		/// Collider size stored as it would be at direction 0, so RefreshUnitModel can rebuild the
		/// rotated size from it.
		/// </summary>
		private Vector3 colliderSizeCache;
		
		protected Renderer[] renderers;
		protected Hashtable originalMaterialColors;
		
		private bool selected = false;

		private float blinkTime = 0f;

		protected float attackRangeMax;
		public GameObject maxRangeLoopEffectPrefab;
		public GameObject maxRangeOutEffectPrefab;
		protected float attackRangeMin;
		public GameObject minRangeLoopEffectPrefab;
		public GameObject minRangeOutEffectPrefab;

		public float blinkCycleTime = 1.0f;
		
		public void Start()
		{
			base.Start();
			ResetPosition();
			
			// The collider is added only for tombs and for units whose defaultUnit is not None.
			// With grid size w, its centre is at -0.125w and its height is 0.25w, so the box spans
			// from -0.25w up to 0 under a footprint of gridW by gridH cells.
			if (isTomb || defaultUnit != (int)BrisanixUnitTypes.None) {
				int gridW, gridH;
				GetUnitSize(out gridW, out gridH);
				
				float width = GridUtil.gridSize;
				
				colliderCache = gameObject.AddComponent<BoxCollider>();
				colliderCache.center = new Vector3(0f, width * -0.125f, 0f);
				colliderCache.size = new Vector3(gridW * width, width * 0.25f, gridH * width);
				
				// If the unit starts at direction 1, the x and z sizes are swapped before storing.
				// A 2-by-3 box stored as 3-by-2 then comes back as 2-by-3 when RefreshUnitModel
				// runs at direction 1.
				colliderSizeCache.x = (direction == 0) ? colliderCache.size.x : colliderCache.size.z;
				colliderSizeCache.y = colliderCache.size.y;
				colliderSizeCache.z = (direction == 0) ? colliderCache.size.z : colliderCache.size.x;
				
				colliderCache.isTrigger = true;
				SendMessage("OnUnitStart", unitType);
			}
		}
		
		protected virtual void Update()
		{
		}
		
		public static int GetNewUnitID ()	{	return newUnitID++;		}
		/// <summary>
		/// Returns the next ID to be handed out, not the last one issued.
		/// </summary>
		public static int GetLastUnitID ()	{	return newUnitID;		}
		public static void SetNewUnitID (int id)
		{
			newUnitID = id;
		}
		
		/// <summary>
		/// Returns false while a select action is pending, during a fade-out or a scene load, and
		/// for tombs, which notify the tomb manager instead. Returns true when the unit was already
		/// selected, without running anything again.
		/// </summary>
		public virtual bool Select()
		{
			if (isSelectActionSemaphore) {
				return false;
			}

			if(WipeCtrl.instance.IsFadeingOut()) {
				return false;
			}

			if (WipeCtrl.instance.IsFadeingOut() || SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.currentState == BrisanixSceneChangeManager.State.Loading) {
				return false;
			}
			
			if (isTomb) {
				SingletonMonoBehaviour<BrisanixTombManager>.instance.OnTombSelected();
				return false;
			}
			
			if (!selected)
			{
				if(SingletonMonoBehaviour<GameController>.instance.enableTouchAction && _logic != null)	{
					runSelectUnitAction();
					// The action may have started a forge animation or a collection; in that case
					// the unit is left unselected.
					if (isSelectActionSemaphore) {
						return false;
					}
				}

				selected = true;
				OnSelect();
		
				if(GetComponent<Animation>())
				{
					GetComponent<Animation>().Play();
				}

				SetRangeEffect(true);
			}
			return true;
		}

		/// <summary>
		/// Forge units are checked first: StartAnimation hides the balloon and plays the finish
		/// event with the crafted tier, while ShowEqiuipmentDialog hands off to the forge manager.
		/// Both set the semaphore and return, which skips the resource branch.
		/// </summary>
		protected virtual void runSelectUnitAction()
		{
			switch(_logic.unitType){
			case (int)BrisanixUnitTypes.Forge:
				var _logicFrg = (BrisanixLogicUForge)_logic;
				switch (_logicFrg.GetSelectAction()) {
				case BrisanixLogicUForge.SelectAction.StartAnimation:
					isSelectActionSemaphore = true;

					var forgeFinishEventPlay = GetComponent<ForgeFinishEventPlay>();
					var equipmentIdx = _logicFrg.GetCreatedEquipmentTier();
					_logicFrg.isFinishedAnimationWorking = true;

					compBallon.show = false;
					forgeFinishEventPlay.Play(equipmentIdx);
					return;

				case BrisanixLogicUForge.SelectAction.ShowEqiuipmentDialog:
					isSelectActionSemaphore = true;

					SingletonMonoBehaviour<BrisanixForgeManager>.instance.OnForgingAnimationFinished(this);
					return;
				default:
					break;
				}
				break;
			default:
				break;
			}

			switch(_logic.buildingType){
			case (int)BuildingTypes.ResourceGenerators:	// resource producers (building id / 1000)
				var canCollect = Collect();
				if (canCollect) {
					var nowResourceVal = (long)0;
					var resourceType = 0;
					var maxResource = (long)0;
					var haveResource = (long)0;
					switch(_logic.unitType) {
					case (int)BrisanixUnitTypes.Mine:
						nowResourceVal = logic.GetStock(ResourceType.Gold);
						haveResource   = Singleton<TALDAREN.Logic.LogicResource>.instance.GetStock(ResourceType.Gold);
						maxResource    = Singleton<TALDAREN.Logic.LogicResource>.instance.GetCapacity(ResourceType.Gold);
						resourceType   = 0;
						break;
					case (int)BrisanixUnitTypes.ManaProcessor:
						nowResourceVal = logic.GetStock(ResourceType.Mana);
						haveResource   = Singleton<TALDAREN.Logic.LogicResource>.instance.GetStock(ResourceType.Mana);
						maxResource    = Singleton<TALDAREN.Logic.LogicResource>.instance.GetCapacity(ResourceType.Mana);
						resourceType   = 1;
						break;
					default:
						break;
					}
					// The popup shows no more than the free storage. For example, with 300 stocked
					// here, 900 held and a capacity of 1000, the sum of 1200 exceeds the cap and
					// 100 is shown. Unit types other than Mine and ManaProcessor keep all values
					// at zero and show 0.
					var nwVal = nowResourceVal + haveResource;
					if ( nwVal > maxResource ) {
						SingletonMonoBehaviour<CollectionValueManager>.instance.SetCollectionValue((maxResource - haveResource).ToString(), this.transform, resourceType);
					} else {
						SingletonMonoBehaviour<CollectionValueManager>.instance.SetCollectionValue(nowResourceVal.ToString(), this.transform, resourceType);
					}
				}
				// A successful collect sets the semaphore, so Select refuses this time.
				isSelectActionSemaphore = canCollect;
				break;
			default:
				break;
			}
		}

		public virtual void Deselect()
		{
			selected = false;
			OnDeselect ();
			SetRangeEffect(false);
		}

		public bool SetGridPosition(int x, int z)
		{
			// Centres the model on the footprint. For example, x=4 with sizeX=2 maps to grid
			// coordinate 5.0.
			transform.position = GridUtil.Grid2World(x + sizeX * 0.5f, z + sizeZ * 0.5f);
			gridX = x;
			gridZ = z;
			return true;
		}

		public virtual bool CanPlaceUnit()
		{
			// インベントリモードの場合、未配置にいない配置先かを判断
			if (SingletonMonoBehaviour<InventoryController>.instance.isOpen) {
				return CanPlaceUnit_InventoryMode(gridX,gridZ,null);
			} else {
				return CanPlaceUnit(gridX, gridZ) == PlaceUnitError.Null;
			}
		}

		/// <summary>
		/// The checks run in order and the first failure wins: no logic floor, a floor with
		/// patternID 2, the floor cost, then a fence overlap. A unit without a logic object is
		/// tested through CanPlaceTmpUnit with defaultUnit.
		/// </summary>
		public virtual PlaceUnitError CanPlaceUnit(int x, int z)
		{
			var desc = FloorDataHelper.FindFloorDesc(GridType.Logic, x, z, null);

			if(desc ==null) {
				return PlaceUnitError.NotFreeLogicGrid;
			}

			if(desc != null && desc.patternID == 2) {
				return PlaceUnitError.StartFloorCantSet;
			}

			if(SingletonMonoBehaviour<FloorManager>.instance.HasFloorCostForSetUnit (this) == false)
			{
				return PlaceUnitError.FloorCostOver;
			}

			if (_logic == null)
			{
				return TALDAREN.Logic.LogicUnit.CanPlaceTmpUnit(x, z, defaultUnit) ? PlaceUnitError.Null : PlaceUnitError.FenceOverrap;
			}
			return _logic.CanPlaceUnit(x, z, direction) ? PlaceUnitError.Null : PlaceUnitError.FenceOverrap;
		}

		public virtual bool CanMove()
		{
			// Tombs never move. Units with a logic object need movable equal to 1 in the building
			// master, and units without one are always movable.
			if(isTomb == true){		return false;			}
			BuildingMaster _mst = Worker.WorkerMasterData.instance.buildingMaster[unitType];
			if(_logic != null && _mst.movable != 1)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Does nothing for temporary, tomb or broken units. If the logic already holds this
		/// position and direction, it only notifies the builders. Otherwise it runs the move
		/// command as a coroutine and, on failure, snaps back to the logic's position through
		/// ResetPosition.
		/// </summary>
		public virtual void ApplyPosition()
		{
			if (isTemporary || isTomb) 
			{
				return;
			}
			if (logic.status == TALDAREN.Logic.LogicUnitStatus.Broken) 
			{
				return;
			}
			
			if(logic.x == gridX && logic.z == gridZ && logic.direction == direction) 
			{
				SingletonMonoBehaviour<BuildersManager>.instance.NotifyChangePosition(gameObject);
			} 
			else {
				Unit unit = GetComponent<BrisanixUnit>();
				StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.Move(unit, (isSuccess) =>
				{
					if (isSuccess) {
						SingletonMonoBehaviour<BuildersManager>.instance.NotifyChangePosition(gameObject);
					} else {
						ResetPosition();
					}
				}));
			}
		}
		
		public virtual void ResetPosition()
		{
			if (isTemporary) {
				return;
			}
			// Tombs keep their own grid coordinates. Other units copy the position and direction
			// from the logic object.
			if (isTomb){
				SetGridPosition(gridX,gridZ);
			} else {
				SetGridPosition(logic.x, logic.z);
				ResetDirection();

				SingletonMonoBehaviour<BuildersManager>.instance.NotifyChangePosition(gameObject);
			}
		}
		
		/// <summary>
		/// Works only on temporary units. It restores a logic object for defaultUnit under unitID,
		/// constructs it at x and z, then runs Setup before ResetPosition. Returns false for any
		/// other unit.
		/// </summary>
		public bool Create(int unitID, int x, int z)
		{
			if (!isTemporary)
			{
				return false;
			}
			
			LogicUnit logic = BrisanixLogicUnitFactory.instance.RestoreUnit(defaultUnit, unitID);
			logic.Construct(defaultUnit, x, z);

			Setup(unitID);

			ResetPosition();

			return true;
		}
		
		/// <summary>
		/// Overridden hook: Select passes true and Deselect passes false.
		/// </summary>
		protected virtual void SetRangeEffect(bool enable) {}
		
		public bool inInventory { get; set; }

		/// <summary>
		/// Returns Success whenever CanMove passes. The GameController result is only stored in
		/// inInventory, and the call is skipped once it is true.
		/// </summary>
		public TALDAREN.Logic.CommandResult IntoInventory () {
			if(!CanMove())	{ return CommandResult.Failed; }
			if (inInventory == false) {
				inInventory = SingletonMonoBehaviour<GameController>.instance.IntoInventory (this);
			}
			return CommandResult.Success;
		}

		public bool CanPlaceUnit_InventoryMode(int gridX,int gridZ,int? direction_)
		{
			var floorGridPosition = FloorGridUtil.LogicGrid2FloorGrid(gridX,gridZ);
			if( FloorGridUtil.IsInsideGrid( floorGridPosition.x , floorGridPosition.z) == true ){
				int floorID = FloorGridUtil.GetFloorID(floorGridPosition.x,floorGridPosition.z,null);
				// The floor rejects the unit only when floorID, maxCost and cost are all positive
				// and cost exceeds maxCost, for example 12 against 10. Otherwise the normal
				// placement check decides.
				if(floorID>0){
					int maxCost = (int)SingletonMonoBehaviour<FloorManager>.instance.GetMaxUnitsCost(floorID);
					if(maxCost>0){
						int cost = SingletonMonoBehaviour<FloorManager>.instance.GetInventoryFloorCost(floorID);
						if(cost>0){
							if(cost>maxCost){
								return false;
							}
						}
					}
					
				}
			}
			// 下記は通常の配置可能かどうか。
			if( logic == null ) {
				return  TALDAREN.Logic.LogicUnit.CanPlaceTmpUnit ( gridX, gridZ,defaultUnit);
			}
			// A null direction_ falls back to the unit's current direction.
			return logic.CanPlaceUnit (gridX,gridZ,direction_.HasValue ? direction_.Value : direction );
		}
		
		public void ChangeDirection()
		{
			// Toggles between 0 and 1. The position is then recomputed and the model, fence and
			// builders are refreshed.
			direction = direction == 0 ? 1 : 0;
			
			transform.position = GridUtil.Grid2World(gridX + sizeX * 0.5f, gridZ + sizeZ * 0.5f);
			
			RefreshUnitModel();
			RefreshFence();
			RefreshPixie();
			
			changedOrientation = true;
		}
		
		public void RefreshDirection()
		{
			transform.position = GridUtil.Grid2World(gridX + sizeX * 0.5f, gridZ + sizeZ * 0.5f);
			
			RefreshUnitModel();
			RefreshFence();
			RefreshPixie();
		}
		
		public void ResetDirection()
		{
			direction = logic.direction;
			transform.position = GridUtil.Grid2World(gridX + sizeX * 0.5f, gridZ + sizeZ * 0.5f);
			
			RefreshUnitModel();
			RefreshFence();
			RefreshPixie();
		}
		
		private void RefreshUnitModel()
		{
			var unitModel = gameObject.transform.FindChild(UnitManager.unitModelName);
			if(unitModel != null)
			{
				Utility.SetDirection(unitModel, direction);
			}
			
			// 当たり判定を回転する
			if(colliderCache != null)
			{
				colliderCache.size = new Vector3(
					(direction == 0) ? colliderSizeCache.x : colliderSizeCache.z,
					colliderCache.size.y,
					(direction == 0) ? colliderSizeCache.z : colliderSizeCache.x
				);
			}
		}
		
		private void RefreshFence()
		{
			var fence = gameObject.transform.FindChild("Fence");
			if(fence != null)
			{
				Utility.SetDirection(fence, direction);
			}
		}
		
		private void RefreshPixie()
		{
			// Builders are not notified when no BuildersManager instance exists.
			if (null == SingletonMonoBehaviour<BuildersManager>.instance)
			{
				return;
			}
			SingletonMonoBehaviour<BuildersManager>.instance.NotifyChangeDirection(gameObject, direction);
		}
	}
}
