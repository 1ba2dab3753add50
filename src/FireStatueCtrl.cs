/*
 * Drives a statue turret through a repeating cycle of named states. Waiting counts to
 * intervalTime, Rotation sweeps the turret, Warmup holds for warmupTime, and FireThrowing spawns
 * one cached fire effect per active muzzle, then stops them and returns to Waiting. The shared
 * stateTime timer is reset at each hand-off. warmupDistance holds the yaw the turret settles at:
 * it is cleared when a sweep starts, then set either when the sweep ends or by the RPC pair.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterStatus))]
[RequireComponent(typeof(PhotonView))]
public class FireStatueCtrl : EnemyUnitCtrl
{
	public GameObject fireParticle;
	[SerializeField]
	private float intervalTime = 1.0f;
	[SerializeField]
	private float rotateTime = 1.0f;
	[SerializeField]
	private float warmupTime = 1.0f;
	[SerializeField]
	private float firethrowingTime = 2.0f;
	[SerializeField]
	private bool reverseRotate;
	[SerializeField]
	private int muzzleCount;
	private float stateTime;
	/// <summary>
	/// Muzzle yaw offsets in degrees for one, two or three muzzles, spread evenly around the
	/// turret.
	/// </summary>
	private readonly float[][] muzzleSettings = new float[][]
	{
		new float[]{ 0.0f },
		new float[]{ 0.0f, 180.0f },
		new float[]{ 0.0f, 120.0f, 240.0f },
	};
	/// <summary>
	/// Sweep rate in degrees per second for one, two or three muzzles; with the default rotateTime
	/// of 1 the sweep covers this many degrees.
	/// </summary>
	private readonly float[] rotationParam = new float[]
	{
		300.0f,
		300.0f,
		250.0f
	};
	private float dispersion = 3.0f;
	public string turretRelativePath = "Bld_fst_{0:00}/Bld_fst_{0:00}_body";
	private float deltaRotateParam;
	private struct FireStatueInfo
	{
		public FireStatueEffectOnOff onoff;
	}
	private FireStatueEffectOnOff[] fire;
	private GameObject myObject;
	private GameObject turretObject;
	private float[] activeMuzzle;
	private Quaternion startRotate;
	private float targetRotate;
	private float? warmupDistance;

	protected override void Start ()
	{
		base.Start();
		Transform wkTransform = modelObject.transform;
		// Finds the turret under the model by level, e.g. level 3 formats to
		// Bld_fst_03/Bld_fst_03_body.
		turretObject = wkTransform.FindChild(
				string.Format(
					turretRelativePath,
					status.level
				)
		).gameObject;
		wkTransform.parent = base.gameObject.transform;
		// Starting stateTime between -dispersion and 0 lengthens the first Waiting period by up to
		// dispersion seconds, so statues placed together do not fire in step.
		stateTime = GetRandomRange(-1.0f * dispersion,0);
		activeMuzzle = GetMuzzleSetting();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		if( fire != null )
		{
			for( int i=0; i<fire.Length; ++i )
			{
				fire[i].Stop();
			}
			fire = null;
		}
	}

	protected override void Setup(EnemyUnitCtrl.UnitArguments args)
	{
		base.Setup (args);
		intervalTime = this.unitProperty.interval_time;
		this.status._Power = System.Convert.ToInt32(this.unitProperty.damage_per_time);
		// たとりトーナメント用
		int basicBCId = BattleSceneCtrl.instance.GetBalanceCoefficientBasicId();
		if(this.status != null && Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(basicBCId))
		{
			BalanceCoefficientMaster basicBCMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[basicBCId];
			BalanceCoefficientMaster leagueBCMaster;
			int leagueBCId = GameInfoBrisanix.instance.GetBalanceID();
			if(Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(leagueBCId))
			{
				leagueBCMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[leagueBCId];
			}
			else
			{
				leagueBCMaster = new BalanceCoefficientMaster();
			}
			BalanceCoefficientMaster useBC = basicBCMaster + leagueBCMaster;
			// Scales power by the summed basic and league coefficients, using a newly constructed
			// entry when the league one is missing, e.g. power 100 with a total
			// pow_defence_building of 0.2 gives 120.
			this.status._Power = (this.status._Power * (1 + useBC.pow_defence_building)).ToInt();
		}
		// たとりトーナメント:ここまで
		this.muzzleCount = System.Convert.ToInt32(this.unitProperty.fst_fire_num);
	}

	// ウオーミングアップ状態に遷移する処理だけ直接受信★☆★
	[PunRPC]
	public void FSWarmupStateMasterSide(float rotY)
	{
		if( GameInfoBrisanix.instance.IsReplay() ) return;
		if( warmupDistance == null )
		{
			// A non-null warmupDistance means this cycle's warmup yaw is already fixed, so later
			// requests are dropped until RotationInit clears it.
			warmupDistance = rotY;
			RPCManager.RPC( photonView, "FSWarmupStateClientSide", PhotonTargets.All, new object[]{ rotY } );
		}
	}

	[PunRPC]
	public void FSWarmupStateClientSide(float rotY)
	{
		warmupDistance = rotY;
		ChangeState("Warmup", 0);
	}

	private void WaitingInit()
	{
		activeMuzzle = GetMuzzleSetting();
	}

	private void Waiting()
	{
		stateTime += Time.deltaTime;
		if( stateTime >= intervalTime)
		{
			stateTime = 0.0f;
			ChangeState("Rotation", 0);
		}
	}

	private void RotationInit()
	{
		Transform wkTransform = turretObject.transform;
		startRotate = wkTransform.rotation;
		// The sign of the rate sets the sweep direction, e.g. three muzzles, not reversed, give
		// -250, so at stateTime 0.5 the turret sits at -125 degrees of yaw from startRotate.
		if( reverseRotate )
		{
			targetRotate = rotationParam[ muzzleCount - 1 ];
		}
		else
		{
			targetRotate = -1.0f * rotationParam[ muzzleCount - 1 ];
		}
		warmupDistance = null;
	}

	private void Rotation()
	{
		stateTime += Time.deltaTime;
		Transform wkTransform = turretObject.transform;
		wkTransform.rotation = startRotate * Quaternion.Euler(0, stateTime * targetRotate, 0);
		if( stateTime >= rotateTime )
		{
			// Stores the world yaw reached so WarmupInit can reapply it; stateTime is reset in
			// WarmupInit, not here.
			warmupDistance = wkTransform.rotation.eulerAngles.y;
			ChangeState("Warmup", 0);
		}
	}

	private void WarmupInit()
	{
		stateTime = 0.0f;
		// ロールの向きを変更
		Transform wkTransform = turretObject.transform;
		wkTransform.rotation = Quaternion.Euler( new Vector3(0, warmupDistance.Value, 0 ) );
	}

	private void Warmup()
	{
		// ウオーミングアップくね☆
		if( isReady == false )
		{
			stateTime += Time.deltaTime;
			if( stateTime >= warmupTime )
			{
				stateTime = 0.0f;
				isReady = true;
			}
		}
		else
		{
			// ウオーミングアップ終わり★発射せよ★
			if( UpdateEnabled() == false ) return;
			ChangeState("FireThrowing", 0);
		}
	}

	private void FireThrowingInit()
	{
		isReady = false;		// もう一度埋火ウオームアップするかもしれないから falseに戻しておくのさ★
		if( idleFlag ) return;
		BattleSEPlayer.instance.SETryPlayLoop(SoundDefines.SE.FIRESTATUE_FIRE, base.transform.position);
		/* エフェクト生成 */
		// ここで炎を噴かすのさ★
		Transform wkTransform = turretObject.transform;
		int activeMuzzleLength = activeMuzzle.Length;
		// A new array for each volley, one effect per activeMuzzle entry, e.g. two muzzles give
		// effects at turret yaw +0 and +180 degrees.
		fire = new FireStatueEffectOnOff[activeMuzzleLength];
		for(int i = 0; i < activeMuzzleLength; ++i )
		{
			GameObject tmpFire = base.sceneCtrl.effectContainer.GetFromCache(
					fireParticle,
					wkTransform.position,
					wkTransform.rotation * Quaternion.Euler( new Vector3(0, activeMuzzle[i],0) ),
					false
				);
			fire[i] = tmpFire.GetComponent<FireStatueEffectOnOff>();
			fire[i].Play( base.gameObject, firethrowingTime );
			CharacterStatus wkCS = tmpFire.GetComponent<CharacterStatus>();
			wkCS._Power = this.status._Power;
			AttackableEffect ae = tmpFire.GetComponent<AttackableEffect>();
			if(ae != null) {
				ae.parent = this;
			}

		}
	}

	private float[] GetMuzzleSetting()
	{
		int index = 0;
		// Clamps the count into the table, so 0 or less gives one muzzle and 3 or more gives
		// three, e.g. 5 gives {0, 120, 240}.
		if( muzzleCount <= 0 )
		{
			index = 0;
		}
		else if( muzzleCount >= muzzleSettings.Length )
		{
			index = muzzleSettings.Length - 1;
		}
		else
		{
			index = muzzleCount - 1;
		}
		return muzzleSettings[ index ];
	}

	private void FireThrowing()
	{
		stateTime += Time.deltaTime;
		if( stateTime >= firethrowingTime )
		{
			stateTime = 0.0f;
			// Stops every effect of the current volley once firethrowingTime has elapsed, then
			// restarts the cycle from Waiting.
			if( fire != null )
			{
				for(int i = 0; i < fire.Length; ++i )
				{
					fire[i].Stop();
				}
			}
			ChangeState("Waiting", 0);
		}
	}
}
