/*
 * Base behaviour for a trap unit: it stays hidden until a player touches it, then plays its
 * effects, runs for activateTime seconds and destroys itself locally. Setup scales its stats by
 * balance coefficients and decides whether the level's radius grants bonus duration. A trigger on
 * the touching player's own client sends ActivateTrapClientSide to every client, where
 * TrapActivate starts the TrapDeactivate coroutine. Subclasses hook in through TrapExecute,
 * TrapUpdate and TrapBeforeDeactivate.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 魔方陣アクション用スクリプト
/// </summary>
public class TrapBase : EnemyUnitCtrl
{
	public GameObject apperEffectPrefab;   // 出現時のエフェクト
	public GameObject leaveEffectPrefab;   // 消滅時のエフェクト

	public GameObject areaEffectPrefab;	   // 効果範囲を示すエフェクト
	public float scale;			   // エフェクトのスケール
	float _activateTime;			   // 魔方陣の有効時間
	/// <summary>
	/// The getter adds bonusActivateTime only while hasCircle is set; the setter writes the base
	/// value alone. Example: base 2 with bonus 0.5 reads 2.5.
	/// </summary>
	public float activateTime			   // ※各種効果の補正も受ける必要があるので、これ以外からは参照、書き込み不可とする
	{
		get
		{
			float time = _activateTime;
			if( hasCircle ){	// 魔方陣(少し広げる)を持っているなら
				time += bonusActivateTime;
			}
			return time;
		}
		set
		{
			_activateTime = value;
		}
	}
	bool hasCircle;                        // 別の罠により追加の効果あり
	public float bonusActivateTime = 0f;   // 上記のための追加時間
	protected bool isActivated = false;    // 罠が作動しているか
	GameObject trapModel;
	protected float apperTime;
	protected int seHandle = -1;           // 再生中のSEのハンドル
	public float bonusParamEffectTime = 0;   // 相手のステータス参照から作られた時間補正用

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		if( scale <= 0f) scale = 1f;
		// The check reads through the getter, so a set bonus counts toward it, while the fallback
		// writes 1 to the base time.
		if( activateTime <= 0f ) activateTime = 1f;
		modelObject.transform.localPosition += new Vector3(0, 0.1f, 0);
		modelObject.SetActive(false);

		if( checkViewModelInfo != null )checkViewModelInfo.Disable();

		BattleSceneCtrl.instance.trapUnits.Add( this );

		gameObject.layer = LayerMask.NameToLayer("Trap");
	}

	protected override void Setup(UnitArguments args)
	{
		base.Setup(args);

		// バランス係数処理
		int coefficientID = BattleSceneCtrl.instance.GetBalanceCoefficientBasicId();
		if (this.status != null && Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(coefficientID))
		{
			BalanceCoefficientMaster masterBalance = Worker.WorkerMasterData.instance.balanceCoefficientMaster[coefficientID];

			BalanceCoefficientMaster coefficientMaster;
			int balanceID = GameInfoBrisanix.instance.GetBalanceID();
			if (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(balanceID))
			{
				coefficientMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[balanceID];
			}
			else
			{
				coefficientMaster = new BalanceCoefficientMaster();
			}

			// Stats scale by coefficient plus one. Example: pow_trap 0.2 on power 100 gives 120; a
			// balance ID with no entry adds a default master.
			BalanceCoefficientMaster coefficientAll = masterBalance + coefficientMaster;

			// Max HP scales only in these two modes, but HP is reset to max HP in every mode that
			// reaches this block.
			if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TESTPLAY ||
				GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.CHALLANGE)
			{
				//テストプレイArena
				status._MaxHP = ((this.status._MaxHP) * (coefficientAll.maxhp_trap + 1)).ToInt();
			}

			status._HP = status._MaxHP; // HP
			status._Power = ((status._Power) * (coefficientAll.pow_trap + 1)).ToInt();
			status._defence = ((status._defence) * (coefficientAll.def_trap + 1)).ToInt();
			status.criticalRate += coefficientAll.critical_trap;
		}

		hasCircle = false;
		int level = this.status.level;
		// A level past the end of level_info falls back to level 1. Example: five entries and
		// level 6 read entry 0.
		if (master.level_info.Length < level)
		{
			// ＊予期しない動きがみられたので、dangiため。
			// 【条件１】主人公がレベルGOD(＊本スクリプトfunction内 Load(args);呼び出し前は、status.levelにｽｷﾙ付与していない可能性あり)。
			// 【条件２】魔方陣クリック後、スキル付与したレベルのそれが在庫数なしの場合、
			// 通常なら「敵の出現カウント = 在庫なし」→クリック前まで戻る
			// と思っていたが、そうならないでいた。魔方陣要素だけか不明。原因分からずだが。

			level = 1;	// ──────┬ この場合の無難な救済措置
		}

		// A positive radius at this level enables hasCircle, and with it the bonus duration.
		if ( master.level_info[level-1].radius > 0 ) hasCircle = true;

		if( unitInfo.is_used ){
			RPCManager.instance.DestroyLocal(photonView.viewID);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (isActivated) return;

		Transform root = other.transform.root;
		PlayerCtrl playerCtrl = root.GetComponent<PlayerCtrl>();
		if (playerCtrl == null) return;

		PhotonView photonView = root.GetComponent<PhotonView>();
		// Only the client that owns the player sends the RPC, so a touch is announced by one
		// client rather than by every client.
		if (!photonView.isMine) return;

		if (playerCtrl.status._trapImmune == false)
		{
			RPCManager.RPC(this.photonView, "ActivateTrapClientSide", PhotonTargets.All, photonView.viewID);
		}
	}

	/// <summary>
	/// Repeats the Enter check each physics step, so a player already standing in the trap when
	/// _trapImmune turns false still sets it off.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		if (isActivated) return;

		Transform root = other.transform.root;
		PlayerCtrl playerCtrl = root.GetComponent<PlayerCtrl>();
		if (playerCtrl == null) return;

		PhotonView photonView = root.GetComponent<PhotonView>();
		if (!photonView.isMine) return;

		if (playerCtrl.status._trapImmune == false)
		{
			RPCManager.RPC(this.photonView, "ActivateTrapClientSide", PhotonTargets.All, photonView.viewID);
		}
	}

	[PunRPC]
	protected virtual void ActivateTrapClientSide(int viewID)
	{
		// Several players or frames can send this RPC; the flag lets each client run activation
		// only once, and HP drops to 0 at once.
		if (!isActivated)
		{
			isActivated = true;
			status._HP = 0;
			TrapActivate();
			TrapExecute(viewID);
		}
	}

	protected virtual void TrapActivate()
	{
		// The model is shown while the appear effect spawns, then hidden again before CreateModel
		// builds the trap's model.
		modelObject.SetActive(true);
		EffectPlay(apperEffectPrefab, false);

		BattleSceneCtrl.instance.battleResources.UnitDestroy(this.unitID, true);

		if (checkViewModelInfo != null)
		{
			checkViewModelInfo.Remove();
			checkViewModelInfo = null;
		}

		modelObject.SetActive(false);
		CreateModel();

		apperTime = 0f;

		// Stops any loop still playing before the activation loop starts, so only one loop runs
		// per trap.
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}

		seHandle = BattleSEPlayer.instance.SETryPlayLoop(1171, transform.position);

		StartCoroutine(TrapDeactivate());
	}

	protected IEnumerator TrapDeactivate()
	{
		// apperTime grows after the yield, so the first TrapUpdate sees 0. Example: activateTime
		// 1.5 at 60 frames per second gives about 90 updates.
		while (apperTime < activateTime)
		{
			TrapUpdate();

			yield return null;
			apperTime += Time.deltaTime;
		}

		TrapBeforeDeactivate();
		EffectPlay(leaveEffectPrefab, false);

		if (BattleSceneCtrl.instance.trapUnits.Contains(this))
		{
			BattleSceneCtrl.instance.trapUnits.Remove(this);
		}

		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}

		seHandle = BattleSEPlayer.instance.SETryPlayLoop(1172, transform.position);

		RPCManager.instance.DestroyLocal(photonView.viewID);
	}

	protected GameObject EffectPlay(GameObject effectSource, bool isAttach)
	{
		// With isAttach the effect is parented to the trap and moves with it; otherwise it stays
		// where it spawned.
		var obj = (GameObject)Instantiate(effectSource, transform.position, Quaternion.identity);
		if (isAttach)
		{
			obj.transform.parent = transform;
		}
		return obj;
	}
	protected GameObject EffectPlay(GameObject effectSource, Transform target, bool isAttach)
	{
		var obj = (GameObject)Instantiate(effectSource, target.position, Quaternion.identity);
		if (isAttach)
		{
			obj.transform.parent = target;
		}
		return obj;
	}
	protected GameObject EffectPlay(GameObject effectSource, Vector3 target)
	{
		return (GameObject)Instantiate(effectSource, target, Quaternion.identity);
	}

	protected virtual void TrapExecute(int viewID)
	{

	}

	protected virtual void TrapBeforeDeactivate()
	{

	}

	protected override void NetworkInit()
	{
		base.NetworkInit();
		status.isType = CommonDefine.UnitType.Trap;
	}

	protected override void CreateFence()
	{
		// An unbuilt trap is hidden instead of getting a fence.
		if (!isBuilt)
		{
			this.gameObject.SetActive(false);
		}
	}

	protected virtual void TrapUpdate()
	{

	}

	public void SetBonusParamEffectTime(float time)
	{
		bonusParamEffectTime = time;
	}
}
