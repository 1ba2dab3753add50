/*
 * Keeps the device screen from dimming or locking. Each frame, Update reapplies NeverSleep if
 * something else changed the timeout, and OnDisable returns the timeout to the system setting.
 * disableOnEnable stops the per-frame enforcement, and disableOnDisable keeps the timeout when the
 * component is disabled.
 */
using UnityEngine;

/// <summary>
/// スタンバイと画面ロックへの突入しない対応
/// </summary>
public class NeverSleeper : MonoBehaviour 
{
    
	
	// Update is called once per frame
	void Update () 
    {
        if(disableOnEnable)
        {
            return;
        }
        if (Screen.sleepTimeout == SleepTimeout.NeverSleep)
        {
            return;
        }
        SetNeverSleep();
	}

    public bool disableOnEnable = false;
    public bool disableOnDisable = false;

    void OnDisable()
    {
        if(!disableOnDisable)
            SetDefaultSleep();
    }

    /// <summary>
    /// スタンバイと画面ロックへの突入停止
    /// </summary>
    public void SetNeverSleep()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// スタンバイと画面ロックへの突入修正
    /// </summary>
    public void SetDefaultSleep()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    public bool IsNeverSleep()
    {
        return Screen.sleepTimeout == SleepTimeout.NeverSleep;
    }
}
