/*
 * Forwards clicks on the Cancel button to NewBuildingController, which discards the temporary
 * building.
 */
using UnityEngine;

using TALDAREN;

// ボタンがクリックされた時のイベント
[RequireComponent(typeof(UIButton))]
public class NewBuilding_CancelButton : MonoBehaviour
{
    void OnClick()
    {
		NewBuildingController.instance.OnNewBuildingSettingCancelButtonClicked();
    }
}
