/*
 * A flying attack object: it moves flat along its facing each frame and destroys itself after
 * destroyTime, or earlier when a hit calls for it. After it is created, one of SetTarget or the
 * two SetStatus overloads supplies the owner. The owner's status drives the layers of the child
 * AttackAreas, the hit status reported back to the owner, and the destroy rules. Start subscribes
 * Hit to the attackArea's OnHit. Hit may spawn impactEffectPrefab once and passes the owner and
 * stub on to a spawned Projectile. It then records on the owner whether the shot hit a wall or an
 * actor and decides whether this object survives.
 */
using UnityEngine;

/// <summary>
/// 飛翔体クラス
/// </summary>
public class Projectile : Photon.MonoBehaviour {

    /// <summary>
    /// 回転速度
    /// </summary>
    public float rotSpeed = 90;

    /// <summary>
    /// 追尾する
    /// </summary>
    public bool homing = true;

    /// <summary>
    /// 速度
    /// </summary>
    public float speed = 0; 

    /// <summary>
    /// 攻撃エリア
    /// </summary>
    public AttackArea attackArea;

    /// <summary>
    /// 消える時間
    /// </summary>
    public float destroyTime = 1;

    ///<summary>
    ///消えたとき出る演出
    /// </summary>
    public GameObject impactEffectPrefab;

    /// <summary>
    /// Chooses which kind of hit may spawn impactEffectPrefab: Wall means a solid collider on the
    /// Default or Ground layer, Character means any other hit, and Both means either.
    /// </summary>
    public enum SpawnConditionImpactEffect
    {
        Both,
        Wall,
        Character,
    }

    /// <summary>
    /// impactEffectPrefabが発生する条件
    /// </summary>
    public SpawnConditionImpactEffect spawnConditionImpactEffect;

    /// <summary>
    /// 発射元のステータス情報
    /// </summary>
    CharacterStatus ownerStatus_;

    /// <summary>
    /// 連続ヒットを防ぐため、スキル発動によるProjectileフラグを用意する
    /// </summary>
    public bool skillFrag;

    /// <summary>
    /// 消え方の設定
    /// </summary>
    public bool autoDelete;

    /// <summary>
    /// エフェクトの発生元ステータス情報
    /// </summary>
    HitEffect hitEffect_;
    /// <summary>
    /// View ID of the owner's ActorCtrl; it is passed to HitEffect.CheckViewIDAndName when deciding
    /// whether the impact effect may spawn.
    /// </summary>
    int ownerViewID_;
    /// <summary>
    /// Shared with each AttackArea of this projectile and with any impact-effect Projectile it
    /// spawns. While its isDestroy is true, hits skip updating the owner's hit status and the
    /// projectile is destroyed.
    /// </summary>
    Stub stub_;

    /// <summary>
    /// 貫通設定
    /// </summary>
    [System.NonSerialized]
    public bool penetration;

    /// <summary>
    /// A reference object, so several projectiles and attack areas can see one isDestroy flag; a
    /// null stub counts as not destroyed.
    /// </summary>
    public class Stub{
        public bool isDestroy =false;
    }

	// Use this for initialization
	void Start () {

        if (attackArea != null) attackArea.OnHit += Hit;
        // The timer starts here rather than at Instantiate, so a destroyTime raised by SetTarget
        // right after instantiation still applies; for example, 1 second becomes 1.5 seconds with
        // bow penetration.
        Destroy(gameObject, destroyTime);
	}
	
	// Update is called once per frame
	void Update () {

        // Height is dropped, so the projectile travels horizontally even when tilted; at speed 10
        // and 60 frames per second it moves about 0.17 units per frame. If forward points straight
        // up or down, the flattened vector is zero and the projectile stays put.
        Vector3 vec = transform.forward;
        vec.y = 0;
        vec.Normalize();
        transform.position = transform.position + (vec * speed * Time.deltaTime);
	}

    /// <summary>
    /// ターゲットを設定する。
    /// </summary>
    /// <param name="target">ターゲットのTransform</param>
    public virtual void SetTarget(Transform target, Transform ownerRoot, bool lookatFlag, Stub stub)
    {
        if (lookatFlag)
        {//飛翔体の発射方向をターゲットの方向へ補正する
            Vector3 direction;
            direction.x = target.position.x - transform.position.x;
            direction.y = 0f;
            direction.z = target.position.z - transform.position.z;
            direction.Normalize();

            float dotProduct = Vector3.Dot(direction, this.transform.forward);
            // 0.866 is the cosine of 30 degrees, so only a target within about 30 degrees of the
            // current heading pulls the projectile onto it; a wider miss keeps the launch
            // direction.
            if (0.866f < dotProduct)
            {
                this.transform.rotation = Quaternion.LookRotation(direction);
            }
        }


        // ownerRoot must carry a CharacterStatus and an ActorCtrl, because their members are read
        // here and below without checks.
        ownerStatus_ = ownerRoot.GetComponent<CharacterStatus>();
        hitEffect_ = ownerRoot.GetComponent<HitEffect>();
        ownerViewID_ = ownerRoot.GetComponent<ActorCtrl>().photonView.viewID;
        if (ownerStatus_._bowPenetration)
        {
            destroyTime *= 1.5f;
        }
        AttackArea[] aAreas = GetComponentsInChildren<AttackArea>();
        foreach (AttackArea aArea in aAreas)
        {
            // Only enemy owners change the layer of their attack areas, choosing the confused
            // layer while confused; other owners keep the prefab's layers.
            if (ownerStatus_.isType == CommonDefine.UnitType.Enemy)
            { // 発射したのがエネミーの場合
                if (!ownerStatus_._confusion)
                {// 混乱状態ではない
                    aArea.gameObject.layer = LayerMask.NameToLayer("EnemyAttack");
                }
                else
                {// 混乱状態
                    aArea.gameObject.layer = LayerMask.NameToLayer("ConfuseEnemyAttack");
                }
            }
            // Each child AttackArea receives the owner status and the stub before OnAttack is
            // called on it.
            aArea.status = ownerStatus_;
            aArea.stub = stub;
            aArea.OnAttack();
        }
        stub_ = stub;
    }

    /// <summary>
    /// Statusを直接指定して初期化する
    /// </summary>
    /// <param name="ownerRoot">ownerRoot</param>
    /// <param name="stub">stub</param>
    public void SetStatus(Transform ownerRoot, Stub stub)
    {
        // Same owner setup as SetTarget, but without aiming or the destroyTime change.
        ownerStatus_ = ownerRoot.GetComponent<CharacterStatus>();
        hitEffect_ = ownerRoot.GetComponent<HitEffect>();
        ownerViewID_ = ownerRoot.GetComponent<ActorCtrl>().photonView.viewID;

        AttackArea[] aAreas = GetComponentsInChildren<AttackArea>();
        foreach (AttackArea aArea in aAreas)
        {
            if (ownerStatus_.isType == CommonDefine.UnitType.Enemy)
            { // 発射したのがエネミーの場合
                if (!ownerStatus_._confusion)
                {// 混乱状態ではない
                    aArea.gameObject.layer = LayerMask.NameToLayer("EnemyAttack");
                }
                else
                {// 混乱状態
                    aArea.gameObject.layer = LayerMask.NameToLayer("ConfuseEnemyAttack");
                }
            }
            aArea.status = ownerStatus_;
            aArea.stub = stub;
            aArea.OnAttack();
        }
        stub_ = stub;
    }
    /// <summary>
    /// Statusを指定して初期化する
    /// </summary>
    /// <param name="ownerStatus">ownerStatus</param>
    /// <param name="stub">stub</param>
    public void SetStatus(CharacterStatus ownerStatus, Stub stub)
    {
        // Hit uses this overload to hand its owner to a spawned impact effect; HitEffect and
        // ActorCtrl are read from the status's own GameObject.
        this.ownerStatus_ = ownerStatus;
        hitEffect_ = ownerStatus.GetComponent<HitEffect>();
        ownerViewID_ = ownerStatus.GetComponent<ActorCtrl>().photonView.viewID;

        AttackArea[] aAreas = GetComponentsInChildren<AttackArea>();
        foreach (AttackArea aArea in aAreas)
        {
            if (ownerStatus_.isType == CommonDefine.UnitType.Enemy)
            { // 発射したのがエネミーの場合
                if (!ownerStatus_._confusion)
                {// 混乱状態ではない
                    aArea.gameObject.layer = LayerMask.NameToLayer("EnemyAttack");
                }
                else
                {// 混乱状態
                    aArea.gameObject.layer = LayerMask.NameToLayer("ConfuseEnemyAttack");
                }
            }
            aArea.status = ownerStatus_;
            aArea.stub = stub;
            aArea.OnAttack();
        }
        stub_ = stub;
    }

    /// <summary>
    /// 当たり判定を呼び出す
    /// </summary>
    /// <param name="other">当たったコライダー</param>
    void Hit(Collider other)
    {
        // An auto-deleting projectile ignores every hit reported through attackArea.
        if (autoDelete) return;

        // Solid colliders other than a CharacterController go through the wall test below;
        // triggers and CharacterControllers always take the final branch.
        if (!other.isTrigger && other.GetType() != typeof(CharacterController))
        {

            // The Default and Ground layers count as walls; any other solid collider is treated as
            // a character.
            if(other.gameObject.layer == LayerMask.NameToLayer("Default")
            || other.gameObject.layer == LayerMask.NameToLayer("Ground"))
            {
                if (impactEffectPrefab != null)
                {
                    if (spawnConditionImpactEffect == SpawnConditionImpactEffect.Both || spawnConditionImpactEffect == SpawnConditionImpactEffect.Wall)
                    {
                        // The effect spawns when there is no attack to gate it, or when
                        // HitEffect's check for this owner and effect name returns false; with an
                        // attack set but no HitEffect, it does not spawn.
                        if (attackArea == null || attackArea.attack == null ||
                            (hitEffect_ != null && hitEffect_.CheckViewIDAndName(ownerViewID_, impactEffectPrefab.name) == false))//クールタイムがない
                        {//飛翔体生成
                            GameObject impactEffectObj = Instantiate(impactEffectPrefab, transform.position, Quaternion.identity) as GameObject;
                            if (impactEffectObj != null)
                            {
                                Projectile pro = impactEffectObj.GetComponent<Projectile>();
                                if (pro != null) pro.SetStatus(ownerStatus_, stub_);
                                AttackArea at = impactEffectObj.GetComponentInChildren<AttackArea>();
                                if (at != null)
                                { //hitシーンでShootしていた場合skillのdamageでnullエラー吐くため、if文追加
                                  //そのほかのスキルでのShootについて、attackareaが存在し、そのattackareaにskillがついてることを前提にprojectileが生成される
                                    if (attackArea != null) at.SetSkill(attackArea.GetSkill());
                                }
                                // Clearing the prefab limits each projectile to one impact effect,
                                // whichever branch spawned it.
                                impactEffectPrefab = null;//一度しか生成しないように、２回目以降は生成しないように設定
                            }
                        }
                    }
                }

                // A wall hit never overwrites a HitToActor status already on the owner, so once an
                // actor has been hit, the owner's status stays HitToActor.
                if ((stub_ == null || !stub_.isDestroy) && ownerStatus_ && ownerStatus_.projectileStatus != CharacterStatus.ProjectileStatus.HitToActor)//hitエフェクト時にscene移動等でteamDataがnullになった場合を想定して追加
                {
                    ownerStatus_.SetProjectileHitStatus(CharacterStatus.ProjectileStatus.HitToDefault);
                }

                // Walls always end the projectile, whatever its penetration settings.
                Destroy(gameObject);
            }
            else
            {//impactEffectプレハブの生成
                if (impactEffectPrefab != null)
                {
                    if (spawnConditionImpactEffect == SpawnConditionImpactEffect.Both || spawnConditionImpactEffect == SpawnConditionImpactEffect.Character)
                    {
                        if (attackArea == null || attackArea.attack == null || (hitEffect_ != null && hitEffect_.CheckViewIDAndName(ownerViewID_, impactEffectPrefab.name) == false))//クールタイムがない
                        {//飛翔体生成
                            GameObject impactEffectObj = Instantiate(impactEffectPrefab, transform.position, Quaternion.identity) as GameObject;
                            if (impactEffectObj != null)
                            {
                                Projectile pro = impactEffectObj.GetComponent<Projectile>();
                                if (pro != null) pro.SetStatus(ownerStatus_, stub_);
                                AttackArea at = impactEffectObj.GetComponentInChildren<AttackArea>();
                                if (at != null)
                                { //hitシーンでShootしていた場合skillのdamageでnullエラー吐くため、if文追加
                                  //そのほかのスキルでのShootについて、attackareaが存在し、そのattackareaにskillがついてることを前提にprojectileが生成される
                                    if (attackArea != null) at.SetSkill(attackArea.GetSkill());
                                }
                                impactEffectPrefab = null;//一度しか生成しないように、２回目以降は生成しないように設定
                            }
                        }
                    }
                }

                // Without an owner status, or with the stub marked destroyed, the projectile is
                // simply destroyed.
                if ((stub_ == null || !stub_.isDestroy) && ownerStatus_ != null)//hitエフェクト時にscene移動等でteamDataがnullになった場合を想定して追加
                {

                    ownerStatus_.SetProjectileHitStatus(CharacterStatus.ProjectileStatus.HitToActor);

                    // A normal shot vanishes on hit unless its owner is a bow user with bow
                    // penetration; a skill shot vanishes unless penetration is set. Example: a
                    // skill arrow with penetration false is destroyed even when _bowPenetration is
                    // true.
                    if (!skillFrag)
                    {
                        if (ownerStatus_.weaponCategory == CommonDefine.WeaponCategory.Bow)
                        {
                            if (!ownerStatus_._bowPenetration)//矢貫通パッシブが無い場合のみ、hitしたら消えるように設定
                            {
                                Destroy(gameObject);
                            }
                        }
                        else
                        {
                            Destroy(gameObject);
                        }
                    }
                    else
                    {
                        if (!penetration)
                        {//貫通設定がなければ、着きだした段階で消す
                            Destroy(gameObject);
                        }
                    }
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }else{//impactEffectプレハブの生成
            if (impactEffectPrefab != null)
            {
                if (spawnConditionImpactEffect == SpawnConditionImpactEffect.Both || spawnConditionImpactEffect == SpawnConditionImpactEffect.Character)
                {
                    if (attackArea == null || attackArea.attack == null || (hitEffect_ != null && hitEffect_.CheckViewIDAndName(ownerViewID_, impactEffectPrefab.name) == false))//クールタイムがない
                    {//飛翔体生成
                        GameObject impactEffectObj = Instantiate(impactEffectPrefab, transform.position, Quaternion.identity) as GameObject;
                        if (impactEffectObj != null)
                        {
                            Projectile pro = impactEffectObj.GetComponent<Projectile>();
                            if(pro != null) pro.SetStatus(ownerStatus_, stub_);
                            AttackArea at = impactEffectObj.GetComponentInChildren<AttackArea>();
                            if (at != null)
                            { //hitシーンでShootしていた場合skillのdamageでnullエラー吐くため、if文追加
                              //そのほかのスキルでのShootについて、attackareaが存在し、そのattackareaにskillがついてることを前提にprojectileが生成される
                                if (attackArea != null) at.SetSkill(attackArea.GetSkill());
                            }
                            impactEffectPrefab = null;//一度しか生成しないように、２回目以降は生成しないように設定
                        }
                    }
                }
            }
            if ((stub_ == null || !stub_.isDestroy) && ownerStatus_ != null )//hitエフェクト時にscene移動等でteamDataがnullになった場合を想定して追加
            {
                ownerStatus_.SetProjectileHitStatus(CharacterStatus.ProjectileStatus.HitToActor);

                if (!skillFrag)
                {
                    if (ownerStatus_.weaponCategory == CommonDefine.WeaponCategory.Bow)
                    {
                        if (!ownerStatus_._bowPenetration)//矢貫通パッシブが無い場合のみ、hitしたら消えるように設定
                        {
                            Destroy(gameObject);
                        }
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
                else
                {
                    if (!penetration)
                    {//貫通設定がなければ、着きだした段階で消す
                        Destroy(gameObject);
                    }
                }
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// 当たり判定を呼び出す
    /// </summary>
    /// <param name="attackInfo">情報</param>
	void OnHit (AttackInfo attackInfo) {

        // Any OnHit call with attack info destroys the projectile, regardless of penetration or
        // autoDelete.
        Destroy(gameObject);
    }

    /// <summary>
    /// 自動削除を設定する
    /// </summary>
    /// <param name="flag">自動削除するか</param>
    public void SetAutoDelete(bool flag)
    {
		autoDelete = flag;
    }

    /// <summary>
    /// Disables every AttackArea component on this object and its children but leaves movement and
    /// the destroy timer running; Launcher uses this on copies this client does not own.
    /// </summary>
    public void Deactivate()
    {
        // 攻撃を受けるコリジョンとなっているAttackAreaをすべて取得する
        AttackArea[] aAreas = GetComponentsInChildren<AttackArea>();
        foreach (AttackArea aArea in aAreas)
        {
            aArea.enabled = false;
        }
    }

}
