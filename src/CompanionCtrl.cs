/*
 * Drives a bot party member by acting as the PlayerCtrl input source. Awake registers this
 * component as mPlayerCtrl.playerInput and sets the bot flag, and LateUpdate runs DoWalking,
 * DoAttacking or DoDied according to the state name that PlayerCtrl reports. Each frame the
 * walking and attacking handlers pick a move target, which is a scored enemy or unit, an unbooted
 * portal, or the followed player, and hand it to the NavigationUnit. They then turn the path
 * destination or the enemy direction into the axis that GetMove returns. Melee attacks are decided
 * by enabling copies of the character's attack-area colliders and checking whether the target's
 * HitArea entered them; ranged attacks use distance and line of sight. Skills are rolled with an
 * HP/MP-based probability, and GetAttackButtonDown and GetSkillButtonState report the results,
 * while OnInflictDamage records hits that feed target scoring and skill odds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN.Network.CommonResponse;

/// <summary>
/// 3人目以降のプレイヤーを制御.
/// </summary>
public class CompanionCtrl : MonoBehaviour, ActorCtrl.PlayerInput
{
    /// <summary>
    /// Sibling components fetched in Awake. Start, the lazy getters below and every state handler
    /// read them, so they must exist on the same GameObject.
    /// </summary>
    PlayerCtrl mPlayerCtrl;
    CharacterStatus mCharacterStatus;

	/// <summary>
	/// 内部参照をキャッシュします.
	/// </summary>
	private Transform mTransform;

    /// <summary>クリップ差し替え</summary>
    private ClipChanger mClipChanger;

    /// <summary>攻撃エリアアクティベーター.</summary>
    private AttackAreaActivator mAttackAreaActivator;

	/// <summary>
	/// キャラクターコントローラーです.
	/// </summary>
	private CharacterController mCharacterController;

    /// <summary>
    /// Assigned in Start only after its one-frame yield. OnAttack reads mArm.enabled.
    /// </summary>
    Arm mArm;

    /// <summary>
    /// AI挙動タイプ.
    /// </summary>
    public enum AIMode {
        /// <summary>
        /// SearchAndDestroyMode scores every enemy and unit in PlayerCtrl's lists and falls back to
        /// the nearest unbooted portal. AccompanyMode only considers actors the followed player has
        /// damaged. Both modes walk to the followed player when nothing is found.
        /// </summary>
        SearchAndDestroyMode,
        AccompanyMode
    }
    /// <summary>
    /// AI挙動タイプ.
    /// </summary>
    public AIMode aimode;

    /// <summary>
    /// 追従対象プレイヤー.
    /// </summary>
    public PlayerCtrl accompanyTargetPlayer {
        // Cleared in Awake. LateUpdate picks the nearest non-companion player only while this is
        // null, so once it is set it is kept.
        get; set;
    }
    /// <summary>
    /// 追従対象プレイヤーのステータス.
    /// </summary>
    public CharacterStatus accompanyTargetStatus {
        // Fetched together with accompanyTargetPlayer. LateUpdate forces this companion to die
        // once this status reports died.
        get; set;
    }
    /// <summary>
    /// 敵侵入検知視線.
    /// </summary>
    protected LineOfSight _LOS;
    /// <summary>
    /// Lazy getter. On first access it finds the LineOfSight in the children, gives it the current
    /// floor and activates it. LateUpdate keeps the floor in sync afterwards.
    /// </summary>
    private LineOfSight LOS {
        get {
            if (_LOS == null) {
                _LOS = GetComponentInChildren<LineOfSight>();
                _LOS.floorID = mPlayerCtrl.onFloor;
                _LOS.Activate();
            }
            return _LOS;
        }
    }

    NavigationUnit _NavigationUnit;
    /// <summary>
    /// Lazy getter that subscribes OnMoveTo and OnArrive the first time the component is found, so
    /// the handlers are attached once. When the component is missing it returns null and retries on
    /// the next access.
    /// </summary>
    private NavigationUnit mNavigationUnit {
        get {
            if (_NavigationUnit == null) {
                _NavigationUnit = GetComponent<NavigationUnit>() as NavigationUnit;
                if (_NavigationUnit != null) {
                    _NavigationUnit.onMoveTo += OnMoveTo;
                    _NavigationUnit.onArrive += OnArrive;
                }
            }
            return _NavigationUnit;
        }
    }

    NavigationObstacle _NavigationObstacle;
    /// <summary>
    /// Lazy getter that sets the obstacle's floor and toggles it off on first access. After that,
    /// OnMoveTo, OnArrive, CheckAttack and DoAttacking switch its enabled flag.
    /// </summary>
    private NavigationObstacle mNavigationObstacle {
        get {
            if (_NavigationObstacle == null) {
                _NavigationObstacle = GetComponent<NavigationObstacle>() as NavigationObstacle;
                if (_NavigationObstacle != null) {
                    _NavigationObstacle.SetFloor(mPlayerCtrl.onFloor);
                    _NavigationObstacle.Toggle(false);
                }
            }
            return _NavigationObstacle;
        }
    }

    BattleSceneCtrl.TargetCacheInfo attackTarget;
    /// <summary>
    /// The transform last passed to NavigationUnit.SetTarget. SelectTarget compares against it, so
    /// the per-target stats below are reset only when the move target actually changes.
    /// </summary>
    Transform walkingTargetTransform;
    public bool isAttack;
    public float attackRange;
    bool targetIsEnemy;
    ActorCtrl targetActor;
    /// <summary>
    /// Last damage from a non-skill hit on targetActor, set in OnInflictDamage. Until it is set,
    /// CheckSkillUse gives enemy-target skills a probability of 0.
    /// </summary>
    DamageInfo targetDamage;
    HitArea targetHitArea;
    /// <summary>
    /// Hit and evade counts for the current target. targetHitRate is hits / (hits + evades) and
    /// starts at 1 for a new target. For example, 3 hits and 1 evade give 0.75.
    /// </summary>
    int targetHitCount;
    int targetEvadeCount;
    float targetHitRate;
    /// <summary>
    /// 被害者リスト.
    /// </summary>
    List<ActorCtrl> evadeList;

    /// <summary>
    /// The target GameObject last passed to LOS.SetTarget, so SetTarget is only called when the
    /// target changes.
    /// </summary>
    private GameObject setNearestEnemy;

    /// <summary>
    /// Pairs an actor with its CalcTargetScore value. FindTarget picks the highest score.
    /// </summary>
    private class TargetInfo {
        public ActorCtrl actor;
        public float score;
    }
    
    /// <summary>
    /// Used as a multiplier in two places. CalcTargetScore multiplies the score of any type other
    /// than UnionPlayer or Enemy by it. CheckSkillUse uses it as a per-second ramp that reaches 1
    /// four seconds after a slot was last used.
    /// </summary>
    private const float targetEvadeThreshold = 0.25f;

    /// <summary>
    /// Keys must equal the strings returned by mPlayerCtrl.GetState(). Any other state runs nothing
    /// in LateUpdate.
    /// </summary>
    Dictionary<string,Action> stateAction;
    /// <summary>
    /// Skills are re-rolled at most once per interval. skillCheckTime holds the earliest time of
    /// the next roll.
    /// </summary>
    const float skillCheckInterval = 0.125f;
    /// <summary>
    /// Indexed by active skill slot. A true entry is a pending skill press: GetSkillButtonState
    /// reports it once and clears it. skillUseTime holds when each slot was last marked.
    /// </summary>
    bool[] skillUse;
    float[] skillUseTime;
    float skillCheckTime;
    SkillBase.SkillParam[] skillParam;
    /// <summary>
    /// -1 means no skill reserved. Otherwise it holds the slot chosen by CheckAttackSkill; its
    /// collider set is tested, and OnAttack commits it.
    /// </summary>
    int reserveSkill = -1;
    /// <summary>
    /// The mCharacterStatus.comboStage seen at the last collider selection. A change forces
    /// CheckAttack to re-roll before the interval ends.
    /// </summary>
    int comboStage;
    GameObject colliderCheckObject;

    /// <summary>
    /// If horizontal movement stays under stuckDistance for stuckThresholdTime seconds, one
    /// temporary obstacle is spawned. isStuck blocks another one until movement resumes or the
    /// reset conditions apply.
    /// </summary>
    float stuckThresholdTime = 1f;
    float stuckDistance = 0.0125f;
    float stuckTime;
    Vector3 stuckPosition;
    bool isStuck;

    /// <summary>
    /// 3つの近接攻撃ごとのアタックエリア.
    /// </summary>
    Collider[][] comboCollider;

    /// <summary>
    /// スキルの数ごとのアタックエリア.
    /// </summary>
    Collider[][] skillCollider;

    /// <summary>
    /// 検出エリアの物.
    /// </summary>
    Collider[] checkCollider;

    /// <summary>
    /// trigger領域内にあるHitAreaのリスト.
    /// </summary>
    [NonSerialized]
    public List<HitArea> triggerArea;

	/// <summary>
	/// Must run before Start and LateUpdate: it caches the components, registers this component as
	/// the PlayerCtrl input, maps the state names to handlers, and sizes the collider tables for 3
	/// combos and 4 skills.
	/// </summary>
	void Awake()
	{
        mPlayerCtrl = GetComponent<PlayerCtrl>();
        mCharacterStatus = GetComponent<CharacterStatus>();

        mClipChanger = GetComponent<ClipChanger>();

        mAttackAreaActivator = GetComponent<AttackAreaActivator>();

        mCharacterController = GetComponent<CharacterController>();

        mTransform = mPlayerCtrl.transform;

        accompanyTargetPlayer = null;

        mPlayerCtrl.playerInput = this;
        mPlayerCtrl.isBot = true;

        stateAction = new Dictionary<string,Action>();
        stateAction.Add("Walking",DoWalking);
        stateAction.Add("Attacking",DoAttacking);
        stateAction.Add("Died",DoDied);

        comboCollider = new Collider[3][];

        skillCollider = new Collider[4][];

        triggerArea = new List<HitArea>();
	}

	/// <summary>
	/// Sizes the skill arrays to the number of active skill slots and leaves skillParam null for
	/// slots with id 0. The rest checks skillParam for null before using a slot.
	/// </summary>
	IEnumerator Start() {

        skillUse = new bool[mCharacterStatus.activeSkills.Length];
        skillUseTime = new float[mCharacterStatus.activeSkills.Length];
        skillParam = new SkillBase.SkillParam[mCharacterStatus.activeSkills.Length];
        var sb = GetComponent<SkillBase>();
        for (int i=0; i<mCharacterStatus.activeSkills.Length; i++) {
            var skill = mCharacterStatus.activeSkills[i];
            if (skill.id == 0) continue;
            skillParam[i] = sb.GetSkillParam(skill.id, skill.lv);
        }

        // Everything below runs on the next frame. Until then mArm and the collider copies are
        // unset.
        yield return null;

        mArm = GetComponent<Arm>();

        // チェック用のコライダ群複製作業
        colliderCheckObject = new GameObject("collider check");
        // A child with an identity local transform, so copies placed at its origin move and turn
        // with the character.
        colliderCheckObject.transform.parent = this.transform;
        colliderCheckObject.transform.localPosition = Vector3.zero;
        colliderCheckObject.transform.localRotation = Quaternion.identity;
        colliderCheckObject.transform.localScale = Vector3.one;

        // 通常攻撃の３種類
        for (var i=0; i<3; i++) {
            AnimationClip clip = GetComboClip(i);
            if (clip == null) continue;

            List<AttackArea> list = GetClipAttackArea(clip);
            if (list == null || list.Count == 0) continue;

            comboCollider[i] = CopyAttackArea(list);
        }

        // スキル攻撃４種類
        for (var i=0; i<4; i++) {
            AnimationClip clip = GetSkillClip(i);
            if (clip == null) continue;

            List<AttackArea> list = GetClipAttackArea(clip);
            if (list == null || list.Count == 0) continue;

            skillCollider[i] = CopyAttackArea(list);
        }
        // Lets the first skill roll happen as soon as Time.time moves past this value.
        skillCheckTime = Time.time; // 戦闘突入

        // Baseline that CheckStuck measures movement from.
        stuckPosition = mTransform.position;
    }

    void OnDestroy() {
    }

    /// <summary>
    /// Disables the obstacle when navigation starts moving. OnArrive re-enables it when the
    /// destination is reached.
    /// </summary>
    void OnMoveTo(Vector3 position) {
        if (mNavigationObstacle != null && mNavigationObstacle.enabled) {
            mNavigationObstacle.enabled = false;
        }
    }

    void OnArrive() {
        if (mNavigationObstacle != null && mNavigationObstacle.enabled == false) {
            mNavigationObstacle.enabled = true;
        }
    }

    /// <summary>
    /// Order matters. The LOS floor is synced first, then a leader is found, and without a leader
    /// the handlers are not run at all. A dead leader kills this companion before the state handler
    /// runs.
    /// </summary>
    void LateUpdate() {
        if (LOS != null) LOS.floorID = mPlayerCtrl.onFloor;

        if (accompanyTargetPlayer == null) {
            accompanyTargetPlayer = GetNearestPlayer();
            if (accompanyTargetPlayer == null) {
                return;
            }
            accompanyTargetStatus = accompanyTargetPlayer.GetComponent<CharacterStatus>();
        } else if (accompanyTargetStatus.died && !mCharacterStatus.died) {
            mPlayerCtrl.ForceDie();
        }

        Action act;
        // Died maps to DoDied, which does nothing. States without an entry are ignored.
        if (stateAction.TryGetValue(mPlayerCtrl.GetState(), out act)) {
            act();
        }
    }

    // PlayerCtrlからの操作属性
    public Vector2 axis { get; set; }

    /// <summary>
    /// 対象を探す
    /// </summary>
    void SelectTarget() {
        Transform moveTarget = null;

        // 可能なら殲滅
        GameObject target = null;
        // AccompanyMode only fights what the leader has hit. SearchAndDestroyMode fights any
        // scored target and otherwise heads for the nearest unbooted portal.
        if (aimode == AIMode.AccompanyMode) {
            target = FindTarget(AccompanyAttackTarget());
        } else if (aimode == AIMode.SearchAndDestroyMode) {
            target = FindTarget(SearchAndDestroyAttackTarget());
            if (target == null) {
                target = SearchPortal();
            }
        }
        if (target != null) moveTarget = target.transform;
        else moveTarget = accompanyTargetPlayer.transform;

        // 移動対象に変化があれば再設定
        if (moveTarget != walkingTargetTransform) {
            // The target counts as an enemy for Enemy and Institution types. Only then is its
            // HitArea looked up, which CheckAttack requires before attacking. The damage and hit
            // statistics restart at a neutral state.
            targetActor = moveTarget.GetComponent<ActorCtrl>();
            targetIsEnemy = targetActor != null && (targetActor.status.isType == CommonDefine.UnitType.Enemy || targetActor.status.isType == CommonDefine.UnitType.Institution);
            targetHitArea = targetIsEnemy && targetActor != null ? moveTarget.GetComponentInChildren<HitArea>() : null;
            targetDamage = null;
            targetEvadeCount = 0;
            targetHitCount = 0;
            targetHitRate = 1;
            walkingTargetTransform = moveTarget;
            mNavigationUnit.SetTarget(walkingTargetTransform);
        }
    }

    // 通常攻撃/スキル攻撃が可能な状態
    void OnAttack() {
        // Nothing happens while the Arm is disabled. Otherwise isAttack becomes the value
        // GetAttackButtonDown returns, and a reserved skill is turned into a pending press stamped
        // with the current time.
        if (!mArm.enabled) return;
        isAttack = true;

        if (reserveSkill != -1) {
            skillUse[reserveSkill] = true;
            skillUseTime[reserveSkill] = Time.time;
            reserveSkill = -1;
        }
    }

    void CheckCloseWeapon(Collider[] checkCols) {
        // The first call for a collider set turns LOS off, swaps in this set and clears
        // triggerArea, so no decision is made yet. Later calls attack only if a HitArea whose
        // observer is targetActor has entered, and then disable the set so the next check starts
        // fresh.
        if (!isCheck || checkCols != checkCollider) {
            LOS.Inactivate();
            if (checkCollider != null) Off(checkCollider);
            On(checkCols);
        } else {
            var inArea = triggerArea.Find(t => t.observer == targetActor);
            if (inArea != null) {
                OnAttack();
                Disable();
            } else {
                isAttack = false;
            }
        }
    }

    // 遠い攻撃であるかどうか
    void CheckRangedWeapon() {
        // Switches from melee detection to LOS. Nothing is decided until LOS reports isChecked.
        if (!LOS.activated) {
            LOS.Activate();
            if (checkCollider != null) Off(checkCollider);
        }
        if (LOS.isChecked) {
            // 射程範囲内にいるかを調べてみよう
            var dv = mTransform.position - walkingTargetTransform.position;
            dv.y = 0;
            var distance = dv.magnitude;
            var dir = distance > float.Epsilon ? dv / distance : mTransform.forward;
            var outRange = CheckAttackRange(dir, distance, attackRange) == false;

            if (outRange == false && CheckLOS()) {
                OnAttack();
            } else {
                isAttack = false;
            }
        }
    }

    /// <summary>
    /// 近くの目標の存在をチェックします.
    /// </summary>
    void CheckAttack() {
        // 攻撃対象がいる場合は、ある？
        if (targetActor != null
            && targetIsEnemy
            && targetHitArea != null
            && !targetActor.status.died) {
            // Only a living enemy with a HitArea is attacked. The LOS target is updated only when
            // that enemy changes.
            if (LOS != null && setNearestEnemy != targetActor.gameObject) {
                setNearestEnemy = targetActor.gameObject;
                LOS.SetTarget(targetActor);
            }

            // Re-rolls when the interval has passed or the combo stage changed. Clearing isAttack
            // forces the collider or LOS test below to run again.
            if (skillCheckTime - Time.time < 0 || comboStage != mCharacterStatus.comboStage) {
                isAttack = false;

                reserveSkill = CheckAttackSkill();

                // 次回発動チェックまでの時間
                skillCheckTime = Time.time + skillCheckInterval;
            }

            // 親密度チェック + LOSチェック
            if (!isAttack) {
                // A reserved skill's collider set takes priority over the current combo stage's
                // set. A null or empty set means the attack is treated as ranged.
                Collider[] attackCollider = (reserveSkill != -1) ? skillCollider[reserveSkill] : comboCollider[mCharacterStatus.comboStage];
                comboStage = mCharacterStatus.comboStage;
                if (attackCollider != null && attackCollider.Length > 0) {
                    CheckCloseWeapon(attackCollider);
                } else {
                    CheckRangedWeapon();
                }
            }
        } else {
            // 攻撃対象がいない場合は移動だ
            if (isAttack) {
                // With no valid target, a pending attack is dropped and the obstacle turned off.
                // Below, the detection colliders and LOS are shut down.
                isAttack = false;
                if (mNavigationObstacle != null && mNavigationObstacle.enabled) {
                    mNavigationObstacle.enabled = false;
                }
            }
            if (isCheck) Disable();
            if (LOS.activated) {
                LOS.Inactivate();
            }
        }
    }

    /// <summary>
    /// Resets while paralyzed, stunned or arrived. Movement is measured against the fixed
    /// stuckPosition, not the previous frame, so slow drift adds up until it passes 0.0125 units,
    /// which resets the timer.
    /// </summary>
    void CheckStuck() {
        if (mCharacterStatus._paralyze || mNavigationUnit.saveArrive || mCharacterStatus._swoon) {
            stuckTime = 0;
            stuckPosition = mTransform.position;
            isStuck = false;
        } else {
            var delta = stuckPosition - mTransform.position;
            delta.y = 0;
            // Compares squared lengths: 0.0125² = 0.00015625 against the squared horizontal
            // offset, which avoids a square root.
            var distance = stuckDistance * stuckDistance;
            var length = delta.sqrMagnitude;
            if (length < distance) {
                // 動けない
                stuckTime += Time.deltaTime;
                if (!isStuck && stuckTime >= stuckThresholdTime) {
                    // 一定時間経過
                    isStuck = true;
                    // 障害物を自分の足元に生成、一定時間後に消滅させる
                    var dic = mNavigationUnit.saveDestinationForNotDirectMove - mTransform.position;
                    dic.y = 0;
                    dic.Normalize();
                    var root = NavigationManager.instance.transform;
                    var prefab = AssetsManager.instance.LoadResourceFromCache("AI/NavigationObstacle") as GameObject;
                    var go = Instantiate(prefab) as GameObject;
                    go.transform.parent = root;
                    go.transform.position = mTransform.position + dic * 2;
                    var collider = go.GetComponent<SphereCollider>();
                    collider.radius = mCharacterController.radius * 2;
                    var no = go.GetComponent<NavigationObstacle>();
                    no.exceptionsMask = Apex.Common.AttributeMask.NonWalkable;
                    no.SetFloor(mPlayerCtrl.onFloor);
                    no.Toggle(true);
                    no.DelayedDestroy(5);
                }
            } else {
                stuckTime = 0;
                stuckPosition = mTransform.position;
                isStuck = false;
            }
        }
    }

    /// <summary>
    /// スティック操作の内容を更新します.
    /// </summary>
    void CheckMove() {
        // The axis is cleared first, so every early return below leaves the bot without stick
        // input.
        axis = Vector2.zero;

        Vector3 pos;
        // When not attacking and not arrived, the bot steers toward the saved navigation
        // destination, unless that destination is flagged as used. Otherwise it steers toward the
        // target, but only when the target is an enemy.
        var moveForAttack = (isAttack == false) && mNavigationUnit.saveArrive == false;
        if (moveForAttack) {
            if (mNavigationUnit.saveDestinationForNotDirectMoveUsed) {
                return;
            }
            pos = mNavigationUnit.saveDestinationForNotDirectMove;
        } else {
            if (targetActor == null) return;
            if (!targetIsEnemy) return;
            pos = targetActor.transform.position;
        }

        // dir points from the goal to this character. It is flattened, rotated 45 degrees about Y
        // and normalized to a unit stick value, which GetMove then rotates by the camera rotation.
        var dir = mTransform.position - pos;
        var inputDir = (Quaternion.Euler(0, 45, 0) * new Vector3(dir.x, 0, dir.z));
        axis = new Vector2(inputDir.x, inputDir.z).normalized;
    }

    void CheckNavigationPortal() {
        // BrisanixStone areas are walkable only when no enemies remain and every floor portal is a
        // booted BrisanixStoneCtrl. An empty portal list leaves them walkable.
        NavigationManager.AreaMask mask = (NavigationManager.AreaMask)~0;
        if (mPlayerCtrl.TargetEnemyList.Count > 0) {
            mask &= ~NavigationManager.AreaMask.BrisanixStone;
        } else {
            var portalList = mPlayerCtrl.FloorPortalList;
            foreach (var portal in portalList) {
                if (portal is BrisanixStoneCtrl &&
                    (portal as BrisanixStoneCtrl).booted) {
                } else {
                    mask &= ~NavigationManager.AreaMask.BrisanixStone;
                    break;
                }
            }
        }

        if (mNavigationUnit.attributes != (Apex.Common.AttributeMask)(int)mask) {
            mNavigationUnit.attributes = (Apex.Common.AttributeMask)(int)mask;
        }
    }

    /// <summary>
    /// A dead bot only stops navigating. Otherwise the order is: pick the target, decide the
    /// attack, check for being stuck, set the stick.
    /// </summary>
    void DoWalking() {
        if (mCharacterStatus.died) {
            mNavigationUnit.Stop();
            return;
        }

        SelectTarget();

        CheckAttack();
        CheckStuck();
        CheckMove();

        // Support skills are rolled only while not attacking. Unlike attack skills, they are
        // committed at once as a pending press without going through OnAttack.
        if (!isAttack) {
            if (skillCheckTime - Time.time < 0) {
                reserveSkill = CheckSupportSkill();

                // 次回発動チェックまでの時間
                skillCheckTime = Time.time + skillCheckInterval;

                if (reserveSkill != -1) {
                    skillUse[reserveSkill] = true;
                    skillUseTime[reserveSkill] = Time.time;
                    reserveSkill = -1;
                }
            }
        }
    }

    /// <summary>
    /// While attacking there is no stuck check and no support-skill roll, and the obstacle stays
    /// enabled.
    /// </summary>
    void DoAttacking() {
        SelectTarget();

        CheckAttack();
        CheckMove();

        if (mNavigationObstacle != null && !mNavigationObstacle.enabled) {
            mNavigationObstacle.enabled = true;
        }
    }

    /// <summary>
    /// 死亡時なにもしません.
    /// </summary>
    void DoDied() {
    }

    //------------------------------------------------------------------------
    /**
     * The attack range check
     */
    bool CheckAttackRange(Vector3 dir, float distance, float range) {
        // A plain horizontal distance test is tried first. If it fails, a ray from this position
        // at world height 1, cast toward the target, is tested against the target's collider up to
        // range. So a large collider whose surface is within range still counts.
        var inRange = distance < range;
        if (!inRange && LOS != null && LOS.targetCollider != null) {
            var position = this.transform.position;
            position.y=1;
            var ray = new Ray(position, -dir);
            var hit = new RaycastHit();
            inRange = LOS.targetCollider.Raycast(ray, out hit, range);
        }
        return inRange;
    }

    /// <summary>
    /// Only Bow and Staff weapons need a clear view. Any other weapon category, or a projectile
    /// status of HitToActor, skips the LOS result.
    /// </summary>
    bool CheckLOS() {
        // 遠距離タイプかを調べよう
        if (mCharacterStatus.weaponCategory != CommonDefine.WeaponCategory.Bow
            && mCharacterStatus.weaponCategory != CommonDefine.WeaponCategory.Staff) {
            return true;
        }
        // 着弾点に当たり判定があっても、見えいてないと意味がない
        if (mCharacterStatus.projectileStatus == CharacterStatus.ProjectileStatus.HitToActor) {
            return true;
        }
        return LOS.hitToTarget;
    }

    /// <summary>
    /// スキル攻撃の情報を更新します.
    /// </summary>
    int CheckAttackSkill() {
        // Attack skills only. Slots are tried in order and the first successful roll wins, so
        // lower slots get the first chance. Pending, empty and non-enemy-target slots are skipped.
        int retSkill = -1;
        for (int i=0; i<skillParam.Length; i++) {
            // スキルを使ったか
            if (skillUse[i]) continue;
            // パラメータ設定は出来たか
            if (skillParam[i] == null) continue;
            // 対象取りか？
            if (skillParam[i].target != CommonDefine.SkillTarget.Enemy) continue;

            // 親密度の強さでスキル発動するかどうかを調査
            float skillUseRate = CheckSkillUse(i);

            float dice = UnityEngine.Random.Range(0f,1f);
            if (dice < skillUseRate) {
                retSkill = i;
                break;
            }
        }
        return retSkill;
    }
    /// <summary>
    /// サポートスキル攻撃の情報を更新します.
    /// </summary>
    int CheckSupportSkill() {
        // Mirror of CheckAttackSkill for skills whose target is not Enemy. The result is committed
        // directly by DoWalking.
        int retSkill = -1;
        for (int i=0; i<skillParam.Length; i++) {
            // スキルを使ったか
            if (skillUse[i]) continue;
            // パラメータ設定は出来たか
            if (skillParam[i] == null) continue;
            // 対象取りか？
            if (skillParam[i].target == CommonDefine.SkillTarget.Enemy) continue;

            // 親密度の強さでスキル発動するかどうかを調査
            float skillUseRate = CheckSkillUse(i);

            float dice = UnityEngine.Random.Range(0f,1f);
            if (dice < skillUseRate) {
                retSkill = i;
                break;
            }
        }
        return retSkill;
    }

    /// <summary>
    /// Returns a probability from 0 to 1. It is zero when skills are bound, the slot is empty or
    /// movement-type, cooling down, or when PlayerCtrl reports that HP/MP is insufficient.
    /// </summary>
    float CheckSkillUse(int slotNo) {
        float percentage = 0;

        if (mCharacterStatus._skillBind) return 0;
        var activeSkill = mCharacterStatus.activeSkills[slotNo];
        if (activeSkill.id == 0) return 0;
        var skillInfo = skillParam[slotNo];
        if (skillInfo == null) return 0;
        if (skillInfo.move) return 0;
        // クールタイムチェック
        if (mCharacterStatus.CheckCoolTime(activeSkill.id)) {
            return 0;
        }
        // MP、HP状態のチェック
        if (mPlayerCtrl.CheckHpAndMp(skillInfo, activeSkill.id) == false) {
            return 0;
        }

        var hpRate = (float)mCharacterStatus._np_HP / (float)mCharacterStatus._np_MaxHP;
        var mpRate = (float)mCharacterStatus._np_mp / mCharacterStatus._np_maxMp;
        var wantMp = mCharacterStatus._np_maxMp - mCharacterStatus._np_mp;
        var mp = (mCharacterStatus._np_HP * skillInfo.mpConvertRate).ToInt();
        // A positive HP cost picks the HP branch. With HP at 800/1000 and MP at 30/100, that
        // branch gives 0.8 × 0.3 = 0.24. With no HP cost and no hpConvertRate, the last branch
        // gives (1 − 0.8) × 0.3 = 0.06. The hpConvertRate branch scores only when missing MP
        // exceeds the computed mp value.
        var hp = (int)(mCharacterStatus._np_MaxHP * skillInfo.consumeHP);
        if (hp > 0) {
            // HP系
            percentage = hpRate * mpRate;
        } else if (skillInfo.hpConvertRate > 0) {
            percentage = (wantMp > mp) ? (hpRate * (1 - mpRate)) : 0;
        } else {
            percentage = ((1 - hpRate) * mpRate);
        }

        // 攻撃スキル？
        if (skillInfo.target == CommonDefine.SkillTarget.Enemy) {
            if (targetActor == null
                || targetActor.status.isType != CommonDefine.UnitType.Enemy) {
                return 0;
            }
            if (targetDamage == null) {
                return 0;
            }
            // 敵のHPと与えるダメージの比率が最大倍率(16)
            var rate = (float)targetActor.status._np_HP / (float)targetDamage.damage;
            percentage *= rate / 16;
        }

        // 被害者と戦った時間(敵が逃げまくっていると使わない）でも威力中
        var useTime = Time.time - skillUseTime[slotNo];
        // The factor grows by 0.25 per second since skillUseTime, for example 0.5 two seconds
        // after use. Slots never used start from time 0.
        percentage *= Mathf.Min(useTime * targetEvadeThreshold, 1);

        // パーセンテージを出したので・・・・
        return Mathf.Min(1, percentage);
    }

    /// <summary>
    /// 近くのプレイヤーのインスタンスを返却します.
    /// </summary>
    PlayerCtrl GetNearestPlayer() {
        // 生きている人
        PlayerCtrl[] targets = BattleSceneCtrl.instance.SearchPlayerAll(mPlayerCtrl.onFloor);

        Vector3 myPos = mTransform.position;
        float min = float.MaxValue;
        PlayerCtrl nearestTarget = null;
        foreach (PlayerCtrl t in targets) {
            var comp = t.GetComponent<CompanionCtrl>();
            if (comp != null) {
                // NPCは除外
                continue;
            }

            Vector3 targetPos = t.transform.position;
            Vector3 dv = myPos - targetPos;
            dv.y = 0;
            float distance = dv.sqrMagnitude;
            if ( distance < min ) {
                min = distance;
                nearestTarget = t;
            }
        }
        return nearestTarget;
    }

    /// <summary>
    /// Returns 0 for a missing status, a dead actor, or a HitArea that is missing, disabled or
    /// inactive. Otherwise the score starts at 1024 minus the clamped squared horizontal distance:
    /// 10 units away gives 924, and 32 or more gives 0.
    /// </summary>
    float CalcTargetScore(ActorCtrl actor) {
        var status = actor.status;
        if (status == null) return 0;
        if (status.died || status._np_HP <= 0) {
            return 0;
        }
        var ha = actor.GetComponentInChildren<HitArea>();
        if (ha == null || !ha.enabled || !ha.gameObject.activeInHierarchy) {
            return 0;
        }
        var targetPos = actor.transform.position;
        var diff = mTransform.position - targetPos;
        diff.y = 0;
        var sqrMag = diff.sqrMagnitude;
        var score = 1024 - Mathf.Min(sqrMag, 1024);
        // Staying on the current target is weighted by its hit rate, so a target that keeps
        // evading loses priority.
        if (status.actor == targetActor) {
            score = score * targetHitRate * 1.5f;
        }
        if (status.isType == CommonDefine.UnitType.Enemy) {
            const int limit = 1000;
            // Enemies at low HP score higher. At 200 HP, up = 1 + 800/1000 = 1.8. At 1000 HP or
            // more, up = 1.
            var hp = Math.Min(limit, status._np_HP);
            var up = 1 + (limit - hp) / (float)limit;
            score = score * up;
        }

        return score * ((status.isType != CommonDefine.UnitType.UnionPlayer && status.isType != CommonDefine.UnitType.Enemy) ? targetEvadeThreshold : 1);
    }

    /// <summary>
    /// Entries that are not alive score 0 before the actor-based scoring runs.
    /// </summary>
    float CalcTargetScore(BattleSceneCtrl.TargetCacheInfo target) {
        if (!target.IsAlive()) {
            return 0;
        }
        return CalcTargetScore(target.status.actor);
    }

    /// <summary>
    /// 一番近いターゲットを返却します.
    /// </summary>
    BattleSceneCtrl.TargetCacheInfo GetNearestTarget(List<BattleSceneCtrl.TargetCacheInfo> list) {
        Vector3 myPos = mTransform.position;
        float min = float.MaxValue;
        BattleSceneCtrl.TargetCacheInfo nearestTarget = null;

        // ターゲットを調べる
        foreach(var target in list) {
			if( !target.IsAlive() ) {
				continue;
			}
            var ha = target.obj.GetComponentInChildren<HitArea>();
            if (ha == null || !ha.enabled) {
                continue;
            }
            Vector3 targetPos = target.obj.transform.position;
            Vector3 dv = myPos - targetPos;
            dv.y = 0;
            float distance = dv.sqrMagnitude;
            if (distance < min) {
                min = distance;
                nearestTarget = target;
            }
        }
        return nearestTarget;
    }


    List<TargetInfo> SearchAndDestroyAttackTarget() {
        // Enemies and units are scored together. Zero scores are not filtered out; FindTarget only
        // orders them.
        var targets = mPlayerCtrl.TargetEnemyList.ConvertAll(
            c => new TargetInfo { actor = c.status.actor, score=CalcTargetScore(c) }
        );
        targets.AddRange(
            mPlayerCtrl.TargetUnitList.ConvertAll(
                c => new TargetInfo { actor = c.status.actor, score=CalcTargetScore(c) }
        ));
        return targets;
    }

    List<TargetInfo> AccompanyAttackTarget() {
        // Returns null when the leader has no damaged-target list. Otherwise it keeps living,
        // active actors on the same floor as both the leader and this bot.
        if (accompanyTargetPlayer.damagedTarget == null) {
            return null;
        }
        var targetList = accompanyTargetPlayer.damagedTarget.FindAll(c => {
            return c != null
                && c.status != null
                && !c.status.died
                && c.gameObject.activeInHierarchy
                && mPlayerCtrl.onFloor == accompanyTargetPlayer.onFloor
                && mPlayerCtrl.onFloor == c.GetFloorID()
                ;
        });
        var targets = targetList.ConvertAll(
            c => new TargetInfo { actor = c, score=CalcTargetScore(c) }
        );
        return targets;
    }

    /// <summary>
    /// Sorts the list in place by descending score and returns the top actor. Null or an empty list
    /// gives null. List.Sort is not stable, so the winner among equal scores is not fixed.
    /// </summary>
    GameObject FindTarget(List<TargetInfo> list) {
        if (list != null && list.Count > 0) {
            list.Sort((a,b) => b.score.CompareTo(a.score));
            return list[0].actor.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Nearest portal by horizontal squared distance, skipping booted BrisanixStoneCtrl portals.
    /// Null when all are skipped or the list is empty.
    /// </summary>
    GameObject SearchPortal() {
        var list = mPlayerCtrl.FloorPortalList;
        Vector3 myPos = mTransform.position;
        float min = float.MaxValue;
        GameObject nearestTarget = null;

        // ターゲットを調べる
        foreach (var target in list) {
            if (target is BrisanixStoneCtrl &&
                (target as BrisanixStoneCtrl).booted == true) {
                continue;
            }
            Vector3 targetPos = target.transform.position;
            Vector3 dv = myPos - targetPos;
            dv.y = 0;
            float distance = dv.sqrMagnitude;
            if (distance < min) {
                min = distance;
                nearestTarget = target.gameObject;
            }
        }
        return nearestTarget;
    }

    /// <summary>
    /// 攻撃結果を記録します.
    /// </summary>
    public virtual void OnInflictDamage(ActorCtrl target, AttackInfo attackInfo, DamageInfo damage) {
        // Only hits on the current targetActor count, and a null damage counts as an evade. Skill
        // hits raise the hit count but do not replace targetDamage. After 1 evade then 1 hit, the
        // rate is 1 / 2 = 0.5.
        if (targetActor == target) {
            if (damage == null) {
                ++targetEvadeCount;
            } else {
                ++targetHitCount;
                if (attackInfo.chainInfo.skillID == 0) {
                    targetDamage = damage;
                }
            }
            targetHitRate = (float)targetHitCount / (targetEvadeCount + targetHitCount);
        }
    }

    public bool inputEnable() {
        if (!enabled) return false;
        if (PadInputController.instance._inputEnable == PadInputController.InputEnable.None) return false;
        return true;
    }

	/// <summary>
	/// isAttack is not cleared here, so the button reads as held until CheckAttack or the movement
	/// checks clear it.
	/// </summary>
	public virtual bool GetAttackButtonDown()
	{
        if (!inputEnable()) return false;
        return isAttack;
	}

	/// <summary>
	/// 気合ボタンの入力を返します.
	/// </summary>
	/// <returns>The excite button state.</returns>
	public virtual bool GetExciteButtonState()
	{
        // The bot never uses the excite button.
        if( !enabled )
		    return false;

        return false;
	}

	/// <summary>
	/// 魔法ボタンの入力を返します.
	/// </summary>
	public virtual bool GetMagicButtonState(int buttonID)
	{
        // The bot never uses magic buttons.
        if (!enabled) return false;

        return false;
	}

	/// <summary>
	/// スキルボタンの入力を返します.
	/// </summary>
	public virtual bool GetSkillButtonState(int buttonID)
	{
        // Consume-once: a pending press is reported once and then cleared. buttonID indexes the
        // skill slot arrays.
        if (!inputEnable()) return false;
        var step = skillUse[buttonID];
        if (step) skillUse[buttonID] = false;
        return step;
	}

	public virtual void ShowMagicButton(int buttonID) {
        // プレイヤーのみ
	}

	public virtual void HideMagicButton(int buttonID) {
        // プレイヤーのみ
	}

	public virtual void SetMagicButton(int buttonID, int magicID) {
        // プレイヤーのみ
	}

	/**
	 * Sets the skill button.
	 */
	public virtual UISprite SetSkillButton(int buttonID, int skillID) {
        // プレイヤーのみ
        return null;
    }

	/**
	 * Finishes the cool time.
	 */
	public virtual void FinishCoolTime(int buttonID) {
        // プレイヤーのみ
    }

	public virtual void FinishCoolTimeCancel(int buttonID) {
        // プレイヤーのみ
    }

	/// <summary>
	/// カメラ動作を移動モードにセットします。
	/// </summary>
	public virtual void SetCameraMoveMode(bool flag) {
        // プレイヤーのみ
    }

	/// <summary>
	/// 移動状態かを返します.
	/// </summary>
	public virtual bool isMove()
	{
        // プレイヤーのみ
		return false;
	}

	/// <summary>
	/// 移動方向を返します.
	/// </summary>
	public virtual Vector3 GetMove()
	{
        // Zero while input is disabled. Otherwise the stick axis becomes an XZ vector rotated by
        // PadInputController's camera rotation.
        if (!inputEnable()) return Vector3.zero;
        var inputDir = new Vector3(axis.x, 0, axis.y);

        //仮想スティックの入力を3Dに変換する
        var viewRotation = PadInputController.instance.camRotate;
		return viewRotation * inputDir;
	}

    /// <summary>
    /// コントロール状態
    /// </summary>
    public virtual bool isControllable() {
        // 移動系以降に対応しない
       return true;
    }

    /// <summary>
    /// 自動ターン終了（後で外部からセットされる）
    /// </summary>
    public virtual bool isTurnOverride() {
        // プレイヤーのみ
        return false;
    }

    /// <summary>
    /// 検知対象が有効か
    /// </summary>
    public bool isCheck {
        get {
            // True whenever a detection collider set is enabled through On.
            return checkCollider != null;
        }
    }

    /**
     * Gets the combo clip.
     */
    AnimationClip GetComboClip(int combo) {
        // Indices 0 to 2 map to combo clips A to C. Any other index yields null, which Start
        // skips.
        switch (combo) {
        case 0:
            return mClipChanger.comboAClip;
        case 1:
            return mClipChanger.comboBClip;
        case 2:
            return mClipChanger.comboCClip;
        default:
            return null;
        }
    }

    /// <summary>
    /// スキルクリップを取得する
    /// </summary>
    AnimationClip GetSkillClip(int slotNo) {
        // Empty slots yield null. Otherwise skillClipNo indexes ClipChanger.skills.
        return (skillParam[slotNo] != null) ? mClipChanger.skills[skillParam[slotNo].skillClipNo]: null;
    }

    /// <summary>
    /// クリップの攻撃エリアリストを返す
    /// </summary>
    List<AttackArea> GetClipAttackArea(AnimationClip clip) {
        // Gathers the attack-area groups named by the intParameter of each StartAttackHit event in
        // the clip. A group referenced by two events is added twice.
        List<AttackArea> ret = new List<AttackArea>();

        foreach (AnimationEvent frame in clip.events) {
            if (frame.functionName == "StartAttackHit") {
                int groupId = frame.intParameter;
                List<AttackArea> list = mAttackAreaActivator.GetAttackAreaGroup(groupId);
                if (list != null) ret.AddRange(list);
            }
        }

        return ret;
    }

    Collider[] CopyAttackArea(List<AttackArea> list) {
        List<Collider> ret = new List<Collider>();
        foreach (AttackArea origin in list) {
            // Each attack area is duplicated under colliderCheckObject at zero local offset.
            var go = Instantiate(origin.gameObject) as GameObject;
            if (go == null) continue;
            go.transform.parent = colliderCheckObject.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            // The copy reports into the shared triggerArea list.
            var col = go.AddComponent<ColliderCheck>();
            col.triggerArea = triggerArea;

            var attackArea = go.GetComponent<AttackArea>();
            if( attackArea != null ) {
                // Removes the AttackArea from the copy. Unity's Destroy takes effect at the end of
                // the frame.
                Destroy(attackArea) ;
            }
            var coll = go.GetComponent<Collider>();
            // The root Collider of each copy is collected. These are the colliders that On and Off
            // switch.
            ret.Add(coll);
        }
        return ret.ToArray();
    }

    /// <summary>
    /// コンボチェックを有効にする
    /// </summary>
    public void Combo(int combo) {
        // Switches detection to one combo's set. combo indexes comboCollider, and a null entry
        // reaches On.
        if (checkCollider != null) Off(checkCollider);
        On(comboCollider[combo]);
    }

    /// <summary>
    /// スキルチェックを有効にする
    /// </summary>
    public void Skill(int skill) {
        // Same as Combo, but for a skill slot's set.
        if (checkCollider != null) Off(checkCollider);
        On(skillCollider[skill]);
    }

    /// <summary>
    /// コンボ・スキルチェックを無効にする
    /// </summary>
    public void Disable() {
        if (checkCollider != null) Off(checkCollider);
    }

    /// <summary>
    /// 検知対象を有効にします
    /// </summary>
    private void On(Collider[] cols) {
        // checkCollider is set before the loop, so isCheck reports true from here on. Clearing
        // triggerArea keeps only entries from this activation.
        checkCollider = cols;
        foreach (Collider col in cols) {
            col.enabled = true;
        }
        this.triggerArea.Clear();
    }

    /// <summary>
    /// 検知対象を無効にします
    /// </summary>
    private void Off(Collider[] cols) {
        // Disables the set and clears checkCollider so isCheck becomes false. triggerArea is left
        // as is until the next On.
        foreach (Collider col in cols) {
            col.enabled = false;
        }
        checkCollider = null;
    }

    /// <summary>
    /// コライダヒットチェッカー
    /// </summary>
    public class ColliderCheck : MonoBehaviour {
        /// <summary>
        /// trigger領域内にいる攻撃可能のリスト
        /// </summary>
        [NonSerialized]
        public List<HitArea> triggerArea;

        void OnTriggerEnter(Collider other) {
            HitArea t = other.GetComponent<HitArea>();
            if (t == null) return;
            triggerArea.Add(t);
        }
        void OnTriggerExit(Collider other) {
            HitArea t = other.GetComponent<HitArea>();
            if (t == null) return;
            triggerArea.Remove(t);
        }
    }

}
