/*
 * Shows the player's remaining shield time on the attached UILabel through a coroutine, started on
 * each enable, that refreshes once a second; nothing is written until player data exists with a
 * non-empty name.
 */
using UnityEngine;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;

[RequireComponent(typeof(UILabel))]
public class EditRoom_ShieldTimeLabel : MonoBehaviour
{
	private UILabel compLabel;

	void Start()
	{
		compLabel = GetComponent<UILabel>();
	}

	void OnEnable()
	{
		StartCoroutine(RefreshRoutine());
	}

	IEnumerator RefreshRoutine()
	{
		while(true)
		{
			Refresh();

			yield return new WaitForSeconds(1.0f);
		}
	}


	public void Refresh()
	{
		// PlayerDataが初期化されてない
		BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		if(player == null || string.IsNullOrEmpty(player.name))
		{
			return;
		}

		if(compLabel != null)
		{
			compLabel.text = LocalizeManager.Get("CastleMenu_001_002", player.ShieldRemainingTime);
		}
	}
}
