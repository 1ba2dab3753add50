/*
 * Walks a newly purchased floor through placement with a state machine, doing each state's
 * one-time work only on the frame that state is entered (isStateChanged). Start picks the first
 * state from the current scene. Update ticks the machine every frame. Setup creates a temporary
 * floor from the shop item, focuses the camera on it, then selects and locks it. It then waits for
 * an outside caller to invoke ApplyBuild or CancelBuild. Apply commits the floor locally and posts
 * it to the server from a coroutine, while cancel destroys the temporary floor. Every exit path
 * passes through Close, which clears the shared compTemporaryFloor reference, and then End, which
 * sets isDone.
 */
using System.Collections;
using UnityEngine;
using TALDAREN;

/// <summary>
/// 新規にフロアを建設するタスク
/// 新規購入した際と同時にこのタスクは有効化される
/// </summary>
public class BuildFloorTask : EditFloorTaskBase
{
	/// <summary>
	/// Wait and WaitBuildAction do no work; the machine leaves WaitBuildAction only through the
	/// public ApplyBuild or CancelBuild calls.
	/// </summary>
	public enum State
	{
		Wait,					// 待機
		MoveEditFloorScene,		// 【編集シーン】編集シーンへ移行
		SetupBuildMode,			// 【編集シーン】建設モードの初期化
		WaitBuildAction,		// 【編集シーン】ユーザーからの（建設）確定・キャンセル待ち
		ApplyBuild,				// 【編集シーン】建設の確定通知を処理
		CancelBuild,			// 【編集シーン】建設のキャンセル通知を処理
		Close,					// 【編集シーン】建設モードを終了
		Error,					// エラー
		End,					// 終了
	}
	
	//--------------------------------------------------
	// シーン移行の際に有効なもののみ（移行完了時にそのメンバは参照しないようにnullクリアされる）
	//--------------------------------------------------
	private Floor compTemporaryFloor;		// Unityデータのみのプロパティ

	//--------------------------------------------------
	// タスク中常に有効
	//--------------------------------------------------
	protected TALDAREN.YmFsm<State> fsm = new TALDAREN.YmFsm<State>();		// タスク専用Finite state machine
	
	//--------------------------------------------------
	// コンストラクタ
	//--------------------------------------------------
	public BuildFloorTask()
	{
		// All nine State values are registered here, so any value assigned to nextState has a
		// callback.
		this.fsm.RegisterState(State.Wait, WaitCallback);
		this.fsm.RegisterState(State.MoveEditFloorScene, MoveEditFloorSceneCallback);
		this.fsm.RegisterState(State.SetupBuildMode, SetupBuildModeCallback);
		this.fsm.RegisterState(State.WaitBuildAction, WaitBuildActionCallback);
		this.fsm.RegisterState(State.ApplyBuild, ApplyBuildCallback);
		this.fsm.RegisterState(State.CancelBuild, CancelBuildCallback);
		this.fsm.RegisterState(State.Close, CloseCallback);
		this.fsm.RegisterState(State.Error, ErrorCallback);
		this.fsm.RegisterState(State.End, EndCallback);
	}
	
	//==================================================
	//==================================================
	// パブリック
	//==================================================
	//==================================================
	
	//--------------------------------------------------
	// プロパティ
	//--------------------------------------------------
	
	[HideInInspector]
	public int shopItemID {
		get {
			// Read live from the EditFloorProcess singleton on each access, never cached, so it
			// reflects whatever item that process currently holds.
			return TALDAREN.SingletonMonoBehaviour<EditFloorProcess>.instance.shopItemID;
		}
	}
	
	public ShopItemInfo shopItemInfo {
		get {
			// Looked up again on every access; setup and the server request both read floorID
			// through here, so shopItemID must not change mid-task.
			return ShopDataHelper.FindItem(shopItemID);
		}
	}

	//==================================================
	//==================================================
	// Monoビヘイビア
	//==================================================
	//==================================================
	
	//--------------------------------------------------
	// Start
	//--------------------------------------------------
	public override void Start()
	{
		// The base Start runs before this task sets _nextProcess and picks its first state.
		base.Start();
		
		_nextProcess = EditFloorMode.Edit;
		
		// EditFloorSceneか、あるいは指定されたフロアを持つゲームシーン（EditFloorProcess）ならば
		// ShowCannnotFloorDialogからの強制移行で建設モードに入る
		this.fsm.nextState = GameInfoBrisanix.instance.currentScene == Scene.EditFloor ? State.SetupBuildMode : State.MoveEditFloorScene;
	}

	//--------------------------------------------------
	// Update
	//--------------------------------------------------
	public override void Update()
	{
		// All state work happens inside the registered callbacks; this only advances the machine
		// once per frame.
		this.fsm.Update();
	}
	
	/// <summary>
	/// Start never selects this state; it is registered but idle.
	/// </summary>
	private void WaitCallback()
	{
	}
	
	//==================================================
	
	// ゲームシーン -> フロア編集シーンへの移行
	private void MoveEditFloorSceneCallback()
	{
		// シーン移行
		if ( this.fsm.isStateChanged ) {
			
			// The coroutine runs on GameInfoBrisanix, which is needed so it keeps running across the
			// scene load this call starts.
			GameInfoBrisanix.instance.StartCoroutine(MoveEditFloorSceneCoroutine());
		}
	}
	
	//==================================================
	
	// 建設モードの初期化
	private void SetupBuildModeCallback()
	{
		// シーン移行
		if ( this.fsm.isStateChanged ) {
			
			// フロア編集モードの有効化
			TALDAREN.SingletonMonoBehaviour<TALDAREN.FloorController>.instance.isDisabel = false;
			// The scene controller is told about the mode change right after FloorController is
			// re-enabled, and only then is the new-floor UI opened.
			TALDAREN.SingletonMonoBehaviour<EditFloorSceneController>.instance.OnEditFloorSceneModeChanged();
			TALDAREN.SingletonMonoBehaviour<NewFloorController>.instance.Open();
			
			// 新しいフロアの生成と、それに応じたリソースを割り当てる
			GameObject goFloor = TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.CreateNewFloor(shopItemInfo.floorID);
			// The temporary floor stays referenced from here until CloseCallback; ApplyBuild,
			// CancelBuildCallback and ApplyBuildCoroutine all dereference it.
			this.compTemporaryFloor = goFloor.GetComponent<Floor>();
			
			// 生成したフロアにフォーカスを当てる
			Vector3 position = FloorGridUtil.GridCenter2World(this.compTemporaryFloor.gridX, this.compTemporaryFloor.gridZ);
			// The camera is aimed at the world centre of the new floor's grid cell, using the
			// controller's maxAngle.
			TALDAREN.SingletonMonoBehaviour<TALDAREN.CameraCtrl>.instance.LookAtInterporate(position, TALDAREN.SingletonMonoBehaviour<TALDAREN.CameraCtrl>.instance.maxAngle);
			
			// 生成したフロアの選択（建設待機）と、カーソルの制限
			TALDAREN.SingletonMonoBehaviour<TALDAREN.FloorController>.instance.SetSelected(this.compTemporaryFloor.gameObject);
			// Lock mode is set after selection, so the cursor is confined to the floor that was
			// just selected.
			TALDAREN.SingletonMonoBehaviour<TALDAREN.FloorController>.instance.SetLockMode();
			
			// 建設確認待ちへ
			// 意味としては建設モード待機へ移行
			this.fsm.nextState = State.WaitBuildAction;
		}
	}
	
	//==================================================
	
	private void WaitBuildActionCallback()
	{
	}
	
	//==================================================
	
	// サーバに対し、新しいフォアを建設する要求
	private void ApplyBuildCallback()
	{
		// The server coroutine runs on EditFloorProcess, unlike the scene-change coroutine, which
		// runs on GameInfoBrisanix.
		if ( this.fsm.isStateChanged ) {
			
			TALDAREN.SingletonMonoBehaviour<EditFloorProcess>.instance.StartCoroutine(ApplyBuildCoroutine());
		}
	}
	
	//==================================================
	
	// 建設をキャンセルする
	private void CancelBuildCallback()
	{
		// シーン移行
		if ( this.fsm.isStateChanged ) {
			
			// 生成したオブジェクトを破棄
			Object.Destroy(this.compTemporaryFloor.gameObject);
			
			// 終了へ
			this.fsm.nextState = State.Close;
		}
	}
	
	
	//==================================================
	
	// 建設モードを終了する
	private void CloseCallback()
	{
		// シーン移行
		if ( this.fsm.isStateChanged ) {
			
			// 一時参照をクリア
			this.compTemporaryFloor = null;
			TALDAREN.SingletonMonoBehaviour<TALDAREN.FloorController>.instance.selected = null;
			
			// 終了へ
			this.fsm.nextState = State.End;
		}
	}
	
	//==================================================
	
	private void ErrorCallback()
	{
		if ( this.fsm.isStateChanged ) {
			// An error uses the same cleanup path as a successful build.
			this.fsm.nextState = State.Close;
		}
	}
	
	//==================================================
	
	private void EndCallback()
	{
		// The machine stays in End, so isDone is set again on every later tick.
		this.isDone = true;
	}
	
	//==================================================
	//==================================================
	// プライベート
	//==================================================
	//==================================================
	
	
	//--------------------------------------------------
	// コルーチン
	//--------------------------------------------------
	
	private IEnumerator MoveEditFloorSceneCoroutine()
	{
		// シーン遷移開始
		yield return TALDAREN.SingletonMonoBehaviour<EditFloorProcess>.instance.StartCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevelAsync(Scene.EditFloor));
		
		// シーン遷移処理完了
		while (GameInfoBrisanix.instance.currentScene != Scene.EditFloor) {
			// The loop keeps polling each frame until the scene reports EditFloor, even after the
			// load coroutine has returned.
			yield return null;
		}
	
		// SceneManagerの初期化待ち
		while (!TALDAREN.SingletonMonoBehaviour<EditFloorSceneManager>.instance.isInitialized) {
			// Both waits must finish before the edit map is built.
			yield return null;
		}
		
		TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.CreateEditFloorMap();
		
		// The coroutine only requests the state; the machine switches on its next Update.
		this.fsm.nextState = State.SetupBuildMode;
	}

	//==================================================
	
	private IEnumerator ApplyBuildCoroutine()
	{
		// ロード開始
		TALDAREN.GameSystemManager.instance.StartLoadSpinner(true);
		
		// One frame passes after the spinner starts, before the request is built.
		yield return null;
		
		// ---------------------------------------------
		// サーバにポスト
		// ---------------------------------------------
		bool? isSendSuccess = null;
		
		// インスタンスの作成
		GameServer.Protocol.UserFloorsCreate.Request request = new GameServer.Protocol.UserFloorsCreate.Request();
		
		// 通信内容の初期化
		{
			// Id and grid position come from the temporary floor's desc. Place is a two-element
			// array, for example {gridX, gridZ} = {3, 5} gives [3, 5].
			request.user_floor_id = this.compTemporaryFloor.desc.id;
			request.mst_floor_id =  this.shopItemInfo.floorID;
			request.place = new int[]{this.compTemporaryFloor.desc.gridX, this.compTemporaryFloor.desc.gridZ};
			request.time = TALDAREN.Clock.instance.GetTime();
			
			// 通信開始
			BrisanixServiceManager.service.gsConnection.UserFloorsCreate(request, (response, connectError) => {
				// The nullable flag has three values: null means pending, true means success and
				// false means failure. Any error other than None counts as failure.
				if (connectError == AsyncRequestError.None) {
					isSendSuccess = true;
				} else {
					isSendSuccess = false;
				}
			});
		}
		
		// 通信完了待ち
		while (isSendSuccess.HasValue == false) {
			// Polls every frame with no timeout until the callback has run.
			yield return null;
		}
		
		// The quest check runs only on success. After it, gates are rebuilt and the spinner stops
		// on both paths, and a false result routes to Error and then Close.
		if (isSendSuccess == true) {
			BrisanixQuestManager qm = TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance;
			if (qm != null) {
				// The quest coroutine finishes before gates are refreshed.
				yield return TALDAREN.SingletonMonoBehaviour<EditFloorProcess>.instance.StartCoroutine(qm.CheckClearQuestCoroutine(qm.GetCompleteID_QuestType029(FloorChecker.currentFloorNum)));
			}
		}

		// ウォーク関係を再構築
		TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.RefreshAllGate();
		
		// ロード終了
		TALDAREN.GameSystemManager.instance.StopLoadSpinner();
		
		// 外部通知の都合で、成功ノードに繋がずに失敗したときはfalseで代行させる
		this.fsm.nextState = isSendSuccess.Value ? State.Close : State.Error;
	}
	
	//--------------------------------------------------
	// パブリック関数
	//--------------------------------------------------
	
	/// <summary>
	/// 建設の確定を通知する（TALDAREN.SingletonMonoBehaviour<TALDAREN.FloorController>.instance.OnAction();
	/// から呼ばれてくる）
	/// </summary>
	public void ApplyBuild()
	{
		// The state is switched first. The floor is then fixed, registered and cached right away,
		// before ApplyBuildCoroutine sends anything to the server.
		this.fsm.nextState = State.ApplyBuild;
		
		TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.FixedBuild(this.compTemporaryFloor);
		// Selected is the temporary floor chosen in SetupBuildModeCallback; it stays set until
		// CloseCallback nulls it.
		TALDAREN.SingletonMonoBehaviour<TALDAREN.FloorController>.instance.selected.ApplyPosition();
		
		// データアクセスサービスにFloor新規登録してもらう
		FloorDataHelper.RegisterFloorDesc(this.compTemporaryFloor.desc);
		
		// あとで床を確定アイテムに入れ替えるとき用にキャッシュ
		TALDAREN.SingletonMonoBehaviour<EditFloorProcess>.instance.AddCacheFloor(this.compTemporaryFloor.desc);
	}
	
	/// <summary>
	/// 建設のキャンセルを通知する（HUDSpace.csから呼ばれてくる）
	/// </summary>
	public void CancelBuild()
	{
		// Only requests the state; the temporary floor is destroyed in CancelBuildCallback on the
		// next tick.
		this.fsm.nextState = State.CancelBuild;
	}
}
