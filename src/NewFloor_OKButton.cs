/*
 * Enables or greys the new floor OK button every frame from FloorChecker.CanPlaceNewFloor, and
 * forwards clicks only while it is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;

[RequireComponent(typeof(UIButton))]
public class NewFloor_OKButton : MonoBehaviour {
	
	private bool isAble = false;

	private UIButton btnComp;
	
	private List<TALDAREN.ColorChangeWidgetInfo> colorChangeWidgetList = new List<TALDAREN.ColorChangeWidgetInfo>();

	//---------------------------------

	private void Start() {
		SetObjectReference();
		// Setting isAble to true first lets ChangeDisable get past its guard, so the button starts
		// disabled and grey.
		isAble = true;
		ChangeDisable();
	}

	private void Update() {
		// Polled every frame; the isAble guards in ChangeAble and ChangeDisable stop a repeated
		// result from redoing the work.
		bool ableToPutFloor = FloorChecker.CanPlaceNewFloor();
		if (ableToPutFloor == false) {
			ChangeDisable();
		} else {
			ChangeAble();
		}
	}

	private void SetObjectReference() {
		btnComp = this.GetComponent<UIButton>();
		colorChangeWidgetList = NGUIBridge.GetColorChangeWidgetList(gameObject);
	}

	private void OnClick() {
		if (isAble) {
			NewFloorController.instance.OnNewFloorSettingOKButtonClicked();
		}
	}

	private void ChangeAble() {
		if (isAble) {
			return;
		}

		isAble = true;
		btnComp.enabled = true;

		foreach (TALDAREN.ColorChangeWidgetInfo c in colorChangeWidgetList) {
			c.widget.color = c.defaultColor;
		}
	}

	private void ChangeDisable() {
		if (isAble == false) {
			return;
		}

		isAble = false;
		// Disabling the UIButton and greying every recorded widget marks the button as
		// unavailable; ChangeAble gives back the default colors.
		btnComp.enabled = false;
		
		foreach (TALDAREN.ColorChangeWidgetInfo c in colorChangeWidgetList) {
			c.widget.color = Color.gray;
		}
	}
}
