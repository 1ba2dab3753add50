/*
 * Handles a character's weapon side of combat: attacks and combo stages, turning toward a target
 * or stick direction, skill use, and Photon-synced projectile firing. Awake caches sibling
 * components and the Launcher child. Start builds the projectile name table that Fire and FireLv
 * need. Attack resets the combo flags, Combo queues input while ComboInputStart holds the window
 * open, and SwitchPoint consumes it to advance status.comboStage. Shots go from Fire or FireLv to
 * FireSub, which picks count and spread, then to FireClientSide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Arm : Photon.MonoBehaviour {
	protected CharacterStatus status;
	protected CharaAnimation charaAnimation;
	protected ActorCtrl actorCtrl ;

	public MotionSet[] motionSets;
	public Arm.ProjectileInfo[] projectileInfos;


	/// <summary>
	/// Maps each projectileInfos name to its index. It is filled in Start, so firing by name works
	/// only after Start.
	/// </summary>
	Dictionary<string, int> projectileNameIdxDict;

    /// <summary>
    /// When true, projectiles created on a client that does not own this photonView are deactivated
    /// there. Start forces it false for enemy units.
    /// </summary>
    public bool deactiveAttackOtherClient = true;

	/// <summary>
	/// FireSub does nothing while this is false.
	/// </summary>
	public bool canFire = false;
	/// <summary>
	/// Lets FireSub decide and send a shot even when this photonView is not owned here.
	/// </summary>
	public bool canFireLocal = false;	//各クライアントのロケールとして、発射を許可するかどうか

	/// <summary>
	/// When set, Start passes attackRange to a sibling EnemyCtrl, if there is one.
	/// </summary>
	public bool applayAttackRange = false;
	public float attackRange = 3.0f;

	/// <summary>
	/// Guard so only one TurnTowardTargetCoro performs its turn at a time.
	/// </summary>
	bool nowTurnToward = false;

	public float chainCancelAttackRangeRate = 1.1f;	//コンボキャンセルができる距離の倍率

	//スキル追加
	public SkillBase skill = null;
	public SkillDummy dummySkill = null ;

	public AnimationClip resultWinClipMan = null;
	public AnimationClip resultLoseClipMan = null;
	public AnimationClip resultWinClipWoman = null;
	public AnimationClip resultLoseClipWoman = null;
	public AnimationClip deckStayClip = null;
    
	private CharacterMove charaMove;

	/// <summary>
	/// The child named Launcher, used as the launch point for any projectile entry without one. It
	/// is null if no such child exists.
	/// </summary>
	protected Transform launcherTransformCashe;

    public delegate void OnSwitchCombo();
    /// <summary>
    /// Starts as an empty lambda so callers can invoke it without a null check.
    /// </summary>
    public OnSwitchCombo onSwitchCombo = () => { };

    /// <summary>
    /// Reset by Attack and by SwitchPoint. Cleared by Combo after its first out-of-window call at
    /// stage 0.
    /// </summary>
    bool callOnComboEnabled = true;     //OnComboを一攻撃中一回しか呼び出さない
    
	// 起動 (起こす)
	virtual protected void Awake()
	{
		// All components are looked up on this same GameObject. Later methods expect skill,
		// status, charaAnimation and charaMove to be present.
		skill = GetComponent<SkillBase>();
		status = GetComponent<CharacterStatus> ();
		charaAnimation = GetComponent<CharaAnimation> ();
		actorCtrl = GetComponent<ActorCtrl> ();
		dummySkill = GetComponent<SkillDummy>();
		charaMove = GetComponent<CharacterMove>();


		launcherTransformCashe = transform.Find("Launcher");
    }

	// 初期化
	virtual protected void Start () {
		// Routes the end of a skill animation to skill.OnSkillAnimationFinished and switches
		// character rotation back off.
		charaAnimation.OnSkillAnimatoinFinished += OnSkillAnimationFinished;

		projectileNameIdxDict = new Dictionary<string, int>();

		for (int i = 0; i < projectileInfos.Length; i++)
		{
			// Null entries and repeated names are skipped, so for a duplicated name only the first
			// index can be fired by name.
			if (projectileInfos[i] == null)
				continue;

			if (projectileNameIdxDict.ContainsKey(projectileInfos[i].name))
				continue;

			projectileNameIdxDict.Add(projectileInfos[i].name, i);

		}


		// Enemy projectiles stay active on every client.
		if (status.isType == CommonDefine.UnitType.Enemy)
		{
			deactiveAttackOtherClient = false;
		}

		if (applayAttackRange == true)
		{
			EnemyCtrl enemyCtrl = GetComponent<EnemyCtrl>();
			if (enemyCtrl != null)
			{
				enemyCtrl.SetAttackRange(attackRange);
			}
		}

	}


	// スキルアニメーション完了時、スキルアニメーションのコールバックから呼ばれる
	public void OnSkillAnimationFinished()
	{
		skill.OnSkillAnimationFinished();
		
		if( charaMove != null ) charaMove.SetCharaRatate(false) ;
	}


	/// <summary>
	/// Replaces any Arm on root with a fresh base Arm and copies the listed inspector settings to
	/// it. Fields not copied, such as canFireLocal, keep their defaults apart from what the new
	/// component's own Awake and Start set. Destroy takes effect at the end of the frame, so both
	/// components exist briefly.
	/// </summary>
	public void Duplicate(GameObject root)
	{
		Arm arm = root.GetComponent<Arm>();

		if (arm != null)
			Destroy(arm);

		arm = root.AddComponent<Arm>();

		arm.motionSets = this.motionSets;
		arm.projectileInfos = this.projectileInfos;

		arm.canFire = this.canFire;

		arm.resultWinClipMan			= this.resultWinClipMan ;
		arm.resultLoseClipMan			= this.resultLoseClipMan ;
		arm.resultWinClipWoman			= this.resultWinClipWoman ;
		arm.resultLoseClipWoman			= this.resultLoseClipWoman ;

		arm.applayAttackRange			= this.applayAttackRange;
		arm.attackRange					= this.attackRange;

		arm.chainCancelAttackRangeRate	= this.chainCancelAttackRangeRate;
		arm.deckStayClip				= this.deckStayClip ;
	}

	public void SetMotionSet(int no)
	{
		// no must be a valid index into motionSets. The set's clips are handed to the sibling
		// ClipChanger.
		MotionSet motionSet = motionSets[no];

		ClipChanger cc = GetComponent<ClipChanger>();
		cc.SetComboClip(motionSet.comboA1, motionSet.comboB1, motionSet.comboC1);
		cc.SetBaseClip(motionSet.stay, motionSet.run, motionSet.down , motionSet.wakeup);
		cc.SetSkillClip(motionSet.skills);
		cc.SetDamageClip(motionSet.damageS, motionSet.damageL, motionSet.damageLL);
		cc.SetStunClip(motionSet.stun);
		cc.SetProvocationClip(motionSet.provocations);
	}

	
	// ファンファーレ
	public void SetAppealMotion(int no)
	{
		if (charaAnimation != null)
		{
			charaAnimation.AppealStart(no);
		}
	}

	public void SetResultMotion( CommonDefine.Gender gender , bool isVictory )
	{
		// Fetches CharaAnimation here if the cached reference is null.
		if (charaAnimation == null)
			charaAnimation = GetComponent<CharaAnimation>();

		// Any gender other than Male takes the female branch. That branch falls back to the male
		// clip when the female clip is not assigned.
		if (gender == CommonDefine.Gender.Male)
		{
			if (isVictory == true)
			{
				charaAnimation.SetResult(resultWinClipMan , isVictory);
			}
			else
			{
				charaAnimation.SetResult(resultLoseClipMan , isVictory);
			}
		}
		else // 女	リザルトのモーションがない場合は、男と共通
		{
			if (isVictory == true)
			{
				// 女性
				if (resultWinClipWoman != null)
				{
					charaAnimation.SetResult(resultWinClipWoman, isVictory);
				}
				else
				{
					charaAnimation.SetResult(resultWinClipMan, isVictory);
				}
			}
			else
			{
				// 女性
				if (resultLoseClipWoman != null)
				{
					charaAnimation.SetResult(resultLoseClipWoman , isVictory);
				}
				else
				{
					charaAnimation.SetResult(resultLoseClipMan , isVictory);
				}
			}
		}
	}

    // 攻撃開始。ターゲットの方へ……
    public virtual void Attack() {
		// Starting an attack resets the combo to stage 0 and drops any combo window or queued
		// input left from the previous attack.
		status.attacking = true;
        TurnTowardTarget();
		status.comboStage = 0;
		isComboInputTerm = false;
		comboSubmit = false;
		callOnComboEnabled = true;
	}


    // ターゲットの方へ向く
	public void TurnTowardTarget( bool instantRotate = false )
	{
		// プレイヤーキャラかどうか。PlayerCtrlにアタッチされている
		if (actorCtrl is PlayerCtrl)
		{
			// The squared stick length, clamped to 0..1, is compared with the threshold as is. A
			// stick tilted to length 0.5 gives 0.25. The target is used only when there is no turn
			// override or the unit is confused, and never for an instant rotation.
			if (actorCtrl.playerInput != null)
			{
				// スティック入力してるかどうか
				bool isTurnOver = actorCtrl.playerInput.isTurnOverride() && actorCtrl.playerInput.isMove ();

				// スティック入力の方向を取得する
				Vector3 inputMove = actorCtrl.playerInput.GetMove ();

				// スティック入力長を取得する
				float inputLength = Mathf.Clamp(  inputMove.sqrMagnitude , 0.0f, 1.0f);

				// スティック入力が、入力量のしきい値を超えてるか
				if (inputLength >= BattleParams.instance.startAttackMoveVector)
                {
					// 攻撃始動に必要なしきい値を超えている。スティック倒した方向へ向く
					TurnTowardTarget(inputMove.normalized, instantRotate);
				}
                else if (isTurnOver && instantRotate && inputLength >= float.Epsilon )
                {
					// 即座に向く場合は、最低限の入力さえ取っていれば良い
					TurnTowardTarget(inputMove.normalized, instantRotate);
				}
                else if (isTurnOver == false || status._confusion == true)
                {
					// ターンオーバーかスキル中であれば回転しようとしない。そうでなければ、
					if (instantRotate == false)
                    {
						// 相敵の方……
						if (actorCtrl.attackTarget != null)
						{
							// With no attack target the rotation is stopped instead.
							TurnTowardTarget((actorCtrl.attackTarget.position - transform.position).normalized, false);
						}
						else
						{
							charaMove.StopRotate();
						}
					}
				}
			}
		}
		else
        {
			// 敵キャラは常に相敵の方へ
			if (actorCtrl.attackTarget != null)
			{
				// Non-player actors ignore instantRotate and turn only when a target exists.
				TurnTowardTarget((actorCtrl.attackTarget.position - transform.position).normalized, false);
			}
		}
	}


    // ターゲットの方へ向く
    public IEnumerator TurnTowardTargetCoro()
    {
        // A second start during the 0.05 second wait ends at once without turning.
        if (nowTurnToward == false)
        {
            nowTurnToward = true;
            yield return new WaitForSeconds(0.05f);
            // プレイヤーキャラかどうか。PlayerCtrlにアタッチされている
            if (actorCtrl is PlayerCtrl)
            {
                if (actorCtrl.playerInput != null)
                {
                    // スティック入力の方向を取得する
                    Vector3 inputMove = actorCtrl.playerInput.GetMove();

                    // スティック入力長を取得する
                    float inputLength = Mathf.Clamp(inputMove.sqrMagnitude, 0.0f, 1.0f);

                    // スティック入力が、入力量のしきい値を超えてるか
                    if (inputLength >= BattleParams.instance.startAttackMoveVector)
                    {
                        // スティック入力が、入力量を超えてるか
                        TurnTowardTarget(inputMove.normalized);
                    }
                    else
                    {
                        // 相敵の方……
                        if (actorCtrl.attackTarget != null)
                        {
                            // Unlike TurnTowardTarget, this path ignores the turn override and
                            // instant rotation and always uses a normal turn.
                            TurnTowardTarget((actorCtrl.attackTarget.position - transform.position).normalized);
                        }
                        else
                        {
                            charaMove.StopRotate();
                        }
                    }

                }
            }
            else
            {
                // 相敵の方……
                if (actorCtrl.attackTarget != null)
                {
                    TurnTowardTarget((actorCtrl.attackTarget.position - transform.position).normalized);
                }
            }
            nowTurnToward = false;
        }
    }


	public void TurnTowardTarget(Vector3 targetDirection, bool instantRotate = false)
	{
		// A confused player unit faces the opposite way: (1,0,0) becomes (-1,0,0). Movement is
		// stopped at once after the direction is set.
		if (status._confusion == true && status.isType == CommonDefine.UnitType.Player )
		{
			targetDirection *=-1;
		}
		charaMove.SetDirection(targetDirection, instantRotate);
		charaMove.StopMoveImm();
	}


    // コンボインプット受付開始
	bool isComboInputTerm = false;
	/// <summary>
	/// Opens the window in which Combo only queues the next stage.
	/// </summary>
	void ComboInputStart()
	{
		isComboInputTerm = true;
	}

    // コンボインプット受付終了
	bool comboSubmit = false;
	/// <summary>
	/// Closes the window. A comboSubmit already queued stays set until SwitchPoint or the next
	/// Attack.
	/// </summary>
	void ComboInputEnd()
	{
		isComboInputTerm = false;
	}

	/// <summary>
	/// Consumes a queued combo: it notifies onSwitchCombo, moves to the next stage and re-allows
	/// the out-of-window notification. Without queued input the stage stays the same.
	/// </summary>
	void SwitchPoint()
    {
		if (comboSubmit == true)
		{
            onSwitchCombo();
			status.comboStage++;
			comboSubmit = false;
            callOnComboEnabled = true;
        }
	}

	// コンボ
	public void Combo()
    {
		// Inside the window the input is only queued for SwitchPoint. Outside it, at stage 0,
		// onSwitchCombo fires at once, at most once until Attack or SwitchPoint resets
		// callOnComboEnabled.
		if (isComboInputTerm == true)
		{
			comboSubmit = true;
		}
		else if(status.comboStage == 0 && callOnComboEnabled == true)
		{
            callOnComboEnabled = false;
            //先行入力タイミングではないかつコンボ0段目ならば
			//entキーのみか、コンボ2段目の最強コンボ以外の攻撃の途中で再度入力した場合にここが呼ばれる。
            onSwitchCombo();
		}	
	}



    //通常攻撃アニメーションの終了位置を判定する
	public virtual bool IsAttackFinished()
	{
		if (charaAnimation.IsAttackFinished())
		{
			return true;
		}
		return false;
	}

	//スキル発動時
	public void TurnTowardTargetForSkill()
	{
		if (skill == null)
		{
			return;
		}
		// Skills aimed at enemies use the normal stick-or-target turn. Other moving skills turn
		// instantly toward the stick. Expects status.currentSkillExecuted to be set.
		SkillBase.SkillParam paramEx = skill.GetSkillParamEndKind(status.currentSkillExecuted.skillKind, status.currentSkillExecuted.levelIdx);
		if (paramEx != null)
		{
			if (paramEx.target == CommonDefine.SkillTarget.Enemy)
			{
				TurnTowardTarget();
			}
			else if (paramEx.move == true)
			{
				TurnTowardTarget(true);
			}
		}
	}

	//スキル追加
	public virtual void UseSkill(int no, int lv)
	{
		// Skill numbers of zero or below are ignored. Otherwise movement stops immediately after
		// the skill starts.
		if (no <= 0)
		{
			return;
		}
		skill.Use(no, lv);
		charaMove.StopMoveImm();
	}

	public virtual void UseSkill(int no, int lv, int[] viewID)
	{
		if (no <= 0)
		{
			return;
		}
		// Same as the two-argument form, passing viewID through to the skill.
		skill.Use(no, lv , viewID);
		charaMove.StopMoveImm();
	}

	//使用中
	public bool IsSkillUsing()
	{
		return charaAnimation.isSkillUsing;
	}

    // アニメーションイベントから呼ばれる
	public void FireSub(int no)
	{
		// no is an index into projectileInfos. The method returns early when firing is disabled,
		// and for player units during a replay.
		if (canFire == false)
		{
			return;
		}

		if (status.isType == CommonDefine.UnitType.Player && GameInfoBrisanix.instance.IsReplay())
		{
			return;
		}


        float angle = 0.0f;

        // Only the owning client, or one allowed by canFireLocal, picks the counts and sends the
        // shot.
        if (photonView.isMine || canFireLocal == true)
        {
			//スタック
			int numProjectile = 1;

            // With a target, its viewID goes into the shot. A target without a PhotonView fires
            // nothing.
            if (actorCtrl.attackTarget != null)
            {
                PhotonView pv = actorCtrl.attackTarget.GetComponent<PhotonView>();

                if (pv != null)
                {
					// For a bow, a skill takes count and spread from its parameters. A normal
					// attack takes status.projectileNum only with the range-up passive and keeps
					// the spread at 0. Otherwise it stays at one projectile.
					if (status.weaponCategory == CommonDefine.WeaponCategory.Bow)
					{
						//射程距離が上がる弓ブレ

						if (IsSkillUsing())
						{
							CharacterStatus.Skill currentSkill = status.currentSkillExecuted;
							if (currentSkill != null)
							{
								SkillBase.SkillParam paramEx = skill.GetSkillParamEndKind(currentSkill.skillKind, currentSkill.levelIdx);

								numProjectile = paramEx.projectileNum;
								angle = paramEx.angle;
							}
						}
						else
						{
							if (status._bowRangeUp)    //弓でかつ射程上がるパッシブを持っていたら
							{
								numProjectile = status.projectileNum;
								//角度はいじらない
							}
						}
					}
					else if (status.weaponCategory == CommonDefine.WeaponCategory.TwinBlade)
					{
						//追撃が発生する双剣
						if (status._twbRangeUp && !IsSkillUsing())
						{
							//通常攻撃は効果対象。スキルは無理
							numProjectile = projectileInfos[no].num;
							angle = projectileInfos[no].angle;
						}
						else
						{
							//射程が上がるパッシブを持っていない or スキルであればreturn
							return;
						}
					}
					else
					{
						// For other weapons, skills use the skill parameters and normal attacks
						// use the entry's num and angle. If a skill is running but no current
						// skill is recorded, one projectile is fired at angle 0.
						if (IsSkillUsing())
						{
							CharacterStatus.Skill currentSkill = status.currentSkillExecuted;
							if (currentSkill != null)
							{
								SkillBase.SkillParam paramEx = skill.GetSkillParamEndKind(currentSkill.skillKind, currentSkill.levelIdx);

								numProjectile = paramEx.projectileNum;
								angle = paramEx.angle;
							}
						}
						else
						{
							numProjectile = projectileInfos[no].num;
							angle = projectileInfos[no].angle;
						}
					}


					// Player units send the shot to every other client and also fire it here.
					// Other units fire only locally.
					if (status.isType == CommonDefine.UnitType.Player)
					{
						RPCManager.RPC(photonView, "FireClientSide" , PhotonTargets.Others , new object[] { pv.viewID , no, numProjectile, angle } );
                        FireClientSide(pv.viewID, no, numProjectile, angle);
                    }
					else
					{
						FireClientSide(pv.viewID, no, numProjectile, angle);
                    }
				}
            }
            else
            {
				// Without a target, the same choice is made and viewID 0 is sent, which
				// FireClientSide treats as no target. In this branch the bow passive also takes
				// the entry's angle.
				if (status.weaponCategory == CommonDefine.WeaponCategory.Bow)
				{
					//射程距離が上がる弓ブレ
					if (IsSkillUsing())
					{
						CharacterStatus.Skill currentSkill = status.currentSkillExecuted;
						if (currentSkill != null)
						{
							SkillBase.SkillParam paramEx = skill.GetSkillParamEndKind(currentSkill.skillKind, currentSkill.levelIdx);

							numProjectile = paramEx.projectileNum;
							angle = paramEx.angle;
						}
					}
					else
					{
						if (status._bowRangeUp)    //弓でかつ射程上がるパッシブを持っていたら
						{
							numProjectile = status.projectileNum;
							angle = projectileInfos[no].angle;
						}
					}
				}
				else if (status.weaponCategory == CommonDefine.WeaponCategory.TwinBlade)
				{
					//追撃が発生する双剣
					if (status._twbRangeUp && !IsSkillUsing())
					{
						//通常攻撃は効果対象。スキルは無理
						numProjectile = projectileInfos[no].num;
						angle = projectileInfos[no].angle;
					}
					else
					{
						//射程が上がるパッシブを持っていない or スキルであればreturn
						return;
					}
				}
				else
				{
					if (IsSkillUsing())
					{
						CharacterStatus.Skill currentSkill = status.currentSkillExecuted;
						if (currentSkill != null)
						{
							SkillBase.SkillParam paramEx = skill.GetSkillParamEndKind(currentSkill.skillKind, currentSkill.levelIdx);

							numProjectile = paramEx.projectileNum;
							angle = paramEx.angle;
						}
					}
					else
					{
						numProjectile = projectileInfos[no].num;
						angle = projectileInfos[no].angle;
					}
				}

				// 発射シーケンスにbullet同期
				if (status.isType == CommonDefine.UnitType.Player)
				{
					RPCManager.RPC(photonView, "FireClientSide" , PhotonTargets.Others , new object[] { 0, no , numProjectile , angle } );
					FireClientSide(0, no, numProjectile, angle);
				}
				else
				{
					FireClientSide(0, no, numProjectile, angle);
				}
            }


		}
	}

	/// <summary>
	/// Unknown names are ignored.
	/// </summary>
	public virtual void Fire(string projectileName)
	{
		if (projectileNameIdxDict.ContainsKey(projectileName))
		{
			FireSub(projectileNameIdxDict[projectileName]);
		}
	}

	public virtual void FireLv(string projectileName)
	{
		// Appends the unit's level, so Arrow at level 3 becomes ArrowLv3. If no entry has that
		// name, nothing fires.
		projectileName = projectileName + "Lv" + status.level.ToString();
		if (projectileNameIdxDict.ContainsKey(projectileName))
		{
			FireSub(projectileNameIdxDict[projectileName]);
		}
	}

    // viewID = ターゲットのID
	[PunRPC]
	public void FireClientSide(int viewID, int projectileNo, int createNum, float projectileAngle )
	{
		if (transform == null)
		{
			return;
		}

		// Rejects out-of-range indices and negative counts. A count of 0 passes but creates
		// nothing.
		if (projectileInfos == null || projectileNo < 0 || projectileNo >= projectileInfos.Length || projectileInfos[projectileNo] == null)
		{
			return;
		}

		if (createNum < 0)
		{
			return;
		}

		PhotonView pv = null;
		GameObject clientSideTarget = null;
        GameObject[] instance = new GameObject[createNum];
		Arm.ProjectileInfo projInfo = projectileInfos[projectileNo];

		if( projInfo.launchPoint == null )
		{
			// The fallback is written into the shared entry, so later shots from this entry keep
			// using the Launcher child.
			projInfo.launchPoint = launcherTransformCashe;
		}

		// viewID 0 means no target. An ID that does not resolve also leaves pv null and takes the
		// untargeted path.
		pv = (viewID == 0) ? null : PhotonView.Find(viewID);


		// 貫通フラグ
		bool penetrationFlag = false;

        // Penetration follows the current skill's parameters whenever a skill is recorded.
        // Otherwise it is off.
        CharacterStatus.Skill currentSkill = status.currentSkillExecuted;
        if (currentSkill != null)
        {
            SkillBase.SkillParam paramEx = skill.GetSkillParamEndKind (currentSkill.skillKind, currentSkill.levelIdx);

            penetrationFlag = paramEx.penetration;
        }

		// スタック数、角度計算部の切り出し
        if ( pv == null )
        {
			Vector3 attackAngle = Vector3.zero ;

			// The shots fan evenly from -angle/2 to +angle/2 around the launch point's yaw. With 3
			// shots over 60 degrees, divNum is 2, the step 30 and the offset 30, giving -30, 0 and
			// 30. A single shot gets 0.
			int divNum = 1 ;
			float angleOffset = 0.0f ;

			if (createNum > 1)
			{
				divNum = createNum - 1;
				angleOffset = (projectileAngle / 2);
			}

			float angle = projectileAngle / divNum;

			for (int i = 0; i < createNum; i++)
			{
				instance[i] = Instantiate(projInfo.projectilePrefab, projInfo.launchPoint.TransformPoint(projInfo.offset), projInfo.launchPoint.rotation) as GameObject;

				attackAngle.y = angle * i - angleOffset;
				instance[i].transform.Rotate(attackAngle);
			}
        }
        else
        {
			HitArea actualHitArea = null;
			// For units tagged TargetableUnit, a child HitArea, if present, becomes the target
			// instead of the root object.
			if (pv.gameObject.tag == "TargetableUnit")
				actualHitArea = pv.GetComponentInChildren<HitArea>();

			if (actualHitArea != null)
			{
				clientSideTarget = actualHitArea.gameObject;
			}
			else
			{
				clientSideTarget = pv.gameObject;
			}



			// Instantiate エフェクトを発射する
			Vector3 attackAngle = Vector3.zero ;

			// Same fan as in the untargeted branch.
			int divNum = 1 ;
			float angleOffset = 0.0f ;

			if (createNum > 1)
			{
				divNum = createNum - 1;
				angleOffset = (projectileAngle / 2);
			}

			float angle = projectileAngle / divNum;

			for (int i = 0; i < createNum; i++)
			{
				instance[i] = Instantiate(projInfo.projectilePrefab, projInfo.launchPoint.TransformPoint(projInfo.offset), projInfo.launchPoint.rotation) as GameObject;

				attackAngle.y = angle * i - angleOffset;
				instance[i].transform.Rotate(attackAngle);
			}

		}

		Projectile[] proj = new Projectile[createNum];

        for (int i = 0; i < createNum; i++)
        {
            if (instance[i] != null)
            {
				proj[i] = instance[i].GetComponent<Projectile>();
            }

			if (proj[i] != null)
			{
				// Copies spawned on a client that does not own this unit are deactivated when
				// deactiveAttackOtherClient is set.
				if (deactiveAttackOtherClient == true)
				{
                    if (photonView.isMine == false)
                    {
						proj[i].Deactivate();
					}
				}

                if (pv != null && clientSideTarget != null )
                {
					// The third SetTarget argument is true only when a single projectile is fired.
					if (createNum == 1 )
					{
						proj[i].SetTarget(clientSideTarget.transform, this.transform , true , status.projectileStub );
					}
					else
					{
						proj[i].SetTarget(clientSideTarget.transform, this.transform , false , status.projectileStub );
					}

					// Targeted shots record whether a skill is running. Untargeted ones get only
					// the owner transform and stub.
					if( IsSkillUsing() )
					{
						proj[i].skillFrag = true ;
					}
					else
					{
						proj[i].skillFrag = false ;
					}

					proj[i].penetration = penetrationFlag ;
				}
                else
                {
					proj[i].SetStatus(this.transform , status.projectileStub);

					proj[i].penetration = penetrationFlag ;
				}

			}
        }

        for( int i = 0; i < createNum ; i ++ )
        {
            if (instance[i] == null)
            {
                continue;
            }

            // Projectiles with an AttributeColorChanger are tinted to the unit's weapon attribute.
            AttributeColorChanger attributeColorChanger = instance[i].GetComponent<AttributeColorChanger>();
            if (attributeColorChanger != null)
            {
                attributeColorChanger.SetColor(status.weaponAttribute);
            }
        }


    }

	public void SetFireLocal(bool flag)
	{
		this.canFireLocal  = flag;
	}

	/// <summary>
	/// Lets subclasses check a name against the table built in Start.
	/// </summary>
	protected bool IsProjectileNameDict(string projectileName)
	{
		if (projectileNameIdxDict.ContainsKey(projectileName))
			return true;

		return false;
	}

	protected int GetProjectileIndex(string projectileName)
	{
		// The dictionary indexer throws KeyNotFoundException for unknown names, so check with
		// IsProjectileNameDict first.
		return projectileNameIdxDict[projectileName];
	}

	public void EnableCharRotate()
	{
		charaMove.SetCharaRatate(true);
	}

	public void DisableCharRotate()
	{
		charaMove.SetCharaRatate(false);
	}


	/// <summary>
	/// One firing entry, looked up by name in projectileNameIdxDict. For normal attacks of most
	/// weapons, num and angle give the count and total spread.
	/// </summary>
	[System.Serializable]
	public class ProjectileInfo
	{
		public string name;
		public GameObject projectilePrefab;

		/// <summary>
		/// When null, it is replaced with the Launcher child on first use.
		/// </summary>
		public Transform launchPoint;
		public Vector3 offset;

		public int num = 1; //発射数
		public float angle = 0.0f;	//射角

		public ProjectileInfo()
		{
			this.name = string.Empty;
			this.projectilePrefab = null;
			this.launchPoint = null;
			this.offset = Vector3.zero;
			this.num = 1;
			this.angle = 0.0f;
		}
	}
}
