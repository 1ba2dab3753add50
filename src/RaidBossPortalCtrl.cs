/*
 * Runs the raid boss gate, which never generates monsters through the normal generate method. In a
 * raid, a trigger enter keeps asking the master client over RPC to generate the boss until the
 * boss reports back. OnGeneratedMonster then tracks that RaidBossCtrl and moves the gate to
 * RaidBooting, which marks the boss as spawned. CheckClose closes the gate for all clients once
 * the boss is spawned and no tracked monster remains. Outside raids, Start marks the boss as
 * spawned at once, so the gate can close without ever holding a boss.
 */
using UnityEngine;
using System.Linq;
using Worker;
using TALDAREN;

//　レイドボス用の魔法陣クラス
public class RaidBossPortalCtrl : SummoningPortalCtrl
{
	private const float VisibleTime = 0.5f;

	RaidBossCtrl guildBoss;

	private float elapseTime;

	private bool isSpawnedRaidBoss;


	protected override void Awake()
	{
		base.Awake();
		this.genelalteMethod = this.MonsterGenerate;
		this.onGenelated = this.OnGeneratedMonster;
		this.onKilled = this.OnKilledMonster;
	}

	protected override void Start()
	{
		base.Start();

		if (GameInfoBrisanix.instance.isRaid == false)
		{
			isSpawnedRaidBoss = true;
			return;
		}

		// ゲートが生成されたフロアのレイドボス情報を更新
		BattleSceneCtrl.instance.floorMap.UpdateRaidBossFloorInfo(startFloorID, true);
	}

	public override bool MonsterGenerate(bool legendSpawned)
	{
		// このゲートはRPC申請しないので、いつも中身なし
		return false;
	}

	// RPC申請が成功した時に、モンスターに呼び出させる
	public override void OnGeneratedMonster(EnemyCtrl en)
	{
		// ボスが生成されたときだけ呼ばれるので、リストに入れるだけでなく、状態も変える
		if (en.ownerUnitID == unitID && en.GetType() == typeof(RaidBossCtrl))
		{
			if (activeMonsterList.Contains(en) == false)
			{
				activeMonsterList.Add(en);
			}

			ChangeState("RaidBooting", 0);
		}
	}

	public override void OnKilledMonster(EnemyCtrl en)
	{
		base.OnKilledMonster(en);
	}

	// 各クライアントから消していい時に適当に呼んで良い
	protected override void CheckClose()
	{
		if (IsState("Closed"))
		{
			return;
		}
		if (isSpawnedRaidBoss == false)
		{
			return;
		}
		if (activeMonsterList.Count > 0)
		{
			return;
		}
		// まだ消したことがなければ消えていいよ
		if (state != "Closed")
			RPCManager.RPC(photonView, "CloseClientSide",
					PhotonTargets.AllBuffered,
					UserSetting.userID);
	}

	// Awakeタイミング
	protected override void Setup(EnemyUnitCtrl.UnitArguments args)
	{
		base.Setup(args);
	}

	// レイドボス起動の初期化
	void RaidBootingInit()
	{
		isSpawnedRaidBoss = true;
	}

	// プレハブのインスタンス化
	protected override void CreateModel()
	{ }

	// レイドボス起動中
	void RaidBooting()
	{ }

	internal override void OnTriggerEnter(Collider target)
	{
		if (GameInfoBrisanix.instance.isRaid == false)
			return;

		// Sent again on each trigger enter until RaidBootingInit sets the flag.
		if (isSpawnedRaidBoss == false)
			RPCManager.RPC(photonView, "RaidBossGenerateOwnerSide",
					PhotonTargets.MasterClient,
					spManager.CountPlayers(floorID),
					unitID);
	}
}
