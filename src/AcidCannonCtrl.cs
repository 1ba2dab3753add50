/*
 * An enemy turret that runs a four-state loop of Waiting, Rotation, Warmup and Shooting, driven by
 * ChangeState with the names in StateValue. Waiting counts up to intervalTime and then picks a
 * random living player who is on the same floor and within the attack range. ACSetTargetClientSide
 * then aims the model at that player and starts Rotation. Warmup shows a ground circle at the
 * target, and Shooting spawns a bullet that carries a reference back to this cannon. When
 * BulletImpact is called, the cannon returns to Waiting, spawns an acid field and damages locally
 * owned players inside acidCircleSize. The static groupe list holds every started cannon until it
 * is destroyed or Initialize clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using Worker;

public class AcidCannonCtrl : EnemyUnitCtrl
{
	/// <summary>
	/// 何秒ごとに攻撃対象をセットするか
	/// </summary>
	public float intervalTime;

	/// <summary>
	/// 何秒かけて攻撃準備をするか
	/// </summary>
	public float warmupTime;

	/// <summary>
	/// 何秒かけて回転するか
	/// </summary>
	public float rotateTime;

	/// <summary>
	/// Radius used twice: it scales the target circle effect in Start, and it is the damage
	/// distance from the impact point in CalcDamage(player).
	/// </summary>
	public float acidCircleSize;

	/// <summary>
	/// 砲弾に与える上方向の力
	/// </summary>
	public float bulletUpPow;

	/// <summary>
	/// 砲弾に与える下方向の力
	/// </summary>
	public float bulletGravityPow;

	/// <summary>
	/// 砲弾が目標に命中するまでに掛かる時間
	/// </summary>
	public float bulletMoveTime;

	public GameObject effectTargetCircle;
	public GameObject effectAcidBullet;
	public GameObject effectAcidField;

	FloorMaster floorMaster;

	/// <summary>
	/// ステートの各時間をカウントする
	/// </summary>
	float stateTime = 0;

	/// <summary>
	/// ターゲットの場所
	/// </summary>
	[HideInInspector]public int targetGridX = 0;
	[HideInInspector]public int targetGridZ = 0;

	/// <summary>
	/// 回転前の角度
	/// </summary>
	Quaternion startRotation;

	/// <summary>
	/// ターゲットの位置
	/// </summary>
	Vector3 targetPosition;

	/// <summary>
	/// ターゲットの方を向いた時の角度
	/// </summary>
	Quaternion targetRotation;

	/// <summary>
	/// ステートの名前
	/// </summary>
	readonly string[] StateValue = new string[] {
		"Waiting",		// 対象を探す
		"Rotation",		// 対象が見つかったら、回転でターゲットの方を向く
		"Warmup",		// ターゲットの方を向いたら、攻撃準備
		"Shooting",		// 攻撃
	};

	/// <summary>
	/// Each cannon adds itself in Start and removes itself in OnDestroy, and Initialize empties the
	/// whole list.
	/// </summary>
	public static List<AcidCannonCtrl> groupe = new List<AcidCannonCtrl>();

	/// <summary>
	/// ターゲットの丸サークル
	/// </summary>
	GameObject instanceTargetCircle;

	/// <summary>
	/// 砲弾の瞬間移動用のエフェクトオブジェクト
	/// </summary>
	GameObject instanceAcidBullet;

	/// <summary>
	/// Scratch list of candidate positions that Waiting fills; it is cleared once a target has been
	/// picked from it.
	/// </summary>
	List<Vector3> rangePlayerPosList = new List<Vector3>();
	/// <summary>
	/// Set in OnDestroy so that BulletImpact skips the state reset on a dead cannon but still
	/// spawns the field and deals damage.
	/// </summary>
	bool destroyed = false;

	Transform muzzle;

	/// <summary>
	/// Both bounds come from Setup and are compared inclusively against the straight-line distance
	/// in Waiting.
	/// </summary>
	float attackRangeMin;
	float attackRangeMax;

	public int attackTypeID;
	/// <summary>
	/// Built in Start only when the master data has an entry for attackTypeID; CalcDamage copies
	/// its fields.
	/// </summary>
	AttackInfo.AttackType attackType;
	/// <summary>
	/// Built on the first CalcDamage call and reused for every later impact.
	/// </summary>
	AttackInfo attackInfo;


	protected override void Awake()
	{
		base.Awake();

		targetGridX = 0;
		targetGridZ = 0;
	}

	protected override void Start ()
	{
		base.Start();

		master = WorkerMasterData.instance.buildingMaster[unitType];

		// Waitingから始める
		ChangeState(StateValue[0], 0);
		// Setting stateTime after ChangeState and below zero pushes the first search past
		// intervalTime: for example, -1.5 with intervalTime 3 means the first search happens 4.5
		// seconds in.
		stateTime = GetRandomRange(-2,0);

		muzzle = transform.FindChild("muzzle");
		// Parenting the muzzle to the model makes it turn with the Rotation slerp, so the bullet
		// spawns at the aimed barrel.
		muzzle.parent = modelObject.transform;

		// ターゲットの丸をセットする
		instanceTargetCircle = (GameObject)Instantiate( effectTargetCircle, transform.position + Vector3.down, Quaternion.identity );
		instanceTargetCircle.transform.parent = this.transform;
		ShurikenScaler shurikenScaler = instanceTargetCircle.GetComponent<ShurikenScaler>();
		shurikenScaler.SetScale( acidCircleSize );
		AcidCannonCtrl.groupe.Add( this );
		instanceTargetCircle.SetActive(false);

		if( WorkerMasterData.instance != null &&
			WorkerMasterData.instance.attackTypeMaster.ContainsKey(attackTypeID) )
		{
			AttackTypeMaster attackTypeMaster = WorkerMasterData.instance.attackTypeMaster[attackTypeID];

			attackType = new AttackInfo.AttackType();
			attackType.damageBoost = attackTypeMaster.damage_boost;
			attackType.conditions = attackTypeMaster.consitions;
			attackType.time = attackTypeMaster.time;
			attackType.knockBackType = attackTypeMaster.knock_back_type;
			attackType.mp_recover_value = attackTypeMaster.mp_recover_value;
			attackType.combo = attackTypeMaster.combo;
		}
	}

	/// <summary>
	/// Hides the base static Initialize and resets only the shared cannon list.
	/// </summary>
	public new static void Initialize()
	{
		groupe.Clear();
	}

	// 破棄された
	protected override void OnDestroy()
	{
		base.OnDestroy();

		destroyed = true;

		AcidCannonCtrl.groupe.Remove( this );
	}

	[PunRPC]
	void ACSetTargetMasterSide( Vector3 position )
	{
		if( targetPosition != Vector3.zero )
		{
			targetPosition = position;

			RPCManager.RPC(photonView, "ACSetTargetClientSide", PhotonTargets.All, position);
		}
	}
	[PunRPC]
	void ACSetTargetClientSide( Vector3 position )
	{
		targetPosition = position;
		// The target's y was zeroed in Waiting, so this rotation also tilts the model toward the
		// ground point; the current rotation is stored as the slerp start.
		targetRotation = Quaternion.LookRotation( targetPosition - transform.position );
		startRotation = modelObject.transform.rotation;

		ChangeState(StateValue[1], 0);
	}

	/// <summary>
	/// ターゲットの方を向いて攻撃するまでのデータを初期化
	/// </summary>
	void WaitingInit()
	{
		targetPosition = Vector3.zero;
		targetRotation = Quaternion.identity;
	}
	void Waiting()
	{
		stateTime += Time.deltaTime;

		// 待機時間が終わったら
		if( stateTime >= intervalTime )
		{
			stateTime = 0;

			// 範囲内のターゲット位置を算出
			Vector3 speedCheckerPosition = transform.position;
			// Each player is accepted when alive, on this cannon's floor and between
			// attackRangeMin and attackRangeMax away from the cannon.
			int playerNum = BattleSceneCtrl.instance.GetPlayerListNum();
			for( int i = 0; i < playerNum; i++ )
			{
				// プレイヤーを選択
				PlayerCtrl player = BattleSceneCtrl.instance.GetPlayerCtrlFromPlayerList( i );
				if( player == null )continue;

				// 距離チェック
				Vector3 targetPos = player.transform.position;
				float speedCheckerToMonsterDistance = Vector3.Distance( speedCheckerPosition, targetPos );
				if( speedCheckerToMonsterDistance >= (attackRangeMin) &&
					speedCheckerToMonsterDistance <= (attackRangeMax) &&
					player.status.died == false &&
					floorID == player.onFloor )
				{
					rangePlayerPosList.Add( targetPos );
				}
			}

			// 範囲内のターゲット位置から攻撃ターゲットを算出
			int rangePlayerNum = rangePlayerPosList.Count;
			if( rangePlayerNum > 0 )
			{
				// One candidate is picked at random, and y is zeroed so that the target sits on
				// the ground plane.
				int index = localRandom.Next( rangePlayerPosList.Count );
				Vector3 targetPos = rangePlayerPosList[index];
				targetPos.y = 0;
				targetPosition = targetPos;
				rangePlayerPosList.Clear();
			} else {
				// With no candidate the cannon stays in Waiting, and because stateTime was already
				// reset, the next search comes one intervalTime later.
				return;
			}

			// Called as a local method, not sent over the network.
			ACSetTargetClientSide(targetPosition);
		}
	}

	void RotationInit()
	{
		stateTime = 0;
	}
	void Rotation()
	{
		stateTime += Time.deltaTime;
		// stateTime / rotateTime runs from 0 towards 1, and Slerp clamps t to 1: with rotateTime
		// 0.5, at stateTime 0.25 the model is halfway turned.
		modelObject.transform.rotation = Quaternion.Slerp( startRotation, targetRotation, stateTime / rotateTime );

		// 時間が経ったらWarmupへ移行
		if( stateTime >= rotateTime )
		{
			ChangeState(StateValue[2], 0);
		}
	}

	void WarmupInit()
	{
		stateTime = 0;
		// The circle stays visible at the target for warmupTime and through the bullet's flight,
		// until BulletImpact hides it.
		instanceTargetCircle.transform.position = targetPosition;
		instanceTargetCircle.SetActive(true);
	}
	void Warmup()
	{
		stateTime += Time.deltaTime;

		// 時間が経ったら発射へ移行
		if( stateTime >= warmupTime )
		{
			ChangeState(StateValue[3], 0);
		}
	}

	void ShootingInit()
	{
		BattleSEPlayer.instance.SETryPlay( (int)CommonDefine.BattleSEList.SEunit_fireAcid01, transform.position );

		stateTime = 0;
		instanceAcidBullet = (GameObject)Instantiate( effectAcidBullet, muzzle.position, Quaternion.identity );

		// 砲弾のスクリプトを追加
		AcidCannonBullet acidCannonBullet = instanceAcidBullet.AddComponent<AcidCannonBullet>();

		// 砲弾に情報引き渡し
		AcidCannonBullet.Desc acidCannonBulletDesc = new AcidCannonBullet.Desc();
		// Three settings are packed into one vector: x is the upward force, y is the gravity force
		// and z is the travel time.
		acidCannonBulletDesc.bulletPow = new Vector3( bulletUpPow, bulletGravityPow, bulletMoveTime );
		acidCannonBulletDesc.targetPosition = targetPosition;
		acidCannonBulletDesc.cannon = this;

		// セットアップ
		acidCannonBullet.Setup( acidCannonBulletDesc );
	}
	void Shooting()
	{
	}

	/// <summary>
	/// Sound, bullet removal, state reset, acid field and damage run in this order, all using the
	/// stored targetPosition.
	/// </summary>
	public void BulletImpact()
	{
		if( gameObject != null )
		{
			BattleSEPlayer.instance.SETryPlay( (int)CommonDefine.BattleSEList.SEunit_fireAcid02, targetPosition );

			// 着爆した砲弾を削除
			Destroy( instanceAcidBullet );

			// 着爆したら切り替え
			if( destroyed==false )
			{
				instanceTargetCircle.SetActive(false);
				targetGridX = 0;
				targetGridZ = 0;
				stateTime = 0;
				ChangeState(StateValue[0], 0);
			}

			// 着爆したら酸のフィールド作成
			Instantiate( effectAcidField, targetPosition, Quaternion.identity );

			// ダメージ計算
			CalcDamage();
		}
	}

	private void CalcDamage()
	{
		// Replays show the impact effects but apply no damage.
		if( GameInfoBrisanix.instance.IsReplay() )return;

		if( attackInfo == null )
		{
			attackInfo = new AttackInfo();
			attackInfo.attacker = status.transform;
			attackInfo.affectOnlyLocal = false;
			attackInfo.damageBoost = attackType.damageBoost;
			// The conditions are set to None here instead of being copied from attackType.
			attackInfo.conditions = new CommonDefine.Condition[] { CommonDefine.Condition.None };
			attackInfo.time = attackType.time;
			attackInfo.knockBackType = attackType.knockBackType;
			attackInfo.mpRecoverCorrection = attackType.mp_recover_value;
			attackInfo.combo = attackType.combo;

			attackInfo.attackerStatus = status;
			attackInfo.myPhotonView = photonView;
		}

		foreach( PlayerCtrl player in BattleSceneCtrl.instance.GetPlayerList() )
		{
			if( player == null )continue;
			// Only players owned by this client are damaged, so each client handles its own
			// players when the impact happens there.
			if( player.photonView.isMine == false )continue;
			if( player.status.died )continue;
			CalcDamage( player );
		}
	}
	private void CalcDamage( PlayerCtrl player )
	{
		Vector3 playerposition = player.transform.position;

		// 着弾地点からacidCircleSizeの範囲内ならダメージ
		if( Vector3.Distance( playerposition, targetPosition ) <= acidCircleSize )
		{
			player.Damage( attackInfo );
		}
	}

	protected override void Setup( UnitArguments args )
	{
		base.Setup( args );

		intervalTime = unitProperty.interval_time;
		status._Power = System.Convert.ToInt32(unitProperty.damage_per_time);

		int coefficientID = BattleSceneCtrl.instance.GetBalanceCoefficientBasicId();
		if( status != null && WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(coefficientID) )
		{
			BalanceCoefficientMaster coefficient = WorkerMasterData.instance.balanceCoefficientMaster[coefficientID];

			BalanceCoefficientMaster adjustment = new BalanceCoefficientMaster();
			int adjustmentID = GameInfoBrisanix.instance.GetBalanceID();
			if( WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(adjustmentID) )
			{
				adjustment = WorkerMasterData.instance.balanceCoefficientMaster[adjustmentID];
			}

			BalanceCoefficientMaster balanceCo = coefficient + adjustment;
			// The summed pow_defence_building value scales power: for example, 100 × (0.2 + 1)
			// gives 120. The adjustment stays a fresh default when its ID has no entry.
			status._Power = (status._Power * (balanceCo.pow_defence_building + 1)).ToInt();
		}

		attackRangeMin = unitProperty.min_atk_range;
		attackRangeMax = unitProperty.max_atk_range;
	}
}
