using System.Collections;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// The device state sent with the login, as bit flags: 1 when a debugger is attached to the game,
/// 2 when the installed application is not the genuine build. getDsp reads it at start.
/// </summary>
public static class BrisanixDspLib
{
	public static uint dspColorNo = 0u;

	public static IEnumerator getDsp()
	{
		uint no = 0u;
		if (Debugger.IsAttached)
		{
			no |= 1u;
		}
		if (!Application.genuine)
		{
			no |= 2u;
		}
		dspColorNo = no;
		yield break;
	}
}
