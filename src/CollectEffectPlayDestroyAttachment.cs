using UnityEngine;
using TALDAREN;

/// <summary>
/// 撤去・売却した施設に付けて、その資源の回収演出を一度再生し、自分を外すアタッチメント
/// </summary>
public class CollectEffectPlayDestroyAttachment : MonoBehaviour
{
	public ResourceType effectType;

	public void Run()
	{
		CollectEffect collectEffect = GetComponent<CollectEffect>();
		if (collectEffect != null)
		{
			collectEffect.Play((int)effectType);
		}
		Destroy(this);
	}
}
