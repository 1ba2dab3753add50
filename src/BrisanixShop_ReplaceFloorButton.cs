/*
 * Shows the button only in Edit mode; a click opens the shop's replacement lineup for the selected
 * floor.
 */
using TALDAREN;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class BrisanixShop_ReplaceFloorButton : MonoBehaviour
{
	/// <summary>
	/// Starts true, so the first frame outside Edit mode hides the widget; after that it toggles
	/// only when the mode changes.
	/// </summary>
	bool isVisible = true;

	void Update()
	{
		var isCorrectMode = SingletonMonoBehaviour<EditFloorProcess>.instance.currentMode == EditFloorMode.Edit;
		if (isCorrectMode)
		{
			if (!isVisible)
			{
				NGUIBridge.ChangeUIWigetEnable(this.gameObject, true);
				isVisible = true;
			}
			return;
		}
		if (isVisible)
		{
			NGUIBridge.ChangeUIWigetEnable(this.gameObject, false);
			isVisible = false;
		}
	}

	void OnClick()
	{
		// A click with no floor selected does nothing.
		if (SingletonMonoBehaviour<FloorController>.instance.selected != null)
		{
			var floorID = SingletonMonoBehaviour<FloorController>.instance.selected.desc.id;
			SingletonMonoBehaviour<BrisanixShopManager>.instance.ShowReplaceFloorLineup(floorID);
		}
	}
}
