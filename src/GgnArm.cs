/*
 * Arm variant that adds an area-of-effect shot. FireLvAOE looks up the level-suffixed projectile
 * entry and launches an AOEProjectile toward the attack target, or onto the unit's own position
 * when there is none. The Awake, Start and FireLv overrides only call the base.
 */
using UnityEngine;

public class GgnArm : Arm
{
	//初期化
	override protected void Awake()
	{
		base.Awake ();
	}

	//初期化
	override protected void Start()
	{
		base.Start();
	}

	private void Update () {
	
	}
		
	public void FireLvAOE(string projectileName)
	{
		projectileName = projectileName + "Lv" + status.level.ToString();
		// If no entry matches the level-suffixed name, nothing is launched.
		if (IsProjectileNameDict(projectileName))
		{
			RaidFireAOE(GetProjectileIndex(projectileName));
		}
		else
		{

		}
			
	}

	private void RaidFireAOE( int projectileIndex )
	{
		ProjectileInfo projInfo = projectileInfos[projectileIndex];

		if (projInfo.launchPoint == null)
		{
			// Written into the shared entry, so this fallback persists for later shots.
			projInfo.launchPoint = launcherTransformCashe;
		}

		// Setup is called right after Instantiate, before the projectile's Start, so its target
		// circle appears at the end point Setup computes.
		GameObject instance = Instantiate(projInfo.projectilePrefab, projInfo.launchPoint.position, Quaternion.identity) as GameObject;

        AOEProjectile aoeProjectile = instance.GetComponent<AOEProjectile>();

		if (actorCtrl.attackTarget != null)
		{
            aoeProjectile.Setup( actorCtrl.attackTarget.position , status );
		}
		else
		{
			aoeProjectile.Setup(this.transform.position, status );

		}
	}


	override public void FireLv(string projectileName)
	{
		base.FireLv(projectileName);
	}
}
