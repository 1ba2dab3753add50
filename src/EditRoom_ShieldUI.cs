/*
 * Keeps the shield panel current: Start finds the time label and plus button among the children
 * and refreshes once, and each enable starts a coroutine that refreshes every ten seconds. Each
 * refresh waits until player data has a name, then writes the localized remaining time and shows
 * the plus button only while a shield purchase is possible.
 */
using UnityEngine;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;

public class EditRoom_ShieldUI : MonoBehaviour
{
	private UILabel compShieldTimeLabel;
	private UIButton compShieldPlusButton;

	void Start()
	{
		compShieldTimeLabel = Utility.FindComponentAll<UILabel>(gameObject, "ShieldTimeLabel");
		compShieldPlusButton = Utility.GetComponentDeep<UIButton>(gameObject, "ShieldPlusButton");

		RefreshView();
	}

	void OnEnable()
	{
		StartCoroutine(RefreshRoutine());
	}

	IEnumerator RefreshRoutine()
	{
		while(true)
		{
			RefreshView();

			yield return new WaitForSeconds(10.0f);
		}
	}


	public void RefreshView()
	{
		// PlayerDataが初期化されてない
		BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		if(player == null || string.IsNullOrEmpty(player.name))
		{
			return;
		}

		if(compShieldTimeLabel != null)
		{
			compShieldTimeLabel.text = LocalizeManager.Get("CastleMenu_001_002", player.ShieldRemainingTime);
		}

		if(compShieldPlusButton != null)
		{
			compShieldPlusButton.gameObject.SetActive(SingletonMonoBehaviour<BrisanixShopManager>.instance.CanAnyShiledPurchase());
		}
	}
}
