// Stand-in for CRIWARE's common class CriWare: where the CRI data files lie (the StreamingAssets folder of the data path).
using System.IO;
using UnityEngine;

public static class CriWare
{
	public static string streamingAssetsPath
	{
		get { return Path.Combine(Application.dataPath, "StreamingAssets"); }
	}
}
