/*
 * Runs the purchase of a replacement floor as a state machine advanced by Update. It waits on the
 * shop until OnReplaceShopItemSelected, then asks for confirmation. If the cached floor has units,
 * it loads the room-edit scene and waits for them to be relocated; otherwise it pays and sends the
 * change at once. OnRelocationApplied pays, sends the change with each unit's new position and
 * reports the outcome through the supplied callback, while OnRelocationCanceled reloads the
 * room-edit scene. Every ending, including Error, passes through Close to End, and _nextProcess
 * records whether floor editing continues in Edit mode.
 */
using System;
using System.Collections;
using UnityEngine;
using Brisanix;
using TALDAREN;
using GameServer.Protocol;
using Worker;

public class ReplaceFloorTask : EditFloorTaskBase {
	public enum State {
		Wait,
		WaitShopItemSelect,
		ConfirmReplace,
		MoveMainGameScene,
		WaitRelocation,
		ApplyRelocation,
		CancelRelocation,
		ReplaceFloor,
		Close,
		Error,
		End
	}

	protected TALDAREN.YmFsm<State> fsm = new TALDAREN.YmFsm<State>();
	/// <summary>
	/// Both are set only by OnRelocationApplied and used by ApplyRelocationCoroutine, which calls
	/// relocateCallback with false after a failed payment or request and with true on success.
	/// </summary>
	private Unit[] relocatedUnits;
	private Action<bool> relocateCallback;

	public ReplaceFloorTask() {
		fsm.RegisterState(State.Wait, WaitCallback);
		fsm.RegisterState(State.WaitShopItemSelect, WaitShopItemSelectCallback);
		fsm.RegisterState(State.ConfirmReplace, ConfirmReplaceCallback);
		fsm.RegisterState(State.MoveMainGameScene, MoveMainGameSceneCallback);
		fsm.RegisterState(State.WaitRelocation, WaitRelocationCallback);
		fsm.RegisterState(State.ApplyRelocation, ApplyRelocationCallback);
		fsm.RegisterState(State.CancelRelocation, CancelRelocationCallback);
		fsm.RegisterState(State.ReplaceFloor, ReplaceFloorCallback);
		fsm.RegisterState(State.Close, CloseCallback);
		fsm.RegisterState(State.Error, ErrorCallback);
		fsm.RegisterState(State.End, EndCallback);
	}

	/// <summary>
	/// Read through EditFloorProcess on every access, as is shopItemID; shopItemInfo also repeats
	/// the shop lookup on each access.
	/// </summary>
	[HideInInspector]
	public int changeFloorID {
		get {
			return EditFloorProcess.instance.changeFloorID;
		}
	}
	
	[HideInInspector]
	public int shopItemID {
		get {
			return EditFloorProcess.instance.shopItemID;
		}
	}

	public ShopItemInfo shopItemInfo {
		get {
			return ShopDataHelper.FindItem(shopItemID, true);
		}
	}

	public override void Start() {
		base.Start();
		_nextProcess = EditFloorMode.None;
		fsm.nextState = State.WaitShopItemSelect;
	}

	public override void Update() {
		fsm.Update();
	}

	private void WaitCallback() {
	}

	private void WaitShopItemSelectCallback() {
		if (BrisanixShopManager.instance.currentState == BrisanixShopManager.ShopState.End) {
			// Closing the shop without choosing an item sets Edit, so editing continues after the
			// task ends.
			_nextProcess = EditFloorMode.Edit;
			fsm.nextState = State.Close;
		}
	}

	private void MoveMainGameSceneCallback() {
		if (fsm.isStateChanged) {
			EditFloorProcess.instance.StartCoroutine(MoveMainGameSceneCoroutine());
		}
	}

	private void ConfirmReplaceCallback() {
		if (fsm.isStateChanged) {
			BrisanixShopManager.instance.Close();
			EditFloorProcess.instance.StartCoroutine(ConfirmReplaceCoroutine());
		}
	}

	private void WaitRelocationCallback() {
	}

	private void ApplyRelocationCallback() {
		if (fsm.isStateChanged) {
			EditFloorProcess.instance.StartCoroutine(ApplyRelocationCoroutine());
		}
	}

	private void CancelRelocationCallback() {
		if (fsm.isStateChanged) {
			// Reloads the room-edit scene with no payment and no server request.
			BrisanixSceneChangeManager.instance.LoadLevel(Scene.EditRoom);
			_nextProcess = EditFloorMode.None;
			fsm.nextState = State.Close;
		}
	}

	private void ReplaceFloorCallback() {
		if (fsm.isStateChanged) {
			EditFloorProcess.instance.StartCoroutine(ReplaceFloorCoroutine());
		}
	}

	private void CloseCallback() {
		if (fsm.isStateChanged) {
			// 終了する
			fsm.nextState = State.End;
		}
	}

	private void ErrorCallback() {
		if (fsm.isStateChanged) {
			fsm.nextState = State.Close;
		}
	}

	private void EndCallback() {
		isDone = true;
	}

	private IEnumerator ConfirmReplaceCoroutine() {
		bool isAgree = false;

		var confirmDialog = new BrisanixYesNoDialogS(LocalizeManager.Get("Castle_008_001"), LocalizeManager.Get("Castle_008_002"));
		yield return EditFloorProcess.instance.StartCoroutine(DialogManager.instance.Exec(confirmDialog, false, (btn) => {
			// Only the OKButton answer counts as agreement; any other button name declines.
			if (btn == "OKButton") {
				isAgree = true;
			}
			else {
				isAgree = false;
			}
		}));

		if (isAgree == false) {
			fsm.nextState = State.Close;
			_nextProcess = EditFloorMode.Edit;
			yield break;
		}

		// The cached floor record for changeFloorID, keyed by its string form, decides the next
		// path: a unitNum of 3 leads to relocation, while 0 leads to direct replacement.
		var floorResponse = EditFloorProcess.instance.chacheFloorTable[changeFloorID.ToString()];

		// 配置ユニット数が０以上ならメインゲームシーンに
		if (floorResponse.unitNum > 0) {
			var openPlaceDialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Castle_007_001"), LocalizeManager.Get("Castle_007_002"), null);
			// With the close button off, the dialog callback moves to MoveMainGameScene whatever
			// button is reported.
			openPlaceDialog.useCloseButton = false;
			yield return EditFloorProcess.instance.StartCoroutine(DialogManager.instance.Exec(openPlaceDialog, false, (btn) => {
				fsm.nextState = State.MoveMainGameScene;
			}));
		}
		else {
			fsm.nextState = State.ReplaceFloor;
		}
	}

	private IEnumerator MoveMainGameSceneCoroutine() {
		yield return EditFloorProcess.instance.StartCoroutine(BrisanixSceneChangeManager.instance.LoadLevelAsync(Scene.EditRoom));

		// 移動が完了するまで待つ
		while (GameInfoBrisanix.instance.currentScene != Scene.EditRoom) {
			yield return null;
		}

		// The task then idles until OnRelocationApplied or OnRelocationCanceled is called.
		fsm.nextState = State.WaitRelocation;
	}

	private IEnumerator ApplyRelocationCoroutine() {
		bool isSuccess = false;

		// 再配置にかかる引越しの代金計算
		Cost cost = shopItemInfo.replaceFloorCost;

		// お金が足りなければキャンセル
		yield return EditFloorProcess.instance.StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, true, (BrisanixResourceCostProcess.Result result) => {
			if (result == BrisanixResourceCostProcess.Result.Success) {
				isSuccess = true;
			}
			else {
				isSuccess = false;
			}
		}));

		if (isSuccess == false) {
			// A failed payment goes back to WaitRelocation and reports false, so
			// OnRelocationApplied can be called again.
			fsm.nextState = State.WaitRelocation;
			relocateCallback(false);
			yield break;
		}

		isSuccess = false;

		// 再配置を行う
		var request = new UserFloorsChange.Request();
		request.user_floor_id = changeFloorID;
		request.mst_floor_id = shopItemInfo.floorID;
		request.time = Clock.instance.GetTime();
		foreach (Unit unit in relocatedUnits) {
			var u = new UserFloorsChange.Units();
			// Each unit's logic grid position is converted to a floor ID plus a cell inside that
			// floor; place holds that cell as X, then Z.
			RelativeRoomGrid relativeGrid = FloorGridUtil.LogicGrid2RelativeFloorGrid(unit.gridX, unit.gridZ);

			u.unit_id = unit.unitID;
			u.user_floor_id = relativeGrid.floorID;
			u.place = new int[] { relativeGrid.roomGridX, relativeGrid.roomGridZ };
			u.direction = unit.direction;
			request.units.Add(u);
		}

		// The coroutine ends once the request is sent. Only the response callback advances the
		// state and reports to relocateCallback, which it calls before playing the sound and
		// swapping the floor object.
		BrisanixServiceManager.service.gsConnection.UserFloorsChange(request, (response, err) => {
			if (err == AsyncRequestError.None) {
				relocateCallback(true);

				// ショップから購入したSEを再生
				BrisanixSoundManager.se.Play(SE.ID_185);

				FloorManager.instance.ReplaceFloorObject(changeFloorID, shopItemInfo.floorID);
				fsm.nextState = State.Close;
			}
			else {
				fsm.nextState = State.Error;
				relocateCallback(false);
			}
		});
	}

	private IEnumerator ReplaceFloorCoroutine() {
		bool isSuccess = false;

		// 再配置にかかる引越しの代金計算
		Cost cost = shopItemInfo.replaceFloorCost;

		// お金が足りなければ戻る
		yield return EditFloorProcess.instance.StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, true, (BrisanixResourceCostProcess.Result result) => {
			if (result == BrisanixResourceCostProcess.Result.Success) {
				isSuccess = true;
			} else {
				isSuccess = false;
			}
		}));

		if (isSuccess == false) {
			fsm.nextState = State.Close;
			_nextProcess = EditFloorMode.Edit;
			yield break;
		}

		// null while the request is pending, then true or false from the response callback; the
		// loop below polls it once per frame.
		bool? isSendSuccess = null;

		// 再配置を行う
		var request = new UserFloorsChange.Request();
		request.user_floor_id = changeFloorID;
		request.mst_floor_id = shopItemInfo.floorID;
		request.time = Clock.instance.GetTime();
		BrisanixServiceManager.service.gsConnection.UserFloorsChange(request, (response, err) => {
			if (err == AsyncRequestError.None) {
				isSendSuccess = true;
			}
			else {
				isSendSuccess = false;
			}
		});

		while (isSendSuccess == null) {
			yield return null;
		}

		// ショップから購入したSEを再生
		if (isSendSuccess.Value) {
			// On success, plays the purchase sound, swaps the floor object and waits for the
			// message dialog to close before returning to Edit mode.
			BrisanixSoundManager.se.Play(SE.ID_185);
			FloorManager.instance.ReplaceFloorObject(changeFloorID, shopItemInfo.floorID);
			var dialog = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", LocalizeManager.Get("Castle_009_002"));
			yield return EditFloorProcess.instance.StartCoroutine(DialogManager.instance.Exec(dialog));
			_nextProcess = EditFloorMode.Edit;
			fsm.nextState = State.Close;
		}
		else {
			// The Error state closes the task, which then reaches End.
			fsm.nextState = State.Error;
		}
	}

	public void OnReplaceShopItemSelected() {
		fsm.nextState = State.ConfirmReplace;
	}

	public void OnRelocationApplied(Unit[] units, Action<bool> callback) {
		relocatedUnits = units;
		relocateCallback = callback;
		fsm.nextState = State.ApplyRelocation;
	}

	public void OnRelocationCanceled() {
		fsm.nextState = State.CancelRelocation;
	}
}
