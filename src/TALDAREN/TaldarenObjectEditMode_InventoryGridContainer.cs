/*
 * In Awake, gives this object's UIGrid to GameController for the edit-mode inventory. Without a
 * UIGrid nothing is registered.
 */
using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// インベントリの設定を行います。
	/// </summary>
	public class TaldarenObjectEditMode_InventoryGridContainer : MonoBehaviour
	{
		// 作成時、GameController側へグリッドのセットを行います。
		void Awake()
		{
			UIGrid grid = GetComponent<UIGrid>();
			if(grid != null)
			{
				GameController.instance.SetInventoryGridContainer(grid);
			}
		}
	}
}
