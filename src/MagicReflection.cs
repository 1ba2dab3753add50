/// <summary>
/// 反射の魔法 (2004): 自分にスペルの effect_time 秒の反射をかけ、受けたダメージの reflex_damage 倍を相手に返す
/// </summary>
public class MagicReflection : MagicBase
{
	protected override int spellID
	{
		get { return 2004; }
	}

	protected override void Execute()
	{
		SpellLevelInfo info = levelInfo;
		if (info == null)
		{
			return;
		}
		// The rate is stored on the caster's own status before the reflection condition is
		// broadcast to all clients for the level's effect time.
		status.reflectionRate = info.reflex_damage;
		RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, (int)CommonDefine.Condition.Reflection, info.effect_time, 0.0f);
	}
}
