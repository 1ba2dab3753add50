using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// ユーザーがリプレイをクリックした際の処理
/// </summary>
public class RC_ButtonReplay : MonoBehaviour, IPointerClickHandler
{

	/// <summary>
	/// ボタンクリックイベント
	/// </summary>
	/// <param name="eventData"></param>
	public void OnPointerClick(PointerEventData eventData)
	{
	}

}
