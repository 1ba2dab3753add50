/*
 * Drives the floor-skin editing flow as a state machine advanced by Update. If it starts outside
 * the floor-edit scene, it loads that scene, waits for it to initialise and opens the skin editor.
 * If it starts inside that scene, it waits on the shop until OnChangeSkinShopItemSelected picks a
 * skin. From WaitSkinAction, OnEditSkinApplied loads the room-edit scene and ends the task, while
 * OnEditSkinCanceled returns to the shop. Closing the shop either reloads the floor map in edit
 * mode or, if the task began elsewhere, returns to the room-edit scene; each of these paths
 * reaches End through Close, and End sets isDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brisanix;
using TALDAREN;

public class FloorSkinTask : EditFloorTaskBase {
	public enum State {
		Wait,
		MoveEditFloorScene,
		WaitShopItemSelect,
		ShopClose,
		SetupFloorSkin,
		WaitSkinAction,
		MoveMainGameScene,
		Close,
		End
	}

	protected TALDAREN.YmFsm<State> fsm = new TALDAREN.YmFsm<State>();
	/// <summary>
	/// Set once the first SetupFloorSkin pass has run through its coroutine; later passes open the
	/// skin editor directly and also close the shop.
	/// </summary>
	private bool isInitialized;
	public bool isStartSceneEditFloor;
	/// <summary>
	/// True once leaving has begun, that is, from MoveMainGameScene onward.
	/// </summary>
	public bool isClosing {
		get {
			if (fsm.currentState == State.MoveMainGameScene
				|| fsm.currentState == State.Close
				|| fsm.currentState == State.End) {
				return true;
			}
			return false;
		}
	}

	public FloorSkinTask() {
		fsm.RegisterState(State.Wait, WaitCallback);
		fsm.RegisterState(State.MoveEditFloorScene, MoveEditFloorSceneCallback);
		fsm.RegisterState(State.WaitShopItemSelect, WaitShopItemSelectCallback);
		fsm.RegisterState(State.ShopClose, ShopCloseCallback);
		fsm.RegisterState(State.SetupFloorSkin, SetupFloorSkinCallback);
		fsm.RegisterState(State.WaitSkinAction, WaitSkinActionCallback);
		fsm.RegisterState(State.MoveMainGameScene, MoveMainGameSceneCallback);
		fsm.RegisterState(State.Close, CloseCallback);
		fsm.RegisterState(State.End, EndCallback);
	}

	public override void Start() {
		base.Start();
		_nextProcess = EditFloorMode.Edit;
		// The scene checked here picks the first state and also fills isStartSceneEditFloor, which
		// later decides how ShopClose leaves.
		fsm.nextState = GameInfoBrisanix.instance.currentScene == Scene.EditFloor ? State.WaitShopItemSelect : State.MoveEditFloorScene;
		isInitialized = false;
		isStartSceneEditFloor = GameInfoBrisanix.instance.currentScene == Scene.EditFloor ? true : false;
	}

	public override void Update() {
		fsm.Update();
	}

	private void WaitCallback() {
	}

	private void MoveEditFloorSceneCallback() {
		// The coroutine is started only on an update where the state has just changed, not on
		// every update spent in this state.
		if (fsm.isStateChanged) {
			EditFloorProcess.instance.StartCoroutine(MoveEditFloorSceneCoroutine());
		}
	}

	private void WaitShopItemSelectCallback() {
		if (fsm.isStateChanged) {
			// Clears the floor selection on each entry to the shop wait, including the return
			// after a cancelled skin edit.
			FloorController.instance.selected = null;
		}

		if (BrisanixShopManager.instance.currentState == BrisanixShopManager.ShopState.End) {
			fsm.nextState = State.ShopClose;
		}
	}

	private void ShopCloseCallback() {
		if (fsm.isStateChanged) {
			if (isStartSceneEditFloor) {
				_nextProcess = EditFloorMode.Edit;
				EditFloorProcess.instance.StartCoroutine(ShopCloseCoroutine());
			} else {
				fsm.nextState = State.MoveMainGameScene;
			}
		}
	}

	private void SetupFloorSkinCallback() {
		if (fsm.isStateChanged) {
			if (isInitialized) {
				// The first pass runs the same editor steps inside SetupFloorSkinCoroutine behind
				// a load spinner; this direct path runs them within one update and closes the shop
				// as well.
				FloorController.instance.isDisabel = true;
				BrisanixShopManager.instance.Close();
				FloorManager.instance.OpenFloorSkin(true);
				fsm.nextState = State.WaitSkinAction;
			}
			else {
				EditFloorProcess.instance.StartCoroutine(SetupFloorSkinCoroutine());
			}
		}
	}

	private void WaitSkinActionCallback() {
	}

	private void MoveMainGameSceneCallback() {
		if (fsm.isStateChanged) {
			_nextProcess = EditFloorMode.None;
			EditFloorProcess.instance.StartCoroutine(MoveMainGameSceneCoroutine());
		}
	}

	private void CloseCallback() {
		if (fsm.isStateChanged) {
			// 終了する
			fsm.nextState = State.End;
		}
	}

	private void EndCallback() {
		isDone = true;
	}

	private IEnumerator MoveEditFloorSceneCoroutine() {
		yield return EditFloorProcess.instance.StartCoroutine(BrisanixSceneChangeManager.instance.LoadLevelAsync(Scene.EditFloor));

		// 移動が完了するまで待つ
		while (GameInfoBrisanix.instance.currentScene != Scene.EditFloor) {
			yield return null;
		}

		// 初期化されるまで待つ
		while (!EditFloorSceneManager.instance.isInitialized) {
			yield return null;
		}

		fsm.nextState = State.SetupFloorSkin;
	}

	private IEnumerator ShopCloseCoroutine() {
		GameSystemManager.instance.StartLoadSpinner(true);
		yield return null;
		EditFloorSceneManager.instance.ChangeFloorMap(EditFloorMode.Edit);
		// The spinner stays up for half a second after ChangeFloorMap before the task moves to
		// Close.
		yield return new WaitForSeconds(0.5f);
		GameSystemManager.instance.StopLoadSpinner();
		fsm.nextState = State.Close;
	}

	private IEnumerator SetupFloorSkinCoroutine() {
		GameSystemManager.instance.StartLoadSpinner(true);
		// One frame passes between starting the spinner and opening the skin editor, and another
		// before the spinner stops and the state advances.
		yield return null;
		FloorController.instance.isDisabel = true;
		FloorManager.instance.OpenFloorSkin(true);
		yield return null;
		GameSystemManager.instance.StopLoadSpinner();
		isInitialized = true;
		fsm.nextState = State.WaitSkinAction;
	}

	private IEnumerator MoveMainGameSceneCoroutine() {
		yield return EditFloorProcess.instance.StartCoroutine(BrisanixSceneChangeManager.instance.LoadLevelAsync(Scene.EditRoom));

		// 移動が完了するまで待つ
		while (GameInfoBrisanix.instance.currentScene != Scene.EditRoom) {
			yield return null;
		}
		fsm.nextState = State.Close;
	}
	
	public void OnChangeSkinShopItemSelected() {
		fsm.nextState = State.SetupFloorSkin;
	}

	public void OnEditSkinApplied() {
		// Applying leaves with None, so no edit mode follows; cancelling keeps Edit and goes back
		// to waiting on the shop.
		_nextProcess = EditFloorMode.None;
		fsm.nextState = State.MoveMainGameScene;
	}

	public void OnEditSkinCanceled() {
		_nextProcess = EditFloorMode.Edit;
		fsm.nextState = State.WaitShopItemSelect;
	}
}
