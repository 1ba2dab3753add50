// Stand-in for CRI File System's CriFsBindRequest: a bind that is done at once.
using System.Collections;
using UnityEngine;

public class CriFsBindRequest
{
	public uint bindId;
	public string error;

	public IEnumerator WaitForDone(MonoBehaviour mb)
	{
		yield break;
	}
}
