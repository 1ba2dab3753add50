/*
 * Shows or hides the floor-edit cancel button by polling EditFloorProcess every frame, and
 * forwards clicks to it. The widgets are hidden when Build mode is entered and, in Edit mode,
 * shown only while FloorController has no selection.
 */
using UnityEngine;
using TALDAREN;

public class EditFloor_EditCancelButton : MonoBehaviour {
	/// <summary>
	/// Starts as None, so if the mode is already Build, the first Update counts it as a
	/// change.
	/// </summary>
	private EditFloorMode lastCheckEditMode;

	//private
	private bool isAble = false;
	private bool isVisible = false;

	private UIButton btnComp;

	private UIWidget[] widgetList;

//-----------------------------------

	private void Awake() {
		lastCheckEditMode = EditFloorMode.None;
	}

	private void Start() {
		SetObjectReference();
	}

	private void Update() {
		// Forcing the hide on the frame Build is entered ignores isVisible, so the widgets are
		// hidden even when that flag does not match them.
		if (lastCheckEditMode != EditFloorProcess.instance.currentMode) {
			if (EditFloorProcess.instance.currentMode == EditFloorMode.Build) {
				//とりあえず消しておくか
				ChangeVisible(false,true);
			}
		}

		if (EditFloorProcess.instance.currentMode == EditFloorMode.Edit) {
			if (TALDAREN.FloorController.instance.selected != null) {
				ChangeVisible(false);
			} else {
				ChangeVisible(true);
			}
		}

		lastCheckEditMode = EditFloorProcess.instance.currentMode;
	}

	private void SetObjectReference() {
		widgetList = this.GetComponentsInChildren<UIWidget>();
		btnComp = this.GetComponent<UIButton>();
	}

	private void OnClick() {
		EditFloorProcess.instance.OnEditCancelButtonClicked();
	}

	/// <summary>
	/// Without force, a call with the value already set returns early, so the widgets are switched
	/// only on a change.
	/// </summary>
	private void ChangeVisible(bool visible,bool force=false) {
		if (force == false) {
			if (isVisible == visible) {
				return;
			}
		} 

		foreach (UIWidget widget in widgetList) {
			widget.enabled = visible;
		}

		isVisible = visible;
	}
}
