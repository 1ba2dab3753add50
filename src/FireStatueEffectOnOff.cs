using UnityEngine;

/// <summary>
/// 火炎像の炎: Play で撃ち手と噴く時間を受けて炎 (子オブジェクト) を出し、時間が来るか撃ち手が消えるか Stop で止める
/// </summary>
public class FireStatueEffectOnOff : MonoBehaviour
{
	private GameObject owner;
	private float remainTime;
	private bool playing;

	/// <summary>
	/// owner から time 秒だけ炎を噴く
	/// </summary>
	public void Play(GameObject owner, float time)
	{
		this.owner = owner;
		remainTime = time;
		playing = true;
		SetEmit(true);
	}

	/// <summary>
	/// 炎を止める
	/// </summary>
	public void Stop()
	{
		playing = false;
		owner = null;
		SetEmit(false);
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		remainTime -= Time.deltaTime;
		if (owner == null || remainTime <= 0f)
		{
			Stop();
		}
	}

	private void SetEmit(bool on)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(on);
		}
	}
}
