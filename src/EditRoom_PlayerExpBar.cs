using UnityEngine;

/// <summary>
/// The player's experience bar in the room's header: the foreground sprite fills by the share of
/// the experience needed for the next level (full at the maximum level).
/// </summary>
public class EditRoom_PlayerExpBar : MonoBehaviour
{
	public void UpdateBar(BrisanixLogicPlayerData player)
	{
		UISprite compSprite = GetComponent<UISprite>();
		if (player == null || compSprite == null)
			return;
		int nextExp = player.nextExp;
		compSprite.fillAmount = nextExp > 0 ? Mathf.Clamp01((float)player.exp / nextExp) : 1f;
	}
}
