/*
 * BuildersManager tracks one builders hut and a list of builder slots, each optionally bound to a
 * LogicUnit under construction. Register creates one slot per hut level, and each successful hut
 * upgrade adds one more. Assigning, restoring and releasing builders change these slots and ask
 * the nested BuilderObjectsManager to add or remove fence and pixie objects at the target. Those
 * scene changes are queued as tasks and run from the per-frame Update, which also finds targets
 * whose construction has stopped, reports them to the game server and frees their slots. Most
 * members read the hut descriptor, so Register must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;

namespace TALDAREN
{
	/// <summary>
	/// Manager of builders.
	/// </summary>
	public class BuildersManager : SingletonMonoBehaviour<BuildersManager>
	{
		/// <summary>
		/// hutの設計図を表すクラス
		/// </summary>
		public class BuildersHutDesc
		{
			public TALDAREN.Logic.LogicUnit	logicUBuildersHut; 	// 対応するbuildersHut
			public BuildersHutDesc(TALDAREN.Logic.LogicUnit buildersHut)
			{
				logicUBuildersHut = buildersHut;
			}
			private BuildersHutDesc()
			{
			}
		};
		/// <summary>
		/// Stays null until the first Register call, and Clear resets it; while it is null,
		/// Register accepts a new hut.
		/// </summary>
		private BuildersHutDesc		buildersHut = null;
		
		/// <summary>
		/// builderの設計図を表すクラス
		/// </summary>
		public class BuildersDesc
		{
			public TALDAREN.Logic.LogicUnit	logicUBuildersHut;	// 対応するbuildersHut
			public TALDAREN.Logic.LogicUnit	buildTarget;			// 建築中のビル

			public BuildersDesc(TALDAREN.Logic.LogicUnit buildersHut)
			{
				logicUBuildersHut = buildersHut;
                buildTarget = null;
            }
            private BuildersDesc()
			{
			}
		};
		/// <summary>
		/// One entry per builder; an entry is free when its buildTarget is null, and
		/// freeBuildersNum, GetFreeBuilder and Update all rely on that meaning.
		/// </summary>
		private List<BuildersDesc>	aBuilders = new List<BuildersDesc>();
		/// <summary>
		/// Created once with the manager and never replaced, so the wrapper methods below always
		/// forward to this same instance.
		/// </summary>
		private BuilderObjectsManager _builderObjects = new BuilderObjectsManager();

		/// <summary>
		/// Get value whether builders hut is max level.
		/// </summary>
		/// <value><c>true</c> if is max; otherwise, <c>false</c>.</value>
		public bool isMax
		{
			get
			{
				// With no registered hut the answer is false rather than an exception.
				if (null == buildersHut)
					return false;
				return buildersHut.logicUBuildersHut.isMaxLv;
			}
		}

		/// <summary>
		/// Gets or sets the value whether builder's action was canceled.
		/// </summary>
		/// <value><c>true</c> if is canceled; otherwise, <c>false</c>.</value>
		public bool isCanceled { get; set; }

		/// <summary>
		/// Gets the builder objects manager.
		/// </summary>
		/// <value>The builder objects.</value>
		public BuilderObjectsManager builderObjects
		{
			get
			{
				return _builderObjects;
			}
		}

		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void Clear()
		{
			// Only the bookkeeping is reset; fences, pixies and queued tasks held by
			// builderObjects are left as they are.
			buildersHut = null;
			aBuilders.Clear();
		}

		/// <summary>
		/// Gets the builders number.
		/// </summary>
		/// <value>The builders number.</value>
		public int buildersNum
		{
			get
			{
				return aBuilders.Count;
			}
		}
		
		/// <summary>
		/// Gets the free (= no build target) builders number.
		/// </summary>
		/// <value>The free builders number.</value>
		public int freeBuildersNum
		{
			get
			{
				// Counts slots with no target; for example three builders with one assigned give
				// 2.
				int count = 0;
				foreach(var builder in aBuilders)
				{
					if (null == builder.buildTarget)
						++count;
				}
				return count;
			}
		}
		
		/// <summary>
		/// Gets the builders unit.
		/// </summary>
		/// <returns>The builders unit.</returns>
		public GameObject GetBuildersUnit()
		{
			// Requires Register to have run, since it reads the hut descriptor directly.
			return UnitManager.instance.FindUnit(buildersHut.logicUBuildersHut.unitID);
		}

		/// <summary>
		/// Register the specified builders hut.
		/// </summary>
		/// <param name="logicUnit">BuildersHut.</param>
		public void Register(LogicUnit logicUnit, int unitID)
		{
			// Only the first hut is kept; later calls are ignored until Clear runs.
			if (null != buildersHut)
				return;

			buildersHut = new BuildersHutDesc(logicUnit);
			// The builder count equals the hut level at registration, for example level 3 gives
			// three free slots.
			for (int i = 0; i < logicUnit.level; ++i)
			{
				aBuilders.Add(new BuildersDesc(logicUnit));
			}
EditRoom_SceneUIController.instance.RefreshPixiesNum();
		}

		/// <summary>
		/// Can the purchase builder.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public IEnumerator CanPurchaseBuilder(Action<bool> callback)
		{
bool isPurchase = false;
// With no hut the coroutine ends without invoking the callback, so callers waiting on it get no
// answer.
if (null == buildersHut)
yield break;
// Runs the resource payment for the hut's upgrade cost and waits for it; only RESULT_SUCCESS
// counts as purchasable.
yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(GetUpgradeCost(), (rslt) =>
{
if (BrisanixResourceCostProcess.Result.RESULT_SUCCESS == rslt)
isPurchase = true;
})); 

if (false == isPurchase)
{
callback(false);
yield break;
}

callback(true);
		}

	//////////////////////////////////////////////
	// hutのアップグレード

	// アップグレードのリクエスト
		public IEnumerator UpgradeBuildersHut()
		{
			// The server upgrade is awaited; on success exactly one builder slot is added,
			// matching the extra level.
			yield return StartCoroutine(BrisanixCommandManager.instance.Upgrade(buildersHut.logicUBuildersHut, (isSuccess)=>
			{
				if (isSuccess)
				{
					// hut の設計図をアップグレード
					aBuilders.Add(new BuildersDesc(buildersHut.logicUBuildersHut));
					EditRoom_SceneUIController.instance.RefreshPixiesNum();
				}
			}));
		}

		/// <summary>
		/// Start construction.
		/// </summary>
		public bool AssignBuilder(LogicUnit target)
		{
// Set to true only when a free builder was assigned.
bool result = false;

// Returns false and changes nothing when every builder already has a target.
BuildersDesc freeBuilder = GetFreeBuilder();
if (null != freeBuilder)
{
freeBuilder.buildTarget = target;
result = true;
EditRoom_SceneUIController.instance.RefreshPixiesNum();
builderObjects.InstanceBuilder(target);
}
return result;
}
		
		/// <summary>
		/// Restore the specified builders.
		/// </summary>
		/// <param name="carpenterList">Carpenter list.</param>
		public void RestoreBuilder(PlayersStatus.Response.Carpenter[] carpenterList)
		{
			// Restoring needs the slots created by Register, so nothing happens before a hut
			// exists.
			if (null == buildersHut)
				return;

			foreach (var carpenter in carpenterList)
			{
				int targetUnitID = carpenter.target_unit_id;
				// A target id of 0 marks an idle carpenter, and ids unknown to LogicDataBase are
				// skipped as well.
				if (0 == targetUnitID)
					continue;
				
				var target = LogicDataBase.instance.GetUnitObject(targetUnitID);
				if (null == target)
					continue;

				// Carpenters beyond the number of free slots are dropped silently.
				var freeBuilder = GetFreeBuilder();
				if (null != freeBuilder)
				{
					freeBuilder.buildTarget = target;
					builderObjects.InstanceBuilder(target);
				}
			}
		}

		/// <summary>
		/// Release the builder working on the specified target.
		/// </summary>
		/// <param name="targetID">Target unit ID.</param>
		public bool ReleaseBuilder(int targetID)
		{
bool result = false;
// Stops at the first builder bound to targetID, so at most one slot is freed per call.
foreach(var builder in aBuilders)
{
if (null != builder.buildTarget && builder.buildTarget.unitID == targetID)
{
builderObjects.ReleaseBuilder(builder.buildTarget);
builder.buildTarget = null;
result = true;
EditRoom_SceneUIController.instance.RefreshPixiesNum();
break;
}
}
return result;
		}
		
		/// <summary>
		/// Finds the minimum cost building.
		/// </summary>
		/// <returns>The minimum cost building.</returns>
		public LogicUnit FindMinCostBuilding()
		{
// Linear scan for the lowest quick-finish gem cost across all slots; ties keep the earliest index
// because the comparison is strict.
int minCostIndex = 0;
long minCost = long.MaxValue;
long[] costList = new long[aBuilders.Count];
for (int i = 0; i < aBuilders.Count; ++i)
{
costList[i] = LogicCost.GetNeedGemForQuickFinish(aBuilders[i].buildTarget);
if (costList[i] < minCost)
{
minCostIndex = i;
minCost = costList[i];
}
}
return aBuilders[minCostIndex].buildTarget;
}

		/// <summary>
		/// Gets the upgrade cost.
		/// </summary>
		/// <returns>The upgrade cost.</returns>
		public Cost GetUpgradeCost()
		{
			return buildersHut.logicUBuildersHut.upgradeCost;
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
// Runs every frame; the loop only changes fields of existing entries, so iterating aBuilders here
// is allowed.
foreach(var builder in aBuilders)
{
// A target whose builder work has ended triggers completion: notify the server, remove its fence
// and pixie, and free the slot.
if (null != builder.buildTarget && !builder.buildTarget.isBuilderWorking)
{
UserUnitsNotifyCompletion.Request request = new UserUnitsNotifyCompletion.Request();
request.unit_id = builder.buildTarget.unitID;
request.time =
Clock.instance != null
? Clock.instance.GetTime()
: DateTime.Now.Ticks / 10L * 1000L * 1000L;
// The response callback is empty, so the slot is freed without waiting for the server.
BrisanixServiceManager.service.gsConnection.UserUnitsNotifyCompletion(
request,
(response, err) => {
});
builderObjects.ReleaseBuilder(builder.buildTarget);
builder.buildTarget = null;
EditRoom_SceneUIController.instance.RefreshPixiesNum();
}
}
// Queued fence and pixie tasks advance after the slots are updated in this frame.
builderObjects.Update();
}
		
		/// <summary>
		/// Gets a free builder.
		/// </summary>
		/// <returns>The free builder.</returns>
		private BuildersDesc GetFreeBuilder()
		{
// Because the loop does not break, the last free entry in list order is returned.
BuildersDesc result = null;
foreach (var builder in aBuilders)
{
if (null == builder.buildTarget)
{
result = builder;
}
}
return result;
}

		/// <summary>
		/// Sync to unit.
		/// </summary>
		public bool SyncToUnit()
		{
// Returns false on the first target with no scene object; builders earlier in the list may already
// have received objects.
if (null == UnitManager.instance)
{
return false;
}
foreach (var builder in aBuilders)
{
if (null == builder.buildTarget)
{
continue;
}
GameObject target = UnitManager.instance.FindUnit(builder.buildTarget.unitID);
if (null == target)
{
return false;
}
// A pixie already present under the target's parent is not created twice.
if (builderObjects.IsAssignedPixieConstructor(target))
{
continue;
}
builderObjects.InstanceBuilder(target, builder.buildTarget);
}
return true;
		}


public void SetAllPixiesActive(bool active)
{
if (null == builderObjects)
{
return;
}
builderObjects.SetAllPixiesActive(active);
}

public void NotifyChangePosition(GameObject target)
{
if (null == builderObjects)
{
return;
}
builderObjects.NotifyChangePosition(target);
}

public void NotifyChangeDirection(GameObject target, int direction)
{
if (null == builderObjects)
{
return;
}
builderObjects.NotifyChangeDirection(target, direction);
}

public void InstanceBuilder(LogicUnit logic)
{
if (null == builderObjects)
{
return;
}
builderObjects.InstanceBuilder(logic);
}

public void InstanceFence(GameObject target, int sizeX, int sizeZ, UnitStatus unitStatus)
{
if (null == builderObjects)
{
return;
}
builderObjects.InstanceFence(target, sizeX, sizeZ, unitStatus);
}

public class BuilderObjectsManager
{
/// <summary>
/// Task lifecycle: START when queued, DOING while waiting or animating, FINISH when Update may drop
/// it.
/// </summary>
private enum State
{
START,
DOING,
FINISH,
}

/// <summary>
/// Per-target record of the spawned fence and pixie; release tasks keep their own reference after
/// the dictionary entry is removed.
/// </summary>
private class ObjectInfo
{
public PixieConstructorController pixie = null;
public GameObject fence = null;
public bool isEmpty
{
get
{
return (null == pixie && null == fence)? true : false;
}
}
}

/// <summary>
/// Each task is run once per frame by Update until its state becomes FINISH.
/// </summary>
private abstract class TaskBase
{
public TaskBase(BuilderObjectsManager mng, ObjectInfo info)
{
builderObjectsManager = mng;
objectInfo = info;
state = State.START;
}

public State state { get; protected set; }
protected BuilderObjectsManager builderObjectsManager { get; private set; }
protected ObjectInfo objectInfo { get; private set; }
public abstract void Execute();
}

/// <summary>
/// Finishes on its first Execute whether or not the fence could be created.
/// </summary>
private class FenceInstanceTask : TaskBase
{
private	GameObject target;
private int sizeX;
private int sizeZ;
private UnitStatus unitStatus;

public FenceInstanceTask(BuilderObjectsManager mng, ObjectInfo info, GameObject target, int x, int z, UnitStatus us) : base(mng, info)
{
this.target = target;
sizeX = x;
sizeZ = z;
unitStatus = us;
}

public override void Execute()
{
if (state == State.FINISH)
{
return;
}
state = State.FINISH;
Instance();
}

private bool Instance()
{
if (null == unitStatus)
{
return false;
}
// The size placeholders are replaced, so sizes 3 and 4 give "Buildings/Bld_fence_3x4_prefab".
string prefabName = BuildersManager.BuilderObjectsManager.FENCE_PREFAB_NAME;
prefabName = prefabName.Replace(BuildersManager.BuilderObjectsManager.FENCE_PREFAB_X_NAME, sizeX.ToString());
prefabName = prefabName.Replace(BuildersManager.BuilderObjectsManager.FENCE_PREFAB_Z_NAME, sizeZ.ToString());
GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(prefabName);
if (null == prefab)
{
return false;
}
GameObject instance = GameObject.Instantiate(prefab) as GameObject;
if (null == instance)
{
return false;
}
objectInfo.fence = instance;
instance.transform.parent = target.transform;
instance.name = FENCE_NAME;
Utility.SetDirection(instance.transform, unitStatus.direction);
// Centres the fence on the target in x and z while keeping the prefab's own height.
instance.transform.localPosition = new Vector3(0f, instance.transform.localPosition.y, 0f);
return true;
}
}

private class FenceReleaseTask : TaskBase
{
public FenceReleaseTask(BuilderObjectsManager mng, ObjectInfo info) : base(mng, info)
{
}

/// <summary>
/// The fence is destroyed at once and the task finishes in the same frame.
/// </summary>
public override void Execute()
{
if (state == State.FINISH)
{
return;
}
state = State.FINISH;
if (null == objectInfo || null == objectInfo.fence)
{
return;
}
GameObject.DestroyImmediate(objectInfo.fence);
}
}

private class PixieInstanceTask : TaskBase
{
private GameObject target;
private int sizeX;
private int sizeZ;
private int unitType;
private UnitStatus unitStatus;
	
public PixieInstanceTask(BuilderObjectsManager mng, ObjectInfo info, GameObject target, int x, int z, UnitStatus us, int unitType) : base(mng, info)
{
this.target = target;
sizeX = x;
sizeZ = z;
unitStatus = us;
this.unitType = unitType;
}
	
/// <summary>
/// The pixie count is capped at buildersNum; while that many pixies exist the task stays DOING and
/// retries on later frames, for example until a releasing pixie leaves pixieList.
/// </summary>
public override void Execute()
{
if (state == State.FINISH)
{
return;
}
state = State.DOING;
if (objectInfo.pixie != null)
{
return;
}
if (BuildersManager.instance.buildersNum <= builderObjectsManager.pixieList.Count)
{
return;
}
Instance();
state = State.FINISH;
}
	
private bool Instance()
{
if (null == unitStatus)
{
return false;
}
GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(PIXIE_PREFAB_NAME);
if (null == prefab)
{
return false;
}
GameObject instance = GameObject.Instantiate(prefab) as GameObject;
if (null == instance)
{
return false;
}
// The pixie becomes a sibling of the target and is named "Pxi_" plus the target's name, which
// IsAssignedPixieConstructor searches for.
instance.transform.parent = target.transform.parent;
instance.name = PIXIE_HEAD_NAME + target.name;
instance.transform.localPosition = new Vector3(0f, instance.transform.localPosition.y, 0f);
var controller = instance.GetOrAddComponent<PixieConstructorController>();

string modelPrefabName = GetPixieModelPrefabName();

// If the controller cannot initialise, the new object is destroyed and nothing is recorded.
if (!controller.Initialize(target, modelPrefabName, sizeX, sizeZ, unitType, unitStatus.direction))
{
GameObject.Destroy(instance);
return false;
}
objectInfo.pixie = controller;
builderObjectsManager.pixieList.Add(controller);
if (builderObjectsManager == null)
{
return true;
}
// New pixies follow the current shared visibility, so one spawned while pixies are hidden starts
// hidden.
controller.SetVisible(builderObjectsManager.isPixiesActive);
return true;
}

/// <summary>
/// An event may replace the pixie model: the current eventID is looked up in the event master, and
/// any missing step falls back to the default model prefab.
/// </summary>
private	string GetPixieModelPrefabName()
{
			if(Worker.WorkerMasterData.instance == null)
				return BuilderObjectsManager.PIXIE_MODEL_PREFAB_NAME;
			if(Worker.WorkerMasterData.instance.eventMaster == null)
				return BuilderObjectsManager.PIXIE_MODEL_PREFAB_NAME;
			if(GameInfoBrisanix.instance == null)
				return BuilderObjectsManager.PIXIE_MODEL_PREFAB_NAME;
			EventMaster master = null;
			if (!Worker.WorkerMasterData.instance.eventMaster.TryGetValue(GameInfoBrisanix.instance.eventID, out master))
				return BuilderObjectsManager.PIXIE_MODEL_PREFAB_NAME;
			if(master == null)
				return BuilderObjectsManager.PIXIE_MODEL_PREFAB_NAME;
			if(master.pixie_model == null)
				return BuilderObjectsManager.PIXIE_MODEL_PREFAB_NAME;
			string name = master.pixie_model.prefabs;
			return string.IsNullOrEmpty(name) ? BuilderObjectsManager.PIXIE_MODEL_PREFAB_NAME : name;	
	}		
}

private class PixieReleaseTask : TaskBase
{
public PixieReleaseTask(BuilderObjectsManager mng, ObjectInfo objectInfo) : base(mng, objectInfo)
{
}

public override void Execute()
{
if (state == State.FINISH)
{
return;
}
// Finishing waits until the pixie's GameObject reads as null, Unity's equality for destroyed
// objects; only then are it and any destroyed entries removed from pixieList, freeing a slot.
if (null == objectInfo || null == objectInfo.pixie || null == objectInfo.pixie.gameObject)
{
state = State.FINISH;
builderObjectsManager.pixieList.Remove(objectInfo.pixie);
builderObjectsManager.pixieList.RemoveAll((pix)=>
{
return (null == pix)? true : false;
});
return;
}
// Disappear is started only once; later frames just check whether the object is gone.
if (state == State.START)
{
objectInfo.pixie.Disappear();
objectInfo.pixie.name = PIXIE_DISAPPEAR_NAME;
state = State.DOING;
}
}
}

		/// <summary>
		/// Counts hide requests not yet matched by show requests; pixies are visible only when it
		/// is 0.
		/// </summary>
		private int pixiesDeactiveCounter = 0;

		public const string FENCE_PREFAB_NAME = "Buildings/Bld_fence_[size_x]x[size_z]_prefab";
		public const string FENCE_PREFAB_X_NAME = "[size_x]";
		public const string FENCE_PREFAB_Z_NAME = "[size_z]";
		public const string FENCE_NAME = "Fence";

		private const string PIXIE_PREFAB_NAME = "Monsters/Mst_pxi";
		private const string PIXIE_MODEL_PREFAB_NAME = "MonsterModels/Mst_pxi_prefab";
		private const string PIXIE_HEAD_NAME = "Pxi_";
		private const string PIXIE_DISAPPEAR_NAME = "Pxi_Disappear";

		private bool isPixiesActive
		{
			get
			{
				return pixiesDeactiveCounter <= 0;
			}
			set
			{
				// Clamped at zero: hide, hide, show leaves 1 (still hidden), a second show gives
				// 0, and a further show stays 0.
				pixiesDeactiveCounter = Mathf.Clamp(pixiesDeactiveCounter + (value ? -1 : 1), 0, int.MaxValue);
			}
		}


		/// <summary>
		/// Keyed by the target building's GameObject; an entry is created on first fence or pixie
		/// request and removed on release.
		/// </summary>
		private Dictionary<GameObject, ObjectInfo> objectInfoList = new Dictionary<GameObject, ObjectInfo>();
		/// <summary>
		/// Live pixie controllers, used as the count checked against buildersNum before spawning.
		/// </summary>
		private List<PixieConstructorController> pixieList = new List<PixieConstructorController>();

		private List<TaskBase> taskList = new List<TaskBase>();
		private List<TaskBase> removeTaskList = new List<TaskBase>();


		public void Update()
		{
if (null == taskList)
{
return;
}
if (taskList.Count <= 0)
{
return;
}
// Finished tasks are gathered in removeTaskList and removed after the loop, because the list
// cannot change during foreach.
foreach (var task in taskList)
{
task.Execute();
if (task.state == State.FINISH)
{
removeTaskList.Add(task);
}
}
if (removeTaskList.Count <= 0)
{
return;
}
foreach (var task in removeTaskList)
{
taskList.Remove(task);
}
removeTaskList.Clear();
}
		
		public void SetAllPixiesActive(bool active)
		{
			isPixiesActive = active;
			if (null == UnitManager.instance)
			{
				return;
			}
			// Only pixies still registered in objectInfoList are updated; pixies already being
			// released keep their visibility.
			foreach (var item in objectInfoList)
			{
				if (null == item.Value || null == item.Value.pixie)
				{
					continue;
				}
				item.Value.pixie.SetVisible(isPixiesActive);
			}
		}

		public void NotifyChangePosition(GameObject target)
		{
			if (null == target)
			{
				return;
			}
			ObjectInfo value = null;
			if (!objectInfoList.TryGetValue(target, out value) || null == value)
			{
				return;
			}
			if (null == value.pixie)
			{
				return;
			}
			// Pixies follow the target's local position, which matches their placement as siblings
			// of the target.
			value.pixie.ChangeTargetPosition(target.transform.localPosition);
		}

		public void NotifyChangeDirection(GameObject target, int direction)
		{
			if (null == target)
			{
				return;
			}
			ObjectInfo value = null;
			if (!objectInfoList.TryGetValue(target, out value) || null == value)
			{
				return;
			}
			if (null == value.pixie)
			{
				return;
			}
			value.pixie.ChangeTargetDirection(direction);
		}

		public void InstanceBuilder(LogicUnit logic)
		{
			if (null == logic)
			{
				return;
			}
			if (null == UnitManager.instance)
			{
				return;
			}
			GameObject target = UnitManager.instance.FindUnit(logic.unitID);
			if (null == target)
			{
				return;
			}
			InstanceBuilder(target, logic);
		}

		public void InstanceBuilder(GameObject target, LogicUnit logic)
		{
			if (null == target)
			{
				return;
			}
			// Buildings being removed get a pixie but no fence.
			bool isRemove = logic.status == LogicUnitStatus.Removing;
			UnitStatus unitStatus = target.GetComponent<UnitStatus>();
			if (!isRemove)
				InstanceFence(target, logic.defaultSizeX, logic.defaultSizeZ, unitStatus);
			InstancePixieConstructor(target, logic.defaultSizeX, logic.defaultSizeZ, unitStatus, logic.unitType);
		}

		public void InstanceFence(GameObject target, int sizeX, int sizeZ, UnitStatus unitStatus)
		{
			ObjectInfo value = null;
			if (!objectInfoList.TryGetValue(target, out value) || null == value)
			{
				value = new ObjectInfo();
				// Remove before Add covers a key present with a null value, since Add throws on a
				// duplicate key.
				objectInfoList.Remove(target);
				objectInfoList.Add(target, value);
			}
			if (null != value.fence)
			{
				return;
			}
			taskList.Add(new FenceInstanceTask(this, value, target, sizeX, sizeZ, unitStatus));
		}

		private void InstancePixieConstructor(GameObject target, int sizeX, int sizeZ, UnitStatus unitStatus, int unitType)
		{
			ObjectInfo value = null;
			if (!objectInfoList.TryGetValue(target, out value) || null == value)
			{
				value = new ObjectInfo();
				objectInfoList.Remove(target);
				objectInfoList.Add(target, value);
			}
			taskList.Add(new PixieInstanceTask(this, value, target, sizeX, sizeZ, unitStatus, unitType));
		}

		public void ReleaseBuilder(LogicUnit logic)
		{
			if (null == logic)
			{
				return;
			}
			if (null == UnitManager.instance)
			{
				return;
			}
			GameObject target = UnitManager.instance.FindUnit(logic.unitID);
			if (null == target)
			{
				return;
			}
			ReleaseBuilder(target);
		}

		public void ReleaseBuilder(GameObject target)
		{
			ObjectInfo value = null;
			if (!objectInfoList.TryGetValue(target, out value) || null == value)
			{
				return;
			}
			// The entry is removed before the release tasks run, so a new request for the same
			// target starts a fresh ObjectInfo while the old one is torn down.
			objectInfoList.Remove(target);
			taskList.Add(new FenceReleaseTask(this, value));
			taskList.Add(new PixieReleaseTask(this, value));
		}

		public bool IsAssignedPixieConstructor(GameObject target)
		{
			if (null == target)
			{
				return false;
			}
			string name = PIXIE_HEAD_NAME + target.name;
			// The search runs under the target's parent, where PixieInstanceTask puts pixies; the
			// target needs a parent.
			GameObject parent = target.transform.parent.gameObject;
			PixieConstructorController value = Utility.FindComponentAll<PixieConstructorController>(parent, name);
			return (null != value);
		}
	}
}
}
