/*
 * Runs a skeleton enemy that blows itself up. SelfDestructBothSide runs on all clients: it zeroes
 * HP, plays the blast effect, opens the hit window and hides the model and status icon. Only the
 * owning client then calls the kill. BomberColisionDisable counts frames until the configured time
 * and then closes that hit window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using Worker;

// スケルトンボンバー
public class SkeletonBomberCtrl : EnemyCtrl
{
	private float bomberColisionDisableTimeCount = 0.0f;

	// 自爆しまーす。
	private void CallSelfDestructBothSide()
	{
		RPCManager.RPC(this.photonView, "SelfDestructBothSide",
				PhotonTargets.All);            
	}

	[PunRPC]
	public void SelfDestructBothSide()
	{
		// まだ攻撃中なら。最後の一押しでダメージが入って死ぬかもしれないので
		if (status._HP > 0 && status.died == false)
		{
			status._HP = 0;

			this.SendMessage("EffectPlay", "Sbm_S02_Fld");
			this.SendMessage("StartAttackHit", 10201);

			VisibleOnOff visibleAction = GetComponent<VisibleOnOff>();
			if (visibleAction != null)
			{
				visibleAction.Visible(0);
			}

			if (this.statusIcon != null)
			{
				Destroy(this.statusIcon);
			}

			// Only the view's owner runs the kill, so the kill happens once and not once per
			// client.
			if (photonView.isMine)
			{
				KillClientSideNoData();
			}
		}
	}

	// ボマーの当たり判定発生時間
	IEnumerator BomberColisionDisable()
	{
		// Ends the hit window started with 10201 by closing 10201 after BomberColisionDisableTime,
		// then resets the timer.
		while (true)
		{
			bomberColisionDisableTimeCount += Time.deltaTime;

			// 爆発時間を超えたら当たり判定発生カット
			if (bomberColisionDisableTimeCount >= BattleParams.instance.BomberColisionDisableTime)
			{           
				this.SendMessage("EndAttackHit", 10201);
				this.bomberColisionDisableTimeCount = 0.0f;
				break;
			}

			// １フレ待機
			yield return null;
		}
	}
}
