/*
 * A timed circle trap that slows the local player while they are inside it. TrapExecute reads the
 * duration and radius from the level table, scales and turns on a looping effect, and starts two
 * looping sounds. Both sound handles are kept so that deactivation and destruction can stop them.
 * TrapUpdate applies or refreshes the SpeedDown condition on every update the player spends
 * inside.
 */
using UnityEngine;
using System;

public class SlowMineTrap : TrapBase
{
	EffectLoopOnOff onoff;
	int seHandle_magicCircle = -1;

	protected override void TrapExecute(int viewID)
	{
		activateTime = Convert.ToSingle(master.level_info[status.level - 1].property.circle_last_time);
		scale = Convert.ToSingle(master.level_info[status.level - 1].property.radius);
		GameObject g = EffectPlay(areaEffectPrefab, true);
		ShurikenScaler effectScaler = g.GetComponent<ShurikenScaler>();
		effectScaler.SetScale(scale);

		//simpleEffectFobc2にオンオフ処理を変更いたしました。参照場所がおかしかったので一応修正
		onoff = g.GetComponent<EffectLoopOnOff>();
		onoff.On();

		// Any earlier loop is stopped before its handle is overwritten, so a repeated execute does
		// not leave a sound playing.
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
		seHandle = BattleSEPlayer.instance.SETryPlayLoop(1174, this.transform.position);
		seHandle_magicCircle = BattleSEPlayer.instance.SETryPlayLoop(1173, this.transform.position);
	}

	protected override void TrapUpdate()
	{
		GameObject playerObject = BattleSceneCtrl.instance.myPlayer;
		// The distance is measured from the trap's centre and includes the radius itself.
		if (playerObject != null && Vector3.Distance(playerObject.transform.position, this.transform.position) <= scale)
		{
			float effectTIme = Convert.ToSingle(master.level_info[status.level - 1].property.effect_last_time);
			PlayerCtrl pCtrl = playerObject.GetComponent<PlayerCtrl>();
			if (!pCtrl.status._trapImmune)
			{
				// The slow rate comes from BattleParams, not from the level; the level sets only
				// the duration, which bonusParamEffectTime extends. A player who is already slowed
				// only has the time set again.
				if (!pCtrl.status._speedDown)
				{
															//### 速度低下を削る効果で効果時間増加.
					pCtrl.SetCondition(CommonDefine.Condition.SpeedDown, effectTIme + bonusParamEffectTime, BattleParams.instance.ConditionSpeedDownRate);
				}
				else
				{
					pCtrl.status.SetConditionTime(CommonDefine.Condition.SpeedDown, effectTIme + bonusParamEffectTime);
				}
			}
		}
	}

	protected override void TrapBeforeDeactivate()
	{
		onoff.Off();
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}

		// The magic-circle loop needs its own handle because seHandle holds only one.
		if (seHandle_magicCircle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle_magicCircle);
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		//### ループ音止める処理
		if (this.seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(this.seHandle);
		}

		if (seHandle_magicCircle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle_magicCircle);
		}
	}
}
