/*
 * Drives floor editing with a five-state machine that is ticked every frame from Update. A Start*
 * call records the requested mode, plus any shop item or floor ID, and requests Launch. On
 * entering Launch, the floor cache is built once per session and the task mapped to the requested
 * mode is created. ExecuteTask updates that task until it reports done, then either relaunches
 * with the task's follow-up mode or goes through Close and End back to Wait. Button handlers
 * forward user actions to the current task only when it is the matching task type. The floor
 * cache, keyed by floor ID string, also feeds CanReplaceFloor and the unit preview models built by
 * CreateUnitModel and moved by MoveUnits.
 */
using UnityEngine;
using System.Collections.Generic;

// 床編集の全体プロセスを司るクラス
// ユーザーの操作に応じたタスクの完了をトリガーにして、
// 次の処理の要求が送られたら、解釈して次のタスクを開始する。
public class EditFloorProcess : TALDAREN.SingletonMonoBehaviour<EditFloorProcess>
{
	public enum State {
		Wait,			// 待機
		Launch,			// 起動
		ExecuteTask,	// タスク実行
		Close,			// 終了処理
		End,			// 終了
	}
	
	/// <summary>
	/// Callbacks are registered in Awake. Transitions are requested by assigning nextState, and
	/// several callbacks gate their one-time entry work on isStateChanged.
	/// </summary>
	protected TALDAREN.YmFsm<State> fsm = new TALDAREN.YmFsm<State>();
	
	/// <summary>
	/// Set after CacheFloors runs in LaunchCallback and cleared by EndCallback and Reset, so the
	/// cache is rebuilt on the first launch after a session ends.
	/// </summary>
	public bool isInitialized = false;		// 初期化済みか？
	
	/// <summary>
	/// Assigned only when ChangeTask actually creates a task, whereas changeMode is the pending
	/// request that LaunchCallback reads.
	/// </summary>
	public EditFloorMode	currentMode;	// 現在の編集モード
	public EditFloorMode	changeMode;		// 編集モードの変更先
	
	/// <summary>
	/// ChangeTask instantiates these types by reflection, so each needs a public parameterless
	/// constructor and must implement IEditFloorTask. A mode not listed here, such as None, gets no
	/// task.
	/// </summary>
	private static readonly Dictionary<EditFloorMode, System.Type> TaskTabel
		= new Dictionary<EditFloorMode, System.Type>{
			{ EditFloorMode.Build,		typeof(BuildFloorTask) },
			{ EditFloorMode.Edit,		typeof(EditFloorTask) },
			{ EditFloorMode.Replace,	typeof(ReplaceFloorTask) },
			{ EditFloorMode.Skin,		typeof(FloorSkinTask) },
			{ EditFloorMode.Tutorial,	typeof(TutorialFloorTask) }
		};
		
	// 各タスク管理バフィア -----
	private IEditFloorTask currentTask = null;		// 現在のプロセス
	
	/// <summary>
	/// Keyed by desc.id.ToString() and filled by CacheFloors and AddCacheFloor. Lookups elsewhere
	/// must use the same string form of the ID.
	/// </summary>
	public Dictionary<string, CacheFloorInfo> chacheFloorTable = new Dictionary<string, CacheFloorInfo>();
	/// <summary>
	/// Looked up again on every read from shopItemID. changeSkinID and changeSkinInfo chain from
	/// it, so all three reflect whatever shopItemID holds at the moment of reading.
	/// </summary>
	public ShopItemInfo shopItemInfo {
		get { return ShopDataHelper.FindItem(shopItemID, true); }
	}
	[HideInInspector]
	public int shopItemID = 0; // 目的のItemのShopItemID
	
	public int changeSkinID {
		get { return shopItemInfo.master.skin_id; }
	}
	
	// モードごとに使う変数などを宣言 
	public int changeFloorID;		// 設置床ID(床編集モードで使用)
	public FloorSkinInfo changeSkinInfo {
		get { return FloorDataHelper.GetFloorSkinInfo(changeSkinID); }
	}
	
	/// <summary>
	/// Filled by CreateUnitModel with the FloorModeUnit of each preview box; MoveUnits iterates it.
	/// </summary>
	private List<FloorModeUnit> unitModels = new List<FloorModeUnit>();
		
	public bool isTutorialEditFloorMode {
		get
		{
			if (currentMode != EditFloorMode.Tutorial) return false;
			// This check is needed because currentMode can still read Tutorial while currentTask
			// is null, after ExecuteTask finishes a task and relaunches.
			if (currentTask as TutorialFloorTask == null) return false;
			return (currentTask as TutorialFloorTask).state == TutorialFloorTask.State.WaitEditAction;
		}
	}
	
	// --------------------------
	// properties
	// --------------------------
	
	public bool isFloorSkinTaskClosing
	{
		get
		{
			// Same guard as the tutorial property: the mode can lag behind a task that has already
			// been cleared.
			if (currentMode != EditFloorMode.Skin) return false;
			if (currentTask as FloorSkinTask == null)
				return false;
			return (currentTask as FloorSkinTask).isClosing;
		}
	}
	
	// --------------------------
	// Interface
	// --------------------------
	public void Reset()
	{
		// Returns the machine to Wait and drops cached floors and preview models. currentTask and
		// changeMode are left as they are.
		isInitialized = false;
		fsm.nextState = State.Wait;
		currentMode = EditFloorMode.None;
		chacheFloorTable.Clear();
		unitModels.Clear() ;
		changeFloorID = 0;
	}
		
	// 床の建築を開始
	public void StartBuild(int shopItemID)
	{
		// Each Start* method only records the request; the task is created on the next fsm update
		// that enters Launch.
		changeMode = EditFloorMode.Build;
		this.shopItemID = shopItemID;
		fsm.nextState = State.Launch;
	}
	
	// 床ロケーション変更を開始
	public void StartReplace(int floorID)
	{
		changeMode = EditFloorMode.Replace;
		changeFloorID = floorID;
		fsm.nextState = State.Launch;
	}

	// 床編集を開始
	public void StartEdit()
	{
		changeMode = EditFloorMode.Edit;
		
		fsm.nextState = State.Launch;
	}
	
	// 床のテクスチャ変更を開始
	public void StartSkin(int shopItemID = -1)
	{
		changeMode = EditFloorMode.Skin;
		// The default of -1 is stored as 0, so a caller that passes no item leaves shopItemID at
		// 0.
		this.shopItemID = (shopItemID != -1)? shopItemID : 0;

		fsm.nextState = State.Launch;
	}
	
	public void StartTutorial()
	{
		changeMode = EditFloorMode.Tutorial;
		
		fsm.nextState = State.Launch;
	}
	
	

	// タスクの変更
	public void ChangeTask(EditFloorMode mode)
	{
		// The task is cleared first, so an unknown mode leaves no task. In that case the method
		// returns without moving the machine out of its current state or changing currentMode.
		currentTask = null;
		
		System.Type taskType = null;
		if (!TaskTabel.TryGetValue(mode, out taskType))
		{
			return;
		}
		
		// The instance is started immediately, so the task's Start runs before its first Update in
		// ExecuteTask.
		currentTask = System.Activator.CreateInstance(taskType) as IEditFloorTask;
		currentTask.Start();
		
		currentMode = mode;
		fsm.nextState = State.ExecuteTask;
	}
	
	// --------------------------
	// UnityEngine
	// --------------------------
	void Awake()
	{
		// Every State value must be registered here before the first Update reaches fsm.Update.
		fsm.RegisterState(State.Wait, WaitCallback);
		fsm.RegisterState(State.Launch, LaunchCallback);
		fsm.RegisterState(State.ExecuteTask, ExecuteTaskCallback);
		fsm.RegisterState(State.Close, CloseCallback);
		fsm.RegisterState(State.End, EndCallback);
	}

	void Update()
	{
		fsm.Update();
	}
	
	// --------------------------
	// Callback
	// --------------------------
	void WaitCallback()
	{
	}
	
	// --------------------------
	void LaunchCallback()
	{
		// This runs only on the frame Launch is entered, so a task is created once per launch
		// request.
		if (fsm.isStateChanged)
		{
			if (!isInitialized)
			{
				// When ExecuteTask relaunches with a follow-up mode, isInitialized is still true,
				// so the existing cache is reused rather than rebuilt.
				CacheFloors(); //初期化は1回だけ
				isInitialized = true;
			}
			
			ChangeTask(changeMode);
		}
	}
	
	// --------------------------
	void ExecuteTaskCallback()
	{
		// When no task exists, Close is requested and the rest of this callback is skipped.
		if (currentTask == null)
		{
			fsm.nextState = State.Close;
			currentMode = EditFloorMode.None;
			return;
		}	
	
		// The task is updated before isDone is checked, so a task that finishes in this Update is
		// handled in the same frame.
		currentTask.Update();
		if (currentTask.isDone == true) {
			// For example, EditFloorTask always leaves nextProcess as None, so its completion
			// leads to Close, then End, then Wait.
			var nextProcess = currentTask.nextProcess;
			if (nextProcess == EditFloorMode.None) {
				fsm.nextState = State.Close;
				currentMode = EditFloorMode.None;
			}
			else {
				// A non-None follow-up goes back through Launch, and ChangeTask then creates the
				// task for that mode.
				changeMode = currentTask.nextProcess;
				fsm.nextState = State.Launch;
			}
			// Clearing the task makes every button handler ignore input until the next task
			// exists.
			currentTask = null;
		}
	}

	// --------------------------
	void CloseCallback()
	{
		// Close passes straight through to End on entry.
		if (fsm.isStateChanged)
		{
			fsm.nextState = State.End;
		}
	}
	void EndCallback()
	{	
		// Clearing the flag makes the next session call CacheFloors again.
		isInitialized = false;
		fsm.nextState = State.Wait;
	}
	
	// --------------------------
	// Coroutine
	// --------------------------
	System.Collections.IEnumerator LaunchCoroutine()
	{
		// 編集シーンに移動
		yield return StartCoroutine(BrisanixSceneChangeManager.instance.LoadLevelAsync(Scene.EditFloor));
		fsm.nextState = State.ExecuteTask;
	}
	
	// --------------------------
	// ボタンイベント通知
	// --------------------------
	public void OnApplyTutorialBuildFloorButtonCliced(FloorDesc desc) {
	}

	public void OnApplyTutorialSaveButtonCliced() {
		// Each handler casts the current task and forwards the call only when the type matches; in
		// any other mode, or with no task, the event is dropped.
		if (currentTask as TutorialFloorTask != null) (currentTask as TutorialFloorTask).Save();
	}

	public void OnApplyBuildFloorButtonCliced(){
		if (currentTask as BuildFloorTask != null){
			(currentTask as BuildFloorTask).ApplyBuild();
		}
	}
	
	
	public void OnCancelBuildFloorButtonCliced(){
		if (currentTask as BuildFloorTask != null){
			(currentTask as BuildFloorTask).CancelBuild();
		}
	}
	
	/// <summary>
	/// shopItemID is stored before the task is notified, so the task reads the newly selected item
	/// through shopItemInfo.
	/// </summary>
	public void OnReplaceShopItemSelected(int shopItemID){
		if (currentTask as ReplaceFloorTask != null){
			this.shopItemID = shopItemID;
			(currentTask as ReplaceFloorTask).OnReplaceShopItemSelected();
		}
	}

	public void OnRelocationApplied(TALDAREN.Unit[] units, System.Action<bool> callback)
	{
		if (currentTask as ReplaceFloorTask != null)
		{
			(currentTask as ReplaceFloorTask).OnRelocationApplied(units, callback);
		}
	}
	
	public void OnRelocationCanceled()
	{
		if (currentTask as ReplaceFloorTask != null)
		{
			(currentTask as ReplaceFloorTask).OnRelocationCanceled();
		}
	}

	public void OnEditSaveButtonClicked(){
		if (currentTask as EditFloorTask != null){
			(currentTask as EditFloorTask).Save();
		}
	}
	public void OnEditCancelButtonClicked(){
		if (currentTask as EditFloorTask != null){
			(currentTask as EditFloorTask).Cancel();
		}
	}
	
	/// <summary>
	/// As with replacement, the ID is set first so changeSkinID and changeSkinInfo resolve to the
	/// new item when the task reacts.
	/// </summary>
	public void OnChangeSkinShopItemSelected(int shopItemID){
		if (currentTask as FloorSkinTask != null){
			this.shopItemID = shopItemID; 
			(currentTask as FloorSkinTask).OnChangeSkinShopItemSelected();
		}		
	}

	public void OnEditSkinApplied(){
		if (currentTask as FloorSkinTask != null){
			(currentTask as FloorSkinTask).OnEditSkinApplied();
		}		
	}
	
	public void OnEditSkinCanceled(){
		if (currentTask as FloorSkinTask != null){
			(currentTask as FloorSkinTask).OnEditSkinCanceled();
		}		
	}

	/// <summary>
	/// The checks run in order and the first failing one decides the result. For example, a
	/// selected floor with id 1 or 2 gives Error_CantChangeFloor before the cache or connectivity
	/// are looked at.
	/// </summary>
	public FloorChangeState CanReplaceFloor()
	{
		if (TALDAREN.SingletonMonoBehaviour<TALDAREN.FloorController>.instance.selected == null) return FloorChangeState.Error_Unknown;
		if (currentMode == EditFloorMode.Build) return FloorChangeState.Error_Unknown;
		
		FloorDesc desc = FloorDataHelper.GetFloorDesc(
				TALDAREN.SingletonMonoBehaviour<TALDAREN.FloorController>.instance.selected.desc.id, null
			);
		
		if (desc == null) return FloorChangeState.Error_Unknown;
		
		// 配置床は特殊扱い
		if (desc.id == 1 || desc.id == 2) return FloorChangeState.Error_CantChangeFloor;
		
		// A floor missing from the cache gives Error_Unknown, and a cached floor that is not
		// replaceable gives Error_DustOnFloor. The connectivity check runs only after both pass.
		if (chacheFloorTable.ContainsKey(desc.id.ToString()))
		{
			if (!chacheFloorTable[desc.id.ToString()].replaceable) return FloorChangeState.Error_DustOnFloor;
		}
		else return FloorChangeState.Error_Unknown;
		
		if(!FloorChecker.IsAllFloorConnected()) return FloorChangeState.Error_FloorsConnection;

		return FloorChangeState.OK;
	}
	
	public void CacheFloors()
	{
		// The table is cleared first so repeated calls do not hit duplicate keys. Add still throws
		// if the description list itself repeats an ID.
		chacheFloorTable.Clear();
		
		List<FloorDesc> descs = FloorDataHelper.GetAlllFloorDesc();
		
		foreach (FloorDesc desc in descs) 
		{
			CacheFloorInfo cache = new CacheFloorInfo(desc);
			
			chacheFloorTable.Add(cache.desc.id.ToString(), cache);
		}
	}
	
	/// <summary>
	/// Dictionary.Add throws ArgumentException if this floor's ID is already cached.
	/// </summary>
	public void AddCacheFloor(FloorDesc desc)
	{
		var cache = new CacheFloorInfo(desc);
		
		chacheFloorTable.Add(cache.desc.id.ToString(), cache);
	}
	
	public void ClearEditFloorUnitModel()
	{
		unitModels.Clear();
	}

	public void ShowUnitModel(bool isShow)
	{
		var go = TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.uiDirectory[FloorManager.Directory.UnitFolder];
		if (go != null)
		{
			go.SetActive(isShow);
		}
	}

	/// <summary>
	/// Rebuilds every preview from the cache. The model list is emptied, the unit folder is shown,
	/// its existing children are destroyed, and then each cached unit gets a box with its model
	/// attached.
	/// </summary>
	public void CreateUnitModel()
	{
		string unitPath = string.Empty;
		ClearEditFloorUnitModel();
		ShowUnitModel(true);
		
		var uiUnitFolder = TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.uiDirectory[FloorManager.Directory.UnitFolder];
		
		// クリア
		foreach (Transform child in uiUnitFolder.transform) { Object.Destroy(child.gameObject); }
		
		foreach (CacheFloorInfo floor in chacheFloorTable.Values) 
		{
			foreach (CacheFloorInfo.UnitDesc logicUnit in floor.units) 
			{
				var unitRoot = Object.Instantiate(Resources.Load<GameObject>("Prefabs/FloorModeUnitBox"));
				// A buildingType of -1 marks a tomb entry, as set by UnitDesc's tomb constructor;
				// tombs get their prefab path from the tomb manager instead.
				if (logicUnit.buildingType != -1)
				{
					var master = Worker.WorkerMasterData.instance.buildingMaster[logicUnit.unitType];
					// A level of 0 is treated as level 1 when choosing the prefab.
					unitPath = master.GetPrefabName((logicUnit.lv == 0)? 1 : logicUnit.lv);				
				}
				else
				{
					unitPath = BrisanixTombManager.GetPrefabPath(logicUnit.unitType);		
				}
				
				var prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(unitPath);
				
				// If the resolved path yields no prefab, a fixed building prefab is used so that a
				// box is still created.
				if (prefab == null) prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Buildings/Bld_clu_gsw_prefab");

				var unitModel = Object.Instantiate(prefab);
				unitModel.name = TALDAREN.UnitManager.unitModelName;
				
				unitModel.transform.parent = unitRoot.transform;
				if (logicUnit.buildingType != -1)
				{
					TALDAREN.Utility.SetDirection(unitModel.transform, logicUnit.direction);
				}
				
				var trans = unitRoot.transform;
				// Only the box's direct children are moved to layer 9; deeper descendants keep
				// their own layers.
				for (var i = 0; i < trans.childCount; ++i)
				{
					trans.GetChild(i).gameObject.layer = 9;
				}
				
				if (uiUnitFolder != null) unitRoot.transform.parent = uiUnitFolder.transform; 
				
				// Only boxes that carry a FloorModeUnit are set up and tracked, so MoveUnits never
				// touches the others.
				FloorModeUnit unit = unitRoot.GetComponent<FloorModeUnit>();
				if (unit != null)
				{
					unit.Setup(logicUnit);  
					unitModels.Add(unit);
				}
			}
		}
	}
	
	public void MoveUnits(Floor operationalFloor)
	{
		// This has an effect only in Edit mode or while the tutorial waits for an edit action.
		if (currentMode != EditFloorMode.Edit && !isTutorialEditFloorMode) return;
		
		foreach (FloorModeUnit unitModel in unitModels)
		{
			// Units belonging to the floor being operated follow that floor's grid position,
			// converted to logic grid. Every other unit receives null, as does every unit when
			// operationalFloor is null.
			if (operationalFloor != null && operationalFloor.desc.id == unitModel.floorID)
			{
				unitModel.FollowPosition( FloorGridUtil.FloorGrid2LogicGrid(operationalFloor.gridX, operationalFloor.gridZ));
			}
			else
			{
				unitModel.FollowPosition(null);
			}
		}
	}
	
	/// <summary>
	/// A snapshot of one floor, taken at construction: its description, whether it can be replaced,
	/// and its logic units and tombs.
	/// </summary>
	public class CacheFloorInfo
	{
		public FloorDesc desc;
		public bool replaceable;
		public List<UnitDesc> units;
		
		public List<TALDAREN.Logic.LogicUnit> logicUnits;
		public List<TombInfo> tombInfos;
		
		public int unitNum
		{
			// This counts logic units only; tombs appear in units but not here.
			get { return logicUnits.Count; }
		}
		
		public CacheFloorInfo(FloorDesc desc)
		{
			units = new List<UnitDesc>();
			logicUnits = new List<TALDAREN.Logic.LogicUnit>();
			tombInfos = new List<TombInfo>();
			
			this.desc = desc;
			// The list assigned in the line above is replaced by the lookup result.
			this.replaceable = FloorChecker.IsReplaceable(this.desc.id);
			
			// ユニットキャッシュ作成・格納
			this.logicUnits = FloorGridUtil.FindLogicUnits(this.desc.id);
			// units holds the floor's logic units first and its tombs after them.
			foreach (var logicUnit in logicUnits)
			{
				var cahceUnit = new UnitDesc(desc.id, logicUnit);
				units.Add(cahceUnit);
			}
			
			this.tombInfos = TombDataHelper.FindAllByFloorID(this.desc.id);
			foreach (var tombInfo in tombInfos)
			{
				var cacheTomb = new UnitDesc(desc.id, tombInfo);
				units.Add(cacheTomb);
			}
		}
		
		/// <summary>
		/// Holds the per-unit data that FloorModeUnit.Setup and CreateUnitModel read, covering both
		/// buildings and tombs.
		/// </summary>
		public class UnitDesc
		{
			public int floorID;
			public int unitID;
			public int unitType;
			public int buildingType;
			public int lv;
			public int sizeX;
			public int sizeZ;
			public int direction;
			public bool isBuilderWorking;
			public TALDAREN.GridVector2 roomGrid = new TALDAREN.GridVector2(0, 0);
			
			// ユニットタイプで採用
			public UnitDesc(int floorID, TALDAREN.Logic.LogicUnit logicUnit)
			{
				this.floorID = floorID;
				this.unitID = logicUnit.unitID;
				this.unitType = logicUnit.unitType;
				this.buildingType = logicUnit.buildingType;
				this.lv = logicUnit.level;
				this.sizeX = logicUnit.sizeX;
				this.sizeZ = logicUnit.sizeZ;
				this.direction = logicUnit.direction;
				this.isBuilderWorking = logicUnit.isBuilderWorking;
				// Logic-unit coordinates are converted to room grid, whereas tomb coordinates are
				// stored as they are.
				this.roomGrid = FloorGridUtil.LogicGrid2RoomGrid(logicUnit.x, logicUnit.z);
			}
			
			// 墓で採用
			public UnitDesc(int floorID, TombInfo tombInfo)
			{
				this.floorID = floorID;
				this.unitID = tombInfo.id;
				this.unitType = tombInfo.unitType;
				// The -1 here is the marker CreateUnitModel checks to choose the tomb prefab and
				// to skip direction setting.
				this.buildingType = -1;
				
				this.lv = 1;
				this.sizeX = 1;
				this.sizeZ = 1;
				this.direction = 0;
				this.isBuilderWorking = false;
				
				this.roomGrid = new TALDAREN.GridVector2(tombInfo.x, tombInfo.z);
			}
		}
	}
}
