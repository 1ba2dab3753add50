/*
 * An enemy controller that, while chasing, switches to a teleport state when the route distance to
 * its target exceeds Far. Teleporting runs a small state machine driven by which animator clip
 * dominates and by flags set in Notice and Warp. It plays an in-effect, picks a free spot near the
 * target, marks it with a notice collider and an out-effect, moves there, and then asks for either
 * an attack or a return to chasing. States are switched by name through ChangeState.
 */
using UnityEngine;

// 首無し騎士の制御
public class DullahanCtrl : EnemyCtrl
{
    /// <summary>
    /// Route distance beyond which Chasing asks for the Teleporting state.
    /// </summary>
    const float Far = 8.0f;    // 遠距離
    const float Near = 1.5f;    // 近距離

    /// <summary>
    /// Teleporting advances through these steps in declaration order, except that TeleportOut can
    /// skip straight to TeleportOutWait; None is only the initial value.
    /// </summary>
    enum TeleportingState
    {
        None,
        TeleportIn,
        TeleportInWait,
        TeleportNotice,
        TeleportOut,
        TeleportOutWait,
    }

    /// <summary>
    /// A player's footprint on the XZ plane; the squared combined radius lets overlap tests skip
    /// square roots.
    /// </summary>
    class PlayerData
    {
        public Vector2 position;
        public float sqrRadius;
    }

    /// <summary>
    /// Child sphere sized like the character controller, enabled only from choosing a destination
    /// until the body moves there.
    /// </summary>
    SphereCollider noticeCollider;
    GameObject noticeObject;
    Animator animator;
    ClipChanger clipChanger;
    AnimationClip[] skillClip;

    TeleportingState teleportingState = TeleportingState.None;
    Vector3 teleportingDestination;

    public GameObject teleportInEffectPrefab;
    public GameObject teleportOutEffectPrefab;

    /// <summary>
    /// Set by Notice and Warp and cleared in TeleportingInit; they let the notice and move steps
    /// advance before the warp clip ends.
    /// </summary>
    bool notice = false;
    bool warping = false;

    protected override void Start()
    {
        base.Start();

        noticeObject = new GameObject("notice");
        noticeObject.transform.parent = gameObject.transform;
        noticeObject.layer = gameObject.layer;
        noticeCollider = noticeObject.AddComponent<SphereCollider>();
        noticeCollider.radius = characterController.radius;
        noticeCollider.enabled = false;

        animator = GetComponent<Animator>();
        clipChanger = GetComponent<ClipChanger>();
        // isWarpAnimation reads index 2 of this array.
        skillClip = clipChanger.skills;
    }

    // 追跡初期化
    protected override void ChasingInit()
    {
        base.ChasingInit();
    }

    // 指定のアニメーションか
    protected bool isAnimation(params AnimationClip[] clip)
    {
        AnimatorClipInfo[] animInfo = animator.GetCurrentAnimatorClipInfo(0);
        if (animInfo.Length == 0)
            return false;

        // By the end of the loops, maxWeight holds the largest weight among layer 0's current
        // clips.
        float maxWeight = animInfo[0].weight;
        if (animInfo.Length > 1)
        {
            for (int i = 1; i < animInfo.Length; i++)
            {
                foreach (AnimatorClipInfo info in animInfo)
                {
                    maxWeight = Mathf.Max(maxWeight, info.weight);
                }
            }
        }

        // True only when a requested clip carries that largest weight. Example: run at 0.7 blended
        // with wait at 0.3 makes isAnimation(waitClip) false.
        foreach (AnimatorClipInfo info in animInfo)
        {
            foreach (AnimationClip c in clip)
            {
                if (c == info.clip &&
                    info.weight == maxWeight)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // ワープアニメーションか
    protected bool isWarpAnimation()
    {
        return isAnimation(skillClip[2]);
    }

    // 待機または走りアニメーションか
    protected bool isRunOrWaitAnimation()
    {
        return isAnimation(clipChanger.runClip, clipChanger.waitClip);
    }

    // 追跡
    protected override void Chasing()
    {
        base.Chasing();

        // If the base chase already requested a state change, that change is left in place.
        if (nextState != string.Empty)
            return;

        if (
            IsPathFounded() &&
            isRunOrWaitAnimation())
        {
            // 攻撃可能範囲外かつアニメーションが走りか待機なら距離を算出
            float distance = RouteDistance();
            if (distance > Far)
            {
                // 遠距離でテレポートに移行
                teleportingDestination = attackTarget.position;
                teleportingDestination.y = 0.1f;
                ChangeState("Teleporting");
                return;
            }
        }
    }

    // テレポート初期化
    void TeleportingInit()
    {
        StopStepAsideTargetPosition();

        StateStartCommon();

        // With no target, it goes straight to TeleportOutWait, which leaves once the warp clip no
        // longer dominates.
        if (attackTarget == null)
        {
            teleportingState = TeleportingState.TeleportOutWait;
        }
        else
        {
			navigationUnit.Stop();
			navigationUnit.Wait ();		// アニメーション再生
			characterMove.StopMove();

            // Clears flags from a previous teleport so they cannot advance this one early.
            notice = false;
            warping = false;
            noticeCollider.enabled = false;
            status.skillTrigger = 3;
            teleportingState = TeleportingState.TeleportIn;
        }
    }

    // テレポート中
    void Teleporting()
    {
        if (CheckDied())
        {
            return;
        }

        switch (teleportingState)
        {
        case TeleportingState.TeleportIn:
            // Waits until the warp clip dominates, then spawns the in-effect once and moves on.
            if (isWarpAnimation())
            {
                teleportingState = TeleportingState.TeleportInWait;
                Instantiate(teleportInEffectPrefab, transform.position, Quaternion.identity);
            }
            break;

        case TeleportingState.TeleportInWait:
            // Advances once Notice has been called or the warp clip has stopped dominating.
            if (notice || !isWarpAnimation())
            {
                teleportingState = TeleportingState.TeleportOut;
            }
            break;

        case TeleportingState.TeleportOut:
            {
                var canMove = false;

                if (attackTarget != null)
                {
                    // Snapshot of each player's XZ position and the squared sum of their radius
                    // and this enemy's.
                    var players =
                        System.Array.ConvertAll<PlayerCtrl, PlayerData>(
                            PlayerCtrl.GetPlayerList().ToArray(),
                            p => new PlayerData() { position = new Vector2(p.transform.position.x, p.transform.position.z), sqrRadius = (radius + p.radius) * (radius + p.radius) }
                        );

                    // テレポート可能な位置を列挙
                    var positions = EnumPosition(attackRange * 0.5f, attackRange);
                    foreach (Vector3 position in positions)
                    {
                        // プレイヤーがいる位置は弾く
                        teleportingDestination = new Vector3(position.x, 0.1f, position.z);
                        var vxz = new Vector2(position.x, position.z);
                        // The first candidate that no player overlaps is taken. Example: both
                        // radii 0.5 give sqrRadius 1, so a candidate 0.9 from a player is
                        // rejected.
                        if (System.Array.FindIndex(players, p => (vxz - p.position).sqrMagnitude <= p.sqrRadius) == -1)
                        {
                            // 可能なら予告に移行
                            canMove = true;
                            break;
                        }
                    }
                }

                // Without a free spot, no move happens, but the out-effect below still spawns at
                // teleportingDestination.
                if (canMove)
                {
                    noticeCollider.enabled = true;
                    noticeObject.transform.position = teleportingDestination;
                    noticeObject.layer = gameObject.layer;
                    teleportingState = TeleportingState.TeleportNotice;
                }
                else
                {
                    teleportingState = TeleportingState.TeleportOutWait;
                }
				Instantiate(teleportOutEffectPrefab, teleportingDestination, Quaternion.identity);
            }
            break;

        case TeleportingState.TeleportNotice:
            // Waits for Warp or for the warp clip to end before turning toward the target and
            // moving.
            if (warping || !isWarpAnimation())
            {
                noticeCollider.enabled = false;
                // This transform is noticeObject's, so the marker returns to the parent's origin.
                noticeCollider.transform.localPosition = Vector3.zero;

                if (attackTarget != null)
                {
                    Vector3 dir = attackTarget.position - teleportingDestination;
                    dir.y = 0f;
                    // Skips turning when the destination coincides with the target, because
                    // LookRotation needs a non-zero direction.
                    if (dir.sqrMagnitude > float.Epsilon)
                    {
                        transform.rotation = Quaternion.LookRotation(dir);
                    }
                }

                transform.position = teleportingDestination;

                teleportingState = TeleportingState.TeleportOutWait;
            }
            break;

        case TeleportingState.TeleportOutWait:
            if (!isWarpAnimation())
            {
                // ターゲットを探す
                UpdateTarget();

                // The loop acts as a breakable block and runs at most once.
                while (attackTarget != null)
                {
                    if (isAvoid)
                    {
                        break;
                    }

                    Vector3 v = transform.position - attackTarget.position;
                    v.y = 0f;
                    float distance = v.magnitude;
                    // Unit direction from the target to this enemy; if they overlap, facing is
                    // used instead.
                    v = distance > float.Epsilon ? v / distance : transform.forward;

                    if (CheckAttackRange(v, distance, attackRange))
                    {
                        // 攻撃範囲にターゲットがいる場合攻撃移行
                        ChangeState(ChangeAttackState());
                        return;
                    }

                    break;
                }

                // それ以外は追跡移行
                ChangeState("Chasing");
            }
            break;
        }
    }

    // テレポート予告
    protected void Notice()
    {
        notice = true;
    }

    // ワープ
    protected void Warp( int n )
    {
        warping = true;
    }
}
