/*
 * Shows, hides, enables and greys the floor-edit save button by polling EditFloorProcess and
 * FloorChecker every frame, and forwards clicks. Visibility follows the same rules as the cancel
 * button, and while the button is shown in Edit mode, FloorChecker.CanSave decides between enabled
 * and greyed.
 */
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

public class EditFloor_EditSaveButton : MonoBehaviour {
	private EditFloorMode lastCheckEditMode;

	//private
	private bool isEnable = false;
	private bool isVisible = false;

	private TALDAREN.ColorChangeUIButton btn;

	private UIWidget[] widgetList;

	private List<TALDAREN.ColorChangeWidgetInfo> colorChangeWidgetList = new List<TALDAREN.ColorChangeWidgetInfo>();

	//-----------------------------------

	private void Awake() {
		lastCheckEditMode = EditFloorMode.None;
	}

	private void Start() {
		// Starting as visible makes the first ChangeVisible(true) return early and leave the
		// widgets as the prefab set them.
		isVisible = true;
		SetObjectReference();
	}

	private void Update() {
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

				// CanSave is checked every frame while the button is shown, so the button follows
				// floor changes without needing events.
				bool canSave = FloorChecker.CanSave();

				if (canSave) {
					ChangeAble();
				} else {
					ChangeDisable();
				}
			}
		}

		lastCheckEditMode = EditFloorProcess.instance.currentMode;
	}

	private void SetObjectReference() {
		widgetList = this.GetComponentsInChildren<UIWidget>();
		UIButton btnComp = this.GetComponent<UIButton>();
		btn = new TALDAREN.ColorChangeUIButton(btnComp);
		colorChangeWidgetList = NGUIBridge.GetColorChangeWidgetList(gameObject);
	}

	private void OnClick() {
		// While disabled, a click saves nothing; it only shows the localized message if the floor
		// still cannot be saved.
		if (isEnable) {
			EditFloorProcess.instance.OnEditSaveButtonClicked();
		} else {
			bool canSave = FloorChecker.CanSave();
			
			if (!canSave) {
				BrisanixShortMessageController.instance.Register(LocalizeManager.Get("Castle_001_007"));
			}
		}
	}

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

	/// <summary>
	/// The isEnable guard means the button state and colors change only on a transition; each
	/// widget gets back its recorded default color.
	/// </summary>
	private void ChangeAble() {
		if (isEnable) {
			return;
		}

		isEnable = true;

		btn.Enable();

		foreach (TALDAREN.ColorChangeWidgetInfo c in colorChangeWidgetList) {
			c.widget.color = c.defaultColor;
		}

	}
	
	private void ChangeDisable() {
		if (isEnable == false) {
			return;
		}
		
		isEnable = false;

		btn.Disabel();

		foreach (TALDAREN.ColorChangeWidgetInfo c in colorChangeWidgetList) {
			c.widget.color =  Color.gray;
		}
	}
}
