using UnityEngine;

/// <summary>
/// バトル UI の入り切りするアイコン (ランクの星など)
/// </summary>
public class BattleOnOffIcon : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
