/*
 * Flies an area-of-effect shell along a quadratic Bezier arc from its spawn point to a target,
 * then spawns the impact effect there. Setup must run before the first Update. It reads the
 * skill's master data, fills aoeInfo and the three control points, and sets isInit. Without that,
 * Update destroys the object. Update moves the shell each frame until GroundHit passes aoeInfo to
 * the impact's AOEEffect.
 */
using UnityEngine;
using System.Collections.Generic;

public class AOEProjectile : MonoBehaviour
{
	/// <summary>
	/// Height added to the launch height, not the target height, to get the arc's middle control
	/// point.
	/// </summary>
	const float bezirUpValue = 10.0f;
	
	public GameObject		impactAOE;
	public GameObject		targetCircle;
	public float			upVector;
	public float			gravity;

	private GameObject		targetCircleInstance;
	private AOEEffect.AOEInfo aoeInfo = new AOEEffect.AOEInfo();
	private float			speed;
	private CharacterStatus	ownerStatus;

	// 遷移時間
	private float			timer;
	private Vector3			startPosition;
	private Vector3			endPosition;

	private Vector3[]		bezirVec;
	private bool			isInit;

	void Start()
	{
		if( targetCircle != null )
		{
			// Depends on Setup having run first, because endPosition and aoeInfo.range are filled
			// there.
			targetCircleInstance = Instantiate( targetCircle , endPosition , Quaternion.identity) as GameObject ;
			ShurikenScaler shuScaler = targetCircleInstance.GetComponent<ShurikenScaler>();
			shuScaler.SetScale( aoeInfo.range );
		}
		startPosition = transform.position; 
	}
		
	// Update is called once per frame
	void Update()
	{
		if(isInit == true )
		{
			timer += Time.deltaTime ;

			// 割合を求める
			float rate = timer/speed ;
			// These are quadratic Bezier weights. With speed 2 and timer 1, rate is 0.5. The
			// start, control and end points then weigh 0.25, 0.5 (endIdx 2 times 0.25) and 0.25.
			float revRate = (1-rate);

			Vector3 finalPos = Vector3.zero ;
			int endIdx = bezirVec.Length - 1 ;
			float bezirRev = Mathf.Pow( revRate , 2 ) ;
			float bezirRate = Mathf.Pow( rate , 2 );
			float rRate = revRate * rate ;
			
			finalPos.x = bezirRev * bezirVec[0].x + endIdx * rRate * bezirVec[1].x + bezirRate * bezirVec[2].x;
			finalPos.y = bezirRev * bezirVec[0].y + endIdx * rRate * bezirVec[1].y + bezirRate * bezirVec[2].y;
			finalPos.z = bezirRev * bezirVec[0].z + endIdx * rRate * bezirVec[1].z + bezirRate * bezirVec[2].z;

			transform.position = finalPos ;


			// speed is the flight time in seconds. The shell lands on the first frame where rate
			// reaches or passes 1.
			if(rate >= 1.0f )
			{
				GroundHit();
			}

		}
		else
		{
			Destroy(this.gameObject);
		}
	}
	
	public void Setup ( Vector3 targetPos , CharacterStatus status )
	{
		if(status == null || status.currentSkillExecuted == null )
		{
			return ;
		}

		int skillNo = status.currentSkillExecuted.skill.GetCurrentSkillID();
		int lv = status.currentSkillExecuted.skill.GetCurrentLevel ();
		int idx = status.currentSkillExecuted.skill.GetSkillKind ();

		// The master data key is the skill ID and level joined by an underscore. For example,
		// skill 12 at level 3 gives 12_3.
		string key = skillNo.ToString() + "_" + lv.ToString() ;		// キーを格納


		if( Worker.WorkerMasterData.instance.raidSkillMaster.ContainsKey( key ) == true )
		{
			RaidSkillMaster raidData = Worker.WorkerMasterData.instance.raidSkillMaster[key];

			aoeInfo.attackTime = raidData.attack_time ;
			aoeInfo.range = raidData.range;
			aoeInfo.deleteTime = raidData.time ;

			aoeInfo.id = skillNo;
			aoeInfo.lv = lv ;
			aoeInfo.idIndex = idx ;

			speed = raidData.speed ;
		
			endPosition = targetPos + new Vector3(0.0f,0.1f,0.0f);

			ownerStatus = status;

			List<Vector3>	tempVec = new List<Vector3>() ;

			// Middle control point: a half-way Slerp between launch and target, lifted to the
			// launch height plus bezirUpValue.
			Vector3 bezirPos = Vector3.Slerp( transform.position , targetPos , 0.5f );
			bezirPos.y = transform.position.y;
			bezirPos.y += bezirUpValue ;

			tempVec.Add(transform.position);
			tempVec.Add(bezirPos);
			tempVec.Add(endPosition);

			bezirVec = tempVec.ToArray();


			isInit = true ;
		}
		else
		{
			Destroy(this.gameObject);
		}
	}
	
	
	void GroundHit()
	{

		// The impact spawns only while the battle has started and Setup stored an owner. The
		// circle and the shell are removed either way.
		if( impactAOE != null && BattleSceneCtrl.instance.battleSceneStart && ownerStatus != null)
		{
			// 着弾地点にエフェクト生成
			GameObject instance = Instantiate(impactAOE, endPosition , Quaternion.identity ) as GameObject ;
			AOEEffect aoe = instance.GetComponent<AOEEffect>();
			aoe.Setup( ownerStatus , aoeInfo );
		}

		// ターゲットサークル消し
		if( targetCircleInstance != null )
		{
			Destroy(targetCircleInstance);
		}


		Destroy(this.gameObject);
	}
}
