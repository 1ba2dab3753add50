/// <summary>
/// モンスターのパッシブスキル. 配置されたモンスター 1 体ごとに作られ、戦闘中の出来事で呼ばれる
/// </summary>
public class MonsterPassive
{
	public int monsterID { get; private set; }
	// マスターの passive_skill_effective_value
	public float effectiveValue { get; private set; }

	public static MonsterPassive Create(int monsterID)
	{
		MonsterPassive passive = new MonsterPassive();
		passive.monsterID = monsterID;
		MonsterMaster master;
		if (Worker.WorkerMasterData.instance.monsterMaster.TryGetValue(monsterID, out master))
		{
			passive.effectiveValue = master.passive_skill_effective_value;
		}
		return passive;
	}

	/// <summary>
	/// 召喚ポータルの起動時. ポータルの常時効果に加える
	/// </summary>
	public virtual void OnSummonPortalStartup(MonsterPassiveEffect effect, float effectiveValue)
	{
		this.effectiveValue = effectiveValue;
	}

	/// <summary>
	/// モンスターがフロアに召喚された
	/// </summary>
	public virtual void OnSummonedFloor(EnemyCtrl enemy)
	{
	}

	/// <summary>
	/// HP が一定の割合を下回った (一度だけ)
	/// </summary>
	public virtual void OnHpLower(EnemyCtrl enemy)
	{
	}

	/// <summary>
	/// 致死ダメージを HP 1 で耐えた
	/// </summary>
	public virtual void OnOverKilled(EnemyCtrl enemy)
	{
	}

	/// <summary>
	/// 死亡した
	/// </summary>
	public virtual void OnDied(EnemyCtrl enemy)
	{
	}
}
