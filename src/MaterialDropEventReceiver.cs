/*
 * When the effect reports its end, this destroys the drop's parent object, or this object itself
 * when it has no parent.
 */
using UnityEngine;

/// <summary>
/// 素材ドロップエフェクトのイベントを受ける. エフェクトが終わったらドロップ用の親ごと消す
/// </summary>
public class MaterialDropEventReceiver : MonoBehaviour
{
	/// <summary>エフェクト終了のイベント</summary>
	public void OnEffectEnd()
	{
		GameObject root = transform.parent != null ? transform.parent.gameObject : gameObject;
		Destroy(root);
	}
}
