using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// 適用ボタンを制御します。
	/// </summary>
	public class TaldarenObjectEditMode_ApplyButton : MonoBehaviour
	{
		//適用ボタンの有効化を行います。
		private UIButton uiButton = null;

		void Start()
		{
			UIButton button = GetComponent<UIButton>();
			if(button != null)
			{
				uiButton = button;
			}
		}

		// Update is called once per frame
		void Update()
		{
			if(uiButton != null)
			{
				// Checked every frame; Apply is enabled only while inventoryItemNum is 0.
				uiButton.isEnabled = ( GameController.instance.inventoryItemNum == 0 );
			}
		}

		/// <summary>
		/// ボタンをクリックした時の実行処理です。
		/// </summary>
		void OnClick()
		{
			// Clicks do nothing when no UIButton was found in Start.
			if(uiButton != null)
			{
				GameController.instance.ApplyObjectEditMode();
			}
		}
	}
}
