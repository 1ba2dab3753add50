/*
 * Runs a healer enemy whose skill preparation collects heal targets and asks the owner over RPC to
 * reserve the heal. An OwnerOnly skill targets the Siren itself; any other skill targets every
 * other enemy on its starting floor, sorted by HP ratio from lowest to highest.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Worker;
using TALDAREN;

public class SirenCtrl : EnemyCtrl
{
	protected override void SyncSkillPrepareInit()
	{
		this.StateStartCommon();

		// 回復量計算
		SkillBase.SkillParam param = this.arm.skill.GetSkillParam(this.currentSkillId, this.currentSkillLv);
		// A null param gives no heal, and the target is then looked up from the skill components.
		float healFactor = (param != null) ? param.supportGainRecoverHp : 0.0f;
		CommonDefine.SkillTarget skillTarget = (param != null) ? param.target : this.GetSkillTarget(this.currentSkillId, this.currentSkillLv);

		// 自己回復スキルかそうでなければ、フロアのエネミーすべてをturgetMonsterリスト
		List<EnemyCtrl> targetMonster = new List<EnemyCtrl>();
		if (skillTarget == CommonDefine.SkillTarget.OwnerOnly)
		{
			targetMonster.Add(this);
		}
		else
		{
			List<EnemyCtrl> summoned =
				BattleSceneCtrl.instance.summoningManager.GetEnemys(startFloorID);

			foreach (EnemyCtrl enNow in summoned)
			{
				if (enNow == this)
					continue;

				targetMonster.Add(enNow);
			}

			// HPが低いもの順に6体取る
			targetMonster.Sort((EnemyCtrl a, EnemyCtrl b) => {
					return
						(a.status._HP / (float)a.status._MaxHP).CompareTo(
						(b.status._HP / (float)b.status._MaxHP));
					});
		}

		if (targetMonster.Count > 0)
		{
			// Fixed six slots; unfilled ones stay 0. For example, OwnerOnly sends its own view id
			// and then five zeros.
			int[] viewIDList = new int[6];
			for (int i = 0; i < viewIDList.Length; i++)
			{
				if (i < targetMonster.Count)
					viewIDList[i] = targetMonster[i].photonView.viewID;
			}
			// マスタークライアントに回復対象として選択された行動予約を申請
			RPCManager.RPC(this.photonView, "ChooseSyncSkillTargetMasterSide",
					this.photonView.owner,
					this.currentSkillId,
					this.currentSkillLv,
					healFactor,
					viewIDList[0],
					viewIDList[1],
					viewIDList[2],
					viewIDList[3],
					viewIDList[4],
					viewIDList[5]);

		}
	}
}
