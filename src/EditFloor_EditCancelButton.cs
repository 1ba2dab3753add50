using UnityEngine;
using TALDAREN;

public class EditFloor_EditCancelButton : MonoBehaviour {
	/// <summary>
	/// Starts as None, so if the mode is already NewFloorSetting, the first Update counts it as a
	/// change.
	/// </summary>
	private FloorEditMode lastCheckEditMode;

	//private
	private bool isAble = false;
	private bool isVisible = false;

	private UIButton btnComp;

	private UIWidget[] widgetList;

//-----------------------------------

	private void Awake() {
		lastCheckEditMode = FloorEditMode.None;
	}

	private void Start() {
		SetObjectReference();
	}

	private void Update() {
		if (lastCheckEditMode != FloorManager.instance.currentMode) {
			// Runs only on the frame the mode enters NewFloorSetting; force hides the widgets even
			// when isVisible already reads false.
			if (FloorManager.instance.currentMode == FloorEditMode.NewFloorSetting) {
				//とりあえず消しておくか
				ChangeVisible(false,true);
			}
		}

		// In Edit mode the button hides while a floor is selected. ChangeVisible skips calls that
		// repeat the current state.
		if (FloorManager.instance.currentMode == FloorEditMode.Edit) {
			if (TALDAREN.FloorController.instance.selected != null) {
				ChangeVisible(false);
			} else {
				ChangeVisible(true);
			}
		}

		lastCheckEditMode = FloorManager.instance.currentMode;
	}

	private void SetObjectReference() {
		widgetList = this.GetComponentsInChildren<UIWidget>();
		btnComp = this.GetComponent<UIButton>();
	}

	private void OnClick() {
		FloorEditSceneManager.instance.OnEditCancelButtonClicked();
	}

	/// <summary>
	/// force bypasses the isVisible check. widgetList is filled in Start, so this must not run
	/// before Start.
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
