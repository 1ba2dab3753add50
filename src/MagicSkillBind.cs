/// <summary>
/// 技封じの魔法 (2003): まわりの敵に技封印をかける
/// </summary>
public class MagicSkillBind : MagicBase
{
	protected override int spellID
	{
		get { return 2003; }
	}

	protected override void Execute()
	{
		foreach (EnemyCtrl enemy in EnemiesInRange())
		{
			RPCManager.RPC(enemy.photonView, "SetConditionClientSide", PhotonTargets.All, enemy.photonView.viewID, (int)CommonDefine.Condition.SkillBind, BattleParams.instance.ConditionSkillBindTime, 0.0f);
		}
	}
}
