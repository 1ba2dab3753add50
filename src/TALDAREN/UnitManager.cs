/*
 * Keeps one shared UnitManager that builds, places, finds and removes unit GameObjects in the
 * scene, and answers logic-side questions about units, build costs and quests. Creation loads a
 * box prefab, attaches a model prefab chosen from the building master data, names the root
 * "Unit_<id>_<type><suffix>" and parents it under a tagged container. FindUnit, Move and
 * DeleteUnit later locate units only by parsing that name inside the container, so the naming in
 * CreateInternalProcess and the regex in FindUnit must stay in step. Grid cells become world
 * positions by centring on the building footprint before GridUtil.Grid2World.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TALDAREN.Logic;
using Worker;

namespace TALDAREN
{
	public class UnitManager
	{
		private static UnitManager __instance = null;

		/// <summary>
		/// Built on first access and then reused, so every caller shares the same manager and its
		/// default container tag.
		/// </summary>
		public static UnitManager instance
		{
			get
			{
				if (__instance==null)
				{
					__instance = new UnitManager ();
				}
				return __instance;
			}
		}

		public static string unitModelName = "UnitModel";
		public static string unitDebriTag = "UnitDebri";
		private string defaultUnitContainerTag = "Unit Folder"; // unit folder
		
		/// <summary>
		/// Input for creating, moving or deleting one unit; x and z are grid cells, an empty
		/// containerTag means the default folder, and an lv of zero or less is read as level 1 on
		/// creation.
		/// </summary>
		public class Desc
		{
			public int unitID;
			public int unitType;
			public string suffix;
			public string containerTag;
			public int x;
			public int z;
			public int lv;
			public int direction;
			public string tombPrefab;
		}
		
		public UnityEngine.GameObject
		GetDefaultUnitFolder()
		{
			return UnityEngine.GameObject.FindGameObjectWithTag(defaultUnitContainerTag);
		}
		
		/// <summary>
		/// Desc's suffix wins over the config one, and the underscore is added only when some
		/// suffix is left: config "a" with desc "b" gives "_b", and both empty gives "".
		/// </summary>
		public string GetSuffix( UnitManager.Desc desc )
		{
			string result = TALDARENConfig.instance.unitNameSuffix;
			if(desc != null && !string.IsNullOrEmpty(desc.suffix)) {
				result = desc.suffix; //we should prefer desc's suffix rather than TaldarenConfig's one
			}

			if(string.IsNullOrEmpty(result))
			{
					return string.Empty;
			}
			return "_" + result;
		}

		
		/// <summary>
		/// OnCreated is sent only after the unit is fully built, named, parented and given default
		/// data, so receivers see a finished unit; a null desc returns null with no message.
		/// </summary>
		public UnityEngine.GameObject Create( UnitManager.Desc desc )
		{
			if( desc == null )
			{
			    return null;
			}

			UnityEngine.GameObject newUnit = null;
			
			// create base
			newUnit = CreateInternalProcess(desc);
			
			newUnit.SendMessage("OnCreated");

			return newUnit;
		}
		
		public UnityEngine.GameObject CreateAndMove( UnitManager.Desc desc )
		{
			UnityEngine.GameObject newUnit = null;

			// create
			newUnit = Create(desc);

			// Real units whose Unit component is not a tomb initialise themselves from the ID and
			// cell; tombs, temporary units (ID 0) and objects without Unit are placed by Move
			// instead.
			if(newUnit != null) {
				Unit unit = newUnit.GetComponent<Unit>();
				if (unit != null && desc.unitID != 0 && !unit.isTomb) {
					unit.Create(desc.unitID, desc.x, desc.z);
				} else {
					Move(newUnit, desc.unitType, desc.x, desc.z);
				}
			}

			return newUnit;
		}
		
		/// <summary>
		/// Objects without a Unit component are left where they are.
		/// </summary>
		public void Move( UnityEngine.GameObject target, int x, int z )
		{
			Unit unit = target.GetComponent<Unit>();
			if (unit != null) {
				unit.SetGridPosition( x, z );
			} else {
				// do nothing
			}
		}

		/// <summary>
		/// The lookup uses the default container only, whatever containerTag the desc carries; an
		/// unknown ID returns without doing anything.
		/// </summary>
		public void Move( UnitManager.Desc desc )
		{
			UnityEngine.GameObject newUnit = null;

			// find
			newUnit = FindUnit( desc.unitID );
			if( newUnit == null )
			{
				return;
			}

			// move
			Move( newUnit, desc.unitType, desc.x, desc.z );
		}

		public void Move( int unitID, int x, int z )
		{
			UnitManager.Desc desc = new UnitManager.Desc();
			desc.unitID = unitID;
			desc.unitType = 0;
			desc.x = x;
			desc.z = z;
			Move( desc );
		}
		
		public void Move( int unitID, int unitType, int x, int z )
		{
			UnitManager.Desc desc = new UnitManager.Desc();
			desc.unitID = unitID;
			desc.unitType = unitType;
			desc.x = x;
			desc.z = z;
			Move( desc );
		}

		/// <summary>
		/// Without a Unit component the object is centred on its footprint: a building of size 3x2
		/// at cell (10,4) goes to Grid2World(11.5, 5), and type 0 or a type with no master data
		/// uses one cell, giving (10.5, 4.5).
		/// </summary>
		public void Move( UnityEngine.GameObject target, int unitType, int x, int z )
		{
			Unit unit = target.GetComponent<Unit>();
			if (unit != null) {
				unit.SetGridPosition( x, z );
			} else {
				BuildingMaster buildingMaster = null;
				if(unitType != 0) {
					buildingMaster = WorkerMasterData.instance.buildingMaster[ unitType ];
				}
				float size_x = 0.0f;
				float size_z = 0.0f;
				if (buildingMaster != null) {
					size_x = buildingMaster.size_x * 0.5f;
					size_z = buildingMaster.size_z * 0.5f;
				} else {
					size_x = 0.5f;
					size_z = 0.5f;
				}
				target.transform.position = GridUtil.Grid2World( x + size_x, z + size_z );
			}
		}

		// Calc World position with unit type
		public UnityEngine.Vector3 CalcWorldPosition(  int unitType, int x,  int z  )
		{
			BuildingMaster buildingMaster = null;
			if(unitType != 0) {
				buildingMaster = WorkerMasterData.instance.buildingMaster[ unitType ];
			}
			float size_x = 0.0f;
			float size_z = 0.0f;
			if (buildingMaster != null) {
				size_x = buildingMaster.size_x * 0.5f;
				size_z = buildingMaster.size_z * 0.5f;
			} else {
				size_x = 0.5f;
				size_z = 0.5f;
			}

			return GridUtil.Grid2World( x + size_x, z + size_z );
		}
		
		public void DeleteAllUnit( UnityEngine.GameObject container )
		{
			if( container == null )
			{
				return;
			}
			int childCount = container.transform.childCount;
			// Destroy runs at the end of the frame, so the child count and indices stay fixed
			// while this loop walks them.
			for( int i=0; i<childCount; i++ )
			{
				UnityEngine.GameObject obj = container.transform.GetChild(i).gameObject;
				UnityEngine.Object.Destroy( obj );
			}
		}

		/// <summary>
		/// An empty tag does not fall back to the default folder; the null container makes the call
		/// do nothing.
		/// </summary>
		public void DeleteAllUnit( string containerTag )
		{
			UnityEngine.GameObject container = null;
			if(!string.IsNullOrEmpty(containerTag)) {
				container = UnityEngine.GameObject.FindGameObjectWithTag( containerTag );
			}
			DeleteAllUnit(container);
		}

		public void DeleteAllUnit()
		{
			DeleteAllUnit(defaultUnitContainerTag);
		}
		
		/// <summary>
		/// An empty containerTag here reaches FindUnit, which swaps in the default folder.
		/// </summary>
		public void DeleteUnit( UnitManager.Desc desc )
		{
			DeleteUnit(desc.unitID, desc.containerTag);
		}

		public void DeleteUnit( int unitID )
		{
			DeleteUnit( unitID, defaultUnitContainerTag );
		}
		
		public void DeleteUnit( int unitID, string containerTag )
		{
			UnityEngine.GameObject obj = FindUnit(unitID, containerTag);
			if( obj != null )
			{
				UnityEngine.Object.Destroy( obj );
			}
		}

		private UnityEngine.GameObject CreateInternalProcess( UnitManager.Desc desc )
		{
			UnityEngine.GameObject unitObj = null;

			// create root
			UnityEngine.GameObject unitBox = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/BrisanixUnitBox");
			unitObj = UnityEngine.Object.Instantiate( unitBox ) as UnityEngine.GameObject;

			// model
			string prefabName;
			// Tombs take their prefab from the desc because they are not looked up in the building
			// master table.
			if( desc.unitType == (int)BrisanixUnitTypes.Tomb || desc.unitType == (int)BrisanixUnitTypes.HighTomb) {
				prefabName = desc.tombPrefab;
			} else { 
				BuildingMaster buildingMaster = WorkerMasterData.instance.buildingMaster[ desc.unitType ];
				int lv = desc.lv > 0 ? desc.lv : 1;
				prefabName = buildingMaster.GetPrefabName(lv);
			}

			// When the named prefab is not in the cache, a fixed building prefab is used so the
			// unit still has a model; only the found model gets the desc direction.
			UnityEngine.GameObject originalModel = AssetsManager.instance.LoadResourceFromCache<UnityEngine.GameObject>(prefabName);
			if( originalModel != null )
			{
				UnityEngine.GameObject unitModel = UnityEngine.Object.Instantiate( originalModel ) as UnityEngine.GameObject; 
				unitModel.name = UnitManager.unitModelName;
				unitModel.transform.parent = unitObj.transform;
				Utility.SetDirection( unitModel.transform, desc.direction );
			} else {
				originalModel = AssetsManager.instance.LoadResourceFromCache<UnityEngine.GameObject>("Buildings/Bld_clu_gsw_prefab");
				UnityEngine.GameObject unitModel = UnityEngine.Object.Instantiate( originalModel ) as UnityEngine.GameObject; 
				unitModel.transform.parent = unitObj.transform;
				unitModel.name = UnitManager.unitModelName;
			}

			// set layer
			{
				UnityEngine.Transform unitTransform = unitObj.transform;
				int childCount = unitTransform.childCount;
				// Every direct child of the root, the model and anything the box prefab brings,
				// goes to layer 9.
				for( int i=0; i<childCount; i++ )
				{
					UnityEngine.GameObject obj = unitTransform.GetChild(i).gameObject;
					obj.layer = 9;
				}
			}

			// name
			if( desc.unitID != 0 )
			{
				// FindUnit reads the ID back from this name, so it must start with "Unit_" and the
				// ID; ID 0 gives "TemporaryUnit", which FindUnit never matches.
				unitObj.name = "Unit_" + desc.unitID + "_" + desc.unitType + this.GetSuffix(desc);
			}
			else
			{
				unitObj.name = "TemporaryUnit";
			}
			
			// target container
			UnityEngine.GameObject container = null;

			string containerTag = desc.containerTag;
			if( string.IsNullOrEmpty(desc.containerTag) )
			{
			    containerTag = defaultUnitContainerTag;
			}
			container = UnityEngine.GameObject.FindGameObjectWithTag( containerTag );

			// If no object carries the tag, the unit stays at the scene root, where FindUnit will
			// not see it.
			if( container != null )
			{
				unitObj.transform.parent = container.transform;
			}

			// default data
			Unit unit = unitObj.GetComponent<Unit>();
			if( unit != null )
			{
				unit.SetDefaultUnit(desc.unitType);
			}

			return unitObj;
		}

		/// <summary>
		/// Swaps the model for the given type and level while keeping the unit's direction; if the
		/// prefab is not in the cache the unit is left unchanged.
		/// </summary>
		public void ChangeUnitModel( UnityEngine.GameObject unitObj, int unitType, int lv )
		{
			
			Unit unit = unitObj.GetComponent<Unit>();
			
			// find model data
			BuildingMaster buildingMaster = WorkerMasterData.instance.buildingMaster[ unitType ];
			string prefabName = buildingMaster.GetPrefabName(lv);

			// create
			UnityEngine.GameObject originalModel = AssetsManager.instance.LoadResourceFromCache<UnityEngine.GameObject>(prefabName);
			if( originalModel != null )
			{
				// destroy all children immediately(not at end of frame)
				unit.isModelChanging = true;
				{
					UnityEngine.Transform childTransform = unitObj.transform;
					// Children are collected first because DestroyImmediate removes each one at
					// once, which would shift the indices of a loop over GetChild.
					UnityEngine.GameObject[] children = new UnityEngine.GameObject[ childTransform.childCount ]; 
					for( int i=0; i<childTransform.childCount; i++ )
					{
						children[i] = childTransform.GetChild(i).gameObject;
					}
					
					// switch model
					for( int i=0; i<children.Length; i++ )
					{
						UnityEngine.Object.DestroyImmediate(children[i]);							
					}
				}
				
				UnityEngine.GameObject newModel = UnityEngine.Object.Instantiate( originalModel ) as UnityEngine.GameObject;
				newModel.name = UnitManager.unitModelName;
				newModel.transform.parent = unitObj.transform;
				// Zero local position keeps the new model on the root, whose position Move already
				// set.
				newModel.transform.localPosition = UnityEngine.Vector3.zero;
				Utility.SetDirection( newModel.transform, unit.direction );
				unit.RefreshDirection();
				
				// set layer
				{
					UnityEngine.Transform unitTransform = unitObj.transform;
					int childCount = unitTransform.childCount;
					for( int i=0; i<childCount; i++ )
					{
						UnityEngine.GameObject obj = unitTransform.GetChild(i).gameObject;
						obj.layer = 9;
					}
				}
				unit.isModelChanging = false;
			}
		}
		
		public UnityEngine.GameObject FindUnit( int unitID )
		{
			return FindUnit( unitID, defaultUnitContainerTag );
		}
		
		public UnityEngine.GameObject FindUnit( int unitID, string containerTag )
		{
			if( string.IsNullOrEmpty( containerTag ) )
			{
				containerTag = defaultUnitContainerTag;
			}
			UnityEngine.GameObject container = UnityEngine.GameObject.FindGameObjectWithTag( containerTag );

			if( container == null )
			{
				return null;
			}

			// The pattern is not anchored and stops at the first non-digit, so "Unit_42_7_a"
			// yields "42"; comparing the whole string means ID 42 does not match "Unit_420_7".
			Regex regex = new System.Text.RegularExpressions.Regex( "Unit_(?<id>(\\d+)?)" );
			int childCount = container.transform.childCount;
			for( int i=0; i<childCount; i++ )
			{
				UnityEngine.GameObject obj = container.transform.GetChild(i).gameObject;
				System.Text.RegularExpressions.Match match = regex.Match( obj.name );
				if( match.Success )
				{
					string idStr = match.Groups["id"].Value;
					if( unitID.ToString() == idStr )
					{ 
						return obj;
					}
				}
			}

			// Null when no direct child of the container carries the ID.
			return null;			
		}
		
		/// <summary>
		/// The unitID is not used; any status change just makes the floor cost be computed again.
		/// </summary>
		public void OnUnitStatusChanged( int unitID )
		{
			SingletonMonoBehaviour<FloorManager>.instance.RefreshFloorCost();
		}
		
		/// <summary>
		/// First logic unit of the stone type, or null when none exists.
		/// </summary>
		public LogicUnit FindBrisanixStone()
		{
			List<LogicUnit> listUnit = LogicDataBase.instance.GetAllUnit();
			return listUnit.Find( delegate(LogicUnit candidate) {
				return (int)BrisanixUnitTypes.BrisanixStone == candidate.unitType;
			});
		}
		
		public BrisanixLogicUPixiesBench FindPixiesBench(){
			List<LogicUnit> listUnit = LogicDataBase.instance.GetAllUnit();
			LogicUnit logicUnit = listUnit.Find( delegate( LogicUnit candidate) {
				return (int)BrisanixUnitTypes.PixiesBench == candidate.unitType;
			});
			// With no bench the cast gives null; a unit of that type that is not this class would
			// make the cast throw.
			return (BrisanixLogicUPixiesBench)logicUnit;
		}

		/// <summary>
		/// Returns an empty list when no unit has that building type.
		/// </summary>
		public List<LogicUnit> FindBuildingTyps( int buildType ){
			List<LogicUnit> listUnit = LogicDataBase.instance.GetAllUnit();
			return listUnit.FindAll( delegate( LogicUnit candidate) {
				return buildType == candidate.buildingType;
			});
		}

		/// <summary>
		/// Checks run in a fixed order and the first failure is returned: level, then storage
		/// capacity, then resources on hand. For example, with a buildTriggerLv of 3 and the
		/// highest stone level at 2, the result is NotEnoughTownhallLv even if resources are short.
		/// The stone type skips the level check.
		/// </summary>
		public virtual CostActionCheckResult CanCreateUnit( int unitType )
		{
			BuildingMaster building = Worker.WorkerMasterData.instance.buildingMaster[unitType];
			if(unitType != (int)BrisanixUnitTypes.BrisanixStone)
			{
				int townHallLv = Singleton<LogicUnitUtility>.instance.GetMaxLevel((int)BrisanixUnitTypes.BrisanixStone);
				if(townHallLv < building.buildTriggerLv)
					return CostActionCheckResult.NotEnoughTownhallLv;
			}

			if(!Singleton<LogicResource>.instance.HasResourceCapacityToPay(building.buildingCost))
				return CostActionCheckResult.NotEnoughStorage;

			if(Singleton<LogicResource>.instance.HasResource(building.buildingCost))
				return CostActionCheckResult.Success;
			return CostActionCheckResult.NotEnoughResource;
		}
		


		/// <summary>
		/// Finds the movable units.
		/// </summary>
		/// <returns>The movable units.</returns>
		public Unit[] FindMovableUnits()
		{
			List<Unit> list = new List<Unit>();
			UnityEngine.GameObject targetFolder = instance.GetDefaultUnitFolder();
			// Searches the whole default folder subtree, not only its direct children.
			Unit[] units = targetFolder.GetComponentsInChildren<Unit>();
			foreach(Unit unit in units)
			{
				if(unit.CanMove() == true)
				{
					list.Add(unit);
				}
			}
			return list.ToArray();
		}

		public void CallLvupQuest( int unitType, int level )
		{
			BrisanixQuestManager brisanixQuestManager = SingletonMonoBehaviour<BrisanixQuestManager>.instance;
			if( null != brisanixQuestManager ) {
				// Level 1 counts as building a unit and uses the type 001 quest ID; higher levels
				// use the type 002 ID for that level. Nothing is checked when no quest manager
				// exists.
				if(level == 1){
					brisanixQuestManager.CheckClearQuest(
						brisanixQuestManager.GetCompleteID_QuestType001(unitType)
						);
				}else{
					brisanixQuestManager.CheckClearQuest(
						brisanixQuestManager.GetCompleteID_QuestType002(unitType, level)
						);
				}
			}
		}

		/// <summary>
		/// Checks only the type 001 quest for a unit type, the same call CallLvupQuest makes for
		/// level 1.
		/// </summary>
		private void CallQuest01( int unitType )
		{
			BrisanixQuestManager brisanixQuestManager = SingletonMonoBehaviour<BrisanixQuestManager>.instance;
			if( null != brisanixQuestManager ) {
				brisanixQuestManager.CheckClearQuest(
					brisanixQuestManager.GetCompleteID_QuestType001(unitType)
					);
			}
		}
		
		/// <summary>
		/// Checks the type 002 quest for a unit type at a given level, as CallLvupQuest does above
		/// level 1.
		/// </summary>
		private void CallQuest02( int unitType, int level )
		{
			BrisanixQuestManager brisanixQuestManager = SingletonMonoBehaviour<BrisanixQuestManager>.instance;
			if( null != brisanixQuestManager ) {
				brisanixQuestManager.CheckClearQuest(
					brisanixQuestManager.GetCompleteID_QuestType002(unitType, level)
					);
			}
		}
	}
}
