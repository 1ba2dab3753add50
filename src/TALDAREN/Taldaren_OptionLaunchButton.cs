/*
 * When the UIButton this object requires is clicked, opens the option menu through the
 * TaldarenOptionManager singleton.
 */
using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// オプションボタンのUIイベント定義
	/// </summary>
	/// 
	[RequireComponent(typeof(UIButton))]
	// オプション起動ボタンクラス
	public class Taldaren_OptionLaunchButton : MonoBehaviour
	{
		void OnClick()
		{
			TaldarenOptionManager.instance.ShowOptionMenu();
		}
		
	}
}
