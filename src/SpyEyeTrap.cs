/*
 * A one-shot trap that marks the player who triggered it. Only the client whose local player's
 * view ID matches viewID applies HateUp and DefenceDown for the level's duration. Every client
 * sets a fixed 2 s active time and starts two looping sounds, which are stopped on deactivation
 * and again on destruction.
 */
using UnityEngine;

public class SpyEyeTrap : TrapBase
{
	private int seHandle2 = -1;

	protected override void TrapExecute(int viewID)
	{
		GameObject playerObject = BattleSceneCtrl.instance.myPlayer;
		PlayerCtrl pCtrl = playerObject != null ? playerObject.GetComponent<PlayerCtrl>() : null;
		// This check runs on every client, so the conditions land once, on the owner of the
		// triggering view.
		if (pCtrl != null && pCtrl.photonView.viewID == viewID)
		{
			float effectTIme = System.Convert.ToSingle(master.level_info[status.level - 1].property.effect_last_time);
			float rate = System.Convert.ToSingle(master.level_info[status.level - 1].property.effect_coefficient);
			if (!pCtrl.status._trapImmune)
			{
				pCtrl.SetCondition(CommonDefine.Condition.HateUp, effectTIme, 0);
				// DefenceDown takes the level's coefficient as its rate, while HateUp passes 0.
				pCtrl.SetCondition(CommonDefine.Condition.DefenceDown, effectTIme, rate);
			}
		}
		// The active time is fixed whatever the level, unlike the circle traps, which read it from
		// the table.
		activateTime = 2f;

		// The earlier loop is stopped before a new handle replaces it.
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
		this.seHandle = BattleSEPlayer.instance.SETryPlayLoop(1178, this.transform.position);
		// The second loop's handle is kept so it can be stopped with the first.
		if (seHandle2 > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle2);
		}
		this.seHandle2 = BattleSEPlayer.instance.SETryPlayLoop(1179, this.transform.position);
	}

	protected override void TrapBeforeDeactivate()
	{
		if (this.seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(this.seHandle);
		}
		if (this.seHandle2 > -1)
		{
			BattleSEPlayer.instance.StopSe(this.seHandle2);
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
		if (seHandle2 > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle2);
		}
	}
}
