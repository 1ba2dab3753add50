/*
 * Shows the current floor count and buildable maximum from FloorChecker in the attached label,
 * setting the text in Start and rewriting it whenever the count changes.
 */
using TALDAREN;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class EditFloor_FloorNumLabel : MonoBehaviour
{

    private int floorNum;

    private int floorMaxNum;

    private UILabel label;
    
	void Start () {
        label = GetComponent<UILabel>();
        floorNum = FloorChecker.currentFloorNum;
        floorMaxNum = FloorChecker.currentBuildableMaxNum;
        label.text = LocalizeManager.Get("Castle_001_001", new ArrayList() { FloorChecker.currentFloorNum, FloorChecker.currentBuildableMaxNum });
    }
	
	/// <summary>
	/// Only a change in floor count triggers a rewrite, so a new maximum with the same count keeps
	/// the old text.
	/// </summary>
	void Update () {
        if (floorNum != FloorChecker.currentFloorNum)
        {
            floorNum = FloorChecker.currentFloorNum;
            floorMaxNum = FloorChecker.currentBuildableMaxNum;
            label.text = LocalizeManager.Get("Castle_001_001", new ArrayList() { floorNum, floorMaxNum });
        }
	}
}
