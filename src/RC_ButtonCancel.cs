using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// ユーザーがキャンセルをクリックした際の処理
/// </summary>
public class RC_ButtonCancel : MonoBehaviour, IPointerClickHandler
{

	/// <summary>
	/// ボタンクリックイベント
	/// </summary>
	/// <param name="eventData"></param>
	public void OnPointerClick(PointerEventData eventData)
	{
	}

}
