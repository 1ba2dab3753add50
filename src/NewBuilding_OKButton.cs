/*
 * Enables the OK button only while the temporary building can be placed, checking every frame
 * while the screen is open, and passes clicks on to NewBuildingController.
 */
using UnityEngine;

using TALDAREN;

// ボタンがクリックされた時のイベント
[RequireComponent(typeof(UIButton))]
public class NewBuilding_OKButton : MonoBehaviour
{
    Unit unit;
    // UI button wrapper
    ColorChangeUIButton    btn;

    void Awake()
    {
        btn = new ColorChangeUIButton(gameObject);
    }


    void Update()
    {
		if (NewBuildingController.instance.isOpend)
		{
			// Green化
			CheckDisable();
		}
    }
    
    void OnClick()
    {
		// Placement is checked again on click, so a click does nothing when the unit cannot be
		// placed.
		if (NewBuildingController.instance.compTemporaryUnit.CanPlaceUnit())
			NewBuildingController.instance.OnNewBuildingSettingOKButtonClicked();
    }

	void CheckDisable()
	{
		var isOK = NewBuildingController.instance.compTemporaryUnit.CanPlaceUnit();
		if (isOK) btn.Enable();
		else btn.Disabel();
	}
}
