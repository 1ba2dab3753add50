/*
 * Shows either the on or the off child object according to state. Once Retire is called, it shows
 * the retire object instead, whatever the state is.
 */
using UnityEngine;

/// <summary>
/// バトル UI の入り切りするアイコン (ランクの星など)
/// </summary>
public class BattleOnOffIcon : MonoBehaviour
{
	/// <summary>点灯時の表示</summary>
	public GameObject onObject;
	/// <summary>消灯時の表示</summary>
	public GameObject offObject;
	/// <summary>リタイア時の表示</summary>
	public GameObject retireObject;

	private bool mState;
	private bool mRetired;

	/// <summary>
	/// 点灯状態 (true で光る)
	/// </summary>
	public bool state
	{
		get { return mState; }
		set { mState = value; Refresh(); }
	}

	/// <summary>
	/// リタイア表示に切り替える
	/// </summary>
	public void Retire()
	{
		// Nothing clears mRetired, so a retired icon stays retired, and later changes to state
		// only update the stored value.
		mRetired = true;
		Refresh();
	}

	private void Refresh()
	{
		if (onObject != null) onObject.SetActive(!mRetired && mState);
		if (offObject != null) offObject.SetActive(!mRetired && !mState);
		if (retireObject != null) retireObject.SetActive(mRetired);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
