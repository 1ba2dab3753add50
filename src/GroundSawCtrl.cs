/*
 * Moves a spinning saw back and forth along a rail between the StopLeft and StopRight markers. On
 * each frame that UpdateEnabled allows, UpdateStop, UpdateRotation and UpdateMove run in that
 * order. They share stop, stopRotation and intervalTime as a small state machine: travel until a
 * marker is passed, pause there, spin in place for stopRotationTime, then travel back.
 * reverseRotate records the travel direction and rotateDirection the spin direction, and both flip
 * at each end.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(CharacterStatus))]
public class GroundSawCtrl : EnemyUnitCtrl
{
	[SerializeField]
	private float intervalTime;
	[SerializeField]
	private float rotateValue = 30.0f;
	[SerializeField]
	private float stopRotationTime = 1.0f;
	private float firstTimeWait;
	[SerializeField]
	private float railMoveSpeed = 100.0f;
	[SerializeField]
	private float firethrowingTime = 1.0f;
	private bool reverseRotate = false;
	private bool stop = false;
	private bool stopRotation = false;
	private Vector3 rotation = Vector3.zero;
	public GameObject moveParticle;
	public GameObject StopParticle;
	private GameObject sawObject;
	private GameObject sawParentObject;
	private Transform sawTransform;
	private Transform sawParentTransform;
	private float MoveRateValue = 0.0f;
	private EffectLoopOnOff[] MoveEffects;
	public string sawObjectPath = "Bld_grs_{0:00}/rot";
	public string sawPath = "Bld_grs/Bld_grs_rot";
	private GroundSawStopEffect[] StopEffects;
	private Transform stopLeftTransform;
	private Transform stopRightTransform;
	private Vector3 moveLeftVec;
	private Vector3 moveRightVec;
	private bool moveEffectInit = false;
	private bool rotateDirection = false;

	protected override void Start()
	{
		base.Start();
		Transform modelTransform = modelObject.transform;
		Transform setObjectPath = modelTransform.FindChild(
				string.Format(sawObjectPath, status.level)
				);
		// sawParentObject is the spinning part and its parent is the carriage moved along the
		// rail; the saw mesh found under the model is attached to the spinner at zero offset.
		sawParentObject = base.gameObject.transform.FindChild(
				sawPath).gameObject;
		if(setObjectPath == null) {
			sawObject = modelTransform.FindChild(
					string.Format("Bld_grs_{0:00}/rot", status.level)
					).gameObject;
			sawObject.transform.parent = sawParentObject.transform;
			sawObject.transform.localPosition = Vector3.zero;
		} else if(setObjectPath != null) {
			sawObject = setObjectPath.gameObject;
			// When a rot child exists, only that child moves onto the spinner, and the found
			// object goes onto the carriage so it still travels with the saw.
			Transform child = sawObject.transform.FindChild("rot");
			if(child == null) child = setObjectPath;
			child.parent = sawParentObject.transform;
			child.transform.localPosition = Vector3.zero;
			if(child != setObjectPath) setObjectPath.parent = sawParentObject.transform.parent;
		}
		sawTransform = sawParentObject.transform;
		sawParentTransform = sawParentObject.transform.parent;
		modelTransform.parent = base.gameObject.transform;
		rotation.z = rotateValue;
		MoveEffects = sawParentObject.transform.parent.GetComponentsInChildren<EffectLoopOnOff>();
		StopEffects = sawParentObject.transform.parent.GetComponentsInChildren<GroundSawStopEffect>();
		stopLeftTransform = base.gameObject.transform.FindChild("StopLeft");
		stopRightTransform = base.gameObject.transform.FindChild("StopRight");
		// Unit directions from the unit's centre toward each stop marker, along which the carriage
		// travels.
		moveLeftVec = (stopLeftTransform.position - base.gameObject.transform.position).normalized;
		moveRightVec = (stopRightTransform.position - base.gameObject.transform.position).normalized;
		// Extra pause of 0 to 2 seconds, added only to the first stop and zeroed afterwards, so
		// saws spawned together fall out of step.
		firstTimeWait = GetRandomRange(0.0f, 2.0f);

	}

	protected override void Update()
	{
		if(UpdateEnabled() == false) return;
		base.Update();
		UpdateGroundSaw();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if( MoveEffects != null )
		{
			for(int i = 0; i < MoveEffects.Length; ++i )
			{
				MoveEffects[i].Off();
			}
			MoveEffects = null;
		}
	}

	protected override void Setup(EnemyUnitCtrl.UnitArguments args)
	{
		base.Setup (args);
		// intervalTime is also the running timer in UpdateStop and UpdateRotation, so this value
		// is where the timer starts and it shortens the first stop by that amount.
		this.intervalTime = this.unitProperty.interval_time;
		this.status._Power = System.Convert.ToInt32(this.unitProperty.damage_per_time);
		// たとりトーナメント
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
			this.status._Power = (this.status._Power * (1 + useBC.pow_defence_building)).ToInt();
		}
		// たとりトーナメント:ここまで
		rotateDirection = unitInfo.direction == 0 ? reverseRotate : !reverseRotate;
	}

	/* アップデート管理 */
	private void UpdateGroundSaw()
	{
		UpdateStop();
		UpdateRotation();
		UpdateMove();
	}

	private void UpdateStop()
	{
		if( stop )
		{
			// The stop ends once the timer exceeds firethrowingTime plus firstTimeWait, e.g. 1 +
			// 1.5 = 2.5 seconds on the first stop; later stops start the timer from 0.
			intervalTime += Time.deltaTime;
			if( intervalTime > firethrowingTime + firstTimeWait )
			{
				firstTimeWait = 0;
				intervalTime = 0;
				stop = false;
				BattleSEPlayer.instance.SETryPlay(SoundDefines.SE.GRDSAW_START, transform.position);
				// Leaving the stop enters the spin-in-place phase, and clearing moveEffectInit
				// lets UpdateRotation play one move effect for it.
				stopRotation = true;
				moveEffectInit = false;
			}
		}
	}

	private void UpdateRotation()
	{
		if( stop == false )
		{
			if( stopRotation )
			{
				if( moveEffectInit == false ) {
					moveEffectInit = true;
					// The move effect index follows the spin direction: 0 when rotateDirection is
					// true, otherwise 1.
					if( rotateDirection == true ) {
						MoveEffects[0].OnePlay();
					} else {
						MoveEffects[1].OnePlay();
					}
				}
				intervalTime += Time.deltaTime;
				if( intervalTime > stopRotationTime )
				{
					intervalTime = 0;
					stopRotation = false;
				}
			}
			// Spin is a per-frame delta around local z, e.g. 30 degrees per second at 60 frames
			// per second is 0.5 degrees per frame, applied in both the travel and spin-in-place
			// phases.
			rotation.z = rotateValue * Time.deltaTime;
			if( rotateDirection )
			{
				sawTransform.Rotate( rotation );
			}
			else
			{
				sawTransform.Rotate( -rotation);
			}
		}
	}

	private void UpdateMove()
	{
		if( stop ) return;
		if( stopRotation ) return;
		// Squared distance, so both move effects switch off while the carriage is within 1 unit of
		// the unit's centre.
		float range = Vector3.SqrMagnitude(sawParentTransform.position - base.transform.position);
		if( range <= 1.0f ) {
			MoveEffects[1].Off();
			MoveEffects[0].Off();
		}
		// reverseRotate false means heading toward StopLeft, true toward StopRight.
		if( reverseRotate == false )
		{
				sawParentTransform.position += moveLeftVec * railMoveSpeed * Time.deltaTime;
				// A positive dot product means the carriage has passed the marker along its travel
				// direction, so it is snapped back onto it.
				if( Vector3.Dot( sawParentTransform.position - stopLeftTransform.position, moveLeftVec ) > 0 )
				{
						sawParentTransform.position = stopLeftTransform.position;
						stop = true;
						BattleSEPlayer.instance.SETryPlay(SoundDefines.SE.GRDSAW_STOP, transform.position);
						// Reverses travel and spin, and picks the stop effect from
						// unitInfo.direction and which end was reached.
						reverseRotate = true;
						StopEffects[ unitInfo.direction == 0 ? 0 : 1 ].Play();
						rotateDirection = !rotateDirection;
				}
		}
		else
		{
				sawParentTransform.position += moveRightVec * railMoveSpeed * Time.deltaTime;
				if( Vector3.Dot( sawParentTransform.position - stopRightTransform.position, moveRightVec ) > 0 )
				{
						sawParentTransform.position = stopRightTransform.position;
						stop = true;
						BattleSEPlayer.instance.SETryPlay(SoundDefines.SE.GRDSAW_STOP, transform.position);
						reverseRotate = false;
						StopEffects[ unitInfo.direction == 0 ? 1 : 0 ].Play();
						rotateDirection = !rotateDirection;
				}
		}

	}
}
