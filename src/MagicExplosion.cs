using UnityEngine;

/// <summary>
/// 爆発の魔法 (2002): まわりの敵と敵の施設に、自分の攻撃力の爆発ダメージを与える
/// </summary>
public class MagicExplosion : MagicBase
{
	protected override int spellID
	{
		get { return 2002; }
	}

	protected override void Execute()
	{
		int power = status._Power;
		foreach (EnemyCtrl enemy in EnemiesInRange())
		{
			enemy.MagicExplosion(photonView.viewID, power);
		}
		foreach (EnemyUnitCtrl unit in FindObjectsOfType<EnemyUnitCtrl>())
		{
			if ((unit.transform.position - transform.position).magnitude <= radius)
			{
				unit.MagicExplosion(photonView.viewID, power);
			}
		}
	}
}
