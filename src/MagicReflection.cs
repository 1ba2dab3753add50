/// <summary>
/// 反射の魔法 (2004): 自分に反射をかけ、受けたダメージを相手に返す
/// </summary>
public class MagicReflection : MagicBase
{
	protected override int spellID
	{
		get { return 2004; }
	}

	protected override void Execute()
	{
		status.reflectionRate = BattleParams.instance.bonusParamReflectionDamageRate;
		RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, (int)CommonDefine.Condition.Reflection, BattleParams.instance.bonusParamReflectionTime, 0.0f);
	}
}
