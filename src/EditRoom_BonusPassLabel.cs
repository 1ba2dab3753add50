/*
 * Shows the bonus pass sprite and the remaining days while the player's bonus_pass_days is above
 * zero. Start finds both components by name and refreshes once. While the component is enabled, a
 * coroutine also refreshes the label every second.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using System.Collections;

public class EditRoom_BonusPassLabel : MonoBehaviour
{
	private UISprite compBonusPassSprite = null;
	private UILabel compRemainTimeLabel = null;

	void Start()
	{
		this.compBonusPassSprite = Utility.FindComponentAll<UISprite>(this.gameObject, "MonthlyPassSprite");
		this.compRemainTimeLabel = Utility.FindComponentAll<UILabel>(this.gameObject, "MonthlyPassTimeLabel");

		BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		this.RefreshBonusPassLabel(player);
	}

	void OnEnable()
	{
		// OnEnable runs before Start, so the coroutine's first pass happens before the components
		// are found. The null checks in RefreshBonusPassLabel cover that pass.
		StartCoroutine(this.RefreshMyBonusPassLabelRoutine());
	}

	IEnumerator RefreshMyBonusPassLabelRoutine()
	{
		while(true)
		{
			BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			this.RefreshBonusPassLabel(player);
			yield return new WaitForSeconds(1.0f);
		}
	}

	public void RefreshBonusPassLabel(BrisanixLogicPlayerData player)
	{
		// A missing player or an empty name leaves the current display untouched.
		if (player == null || string.IsNullOrEmpty(player.name))
		{
			return;
		}

		bool isActive = (player.bonus_pass_days > 0);
		if (this.compBonusPassSprite != null)
		{
			this.compBonusPassSprite.enabled = isActive;
		}
		if (this.compRemainTimeLabel != null)
		{
			// The day count is passed as a format argument to the localized text.
			this.compRemainTimeLabel.text = 
				(isActive) ? LocalizeManager.Get("CastleMenu_001_017", player.bonus_pass_days) : string.Empty;
		}
	}
}
