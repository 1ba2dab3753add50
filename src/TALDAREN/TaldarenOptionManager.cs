/*
 * A singleton component that opens the option dialog as a DialogManager coroutine with an empty
 * button callback. It also applies the value chosen in a UIPopupList as LocalizeManager's
 * language.
 */
using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// オプションマネージャ
	/// </summary>
	public class TaldarenOptionManager : SingletonMonoBehaviour<TaldarenOptionManager>
	{
		void Start()
		{
		}

		void Update()
		{
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Initialize()
		{
		}

		/// <summary>
		/// オプションメニュの表示
		/// </summary>
		public void ShowOptionMenu()
		{
			DialogManager.DialogBase dialog = new TaldarenOptionDialog();
		
			StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate(string buttonName){}));
		}


		/// <summary>
		/// ロケール変更通知
		/// </summary>
		public void OnLanguageChange()
		{
			// Reads UIPopupList.current, so this only works when called from a popup list's change
			// event.
			LocalizeManager.language = UIPopupList.current.value;
		}
	}
}
