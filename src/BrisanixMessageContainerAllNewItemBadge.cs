using UnityEngine;
using TALDAREN;

/// <summary>
/// Badge on the message box button: the number of unread messages, hidden at zero.
/// </summary>
public class BrisanixMessageContainerAllNewItemBadge : MonoBehaviour
{
	public static BrisanixMessageContainerAllNewItemBadge instance { get; private set; }

	public int numberInBadge;
	private BadgeContainer badge;

	private void Awake()
	{
		instance = this;
		badge = new BadgeContainer(gameObject);
	}

	private void OnEnable()
	{
		UpdateBadge();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void UpdateBadge()
	{
		if (badge == null)
		{
			return;
		}
		badge.SetActive(numberInBadge > 0);
		badge.ChangeLabel(numberInBadge.ToString());
	}
}
