/*
 * Adds one empty camera that survives scene loads and draws after the other enabled cameras, with
 * a depth one above the highest of theirs.
 */
using UnityEngine;

/// <summary>
/// 計測・デバッグ表示のための補助
/// </summary>
public static class UnityPerformanceMeasures
{
	const string FrontCameraName = "PerformanceMeasuresFrontCamera";

	/// <summary>
	/// どのカメラよりも手前に描く空のカメラを一つだけ置く (デバッグ表示を一番上に出すため)
	/// </summary>
	public static void AttachFrontCamera()
	{
		if (GameObject.Find(FrontCameraName) != null)
		{
			return;
		}
		GameObject obj = new GameObject(FrontCameraName);
		Object.DontDestroyOnLoad(obj);
		Camera camera = obj.AddComponent<Camera>();
		// Starting at 0 gives depth 1 when there are no other cameras or all are below 0; cameras
		// at 0 and 5 give 6.
		float depth = 0f;
		foreach (Camera c in Camera.allCameras)
		{
			if (c != camera)
			{
				depth = Mathf.Max(depth, c.depth);
			}
		}
		camera.depth = depth + 1f;
	}
}
