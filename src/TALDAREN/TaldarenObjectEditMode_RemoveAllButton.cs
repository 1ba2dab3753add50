/*
 * On Start, if this object has a UIButton, binds its button event to GameController's
 * OnRemoveAllObjectEditMode. Otherwise nothing is bound.
 */
using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// リセットボタンを制御します。
	/// </summary>
	public class TaldarenObjectEditMode_RemoveAllButton : MonoBehaviour
	{

		void Start()
		{
			UIButton button = GetComponent<UIButton>();
			if(button != null)
			{
				NGUIBridge.SetButtonEvent(gameObject, GameController.instance.OnRemoveAllObjectEditMode);
			}
		}
	}
}
