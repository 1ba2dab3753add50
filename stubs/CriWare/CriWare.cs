// Stand-in for CRIWARE's common class CriWare (paths of the CRI data files).
using UnityEngine;

public static class CriWare
{
	public static string streamingAssetsPath
	{
		get { return Application.streamingAssetsPath; }
	}
}
