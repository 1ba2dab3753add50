/*
 * Holds a single live instance through which other code hides the minimap or status UI and records
 * an effect flag. Each setter skips a repeated value, keeps looking its object up by name until
 * found and then caches it, and stores the flag even when nothing was found.
 */
using UnityEngine;


public class BattleQualityOptions : MonoBehaviour
{
	public static BattleQualityOptions instance;
	
	public bool hideMinimap { get; private set; }
	public bool hideStatusUI { get; private set; }
	public bool hideEffect { get; private set; }

	private GameObject miniMap = null;
	private GameObject statusUI = null;


	private void OnEnable()
	{
		if (instance != null)
		{
			// Removes only this duplicate component; its GameObject stays.
			Destroy(this);
			return;
		}
		
		instance = this;
	}
	
	private void OnDisable()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	// ミニマップのオンオフ
	public void SetMinimap(bool flag)
	{
		if (hideMinimap == flag)
			return;

		if (miniMap == null)
		{
			miniMap = GameObject.Find("MiniMap2");
			if (miniMap == null)
			{
				miniMap = GameObject.Find("NguiMap");
			}
		}

		if (miniMap != null)
		{
			miniMap.SetActive(!flag);
		}

		hideMinimap = flag;
	}

	// ステータスUIのオンオフ
	public void SetStatusUI(bool flag)
	{
		if (hideStatusUI == flag)
			return;

		if (statusUI == null)
		{
			statusUI = GameObject.Find("StatusUI");
		}

		if (statusUI != null)
		{
			statusUI.SetActive(!flag);
		}

		hideStatusUI = flag;
	}

	public void SetEffect(bool flag)
	{
		hideEffect = flag;
	}
}
