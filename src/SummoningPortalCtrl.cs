/*
 * Controls a summoning portal that releases a fixed stock of monsters while some collider is
 * inside its search trigger, and closes once the stock is spent and no released monster still
 * counts as alive. Setup fills the stock from the battle resources and registers the portal with
 * its floor's spawn manager. MonsterGenerate picks a stocked monster and requests
 * GenerateMonsterMasterSide with the MasterClient target; that method allows one legend per floor
 * through the manager's legendalyChecker. The spawn and kill callbacks move monsters out of stock
 * and track live ones, and CheckClose, run every Update, sends the close once both lists are
 * empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Photon;

/// <summary>
/// 召喚の門のコントローラ
/// </summary>
public class SummoningPortalCtrl : EnemyUnitCtrl
{
	// 召喚モンスター生成メソッド
	public delegate bool Generate(bool legendSpawned);
	/// <summary>
	/// Awake binds this delegate and the two notify delegates to this class's own overridable
	/// methods.
	/// </summary>
	public Generate genelalteMethod;
	public delegate void MonsterNotify(EnemyCtrl ec);
	
	/// <summary>
	/// モンスターが生成された時
	/// </summary>
	public MonsterNotify onGenelated;
	
	/// <summary>
	/// モンスターが倒された時
	/// </summary>
	public MonsterNotify onKilled;
	
	/// <summary>
	/// スポーンマネージャー
	/// </summary>
	protected SummoningPortalManager spManager;
	
	/// <summary>
	/// モンスター生成くん
	/// </summary>
	protected MonsterGenerator generator;

	protected PlayerCtrl localPlayer;

	protected Renderer targetRenderer;

	/// <summary>
	/// ストックしているモンスター
	/// </summary>
	protected List<BattleSceneResources.BattleResourceMonster> monsterStock = new List<BattleSceneResources.BattleResourceMonster>();
	/// <summary>
	/// Monsters spawned by this portal that still count as alive; pruned by
	/// CleanupActiveMonsterList.
	/// </summary>
	protected List<EnemyCtrl> activeMonsterList = new List<EnemyCtrl>();
	
	protected Color activeColor = ColorHSV.FromHsv(0, 0, 128);
	protected Color deactiveColor = ColorHSV.FromHsv(0, 0, 70);
	
	protected Dictionary<int, MonsterMaster> monsterMaster; // モンスターマスタ
	
	public MonsterPassiveEffect monsterPassiveEffect { get; protected set;}
	/// <summary>
	/// 侵入しているプレイヤー
	/// </summary>
	protected List<Collider> enterPlayers = new List<Collider>();

	protected SphereCollider searchArea;
	
	/// <summary>
	/// 開始前処理
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// ゲームマスターから情報取得
		monsterMaster = Worker.WorkerMasterData.instance.monsterMaster;
		spManager = BattleSceneCtrl.instance.summoningManager;
		generator = gameObject.GetComponent<MonsterGenerator>();
		
		monsterPassiveEffect = new MonsterPassiveEffect();
		
		genelalteMethod = this.MonsterGenerate;
		onGenelated = this.OnGeneratedMonster;
		onKilled = this.OnKilledMonster;
	}


	/// <summary>
	/// 必要な情報をきめていくよ
	/// </summary>
	protected override void Start ()
	{
		base.Start ();
		
		// 最初に現れたときのスキルはここで使う
		StartCoroutine(DoStartupPassiveSkill());
	}
	
	/// <summary>
	/// スキル発動
	/// </summary>
	/// <returns></returns>
	IEnumerator DoStartupPassiveSkill()
	{
		// Polls once per frame until the scene controller has published the passive map; with no
		// entry for this portal, no skill runs.
		while (BattleSceneCtrl.instance.monsterPassivesEachPortal == null)
			yield return null;
		
		var map = BattleSceneCtrl.instance.monsterPassivesEachPortal;
		
		if(map.ContainsKey (unitID))
		{
			var monsterPassives = map[unitID];
			
			foreach(var key in monsterPassives.Keys)
			{
				// Keys are monster ids; each skill receives this portal's effect holder and the
				// effective value from that monster's master row.
				foreach(var skill in monsterPassives[key]) // これで対象のスキルが発動する
				{
					skill.OnSummonPortalStartup(monsterPassiveEffect, Worker.WorkerMasterData.instance.monsterMaster[key].passive_skill_effective_value);
				}	
			}
		}
	}

	/// <summary>
	/// Update
	/// </summary>
	protected override void Update()
	{
		base.Update();
		CheckClose();
	}
	
	/// <summary>
	/// ストックされている情報を返す
	/// </summary>
	/// <returns></returns>
	public virtual List<BattleSceneResources.BattleResourceMonster> getStock()
	{
		return monsterStock;
	}
	
	/// <summary>
	/// アクティブなモンスターの数を返す
	/// </summary>
	public int GetActiveMonstrs()
	{
		return activeMonsterList.Count;
	}


	/// <summary>
	/// 門が閉じているかを返す
	/// </summary>
	public virtual bool IsClosed()
	{
		if (state == "Closed")
			return true;
		else
			return false;
	}


	// 召喚の門: レジェンドのスポーンが重ならないようにする
	public virtual bool MonsterGenerate(bool legendSpawned)
	{
		// Returns false and sends nothing when there is no generator, the stock is empty or no
		// collider is inside the search trigger.
		if (generator == null || monsterStock == null || monsterStock.Count == 0)
			return false;

		if (enterPlayers.Count == 0)
			return false;

		BattleSceneResources.BattleResourceMonster monster;
		// Random.Range with int bounds excludes the upper bound, so any stock index can be drawn.
		if (monsterStock.Count == 1)
			monster = monsterStock[0];
		else
			monster = monsterStock[Random.Range(0, monsterStock.Count)];

		var master = monsterMaster[monster.monster_id];
		if (master.legend == false) {
			// True only means the request was sent; the master side may still refuse it.
			RPCManager.RPC(photonView, "GenerateMonsterMasterSide", PhotonTargets.MasterClient,
				spManager.CountPlayers(floorID), unitID, monster.monster_id, monster.lv);
			return true;
		}
		
		// A drawn legend is requested only when the caller reports that no legend is already
		// spawned.
		if(legendSpawned == false)
		{
			RPCManager.RPC(photonView, "GenerateMonsterMasterSide", PhotonTargets.MasterClient,
								spManager.CountPlayers(floorID), unitID, monster.monster_id, monster.lv);
			return true;	
		}


		// Fallback when a legend was drawn but one is already out: the first non-legend in stock
		// is requested instead. Example: stock [legend A, ordinary B] with A drawn sends B; a
		// stock of only legends returns false.
		foreach (var m in monsterStock)
		{
			if (monsterMaster[m.monster_id].legend == false) {
				RPCManager.RPC(photonView, "GenerateMonsterMasterSide", PhotonTargets.MasterClient,
					spManager.CountPlayers(floorID), unitID, m.monster_id, m.lv);
				return true;
			}
		}

		return false;
	}

	// 召喚扉でモンスタ生成したとき
	public virtual void OnGeneratedMonster(EnemyCtrl en)
	{
		// Only monsters whose owner id matches this portal's unit id change its lists.
		if (en.ownerUnitID == unitID) {
			if (!activeMonsterList.Contains(en))
				activeMonsterList.Add(en);

			// One stock entry is removed per spawn: a stock holding three entries with the spawned
			// monster's id keeps two afterwards.
			for (int i = 0; i < monsterStock.Count; ++i) {
				if (monsterStock[i].monster_id == en.monsterID) {
					monsterStock.RemoveAt(i);
					break;
				}
			}
		}
	}

	// 召喚扉: モンスターが倒されたとき
	public virtual void OnKilledMonster(EnemyCtrl en)
	{
		if (en.ownerUnitID == unitID) {
			if (activeMonsterList.Contains(en))
				activeMonsterList.Remove(en);

			CheckClose();
		}

		// This part runs for every killed monster, owned by this portal or not.
		if (!Worker.WorkerMasterData.instance.monsterMaster.ContainsKey(en.monsterID))
			return;

		var m = Worker.WorkerMasterData.instance.monsterMaster[en.monsterID];

		var legendChecker = BattleSceneCtrl.instance.summoningManager.legendalyChecker;
		// A dead legend frees this floor, so the master side accepts another legend here.
		if (m.legend && legendChecker.Contains(floorID)) {
			legendChecker.Remove(floorID);
		}
	}

	protected virtual void CheckClose()
	{
		CleanupActiveMonsterList();

		// Closing needs both no monsters counted as alive and an empty stock.
		if (activeMonsterList.Count > 0)
			return;

		if (monsterStock.Count > 0)
			return;

		// 召喚された奴が死なないと門は閉まらなくなる
		if (state != "Closed") {
			// Targets AllBuffered rather than the master client, unlike the spawn request.
			RPCManager.RPC(photonView, "CloseClientSide", PhotonTargets.AllBuffered, TALDAREN.UserSetting.userID);
		}
	}

	/// <summary>
	/// アクティブモンスターリストの整理
	/// </summary>
	protected void CleanupActiveMonsterList()
	{
		// ここで生き返ってるかどうかを判定
		List<EnemyCtrl> l = activeMonsterList.FindAll(c => c.status.died == false || c.GetResulectionDied()); 
		// Entries whose status is dead drop out unless GetResulectionDied returns true, so dead
		// monsters stop holding the portal open.
		activeMonsterList = l;
	}

	// 門が閉じた時にRPCして　モンスター生成停止を念押しする
	[PunRPC]
	protected void CloseClientSide(string userid)
	{
		// The state check keeps a repeated close message from restarting the Closed state.
		if (state != "Closed")
			ChangeState("Closed", (int)StatePriority.Normal);
	}

	/// <summary>
	/// 侵入したプレイヤーの管理
	/// </summary>
	/// <param name="target"></param>
	internal virtual void OnTriggerEnter(Collider target)
	{
		// Any collider entering a trigger on this object is recorded once; MonsterGenerate needs
		// at least one.
		if(!enterPlayers.Contains(target))
			enterPlayers.Add(target);
	}

	/// <summary>
	/// プレイヤーのお出掛けを検知したら登録したのを消す
	/// </summary>
	/// <param name="target"></param>
	internal virtual void OnTriggerExit(Collider target)
	{
		if(enterPlayers.Contains(target))
			enterPlayers.Remove(target);
	}

	/// <summary>
	/// trigger内にいる間
	/// </summary>
	/// <param name="target"></param>
	internal void OnTriggerStay(Collider target)
	{
	}


	/// <summary>
	/// Setup
	/// </summary>
	/// <param name="args">Arguments.<see cref="EnemyUnitCtrl.UnitArguments"/> instance</param>
	protected override void Setup(UnitArguments args)
	{
		base.Setup(args);

		// Stock is filled only for a finished building; otherwise it stays as it was.
		if (unitInfo.is_build_end)
		{
			var resources = BattleSceneCtrl.instance.battleResources.GetMonsters (unitID);

			// 生成可能なモンスターをリストアップ
			monsterStock = new List<BattleSceneResources.BattleResourceMonster> ();
			for (int i = 0; i < resources.Length; ++i) {
				var m = resources [i];

				// Each resource entry is repeated num times. Example: monster id 7 at level 2 with
				// num 3 adds three stock entries and three generator entries.
				for (int k = 0, n = m.num; k < n; ++k) {
					monsterStock.Add (m);
					generator.Add (m.monster_id, m.lv);
				}
			}
		}

		// Registration happens whether or not the building is finished.
		spManager.AddCtrl(floorID, this);

		// Trigger
		Transform search = transform.FindChild("SearchArea");
		if (search != null)
		{
			searchArea = search.GetComponent<SphereCollider>();
			searchArea.radius = unitProperty.search_range;
		}
		
		if (searchArea != null)
		{
			searchArea.enabled = true;
		}

		if (generator != null)
		{
			generator.size.x = unitInfo.x;
			generator.size.y = unitInfo.z;
		}
	}
	
	/// <summary>
	/// 障害物の設置を行わない
	/// </summary>
	protected override void CreateFence()
	{
	}


	/// <summary>
	/// 色を開いた状態に変更
	/// </summary>
	public void ChangeOpenColor()
	{
		if (targetRenderer == null)
		{
			// The renderer is looked up lazily; if no known child path exists, the colour change
			// is skipped.
			GetPortalRenderer();
		}
		
		if (targetRenderer != null)
		{
			targetRenderer.material.SetColor("_Color", activeColor);
		}
	}
	
	/// <summary>
	/// 色を閉じた状態に変更
	/// </summary>
	public void ChangeClosedColor()
	{
		if (targetRenderer == null)
		{
			GetPortalRenderer();
		}
		
		if (targetRenderer != null)
		{
			targetRenderer.material.SetColor("_Color", deactiveColor);
		}
	}
	
	/// <summary>
	/// ストックしているかどうかを返す
	/// </summary>
	public virtual bool IsStock()
	{
		if (monsterStock != null && monsterStock.Count > 0)
			return true;
		else
			return false;
	}
		
	/// <summary>
	/// Expects Setup to have found the search area; acts only while both colliders are enabled.
	/// </summary>
	public void DisableCollision(Collider col)
	{
		if (col.enabled && searchArea.enabled)
		{
			Physics.IgnoreCollision(searchArea, col, true);
		}
	}
		
	private void OnDestroy()
	{
		monsterStock.Clear();

		// Unregisters from the floor's spawn manager only while the scene controller still exists.
		BattleSceneCtrl parent = BattleSceneCtrl.instance;
		if (parent != null)
		{
			parent.summoningManager.RemoveCtrl(floorID, this);
		}
	}

	private void GetPortalRenderer()
	{
		if (targetRenderer == null)
		{
			CharacterStatus status = GetComponent<CharacterStatus>();
			
			// Tries four child paths in turn, with the level padded to two digits. For level 3 the
			// first is Bld_sum_03_prefab(Clone)/Bld_sum_03/base, followed by the msm, lsm and gsm
			// variants.
			string targetName = string.Format("Bld_sum_{0:00}_prefab(Clone)/Bld_sum_{0:00}/base", status.level);
			
			
			var target = transform.Find(targetName);
			if (target == null)
			{
				targetName = string.Format("Bld_msm_{0:00}_prefab(Clone)/Bld_msm_{0:00}/base", status.level);
				target = transform.Find(targetName);
			}
			
			if (target == null)
			{
				targetName = string.Format("Bld_lsm_{0:00}_prefab(Clone)/Bld_lsm_{0:00}/base", status.level);
				target = transform.Find(targetName);
			}
			
			if (target == null)
			{
				targetName = string.Format("Bld_gsm_{0:00}_prefab(Clone)/Bld_gsm_{0:00}/base", status.level);
				target = transform.Find(targetName);
			}
			
			if (target != null)
			{
				// Nothing is cached if no path matched, so later calls search again.
				targetRenderer = target.gameObject.GetComponent<Renderer>();
			}
		}
	}

	/// <summary>
	/// ステート: 建設完了
	/// </summary>
	private void WaitingInit()
	{
		GetPortalRenderer();
	}
	private void Waiting()
	{
		GetPortalRenderer();
	}

	/// <summary>
	/// ステート: 閉じた
	/// </summary>
	private void ClosedInit()
	{
		// カラーを戻す
		searchArea.enabled = false;
		ChangeClosedColor();
		
		// Unregisters the closed portal from its floor in the spawn manager; OnDestroy repeats
		// this call.
		spManager.RemoveCtrl(floorID, this);
	}
	private void Closed()
	{}
	
	
	
	// 召喚の門: マスター側でモンスターを生成する
	[PunRPC]
	private void GenerateMonsterMasterSide(int playerCount, int unitID, int monsterID, int lv)
	{
		// Target of the MasterClient request from MonsterGenerate. The unitID parameter, not the
		// field, is what reaches the generator.
		var spmanager = BattleSceneCtrl.instance.summoningManager;
		var monsterMaster = Worker.WorkerMasterData.instance.monsterMaster;
		var checker = BattleSceneCtrl.instance.summoningManager.legendalyChecker;

		// 想定外
		if (!monsterMaster.ContainsKey(monsterID))
			return;
		
		// レジェンドは同じフロアに一体まで
		if(monsterMaster[monsterID].legend && checker.Contains(floorID))
			return ;

		// Once a legend is generated its floor is recorded, so a later legend request for that
		// floor returns early above.
		if (spmanager.isGeneratable(floorID))
		{
			generator.GenerateMonster(unitID, monsterID, lv);
			if (monsterMaster.ContainsKey(monsterID) && monsterMaster[monsterID].legend)
			{
				checker.Add(floorID);
			}
		}
	}

	/// <summary>
	/// 召喚門にストックしてるモンスターの個数を取得
	/// </summary>
	/// <returns></returns>
	public int GetMonsterStock() {
		return monsterStock.Count;
	}

	/// <summary>
	/// 召喚門でアクティブなモンスターの個数を取得
	/// </summary>
	/// <returns></returns>
	public int GetActiveMonsterStock() {
		return activeMonsterList.Count;
	}
}
