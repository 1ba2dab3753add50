/*
 * A trap that strikes a floor with a set number of lightning waves. TrapUpdate times each wave and
 * the Lightning coroutine draws it. With v200System set, strike cells are picked once at random,
 * sent to every client by RPC and hit one per wave; otherwise each wave targets the current
 * positions of all players on the trap's floor. Each wave runs a two-phase timer. After
 * attackDelayTime, the local player takes damage if within attackRange of a strike point. After
 * nextLightningIntervalTime, the hit objects are cleared and the next wave is set up.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LightningTrap : TrapBase
{
	public bool v200System		= false;
	public float attackRange	= 5.0f;
	public float attackDelayTime= 3.0f;
	public GameObject			lightningEffectPrefab;
	public GameObject			lightningHitPrefab;
	public float				chargeTime;
	public float				enableHitTime;
	public float				nextLightningIntervalTime = 1.0f;
	//### 雷エフェクトが動き終わるまでの間
	float						deltaChargeTime;
	//### 雷あたり判定有効化にかける時間
	float						deltaHitEnableTime = 0.0f;
	//### 雷が発生する座標の配列
	Vector3[]					targetPosition;
	//### 雷のあたり判定
	List<GameObject>			hits;
	//### 発生する回数
	int							lightningNumMax;
	// 生成された雷の数
	int							lightningNum			= 0;
	//### デバックモード（無限に雷を発生させる）
	public bool					DEBUG_lightningInfinity	= false;
	//### プレイヤーに与えるダメージ（元プレイヤーの体力の倍率）
	public float				damageRate;
	//###	灯台攻撃関係.
	byte[]			targetGridX;
	/// <summary>
	/// Together with targetGridX, this holds one byte per strike: the 1-based grid column and row.
	/// A strike whose 50 tries all fail keeps the value 0.
	/// </summary>
	byte[]			targetGridZ;
	float			attackDelayTimeCounter			= 0.0f;
	float			nextLightningIntervalTimeCounter= 0.0f;
	/// <summary>
	/// False while counting toward the damage check, and true while counting the gap before the
	/// next wave.
	/// </summary>
	bool			isNowShotWaiting				= false;
	//### Trap初期生成処理完了に使用.
	bool initEnd = false;
	
	//### 永続SeHandle
	int lightningTrapEtarnalSeHandle = -1;
	
	protected override void Start()
	{
		hits = new List<GameObject>();
		base.Start();
		initEnd = false;
	}
	
	protected override void TrapExecute(int viewID)
	{
		//設置時間・発生する雷の本数・半径・ダメージは常時レベルによる
		lightningNumMax = Convert.ToInt32(master.level_info[status.level - 1].property.thunder_num);
		// level is 1-based, and damageRate is a fraction of the player's current HP.
		damageRate		= Convert.ToSingle(master.level_info[status.level - 1].property.damage);
		
		// Bossモードの場合の雷ダメージ増加適用
		var id = BattleSceneCtrl.instance.GetBalanceCoefficientBasicId();
		if (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(id))
		{
			BalanceCoefficientMaster bcmMain = Worker.WorkerMasterData.instance.balanceCoefficientMaster[id];
			BalanceCoefficientMaster bcmSub;
			int subid = GameInfoBrisanix.instance.GetBalanceID();
			if (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(subid))
			{
				bcmSub = Worker.WorkerMasterData.instance.balanceCoefficientMaster[subid];
			}
			else
			{
				bcmSub = new BalanceCoefficientMaster();
			}

			BalanceCoefficientMaster bcm = bcmMain + bcmSub;
			// The boss balance value and the boss bonus are added on top of the level rate, for
			// example 0.2 + 0.1 + 0.05 = 0.35.
			this.damageRate += bcm.pow_trap;

			// ボスパラメータ追加効果が有効ならダメージを上昇させる
			damageRate += BattleSceneCtrl.instance.GetBossBonusParameter(CommonDefine.BonusParam.TrapAttackUp);
		}

		//生成位置とあたり判定位置を決める
		DecideLightningGrid();
		
		attackDelayTimeCounter	= 0.0f;
		nextLightningIntervalTimeCounter	= 0.0f;
		
		//初期リセット
		lightningNum			= 0;
		isNowShotWaiting		= false;
		if (!v200System)
		{
			SetLightningPosition();
			foreach (Vector3 target in targetPosition)
			{
				EffectPlay(areaEffectPrefab, target);
			}
		}
		else
		{
			// In this mode targetPosition is filled only by DecideLightningLocationClientSide,
			// through the RPC sent from DecideLightningGrid.
			EffectPlay(areaEffectPrefab, targetPosition[lightningNum]);
		}
		
		StartCoroutine(Lightning());
		
		initEnd = true;
		// A second loop, kept apart from seHandle, that plays until the trap deactivates or is
		// destroyed.
		lightningTrapEtarnalSeHandle = BattleSEPlayer.instance.SETryPlayLoop(1182, this.transform.position);
	}
	
	protected override void TrapUpdate()
	{
		// initEnd holds back the timers until TrapExecute has set lightningNumMax and the targets.
		if (initEnd)
		{
			//生成回数が終わってないなら
			if (lightningNum < lightningNumMax)
			{
				//条件満たしていたら発光体をすべて消明灯時間が終了するまで消えない
				apperTime = 0;
				
				// The damage check in each wave comes attackDelayTime after the wave starts,
				// whatever chargeTime is. With the defaults of 3 s plus the 1 s gap, each wave
				// takes about 4 s.
				if (isNowShotWaiting == false)
				{
					// 砲弾が発射を待っている場合は、射程内にプレイヤーが入っていればダメージを与える
					if (attackDelayTimeCounter >= attackDelayTime)
					{
						// 射撃対象となるプレイヤーを取得
						GameObject playerObject = BattleSceneCtrl.instance.myPlayer;
						Action<float> action = (distance) =>
						{
							if (distance < attackRange)
							{
								// ダメージを与える
								PlayerCtrl playerCtrl = playerObject.GetComponent<PlayerCtrl>();
								if (playerCtrl.status._immune == false && playerCtrl.status.magicImmune == false)
								{
									if (!playerCtrl.status.IsSkillUsing())
										playerCtrl.status.damageStage = 1;
									// For example, 800 HP at rate 0.25 deals 200. The hit is
									// applied locally and repeated on the other clients by RPC,
									// and the same amount is subtracted from MVP points.
									int damage = (int)((float)playerCtrl.status._HP * damageRate);
						
									playerCtrl.DamagePlayerOwnerSide(this.photonView.viewID, damage, 0);
									RPCManager.RPC(playerCtrl.photonView, "DamagePlayerOwnerSide", PhotonTargets.Others, this.photonView.viewID, damage, 0);
						
									playerCtrl.AddMVPPoint(-1 * damage);
								}
						
								// HitSE判定の為にOnHitを呼ぶ
								AttackInfo atkInfo = new AttackInfo();
								// OnHit is sent even to immune players, so the hit feedback still
								// plays for them.
								playerObject.SendMessage("OnHit", atkInfo, SendMessageOptions.DontRequireReceiver);
							}
						};
						if (playerObject != null && v200System)
						{
							action(Vector3.Distance(playerObject.transform.position, targetPosition[lightningNum]));
						}
						else if (playerObject != null)
						{
							// A player near several targets takes damage once for each target
							// within range.
							foreach (Vector3 target in targetPosition)
							{
								action(Vector3.Distance(playerObject.transform.position, target));
							}
						}
						isNowShotWaiting = true;
						nextLightningIntervalTimeCounter = 0.0f;
					}
					attackDelayTimeCounter += Time.deltaTime;
				}
				else
				{
					//次へ行く用のディレイをカウント
					if(nextLightningIntervalTimeCounter >= nextLightningIntervalTime)
					{
						isNowShotWaiting = false;
						attackDelayTimeCounter	= 0.0f;
						//デバックモードじゃなかったら
						if (DEBUG_lightningInfinity == false)
						{
							// In debug mode the index never advances, so the same wave repeats
							// without end.
							lightningNum++;
						}
						//雷を消す
						for (int i = 0; i < hits.Count; i++)
						{
							if (hits[i] != null)
							{
								Destroy(hits[i]);
							}
						}
						// The finished wave's hit objects are destroyed before the next wave
						// spawns its own.
						hits.Clear();

						if (lightningNum < lightningNumMax)
						{
							//初期位置セット
							if (v200System)
							{
								EffectPlay(areaEffectPrefab, targetPosition[lightningNum]);
							}
							else
							{
								SetLightningPosition();
								foreach (Vector3 target in targetPosition)
								{
									EffectPlay(areaEffectPrefab, target);
								}
							}
							if (seHandle > -1)
							{
								BattleSEPlayer.instance.StopSe(seHandle);
							}
							this.seHandle = BattleSEPlayer.instance.SETryPlayLoop(1183, this.transform.position);
							//初期化して
							deltaChargeTime	= 0.0f;
							StartCoroutine(Lightning());
						}
					}
					nextLightningIntervalTimeCounter += Time.deltaTime;
				}
			}
			else
			{
				// After the last wave, apperTime is set to activateTime instead of being held at
				// zero.
				apperTime = activateTime;
			}
		}
	}
	
	protected override void TrapBeforeDeactivate()
	{
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
		
		if (lightningTrapEtarnalSeHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(lightningTrapEtarnalSeHandle);
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		//### ループ音止める処理
		if (this.seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(this.seHandle);
		}
		
		if (lightningTrapEtarnalSeHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(lightningTrapEtarnalSeHandle);
		}
	}
	
	public void AddLightningTrapDamageRate(float rate)
	{
		// TrapExecute reassigns damageRate from the level table, so only additions made after it
		// reach the strikes.
		this.damageRate += rate;
	}
	
	IEnumerator Lightning()
	{
		// Counts frame time until chargeTime has passed. deltaChargeTime is shared with
		// TrapUpdate, which resets it before each later wave.
		while (deltaChargeTime < chargeTime)
		{
			yield return null;
			deltaChargeTime += Time.deltaTime;
		}
		
		if (v200System)
		{
			EffectPlay(lightningEffectPrefab, targetPosition[lightningNum]);
			// Hit objects stay in hits until TrapUpdate clears them at the end of the wave's gap.
			hits.Add(Instantiate(lightningHitPrefab, targetPosition[lightningNum], Quaternion.identity) as GameObject);
			if (seHandle > -1)
			{
				BattleSEPlayer.instance.StopSe(seHandle);
			}
			BattleSEPlayer.instance.SETryPlay(1184, targetPosition[lightningNum]);
		}
		else
		{
			//耐用時間が終了したら雷撃[Start]
			if (seHandle > -1)
			{
				BattleSEPlayer.instance.StopSe(seHandle);
			}
			foreach (Vector3 tp in targetPosition)
			{
				EffectPlay(lightningEffectPrefab, tp);
				hits.Add(Instantiate(lightningHitPrefab, tp, Quaternion.identity) as GameObject);
				BattleSEPlayer.instance.SETryPlay(1184, tp);
			}
		}
	}
	
	IEnumerator DeactiveHit()
	{
		// Waits enableHitTime in frame steps, then destroys all hit objects and empties the list.
		while (deltaHitEnableTime < enableHitTime)
		{
			yield return null;
			deltaHitEnableTime += Time.deltaTime;
		}
		
		for (int i = 0; i < hits.Count; i++)
		{
			if (hits[i] != null)
			{
				Destroy(hits[i]);
			}
		}
		hits.Clear();
	}
	
	void DecideLightningGrid()
	{
		if (v200System)
		{
			int numMax			= this.lightningNumMax;
			targetGridX			= new byte[numMax];
			targetGridZ			= new byte[numMax];
			
			byte gridX = 0;
			byte gridZ = 0;
			
			for (int count = 0; count < numMax; ++count)
			{
				bool decided = false;
				// Each strike gets up to 50 random tries, with cells from 1 to 15 on both axes.
				int roopFailLimit = 50;
				while (decided == false)
				{
					//ルールでっちあげ無限ループ防止.
					roopFailLimit--;
					if (roopFailLimit < 0)
					{
						break;
					}

					//X,Yランダム値を生成
					gridX = (byte)UnityEngine.Random.Range(1, 16);									//1~15.
					gridZ = (byte)UnityEngine.Random.Range(1, 16);									//1~15.
					byte checkedGridX	= gridX;
					byte checkedGridZ	= gridZ;
					if(gridX == 0) { gridX = 255; }													//デバッグ時の自軍側灯台判別で0を(-)として使用するので、255に変換する.
					if(gridZ == 0) { gridZ = 255; }													//デバッグ時の自軍側灯台判別で0を(-)として使用するので、255に変換する.
					decided = true;
					
					if (decided == true)
					{
						//この座標に生成していい物体がある
						BattleFloorMap map = sceneCtrl.floorMap;
						// A cell is accepted only where the floor grid holds 0. The grid is read
						// as [row Z, column X], and the 1-based values are shifted to 0-based
						// indices.
						if (map.floorGrid[this.floorID.ToString()][checkedGridZ - 1, checkedGridX - 1] != 0)
						{
							decided = false;
						}
						
						if (decided == true)
						{
							//雷生成場所確定
							targetGridX[count]	= gridX;
							targetGridZ[count]	= gridZ;
							decided				= true;
						}
					}
				}
			}
			// The RPC targets all clients, so every client converts the same cells into world
			// positions.
			RPCManager.RPC(this.photonView, "DecideLightningLocationClientSide", PhotonTargets.All, targetGridX, targetGridZ);
		}
	}
	
	[PunRPC]
	void DecideLightningLocationClientSide(byte[] gridX, byte[] gridZ)
	{
		int								numMax		= gridX.Length;
		targetPosition	= new Vector3[numMax];
		
		int								gridInter	= 2;																				//マス間に間隔が空くから間を扱う.
		BattleSceneCtrl	sceneCtrl	= BattleSceneCtrl.instance;
		BattleFloorMap		map				= sceneCtrl.floorMap;																				//床.
		Vector3			origin		= map.battleFloorInfo[this.floorID].pos;												//地形が配置されている場所.
		
		for (int count = 0; count < numMax; ++count)
		{
			float localTargetPosX		= gridX[count];
			float localTargetPosZ		= gridZ[count];
			// Grid values are offset by half the trap's footprint and scaled by 2 units per cell
			// from the floor origin. For example, origin.x 10, gridX 3 and size_x 3 give 10 + (3 +
			// 1) * 2 = 18. targetPosY holds the world Z value, and Y is set to 0.
			float targetPosY			= origin.z + (localTargetPosZ + Mathf.Floor(master.size_z * 0.5f)) * gridInter;				//ローカルスペース=>ワールドスペース.
			float targetPosX			= origin.x + (localTargetPosX + Mathf.Floor(master.size_x * 0.5f)) * gridInter;				//ローカルスペース=>ワールドスペース.
			//#### トラップ生成・移動先
			targetPosition[count]	= new Vector3(targetPosX, 0, targetPosY);
		}
	}
	
	void SetLightningPosition()
	{
		//プレイヤーを全員捕まえて。
		List<PlayerCtrl> plist = PlayerCtrl.GetPlayerList();
		// Positions are a snapshot taken for each wave. With no player on the floor, the wave has
		// no targets and strikes nothing.
		List<Vector3> posList = new List<Vector3>();
		//トラップがいる階層にいるプレイヤー判別
		foreach (PlayerCtrl p in plist)
		{
			if (GetFloorID() == p.onFloor)
			{
				posList.Add(p.transform.position);
			}
		}
		
		targetPosition = posList.ToArray();
	}
}
