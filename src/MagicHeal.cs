/// <summary>
/// 回復の魔法 (2001): recovery と最大HPの recovery_rate 分だけ HP を戻す
/// </summary>
public class MagicHeal : MagicBase
{
	protected override int spellID
	{
		get { return 2001; }
	}

	protected override void Execute()
	{
		SpellLevelInfo info = levelInfo;
		if (info != null)
		{
			status.RecoverHP(info.recovery + (int)(status._MaxHP * info.recovery_rate), true);
		}
	}
}
