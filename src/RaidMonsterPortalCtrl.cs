/*
 * Runs the raid monster gate. Its generate method asks the master client over RPC, but only while
 * the gate is endless, has a stock, has players inside, is not cooling down and the floor can
 * still generate. A CoolTime RPC records a duration and server start time, and CoolTimeState
 * returns the gate to Waiting once server time passes that window. CheckClose closes the gate only
 * when no active monster remains and IsStock is false. Because IsStock returns endless, the gate
 * stays open while endless is true. Outside raids, Setup closes the gate at once.
 */
using UnityEngine;
using System.Linq;
using Worker;
using TALDAREN;

//　レイドモンスター生成用の魔法陣クラス
public class RaidMonsterPortalCtrl : SummoningPortalCtrl
{
	// クールタイム
	private int coolTime = 0;

	// クールタイムの開始時サーバー時間。遅延適用で消化を変える用
	private int coolTimeServerTime = 0;

	// 無限生成状態か
	internal bool endless = true;

	protected override void Awake()
	{
		base.Awake();
		genelalteMethod = RaidMonsterGenerate;
		onGenelated = OnGeneratedRaidMonster;
	}

	// Awakeタイミング
	protected override void Setup(EnemyUnitCtrl.UnitArguments args)
	{
		base.Setup(args);

		if (GameInfoBrisanix.instance.isRaid == false)
		{
			RPCManager.RPC(photonView, "CloseClientSide",
					PhotonTargets.AllBuffered,
					UserSetting.userID);
		}
	}

	// クールタイム中のステートの初期状態
	void CoolTimeStateInit()
	{ ; }

	//　クールタイム中のステート
	void CoolTimeState()
	{
		// Example: a start time of 1000 with coolTime 30 returns to Waiting once serverTime
		// exceeds 1030.
		if (PhotonNetwork.serverTime - coolTimeServerTime > coolTime)
			ChangeState("Waiting", 0);
	}

	// 各クライアントから消していい時に適当に呼んで良い
	protected override void CheckClose()
	{
		CleanupActiveMonsterList();	
		if (activeMonsterList.Count > 0)
		{
			return;
		}
		if (IsStock())
		{
			return;
		}
		// まだ消したことがなければ消えていいよ
		if (state != "Closed")
			RPCManager.RPC(photonView, "CloseClientSide",
					PhotonTargets.AllBuffered,
					UserSetting.userID);
	}

	public override bool IsStock()
	{
		// ストックは無いので無限生成状態を返す
		return endless;
	}

	// RPC申請
	internal bool RaidMonsterGenerate(bool isLegend)
	{
		// monsterstockに何も無かったら終了
		if (monsterStock == null)
		{
			return false;
		}

		// 終わったら終了
		if (!endless)
		{
			return false;
		}

		// 誰も来ていなかったら終了
		if (enterPlayers.Count == 0)
		{
			return false;
		}

		// cooltimeの間は終了
		if (state == "CoolTimeState")
		{
			return false;
		}

		if (!BattleSceneCtrl.instance.summoningManager.isGeneratable(floorID))
		{
			return false;
		}

		// RPC申請
		RPCManager.RPC(photonView, "GenerateRaidMonsterMasterSide",
				PhotonTargets.MasterClient,
				spManager.CountPlayers(floorID),
				unitID);

		return true;
	}

	// RPC申請が成功した時に、モンスターに呼び出させる
	public virtual void OnGeneratedRaidMonster(EnemyCtrl en)
	{
		// このゲートIDから生成されたモンスターで、リストにいなかったらリストに加える
		if (en.ownerUnitID == unitID && activeMonsterList.Contains(en) == false)
		{
			activeMonsterList.Add(en);
		}
	}

	// プレハブのインスタンス化
	protected override void CreateModel()
	{ }

	// 各クライアント連携用のRPCはこの下に

	// RPC申請の結果を全員に通知する
	[PunRPC]
	void GenerateRaidMonsterMasterSide(int playerCount, int unitID)
	{
	}

	// クールタイムの開始を全員にお知らせ
	[PunRPC]
	void CoolTime(int cooltime, int serverTime)
	{
		coolTime = cooltime;
		// The state changes before the start time is stored; both are set within this same call.
		ChangeState("CoolTimeState", 0);
		coolTimeServerTime = serverTime;
	}
}
