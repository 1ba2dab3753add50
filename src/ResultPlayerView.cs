/*
 * Keeps a cached rotation beside the shown object, so the facing survives a change of object or
 * its absence. Reads refresh the cache from the object, and writes set both.
 */
using UnityEngine;

/// <summary>
/// リザルト画面で見せているプレイヤーキャラ: ドラッグで回し、次に見せるキャラへ向きを引き継ぐ
/// </summary>
public class ResultPlayerView : IRotatableModel
{
	private GameObject viewObject;
	private Quaternion rotate = Quaternion.identity;

	/// <summary>
	/// 回す対象を変える
	/// </summary>
	public void SetViewObject(GameObject obj)
	{
		viewObject = obj;
	}

	/// <summary>
	/// いまの向き (対象がいなければ最後に覚えた向き)
	/// </summary>
	public Quaternion GetRotate()
	{
		if (viewObject != null)
		{
			// Refreshing the cache here keeps the value available after the object is swapped or
			// destroyed.
			rotate = viewObject.transform.rotation;
		}
		return rotate;
	}

	/// <summary>
	/// 向きを書き込む
	/// </summary>
	public void WriteRotate(Quaternion rotation)
	{
		rotate = rotation;
		if (viewObject != null)
		{
			viewObject.transform.rotation = rotation;
		}
	}

	public void RotateY(float y)
	{
		if (viewObject != null)
		{
			// Turns about the object's local Y axis. With no object, nothing changes, not even the
			// cache.
			viewObject.transform.Rotate(new Vector3(0f, y, 0f));
			rotate = viewObject.transform.rotation;
		}
	}

	// リザルトでは頭を軸にせず体ごと回す
	public void HeadRotateY(float y)
	{
		RotateY(y);
	}
}
