/*
 * Deals a skill's damage, at a fixed interval, to players on this client who stand inside a circle
 * around this object, then deletes the object. Update does nothing until Setup has stored the
 * caster's status and the AOEInfo. Update runs two timers: one triggers Attack and the other
 * triggers the object's destruction. Attack takes the damage values from the caster's SkillBase.
 */
using UnityEngine;

/// <summary>
/// 範囲攻撃の着弾地点: 消えるまでの間、一定間隔で範囲内のプレイヤーにスキルのダメージを与える
/// </summary>
public class AOEEffect : MonoBehaviour
{
	public class AOEInfo
	{
		// ダメージを与える間隔(秒)
		public float attackTime;
		// 半径
		public float range;
		// 消えるまでの時間(秒)
		public float deleteTime;
		// スキル ID, レベル (1 から), スキルの種類の番号
		public int id;
		public int lv;
		public int idIndex;
	}

	private CharacterStatus ownerStatus;
	private AOEInfo info;
	private float timer;
	private float attackTimer;

	public void Setup(CharacterStatus status, AOEInfo aoeInfo)
	{
		ownerStatus = status;
		info = aoeInfo;
		timer = 0f;
		attackTimer = 0f;
		ShurikenScaler scaler = GetComponent<ShurikenScaler>();
		if (scaler != null)
		{
			scaler.SetScale(info.range);
		}
	}

	void Update()
	{
		if (info == null)
		{
			return;
		}
		timer += Time.deltaTime;
		attackTimer += Time.deltaTime;
		// With attackTime at 0 or less the area never attacks and only waits for deleteTime.
		if (info.attackTime > 0f && attackTimer >= info.attackTime)
		{
			// Subtracting the interval keeps any overshoot, so the ticks stay on schedule, but at
			// most one tick happens per frame.
			attackTimer -= info.attackTime;
			Attack();
		}
		if (timer >= info.deleteTime)
		{
			Destroy(gameObject);
		}
	}

	private void Attack()
	{
		if (ownerStatus == null || ownerStatus.died)
		{
			return;
		}
		SkillBase skill = ownerStatus.GetComponent<SkillBase>();
		foreach (PlayerCtrl player in PlayerCtrl.GetPlayerList())
		{
			// 各端末が自分のプレイヤーへのダメージだけを扱う
			if (player == null || player.status == null || player.status.died || !player.photonView.isMine)
			{
				continue;
			}
			Vector3 d = player.transform.position - transform.position;
			d.y = 0f;
			if (d.magnitude > info.range)
			{
				continue;
			}
			AttackInfo attackInfo = new AttackInfo();
			attackInfo.attacker = ownerStatus.transform;
			attackInfo.attackerStatus = ownerStatus;
			attackInfo.myPhotonView = ownerStatus.GetComponent<PhotonView>();
			if (skill != null)
			{
				attackInfo.damageBoost = 0f;
				// lv counts from 1, so lv 1 is passed to Modify as level index 0.
				skill.Modify(attackInfo, info.idIndex, info.lv - 1);
			}
			player.Damage(attackInfo);
		}
	}
}
