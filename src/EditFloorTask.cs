/*
 * Runs one floor-edit session as a state machine updated by EditFloorProcess. Start goes straight
 * to SetupEditMode if the edit scene is already loaded, and otherwise loads it first and waits
 * until the scene manager is initialized. Setup enables the floor controller, builds the edit map
 * and then waits for a Save or Cancel call. Save stores the floors, while Cancel asks for
 * confirmation and may return to waiting. Both paths end by loading EditRoom, then Close and End,
 * which sets isDone with nextProcess left at None so the process closes afterwards.
 */
using UnityEngine;
using TALDAREN;
using System.Collections;

/// -------------------------------------------------------------------------
/// 「指定の床以外が選択された状態から、床編集シーンへ移行し床編集を開始」する
/// 「編集中動作」を管理
/// -------------------------------------------------------------------------

public class EditFloorTask : EditFloorTaskBase
{
	// ステート
	public enum State
	{
		Wait,				// 待機(終了)
		MoveEditFloorScene,	// 画面移動（必要なら）
		SetupEditMode,		// 編集実行処理
		WaitEditAction,		// ユーザー操作受付
		Save,				// 床保存
		Cancel,				// 編集取消
		MoveMainGameScene,	// ゲーム画面移動	
		Close,				// 終了(結果確定)
		Error,				// エラー
		End,				// 終了
	}
	
	protected TALDAREN.YmFsm<State> fsm = new TALDAREN.YmFsm<State>();
	
	// コンストラクタ
	public EditFloorTask()
	{
		fsm.RegisterState(State.Wait,				WaitCallback);
		fsm.RegisterState(State.MoveEditFloorScene,	MoveEditFloorSceneCallback);
		fsm.RegisterState(State.SetupEditMode,		SetupEditModeCallback);
		fsm.RegisterState(State.WaitEditAction,		WaitEditActionCallback);
		fsm.RegisterState(State.Save,				SaveCallback);
		fsm.RegisterState(State.Cancel,				CancelCallback);
		fsm.RegisterState(State.MoveMainGameScene,	MoveMainGameSceneCallback);
		fsm.RegisterState(State.Close,				CloseCallback);
		fsm.RegisterState(State.Error,				ErrorCallback);
		fsm.RegisterState(State.End,				EndCallback);
	}
	
	public override void Start()
	{
		// 継承タスククラスはバフィア初期化と状態の利得を行う
		base.Start();
		
		// Left at None, so EditFloorProcess closes rather than chaining to another mode when this
		// task finishes.
		_nextProcess = EditFloorMode.None;
		
		// 編集シーンに移動済みかどうかで状態を決める
		fsm.nextState = GameInfoBrisanix.instance.currentScene == Scene.EditFloor ? State.SetupEditMode : State.MoveEditFloorScene;
	}
	
	public override void Update()
	{
		fsm.Update();
	}
	
	void WaitCallback()
	{
	}
	
	// --------------------------
	void MoveEditFloorSceneCallback()
	{
		if (fsm.isStateChanged)
		{
			// The task is not a MonoBehaviour, so its coroutines run on the EditFloorProcess
			// singleton.
			EditFloorProcess.instance.StartCoroutine(MoveEditFloorSceneCoroutine());
		}
	}
	
	// --------------------------
	void SetupEditModeCallback()
	{
		if (fsm.isStateChanged)
		{
			// Floor input is enabled before the map is built and the scene controller is notified.
			FloorController.instance.isDisabel = false;
			FloorManager.instance.CreateEditFloorMap();
			EditFloorSceneController.instance.OnEditFloorSceneModeChanged();
			fsm.nextState = State.WaitEditAction;
		}
	}
	
	// --------------------------
	void WaitEditActionCallback()
	{
	}
	
	// --------------------------
	void SaveCallback()
	{
		if (fsm.isStateChanged)
		{
			StoredMainCameraParams.Reset();
			// The transition happens in the completion callback, so the scene change starts only
			// after saving finishes.
			FloorManager.instance.SaveFloor(() => { fsm.nextState = State.MoveMainGameScene; });
		}
	}
	
	void CancelCallback()
	{
		if (fsm.isStateChanged)
		{
			var dialog = new BrisanixYesNoDialogS( LocalizeManager.Get("Castle_001_008"),	// 確認
										LocalizeManager.Get("Castle_001_009")); 	// 編集内容が保存されませんがよろしいですか
			EditFloorProcess.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
			{
				// Any button other than "OKButton" returns to WaitEditAction, which keeps the
				// edits.
				fsm.nextState = (btn == "OKButton") ? State.MoveMainGameScene : State.WaitEditAction;
			}));
		}
	}
	
	// --------------------------
	void MoveMainGameSceneCallback()
	{
		if (fsm.isStateChanged)
		{
			EditFloorProcess.instance.StartCoroutine(MoveMainGameSceneCoroutine());
		}
	}
	
	// --------------------------
	void CloseCallback()
	{
		if (fsm.isStateChanged)
		{
			fsm.nextState = State.End;
		}
	}
	
	// --------------------------
	void ErrorCallback()
	{
	}

	// --------------------------
	void EndCallback()
	{
		// EditFloorProcess checks this flag after each Update and then drops the task.
		isDone = true;
	}
	
	// --------------------------
	// Coroutine
	// --------------------------
	
	IEnumerator MoveEditFloorSceneCoroutine()
	{
		// 編集シーンに移動
		yield return EditFloorProcess.instance.StartCoroutine(BrisanixSceneChangeManager.instance.LoadLevelAsync(Scene.EditFloor));
		
		// The load coroutine can finish before the scene is reported as current, so the loop polls
		// each frame until it is.
		while (GameInfoBrisanix.instance.currentScene != Scene.EditFloor)
		{
			yield return null;
		}
		
		while (!EditFloorSceneManager.instance.isInitialized) yield return null;
		
		// Setup is requested only after the scene manager reports that it is initialized.
		fsm.nextState = State.SetupEditMode;
	}
	// --------------------------
	IEnumerator MoveMainGameSceneCoroutine()
	{
		// ゲーム画面に移動
		yield return EditFloorProcess.instance.StartCoroutine(BrisanixSceneChangeManager.instance.LoadLevelAsync(Scene.EditRoom));
		
		while (GameInfoBrisanix.instance.currentScene != Scene.EditRoom)
		{
			yield return null;
		}

		// Close is reached only after EditRoom is current.
		fsm.nextState = State.Close;
	}
	
	// 保存ボタン
	public void Save()
	{
		// Called through EditFloorProcess button handlers; it takes effect on the task's next
		// Update.
		fsm.nextState = State.Save;
	}

	// 取消ボタン
	public void Cancel()
	{
		fsm.nextState = State.Cancel;
	}
}
