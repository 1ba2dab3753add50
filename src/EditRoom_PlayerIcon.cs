using UnityEngine;

/// <summary>
/// The player's class icon in the room's header: of the class sprites under it, only the one of
/// the active deck's job is shown.
/// </summary>
public class EditRoom_PlayerIcon : MonoBehaviour
{
	// 添字 = ジョブ種別
	private static readonly string[] classSpriteNames = new string[]{
		string.Empty,		//invalid
		"Class_twb_Sprite",	//twb
		"Class_swd_Sprite",	//sword
		"Class_bow_Sprite",	//bow
		"Class_stf_Sprite",	//staff
		"Class_clw_Sprite",	//claw
		"Class_axe_Sprite",	//axe
	};

	public void RefreshIcon(BrisanixLogicPlayerData player)
	{
		if (player == null)
			return;
		int jobType = player.activeDeckJobType;
		for (int i = 1; i < classSpriteNames.Length; i++)
		{
			GameObject go = TALDAREN.Utility.FindChild(gameObject, classSpriteNames[i]);
			if (go != null)
			{
				go.SetActive(i == jobType);
			}
		}
	}
}
