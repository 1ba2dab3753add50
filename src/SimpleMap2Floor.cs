using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 簡易マップ：１フロアのデータクラス
/// </summary>
public class SimpleMap2Floor : MonoBehaviour
{
	#region Variables　シリアライズ

	/// <summary>
	/// 全マップ上での自分のフロアを示すアイコン
	/// </summary>
	[SerializeField]
	public Image wholeMapPlayersIcon;

	/// <summary>
	/// 上ドア
	/// </summary>
	[SerializeField]
	public GameObject upDoorObj;

	/// <summary>
	/// 右ドア
	/// </summary>
	[SerializeField]
	public GameObject rightDoorObj;

	/// <summary>
	/// 下ドア
	/// </summary>
	[SerializeField]
	public GameObject downDoorObj;

	/// <summary>
	/// 左ドア
	/// </summary>
	[SerializeField]
	public GameObject leftDoorObj;

	#endregion

	#region Function

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup(int px, int pz)
	{
		// px and pz need a neighbour cell on every side within floorMapping, or these lookups
		// throw IndexOutOfRangeException. A null cell means there is no floor there, so that door
		// is hidden.
		int?[,] map = BattleSceneCtrl.instance.floorMap.floorMapping;
		upDoorObj.SetActive(map[px, pz-1] != null);
		downDoorObj.SetActive(map[px, pz+1] != null);
		rightDoorObj.SetActive(map[px-1, pz] != null);
		leftDoorObj.SetActive(map[px+1, pz] != null);
	}

	#endregion
}
