using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// Badge on a shop button: the number of shop items the player has not seen yet, hidden at zero.
/// S_UpdateBadge refreshes every badge alive, e.g. after the view history is saved.
/// </summary>
public class BrisanixShop_AllNewItemBadge : MonoBehaviour
{
	private static List<BrisanixShop_AllNewItemBadge> badges = new List<BrisanixShop_AllNewItemBadge>();
	private BadgeContainer badge;

	public static void S_UpdateBadge()
	{
		foreach (BrisanixShop_AllNewItemBadge item in badges)
		{
			item.UpdateBadge();
		}
	}

	private void Awake()
	{
		badge = new BadgeContainer(gameObject);
		badges.Add(this);
	}

	private void OnEnable()
	{
		UpdateBadge();
	}

	private void OnDestroy()
	{
		badges.Remove(this);
	}

	private void UpdateBadge()
	{
		if (badge == null || BrisanixShopManager.instance == null)
		{
			return;
		}
		int num = BrisanixShopManager.instance.GetAllUnshownItemNum();
		badge.SetActive(num > 0);
		badge.ChangeLabel(num.ToString());
	}
}
