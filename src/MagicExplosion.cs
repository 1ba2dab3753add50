/*
 * The explosion spell deals the first-level damage, cast to int, to each living EnemyCtrl within
 * radius and to each EnemyUnitCtrl found in the scene within radius. It does nothing when no level
 * info exists.
 */
using UnityEngine;

/// <summary>
/// 爆発の魔法 (2002): まわりの敵と敵の施設に、スペルの damage の爆発ダメージを与える
/// </summary>
public class MagicExplosion : MagicBase
{
	protected override int spellID
	{
		get { return 2002; }
	}

	protected override void Execute()
	{
		SpellLevelInfo info = levelInfo;
		if (info == null)
		{
			return;
		}
		// The cast truncates, so a damage of 12.9 deals 12.
		int power = (int)info.damage;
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
