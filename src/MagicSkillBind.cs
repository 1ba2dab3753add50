/// <summary>
/// 技封じの魔法 (2003): まわりの敵にスペルの effect_time 秒の技封印をかける
/// </summary>
public class MagicSkillBind : MagicBase
{
	protected override int spellID
	{
		get { return 2003; }
	}

	protected override void Execute()
	{
		SpellLevelInfo info = levelInfo;
		if (info == null)
		{
			return;
		}
		// Only living EnemyCtrl targets within radius are bound. EnemyUnitCtrl objects are not
		// searched here.
		foreach (EnemyCtrl enemy in EnemiesInRange())
		{
			// Each RPC goes through that enemy's own photon view, with its view ID.
			RPCManager.RPC(enemy.photonView, "SetConditionClientSide", PhotonTargets.All, enemy.photonView.viewID, (int)CommonDefine.Condition.SkillBind, info.effect_time, 0.0f);
		}
	}
}
