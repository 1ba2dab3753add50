/*
 * A timed circle trap that keeps the local player skill-bound while they stand inside it.
 * TrapExecute takes the circle's duration and radius from the level table and starts a scaled
 * looping effect and a looping sound. TrapUpdate checks the distance on every update, and
 * deactivation turns the effect and the sound off.
 */
using UnityEngine;

public class SilentChainTrap : TrapBase
{
	EffectLoopOnOff onoff;

	protected override void TrapExecute(int viewID)
	{
		activateTime = master.level_info[status.level - 1].circle_last_time;
		scale = System.Convert.ToSingle(master.level_info[status.level - 1].property.radius);
		GameObject g = EffectPlay(areaEffectPrefab, true);
		ShurikenScaler effectScaler = g.GetComponent<ShurikenScaler>();
		effectScaler.SetScale(scale);

		//simpleEffectFobc2にオンオフ処理を変更いたしました。参照場所がおかしかったので一応修正
		onoff = g.GetComponent<EffectLoopOnOff>();
		onoff.On();

		seHandle = BattleSEPlayer.instance.SETryPlayLoop(1180, this.transform.position);
	}

	protected override void TrapUpdate()
	{
		GameObject playerObject = BattleSceneCtrl.instance.myPlayer;
		// The radius check is inclusive, and it uses the same scale value that sizes the effect.
		if (playerObject != null && Vector3.Distance(playerObject.transform.position, this.transform.position) <= scale)
		{
			float effectTIme = System.Convert.ToSingle(master.level_info[status.level - 1].effect_last_time);
			PlayerCtrl pCtrl = playerObject.GetComponent<PlayerCtrl>();
			if (!pCtrl.status._trapImmune)
			{
				// The bind is reapplied on every update while the player is inside, so it runs for
				// its full duration counted from the last update spent in the circle. The duration
				// is the level's value plus bonusParamEffectTime.
				if (!pCtrl.status.CheckCondition(CommonDefine.Condition.SkillBind))
				{
													//### 呪いの建御雷のレベルアップ効果で効果時間増加.
					pCtrl.SetCondition(CommonDefine.Condition.SkillBind, effectTIme + bonusParamEffectTime, 0);
				}
				else
				{
					// A player who is already bound only has the bind's time set again.
					pCtrl.status.SetConditionTime(CommonDefine.Condition.SkillBind, effectTIme + bonusParamEffectTime);
				}
			}
		}
	}

	protected override void TrapBeforeDeactivate()
	{
		BattleSEPlayer.instance.StopSe(seHandle);
		onoff.Off();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		//### ループ音止める処理
		if (this.seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(this.seHandle);
		}
	}
}
