/*
 * On Start, if this object has a UIButton, binds its button event to GameController's
 * CancelObjectEditMode. Otherwise nothing is bound.
 */
using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// キャンセルボタンを制御します。
	/// </summary>
	public class TaldarenObjectEditMode_CancelButton : MonoBehaviour
	{

		void Start()
		{
			UIButton button = GetComponent<UIButton>();
			if(button != null)
			{
				NGUIBridge.SetButtonEvent(gameObject, GameController.instance.CancelObjectEditMode);
			}
		}
	}
}
