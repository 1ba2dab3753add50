/// <summary>
/// 蘇生の魔法 (2005): 倒れたとき、祈りのあと HP を戻して起き上がる (ActorCtrl.ResulectionClientSide を全員で)
/// </summary>
public class MagicResulection : MagicBase
{
	protected override int spellID
	{
		get { return 2005; }
	}

	protected override void Execute()
	{
		RPCManager.RPC(photonView, "ResulectionClientSide", PhotonTargets.All, false);
	}
}
