/*
 * Tracks outstanding lock handles; the owner counts as locked while any handle remains. Handles 0
 * to 31 are reserved for callers to claim explicitly, and Lock with no argument issues serial
 * numbers from 32 upward.
 */
using System.Collections.Generic;

/// <summary>
/// Handle管理
/// </summary>
public class LockHandle
{

    private const int ReserveNum = 32;

    /// <summary>
    /// 現在のシリアルナンバー
    /// </summary>
    private int currentSerial = ReserveNum;

    private List<int> lockHandles = new List<int>();

    /// <summary>
    /// Example: Lock() returns 32 and then 33; Lock(5) returns 5; a second Lock(5) returns -1
    /// because 5 is held; Lock(40) returns -1 because only reserved numbers can be claimed.
    /// </summary>
    public int Lock(int handle = -1)
    {
        if (handle < 0)
        {
            var ret = currentSerial;
            currentSerial++;
            lockHandles.Add(ret);
            return ret;
        }

        if (ReserveNum <= handle)
        {
            return -1;
        }

        if (false == lockHandles.Contains(handle))
        {
            lockHandles.Add(handle);
            return handle;
        }

        return -1;
    }

    public bool Unlock(int handle)
    {
        if (lockHandles.Contains(handle))
        {
            // Serial numbers are not reused: currentSerial keeps counting after Unlock and
            // ClearAll.
            lockHandles.Remove(handle);
            return true;
        }
        return false;
    }

    public bool IsLocked()
    {
        if (lockHandles.Count > 0)
        {
            return true;
        }
        return false;
    }

    public int[] GetHandles()
    {
        return lockHandles.ToArray();
    }

    public void ClearAll()
    {
        lockHandles = new List<int>();
    }
}
