/*
 * Damages the owner of any HitArea this trigger touches while an attack window is open. OnAttack
 * opens the window: it enables the collider, builds an AttackInfo and clears the hit list.
 * OnAttackTermination closes it, and either call is cancelled when its callback returns false.
 * Areas that have no AttackAreaActivator above them open the window themselves in Start. Each hit
 * gets a new AttackInfo built from the owner's status and skill, and each actor is hit at most
 * once per window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 攻撃の当たり判定. 触れた HitArea の持ち主にダメージを与える
/// </summary>
public class AttackArea : MonoBehaviour
{
	// AttackAreaActivator がまとめて入り切りするグループ番号
	public int areaID;
	// 通常攻撃のダメージ倍率とノックバック
	public float damageBoost = 1f;
	public int knockBackType = 1;
	// 自分の端末で動かしている相手にだけ当たる
	public bool affectOnlyLocal;

	/// <summary>
	/// When status is left null, CreateAttackInfo fills it on first use.
	/// </summary>
	[NonSerialized]
	public CharacterStatus status;
	[NonSerialized]
	public Projectile.Stub stub;
	// 判定中の攻撃 (判定していないときは null)
	[NonSerialized]
	public AttackInfo attack;

	// 判定の入り切りの時に呼ばれる
	public Func<AttackArea, bool> onAttack;
	public Func<AttackArea, bool> onAttackTermination;

	// 何かのコライダーに触れたとき
	public event Action<Collider> OnHit;

	/// <summary>
	/// A skill given through SetSkill is used instead of the owner's currentSkillExecuted.
	/// </summary>
	private CharacterStatus.Skill skill;
	private Collider areaCollider;
	// 一回の判定で同じ相手には一度だけ当たる
	private List<ActorCtrl> hitTargets = new List<ActorCtrl>();

	void Awake()
	{
		areaCollider = GetComponent<Collider>();
	}

	void Start()
	{
		// AttackAreaActivator の下にないもの (エフェクトの爆発など) は出たときから判定する
		if (attack == null && GetComponentInParent<AttackAreaActivator>() == null)
		{
			OnAttack();
		}
	}

	public void SetSkill(CharacterStatus.Skill skill)
	{
		this.skill = skill;
	}

	public CharacterStatus.Skill GetSkill()
	{
		return skill;
	}

	/// <summary>
	/// 判定を始める
	/// </summary>
	public void OnAttack()
	{
		// A false from onAttack leaves everything as it was, including any window that is already
		// open.
		if (onAttack != null && !onAttack(this))
		{
			return;
		}
		hitTargets.Clear();
		attack = CreateAttackInfo();
		if (areaCollider != null)
		{
			areaCollider.enabled = true;
		}
	}

	/// <summary>
	/// 判定を終える
	/// </summary>
	public void OnAttackTermination()
	{
		if (onAttackTermination != null && !onAttackTermination(this))
		{
			return;
		}
		attack = null;
		hitTargets.Clear();
		if (areaCollider != null)
		{
			areaCollider.enabled = false;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Unity sends trigger events to disabled behaviours too, so enabled is checked here.
		if (!enabled || attack == null)
		{
			return;
		}
		if (OnHit != null)
		{
			OnHit(other);
		}
		HitArea hitArea = other.GetComponent<HitArea>();
		if (hitArea == null || hitArea.observer == null)
		{
			return;
		}
		// HitTo records the target, so the same actor reached through a second collider in the
		// same window is skipped.
		if (HitTo(hitArea.observer))
		{
			AttackInfo info = CreateAttackInfo();
			hitArea.Damage(info);
			// 攻撃した側 (飛び道具など) に当たったことを知らせる
			SendMessageUpwards("OnHit", info, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// 当たり判定なしで相手にダメージを与える
	/// </summary>
	public void ForceDamage(ActorCtrl[] receivers)
	{
		// receivers must not be null. Each entry still passes through HitTo, so this works without
		// an open window and still skips the owner, repeats and remote targets.
		foreach (ActorCtrl receiver in receivers)
		{
			if (receiver != null && HitTo(receiver))
			{
				receiver.Damage(CreateAttackInfo());
			}
		}
	}

	private bool HitTo(ActorCtrl target)
	{
		// The owner never hits itself.
		if (status != null && target.transform == status.transform)
		{
			return false;
		}
		if (hitTargets.Contains(target))
		{
			return false;
		}
		if (affectOnlyLocal)
		{
			PhotonView pv = target.GetComponent<PhotonView>();
			// A target without a PhotonView counts as local.
			if (pv != null && !pv.isMine)
			{
				return false;
			}
		}
		hitTargets.Add(target);
		return true;
	}

	/// <summary>
	/// 一撃分の攻撃情報を作る. スキル中ならスキルの値を入れる
	/// </summary>
	private AttackInfo CreateAttackInfo()
	{
		// The owner is looked for in this order: the status that was set, then a CharacterStatus
		// in the parents, then one on the skill's object. The skill falls back to whatever the
		// owner is running now.
		CharacterStatus.Skill currentSkill = skill;
		if (status == null)
		{
			status = GetComponentInParent<CharacterStatus>();
		}
		if (status == null && currentSkill != null && currentSkill.skill != null)
		{
			status = currentSkill.skill.GetComponent<CharacterStatus>();
		}
		if (currentSkill == null && status != null)
		{
			currentSkill = status.currentSkillExecuted;
		}

		AttackInfo info = new AttackInfo();
		info.affectOnlyLocal = affectOnlyLocal;
		info.damageBoost = damageBoost;
		info.knockBackType = knockBackType;
		if (status != null)
		{
			info.attacker = status.transform;
			info.attackerStatus = status;
			info.myPhotonView = status.GetComponent<PhotonView>();
		}
		if (currentSkill != null && currentSkill.skill != null)
		{
			// スキルの倍率は通常攻撃の倍率の代わりになる
			info.damageBoost = 0f;
			currentSkill.skill.Modify(info, currentSkill.skillKind, currentSkill.levelIdx);
		}
		return info;
	}
}
