/*
 * Flags the DialogManager singleton when the screen mask button is clicked.
 */
using UnityEngine;

namespace TALDAREN
{
	public class TaldarenDialog_ScreenMaskButton : MonoBehaviour
	{
		
		public void OnClick ()
		{
			SingletonMonoBehaviour<DialogManager>.instance.clickMaskButton = true;
		}
		
	}
}
