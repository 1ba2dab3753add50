/*
 * Models one placed building for the game logic. Position, facing, level, status and completion
 * timers live here, while level-dependent stats are read through a LogicUnitInfo built lazily from
 * the building master for unitType. Each command method first calls PreCommandProcessing, which
 * advances the unit to the command's time through UpdateUnit. It then checks costs and placement,
 * pays through LogicCost, writes LogicGrid and notifies UnitManager and BuildersManager.
 * UpdateUnit is the one place where finished construction or upgrading raises the level and
 * finished removal turns the unit Broken. Most virtual members return neutral defaults or
 * CommandResult.Failed for subclasses to override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Worker;

namespace TALDAREN.Logic
{
	public class LogicUnit
	{
		/// <summary>
		/// Plain carrier pairing a monster id with a count, used by SetMonsterList and the monster
		/// refining and stock getters.
		/// </summary>
		public class MonsterDesc {
			public int monster_id;
			public int num;
			public bool isLastMonsterInfo; // 劣化時にラベル表示用のフラグが変化する場合にTrue.

			public MonsterDesc() {
			}

			public MonsterDesc(int monster_id, int num) {
				this.monster_id = monster_id;
				this.num = num;
			}
		}

		/// <summary>
		/// Same shape as MonsterDesc for spells, passed to SetSpellList and returned by the spell
		/// getters.
		/// </summary>
		public class SpellDesc {
			public int spell_id;
			public int num;

			public SpellDesc() {
			}

			public SpellDesc(int spell_id, int num) {
                this.spell_id = spell_id;
				this.num = num;
			}
		}

		public class HistoryDesc {
			public int id;
			public uint num;

			public HistoryDesc() {
			}
		}

		/// <summary>
		/// Key into WorkerMasterData.buildingMaster. It must be set before unitInfoCache is first
		/// read, because that cache is built once from the value current at that moment.
		/// </summary>
		public int unitType;

		/// <summary>
		/// Set by CommandQuickFinish. UpdateUnit hands it to OnLevelChanged when the level
		/// completes, then clears it.
		/// </summary>
		public bool isQuickFinished;

		/// <summary>
		/// Raised to true by UpdateUnit on every completed construction or upgrade; this class
		/// never resets it.
		/// </summary>
		public bool isLevelChanged;
		/// <summary>
		/// Invoked by UpdateUnit after LevelUpEvent with the isQuickFinished flag, so listeners can
		/// tell a gem finish from a timed one.
		/// </summary>
		public Action<bool> OnLevelChanged;

		/// <summary>
		/// Fired through StartConstruction, which this class reaches only from UpgradeEvent inside
		/// CommandUpgrade.
		/// </summary>
		public Action OnConstructionStart;
		/// <summary>
		/// Fired through FinishConstruction when UpdateUnit completes a level and when
		/// CommandCancel stops work.
		/// </summary>
		public Action OnConstructionFinished;

		#region Cache

		/// <summary>
		/// Backing field for unitInfoCache; a unit made by the shallow Clone shares this same
		/// object.
		/// </summary>
		private LogicUnitInfo m_unitInfoCache;
		#endregion

		public LogicUnit()
		{

		}

		#region メタ情報
		/// <summary>
		/// 現在のステータス
		/// </summary>
		public LogicUnitStatus status { get; set; }
		public BuildingMaster master
		{
			// Looks up the master entry on every read, with no ContainsKey check, unlike
			// LogicUnitUtility.GetBuildingMaxNum.
			get { return Worker.WorkerMasterData.instance.buildingMaster[unitType]; }
		}
		/// <summary>
		/// 最大レベル
		/// </summary>
		public virtual int maxLv
		{
			get
			{
				// Count of level_info entries, so levels run up to this number.
				return master.level_info.Length;
			}
		}

		/// <summary>
		/// MaxLvかどうか
		/// </summary>
		public virtual bool isMaxLv
		{
			get
			{
				// A level equal to or above the count of level entries counts as maxed.
				if (level >= maxLv)
					return true;
				return false;
			}
		}

		public BuildingLevelInfo nowLevelInfo
		{
			get
			{
				// Level N maps to entry N-1. With 5 entries, level 3 reads index 2, level 0 gives
				// -1 and is clamped to 0 below, and level 7 is capped to index 4.
				int lv = level >= maxLv ? maxLv - 1 : level - 1;
				return master.level_info[lv < 0 ? 0 : lv];
			}
		}
		public BuildingLevelInfo nextLevelInfo
		{
			get
			{
				// Entry for the level an upgrade would reach. With 5 entries, level 3 reads index
				// 3, and level 4 or higher stays at index 4.
				int lv = level + 1 >= maxLv ? maxLv - 1 : level;
				return master.level_info[lv];
			}
		}
		public BuildingLevelInfo maxLevelInfo
		{
			get
			{
				return master.level_info[maxLv - 1];
			}
		}


		/// <summary>
		/// ローカライズ済みのユニット名
		/// </summary>
		public string localizeName
		{
			get
			{
				// Each pass-through getter here reads unitInfoCache, which also copies the current
				// level into the cache before returning it.
				return unitInfoCache.localizeName;
			}
		}
		/// <summary>
		/// ユニットのデフォルトサイズ(X)
		/// </summary>
		public int defaultSizeX
		{
			get
			{
				return unitInfoCache.sizeX;
			}
		}
		/// <summary>
		/// ユニットのデフォルトサイズ(Z)
		/// </summary>
		public int defaultSizeZ
		{
			get
			{
				return unitInfoCache.sizeZ;
			}
		}
		/// <summary>
		/// ユニットのサイズ(X)
		/// </summary>
		public int sizeX
		{
			get
			{
				// Only direction 1 swaps the master dimensions. A 2 by 3 master footprint gives
				// sizeX 3 and sizeZ 2 when facing 1, and stays 2 by 3 for directions 0, 2 and 3.
				if (direction == 1)
					return unitInfoCache.sizeZ;

				return unitInfoCache.sizeX;
			}
		}
		/// <summary>
		/// ユニットのサイズ(Z)
		/// </summary>
		public int sizeZ
		{
			get
			{
				// Mirror of sizeX, so the two always describe the same rotated footprint.
				if (direction == 1)
					return unitInfoCache.sizeX;

				return unitInfoCache.sizeZ;
			}
		}
		/// <summary>
		/// ユニットの建設時間(秒)
		/// </summary>
		public int buildingTime
		{
			get
			{
				return unitInfoCache.buildingTime;
			}
		}
		/// <summary>
		/// アップグレードするために必要なオブリメ石のレベル(0なら制限なし)
		/// </summary>
		public uint upgradeTriggerLv
		{
			get
			{
				// Comes from the next level's townhall_lv, which HaveNeedTownhallLvForUpgrade
				// compares against the highest BrisanixStone level.
				return unitInfoCache.upgradeTriggerLv;
			}
		}
		/// <summary>
		/// アップグレードにかかる時間(秒)
		/// </summary>
		public int upgradeTime
		{
			get
			{
				// The next level's creation_time; BuildSub also uses this value as a new
				// building's duration.
				return unitInfoCache.upgradeTime;
			}
		}

		/// <summary>
		/// 撤去にかかる時間(秒)
		/// </summary>
		public int removeTime
		{
			get
			{
				// Always read from level entry 0, whatever the current level.
				return unitInfoCache.removeTime;
			}
		}

		/// <summary>
		/// タイル代
		/// </summary>
		public int floorCost
		{
			get
			{
				return unitInfoCache.floorCost;
			}
		}
		/// <summary>
		/// ユニットの描画に使うテクスチャ群
		/// </summary>
		public UIAtlas atlas
		{
			get
			{
				return unitInfoCache.atlas;
			}
		}
        /// <summary>
        /// アトラス名取得
        /// </summary>
        public string inventoryAtlasName
        {
            get
            {
                // Unlike most getters here, this reads nowLevelInfo from the unit's own master
                // rather than from unitInfoCache.
                return nowLevelInfo.inventoryAtlasName;
            }
        }
        /// <summary>
        /// スプライト名取得
        /// </summary>
        public string inventorySpriteName
        {
            get
            {
                return nowLevelInfo.inventorySpriteName;
            }
        }
		/// <summary>
		/// ユニットの描画に使う画像名
		/// </summary>
		public string spriteName
		{
			get
			{
				return unitInfoCache.spriteName;
			}
		}
		/// <summary>
		/// 起動範囲
		/// </summary>
		public float searchRange
		{
			get
			{
				return unitInfoCache.searchRange;
			}
		}
		/// <summary>
		/// 攻撃一番遠い距離
		/// </summary>
		public float maxAtkRange
		{
			get
			{
				return unitInfoCache.maxAtkRange;
			}
		}
		/// <summary>
		/// 攻撃一番近い距離
		/// </summary>
		public float minAtkRange
		{
			get
			{
				return unitInfoCache.minAtkRange;
			}
		}


		/// <summary>
		/// 表示範囲
		/// マウス操作とかのために、広めにとった攻撃範囲
		/// </summary>
		public float effectMaxRange
		{
			get
			{
				// Building type codes 103 and 300 use the search range and 500 uses the radius;
				// every other type falls back to the farthest attack distance.
				switch (buildingType)
				{
				case 103: return unitInfoCache.searchRange;
					case 300: return unitInfoCache.searchRange;
					case 500: return unitInfoCache.radius;
					default: return maxAtkRange;
				}
			}
		}
		/// <summary>
		/// 表示範囲
		/// マウス操作とかのために、広めにとった攻撃範囲
		/// </summary>
		public float effectMinRange
		{
			get
			{
				// The switch holds only a default, so every type returns minAtkRange.
				switch (buildingType)
				{
					default: return minAtkRange;
				}
			}
		}


		/// <summary>
		/// ユニットのX座標
		/// </summary>
		public int x { get; protected set; }    // 先頭X,Z
		/// <summary>
		/// ユニットのZ座標
		/// </summary>
		public int z { get; protected set; }

		/// <summary>
		/// Only stores the origin; callers update LogicGrid themselves, as CommandMove and
		/// Construct do.
		/// </summary>
		public void SetPosition(int x, int z)
		{
			this.x = x;
			this.z = z;
		}

		public void GetPosition(out int x, out int z)
		{
			x = this.x;
			z = this.z;
		}

		/// <summary>
		/// ユニットの種類
		/// </summary>
		public int buildingType
		{
			get
			{
				// Type code read from the master, distinct from unitType, which is the master key.
				return unitInfoCache.buildingType;
			}
		}

		public Cost upgradeCost
		{
			get
			{
				return unitInfoCache.upgradeCost;
			}
		}
		public Cost removeCost
		{
			get
			{
				return unitInfoCache.removeCost;
			}
		}
		public int boostTime
		{
			get
			{
				return unitInfoCache.boostTime;
			}
		}
		public Cost boostCost
		{
			get
			{
				return unitInfoCache.boostCost;
			}
		}
		public Cost rearmCost
		{
			get
			{
				return unitInfoCache.rearmCost;
			}
		}

		public Cost sellPayback
		{
			get
			{
				return unitInfoCache.sellPayback;
			}
		}

		/// <summary>
		/// ユニットのID
		/// </summary>
		public int unitID
		{
			get;
			set;
		}

		/// <summary>
		/// ユニットのレベル (0.. , -1:未所持/未建設)
		/// </summary>
		public int level
		{
			get;
			set;
		}

		/// <summary>
		/// 向き (0 , 1 , 2 , 3)
		/// </summary>
		public int direction { get; set; }

		public bool isDestroyed
		{
			get;
			set;
		}

		/// <summary>
		/// 完成時刻
		/// </summary>
		public long buildCompleteTime
		{
			get;
			set;
		}

		/// <summary>
		/// 解体完了時刻
		/// </summary>
		public long removeCompleteTime
		{
			get;
			set;
		}

		/// <summary>
		/// ブースト開始時刻
		/// </summary>
		public long boostStartTime
		{
			get;
			set;
		}

		/// <summary>
		/// ブースト終了時刻
		/// </summary>
		public long boostEndTime
		{
			get;
			set;
		}

		/// <summary>
		/// 資源の溜まっている時間 (sec)
		/// </summary>
		public long resourceStockedSec
		{
			get;
			set;
		}

		/// <summary>
		/// 最後にRearmした時刻
		/// </summary>
		public long lastResourceCollectedTime
		{
			get;
			set;
		}

		/// <summary>
		/// 最後に更新を行った時刻
		/// </summary>
		public long lastUpdateTime
		{
			get;
			set;
		}

        /// <summary>
        /// Indexed by the integer value of ResourceType, so only values 0 to 4 fit; a larger value
        /// throws IndexOutOfRangeException in SetStock or GetStock.
        /// </summary>
        long[] tmpResourceStock = new long[5];

		/// <summary>
		/// オーバーライドして使って
		/// </summary>
		/// <param name="resourceType"></param>
		/// <param name="v"></param>
		public virtual void SetStock(ResourceType resourceType, long v)
		{
			tmpResourceStock[(int)resourceType] = v;
		}

		/// <summary>
		/// オーバーライドして使って
		/// </summary>
		/// <param name="resourceType"></param>
		public virtual long GetStock(ResourceType resourceType)
		{
			return tmpResourceStock[(int)resourceType];
		}

		/// <summary>
		/// オーバーライドして使って
		/// </summary>
		/// <param name="resourceType"></param>
		public virtual long GetCapacity(ResourceType resourceType)
		{
			// Base units hold no capacity and report 0.
			return 0;
		}

		/// <summary>
		/// オーバーライドして使って
		/// </summary>
		/// <param name="resourceType"></param>
		public virtual long GetTmpCapacity(ResourceType resourceType)
		{
			return 0;
		}

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		/// <param name="monsters"></param>
		public virtual void RestoreMonsterCamp(GameServer.Protocol.UserUnitsList.Monsters monsters) { }

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		/// <param name="monsters"></param>
		public virtual void SetMonsterList(LogicUMonsterCamp.ListType type, MonsterDesc[] monsters) { }

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		public virtual long GetRefiningStartTime()
		{
			return 0;
		}

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		/// <param name="time"></param>
		public virtual void SetRefiningStartTime(long time)
		{
		}

        public virtual List<MonsterDesc> GetRefiningMonsters()
        {
            // The base returns null rather than an empty list, so callers must check for null
            // unless a subclass overrides this.
            return null;
        }

        public virtual int GetRefiningLeftTime()
        {
            return 0;
        }

        public virtual int GetTotalRefiningLeftTime()
        {
            return 0;
        }

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		public virtual List<MonsterDesc> GetStockedMonsters()
		{
			return null;
		}

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		/// <param name="spells"></param>
		public virtual void RestoreSpellFactory(GameServer.Protocol.UserUnitsList.Spells spells) { }

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		/// <param name="type"></param>
		/// <param name="spells"></param>
		public virtual void SetSpellList(LogicUSpellFactories.ListType type, SpellDesc[] spells) { }

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		public virtual long GetRefiningSpellStartTime()
		{
			return 0;
		}

		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		public virtual void SetRefiningSpellStartTime(long time) { }

		public virtual List<SpellDesc> GetRefiningSpells()
		{
			return null;
		}

		public virtual List<SpellDesc> GetStockedSpells()
		{
			return null;
		}

        public virtual int GetRefiningSpellLeftTime()
        {
            return 0;
        }

        public virtual int GetTotalRefiningSpellLeftTime()
        {
            return 0;
        }


		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		public virtual void RestoreEnhancer(GameServer.Protocol.UserUnitsList.Enhancer enhancer)
		{
		}

		public virtual int GetResearchId()
		{
			return 0;
		}

		/// <summary>
		/// リサーチ種別を取得
		/// </summary>
		/// <returns>リサーチ種類, 該当なしの場合は-1</returns>
		public virtual int GetResearchType()
		{
			return 0;
		}

		public virtual int GetResearchLeftTime()
		{
			return 0;
		}

		public virtual long GetUpgradeStartTime()
		{
			return 0;
		}

		public virtual long GetUpgradeEndTime()
		{
			return 0;
		}

		public virtual long GetUpgradeTime()
		{
			return 0;
		}
		/// <summary>
		/// platform側ファクトリでOverrideして使って
		/// </summary>
		public virtual void RestoreForge(GameServer.Protocol.UserUnitsList.Forge forge) { }


		/// <summary>
		/// 召喚プレイヤーステータスを復元する.
		/// </summary>
		/// <param name="summon_player_status">召喚プレイヤーステータス</param>
		public virtual void RestoreSummonPlayerStatus(TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS summon_player_status) { }

		/// <summary>
		/// 召喚プレイヤーステータスを取得する.
		/// </summary>
		/// <returns>召喚プレイヤーステータス</returns>
		public virtual TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS GetSummonPlayerStatus()
		{
			// Returns null unless overridden.
			return null;
		}

		/// <summary>
		/// ユニットを今すぐ完成出来る残エネルギー
		/// </summary>
		public virtual int freeGem
		{
			// The setter discards values, so the base always reports 0.
			get { return 0; }
			set { }
		}

		/// <summary>
		/// 破壊されたあと即退避するかどうか
		/// </summary>
		public virtual bool isDestroySkip
		{
			get { return false; }
			set { }
		}



		/// <summary>
		/// 稼働率(=進捗情報？)を返す
		/// </summary>
		public virtual UnitProgressState GetProgressState(bool isFirstGet)
		{
			return null;
		}

		/// <summary>
		/// Reopen/Resume時に呼ばれ、施設状態を再計算してくれる
		/// </summary>
		public virtual void RefreshStatus()
		{
			// Do override.
		}




		/// <summary>
		/// ブースト中かどうか
		/// </summary>
		//boostStartTime不使用
		public virtual bool CanBoost()
		{
			return false;
		}
		/// <summary>
		/// ブーストの残り時間
		/// </summary>
		public virtual int boostTimeLeft
		{
			get { return 0; }
		}

		/// <summary>
		/// ブースト中
		/// </summary>
		public virtual bool isBoosting
		{
			// Derived from boostTimeLeft, which is 0 in the base, so this is false unless a
			// subclass overrides boostTimeLeft.
			get { return boostTimeLeft > 0; }
		}

		/// <summary>
		/// 兵舎を訓練中かどうか
		/// </summary>
		public virtual bool isUsed
		{
			get { return false; }
			set { }
		}

		public virtual void Recycle()
		{
			// Do override.
		}

		/// <summary>
		/// 建設中のビルダーのボーナスが適用されるかどうか
		/// </summary>
		public bool isBuilderWorking
		{
			// True in the three timed work states: removal, first construction and upgrade.
			get { return status == LogicUnitStatus.Removing || status == LogicUnitStatus.UnderConstruction || status == LogicUnitStatus.Upgrading; }
		}


		/// <summary>
		/// 情報を取得した際にコールされる
		/// </summary>
		public virtual void OnGetInfo()
		{
			// Do override.
		}


		/// <summary>
		/// シャローコピー
		/// </summary>
		/// <returns></returns>
		public LogicUnit Clone()
		{
			// MemberwiseClone copies fields only, so the clone shares the LogicUnitInfo cache, the
			// stock array, aDefaultActiveMenus and the event delegates with the original.
			return (LogicUnit)this.MemberwiseClone();
		}

		protected LogicUnitInfo unitInfoCache
		{
			get
			{
				// Built once from the master for the unitType current at the first read; later
				// changes to unitType keep the existing cache.
				if (m_unitInfoCache == null)
				{
					var master = WorkerMasterData.instance.buildingMaster[unitType];

					var info = new LogicUnitInfo();
					info.Initialize(master);

					if (info != null)
						m_unitInfoCache = info;
				}

				// Synced on every read so that level-dependent getters of LogicUnitInfo see this
				// unit's current level.
				m_unitInfoCache.level = level;

				return m_unitInfoCache;
			}
		}

		protected bool PreCommandProcessing(long time)
		{
			if (unitInfoCache == null)
				return false;

			// Brings timers up to the command's time before the command inspects status. A command
			// issued after a construction finished therefore sees the unit as Normal at its new
			// level.
			UpdateUnit(time);

			return true;
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public virtual CommandResult CommandMove(CommandMoveArgs args)
		{
			// Placement is checked with the requested orientation before anything is freed, so a
			// failed move leaves the grid and the unit untouched.
			if (!PreCommandProcessing(args.time))
				return CommandResult.Failed;

			if (!CanPlaceUnit(args.x, args.z, args.orientation))
				return CommandResult.Failed;

			// Freed with the current sizeX and sizeZ, which still reflect the old direction. The
			// direction must change only after this step, or a rotated unit would free the wrong
			// cells.
			LogicGrid.instance.Free(x, z, sizeX, sizeZ);

			SetPosition(args.x, args.z);
			this.direction = args.orientation;

			// Occupies the new footprint using sizes recomputed from the new direction.
			LogicGrid.instance.PlaceUnit(x, z, sizeX, sizeZ, unitID);

			LogicLog.Log("Logic: UnitID = " + unitID + " Move to (" + x + ", " + z + ")");

			UpdateUnit(args.time);

			// The status notification comes after the grid and timers are updated.
			UnitManager.instance.OnUnitStatusChanged(unitID);

			return CommandResult.Success;
		}

		// カスタム
		public virtual CommandResult CommandMoves(Brisanix.Logic.CommandMovesArgs args, Unit unit)
		{
			if (!PreCommandProcessing(args.time))
				return CommandResult.Failed;

			// Position and facing come from the passed Unit, not from args. The grid cells are
			// written directly, with no CanPlaceUnit or Free step before them and no UnitManager
			// notification after.
			SetPosition(unit.gridX, unit.gridZ);
			this.direction = unit.direction;

			LogicGrid.instance.PlaceUnit(x, z, sizeX, sizeZ, unitID);

			LogicLog.Log("Logic: UnitID = " + unitID + " Move to (" + x + ", " + z + ")");

			UpdateUnit(args.time);

			return CommandResult.Success;
		}


		/// <summary>
		/// アップグレード開始
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandUpgrade(CommandUpgradeArgs args)
		{
			if (!PreCommandProcessing(args.time))
				return CommandResult.Failed;

			// CanUpgradeUnit covers the level cap, the BrisanixStone level, storage, Normal status
			// and funds; any result other than Success fails without paying.
			if (CanUpgradeUnit() != CostActionCheckResult.Success)
				return CommandResult.Failed;

			// Paid before the timer is set. upgradeCost and upgradeTime both read the next level
			// entry, since level has not changed yet.
			LogicCost.Pay(upgradeCost);

			// Completion time in seconds from the command time: time 1000 with upgradeTime 60
			// gives 1060. UpdateUnit raises the level once that time is reached.
			buildCompleteTime = args.time + upgradeTime;

			status = LogicUnitStatus.Upgrading;
			// UpgradeEvent runs StartConstruction, which fires OnConstructionStart.
			UpgradeEvent(args.time);

			return CommandResult.Success;
		}

		/// <summary>
		/// キャンセル
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandCancel(CommandCancelArgs args)
		{
			if (!PreCommandProcessing(args.time))
				return CommandResult.Failed;

			// 壊れる
			switch (status)
			{
				case LogicUnitStatus.UnderConstruction:
				case LogicUnitStatus.Temporary:
					status = LogicUnitStatus.Broken;
					break;

				case LogicUnitStatus.Upgrading:
					status = LogicUnitStatus.Normal;
					break;

				default:
					return CommandResult.AlreadyFinished;
			}

			// Fires OnConstructionFinished before the refund is added.
			FinishConstruction();

			//建設キャンセル払い戻し
			Cost cancelPayback = unitInfoCache.cancelPayback;
			// The refund is the next level's creation cost times building_cancel_return_ratio,
			// computed at the current level. At level 0 or below, that is level entry 0's cost.
			Singleton<LogicResource>.instance.Add(cancelPayback.type, cancelPayback.value);

			// Flags BuildersManager before freeing the builder held under args.unitID.
			SingletonMonoBehaviour<BuildersManager>.instance.isCanceled = true;
			SingletonMonoBehaviour<BuildersManager>.instance.ReleaseBuilder(args.unitID);

			UpdateUnit(args.time);

			return CommandResult.Success;
		}

		/// <summary>
		/// 収集
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandCollect(CommandCollectArgs args)
		{
			return CommandResult.Failed;
		}

		public virtual CommandResult CommandRemove(CommandRemoveArgs args)
		{
			return CommandResult.Failed;
		}

		public virtual CommandResult CommandRemoveCancel(CommandRemoveCancelArgs args)
		{
			return CommandResult.Failed;
		}


		/// <summary>
		/// 短縮
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandQuickFinish(CommandQuickFinishArgs args)
		{
			if (!PreCommandProcessing(args.time))
				return CommandResult.Failed;

			// GetRemainTime returns 0, or -1 once the completion time has passed, so nothing is
			// charged for finished work.
			if (GetRemainTime(args.time) <= 0)
				return CommandResult.AlreadyFinished;

			// The gem price comes from LogicCost for this unit's state; a failed payment leaves
			// the timers unchanged.
			long needGem = LogicCost.GetNeedGemForQuickFinish(this);

			if (!LogicCost.Pay(ResourceType.Gem, needGem))
				return CommandResult.Failed;

			// Removal finishes through removeCompleteTime and everything else through
			// buildCompleteTime, matching how GetRemainTime picks its timer.
			if (status == LogicUnitStatus.Removing)
				removeCompleteTime = args.time;
			else
				buildCompleteTime = args.time;

			isQuickFinished = true;
			SingletonMonoBehaviour<BuildersManager>.instance.ReleaseBuilder(args.unitID);

			// Because the completion time now equals args.time, this call finishes the work at
			// once. A construction or upgrade gains its level with OnLevelChanged(true), and a
			// removal becomes Broken.
			UpdateUnit(args.time);

			return CommandResult.Success;
		}

		/// <summary>
		/// 売却
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandSell(CommandSellArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// ブースト
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandBoost(CommandBoostArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// ユニットを更新する
		/// </summary>
		/// <param name="time"></param>
		public virtual bool UpdateUnit(long time)
		{
			// Elapsed seconds, capped at one year by Span; here it only serves to detect a clock
			// that went backwards.
			int span = Span(lastUpdateTime, time);
			if (span < 0)   // マイナスを計算しそうになったら
			{
				LogicLog.LogWarning("Last Update Time > Current Time");
				// Returns without touching lastUpdateTime, so a later call with a newer time still
				// processes the unit.
				return false;
			}

			switch (status)
			{
				case LogicUnitStatus.UnderConstruction:     // 完成した？
				case LogicUnitStatus.Upgrading:         // アップグレード完了した？
					// Also true when the completion time is already past, where GetRemainTime
					// returns -1.
					if (GetRemainTime(time) <= 0)
					{
						// One level per completion: a unit at level 2 finishing an upgrade becomes
						// level 3 and Normal.
						level++;
						status = LogicUnitStatus.Normal;
						isLevelChanged = true;
						// The order is LevelUpEvent, OnLevelChanged, FinishConstruction, then
						// UnitManager. isQuickFinished is cleared last so that OnLevelChanged
						// still sees it.
						LevelUpEvent(time);

						if (OnLevelChanged != null)
							OnLevelChanged(isQuickFinished);

						FinishConstruction();

						UnitManager.instance.OnUnitStatusChanged(unitID);
						isQuickFinished = false;
					}

					break;

				case LogicUnitStatus.Removing:              // 解体完了した？
					if (GetRemainTime(time) <= 0)
					{
						// A finished removal ends as Broken with no level change.
						status = LogicUnitStatus.Broken;

						UnitManager.instance.OnUnitStatusChanged(unitID);
					}

					break;
			}

			// Stamped only when the span was not negative.
			lastUpdateTime = time;

			return true;
		}

		/// <summary>
		/// 新設
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public virtual CommandResult CommandBuild(CommandBuildArgs args)
		{
			return BuildSub(args);
		}

		protected CommandResult BuildSub(CommandBuildArgs args)
		{
			// Sets unitType before the first cost read, so a cache built here uses the new master;
			// Construct sets it again.
			unitType = args.buildingID;

			// The build cost is level entry 0's creation cost; on failure nothing is placed.
			if (!LogicCost.Pay(unitInfoCache.buildingCost))
			{
				return CommandResult.Failed;
			}

			Construct(args.buildingID, args.x, args.z);
			// The duration comes from upgradeTime, the next level's creation_time; at level 0 or
			// below this is entry 0's time.
			buildCompleteTime = args.time + upgradeTime;
			status = LogicUnitStatus.UnderConstruction;

			UnitManager.instance.OnUnitStatusChanged(unitID);

			return CommandResult.Success;
		}

		public void Construct(int unitType, int x, int z)
		{
			this.unitType = unitType;
			SetPosition(x, z);
			// Occupies the grid with sizes from the current direction; CanPlaceUnit is not
			// consulted on this path.
			LogicGrid.instance.PlaceUnit(x, z, sizeX, sizeZ, unitID);
		}

		/// <summary>
		/// モンスターの生産開始
		/// </summary>
		public virtual CommandResult CommandRefineMonster(CommandMonsterRefineArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// モンスターの生産中止
		/// </summary>
		public virtual CommandResult CommandRefineCancelMonster(CommandMonsterCancelArgs args)
		{
			return CommandResult.Failed;
        }

		/// <summary>
		/// モンスターの生産短縮
		/// </summary>
		public virtual CommandResult CommandQuickFinishMonster(CommandMonsterQuickFinishArgs args)
		{
			return CommandResult.Failed;
        }

		/// <summary>
		/// モンスターの撤去(1体のみ)
		/// </summary>
		public virtual CommandResult CommandRemoveMonster(CommandMonsterRemoveArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// モンスターの撤去(複数指定)
		/// </summary>
		public virtual CommandResult CommandRemoveMonsters(CommandMonstersRemoveArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// スペルの生産開始
		/// </summary>
		public virtual CommandResult CommandRefineSpell(CommandSpellRefineArgs args)
		{
			return CommandResult.Failed;
        }

		/// <summary>
		/// スペルの生産中止
		/// </summary>
		public virtual CommandResult CommandRefineCancelSpell(CommandSpellCancelArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// 今のスペル生産を前払いして、現在のキューをすべて破棄する
		/// </summary>
		public virtual CommandResult CommandAllRefineCancelSpell(CommandSpellCancelArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// スペルの生産短縮
		/// </summary>
		public virtual CommandResult CommandQuickFinishSpell(CommandSpellQuickFinishArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// リサーチを開始する
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandEnhancersResearch(CommandEnhancersResearchArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// リサーチを完了する
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandEnhancersFinish(CommandEnhancersFinishArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// リサイクル
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandRecycle(CommandRecycleArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// リサイクル
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandAllRecycle(CommandAllRecycleArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// 罠解除
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult CommandCheatsBreakingTraps(CommandCheatsBreakingTrapsArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// 鍛造
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public virtual CommandResult CommandForging(Brisanix.Logic.CommandForgingArgs args)
		{
			return CommandResult.Failed;
		}

		/// <summary>
		/// 鍛造短縮
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public virtual CommandResult CommandForgingQuickFinish(Brisanix.Logic.CommandForgingQuickFinishArgs args)
		{
			return CommandResult.Failed;
		}


		/// <summary>
		/// t1からt2のspan(sec)を返す .. 31536000sec / 365days
		/// </summary>
		public static int Span(long from, long to)
		{
			// From 100 to 160 gives 60, and from 160 to 100 gives -1. A gap longer than 31536000
			// seconds is cut to that value, so the cast to int cannot overflow.
			long span = to - from;

			if (span < 0)
				return -1;

			if (span > 31536000)
				span = 31536000;

			return (int)span;
		}

		/// <summary>
		/// 指定エリアに設置できるかどうか
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <param name="ori"></param>
		/// <returns></returns>
		public virtual bool CanPlaceUnit(int x, int z, int ori)
		{
			// Only orientation 1 swaps master X and Z, matching sizeX and sizeZ.
			int w = ori != 1 ? unitInfoCache.sizeX : unitInfoCache.sizeZ;
			int h = ori != 1 ? unitInfoCache.sizeZ : unitInfoCache.sizeX;

			return LogicGrid.instance.CanPlaceUnit(x, z, w, h, unitID);
		}

		public static bool CanPlaceTmpUnit(int x, int z, int unitType)
		{
			var master = WorkerMasterData.instance.buildingMaster[unitType];
			// Uses the unrotated master sizes and -1 in place of a unit id.
			return LogicGrid.instance.CanPlaceUnit(x, z, master.size_x, master.size_z, -1);
		}

		/// <summary>
		/// ユニットがアップグレードできるかどうか
		/// costActionResult = LOGIC_COST_ACTION_RESULT_TYPE
		/// </summary>
		/// <returns></returns>
		public virtual CostActionCheckResult CanUpgradeUnit()
		{
			// Checks run in a fixed order and the first failing one decides the result. A maxed
			// unit that is also Upgrading reports MaxLevel, not StatusNotNormal.
			if (level >= unitInfoCache.maxLv)
				return CostActionCheckResult.MaxLevel;

			Cost cost = upgradeCost;

			if (!unitInfoCache.HaveNeedTownhallLvForUpgrade(level))
				return CostActionCheckResult.NotEnoughTownhallLv;

			// Storage capacity is checked before status and current funds, so a cost above storage
			// reports NotEnoughStorage even while the unit is busy.
			if (!Singleton<LogicResource>.instance.HasResourceCapacityToPay(cost))
				return CostActionCheckResult.NotEnoughStorage;

			if (status != LogicUnitStatus.Normal)
				return CostActionCheckResult.StatusNotNormal;

			if (Singleton<LogicResource>.instance.HasResource(upgradeCost))
				return CostActionCheckResult.Success;

			return CostActionCheckResult.NotEnoughResource;
		}

		/// <summary>
		/// ユニットが建設できるかどうか
		/// </summary>
		/// <returns></returns>
		public static bool CanConstruct(int unitType)
		{
			var master = WorkerMasterData.instance.buildingMaster[unitType];

			// Only the affordability of the master's buildingCost is tested here.
			if (!Singleton<LogicResource>.instance.HasResource(master.buildingCost))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// ユニットが解体できるかどうか
		/// costActionResult = LOGIC_COST_ACTION_RESULT_TYPE
		/// </summary>
		/// <returns></returns>
		public virtual CostActionCheckResult CanRemove()
		{
			// The remove cost is level entry 0's remove cost, independent of the current level.
			if (Singleton<LogicResource>.instance.HasResource(unitInfoCache.removeCost))
				return CostActionCheckResult.Success;

			return CostActionCheckResult.NotEnoughResource;
		}

		/// <summary>
		/// 施設の工事残り時間
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public long GetRemainTime(long time)
		{
			// Removal uses its own timer. Every other status reads buildCompleteTime, even Normal,
			// where a past value yields -1.
			long completeTime = status == LogicUnitStatus.Removing ? removeCompleteTime : buildCompleteTime;
			return Span(time, completeTime);
		}

		/// <summary>
		/// 施設の工事残り時間 (比率)
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public float GetNormalizedRemainTime(long time)
		{
			var remainTime = GetRemainTime(time);
			// The denominator is removeTime for removals and upgradeTime otherwise, both in
			// seconds.
			var totalTime = (float)(status == LogicUnitStatus.Removing ? unitInfoCache.removeTime : upgradeTime);

			// A long divided by a float gives a float: 30 seconds left of 120 gives 0.25. A past
			// deadline gives -1 over the total, which is clamped to 0 below.
			var retVal = remainTime / totalTime;

			if (retVal < 0)
				return 0;

			return retVal;
		}

		/// <summary>
		/// ユニットのステータスを取得する
		/// </summary>
		/// <returns></returns>
		public LogicUnitStatus GetStatus()
		{
			return status;
		}

        // 建設モードで表示するメニューを開く時に利用
        public int[][] aDefaultActiveMenus;
        public int[] GetDefaultActiveMenus(int modeNo)
        {
            // Expects aDefaultActiveMenus to be assigned with an entry at modeNo; this class never
            // fills it.
            return aDefaultActiveMenus[modeNo];
        }

        /// <summary>
        /// メニュー構成の取得
        /// コマンド for CmdCtrl / UI
        /// </summary>
        /// <returns>建設モード</returns>
        public virtual int[] GetActiveMenu(int modeNo)
        {
            // The base menu always holds the single command 0, whatever modeNo is; capacity 6 only
            // presizes the list.
            List<int> commands = new List<int>(6);

            commands.Add(0);

            return commands.ToArray();
        }

        /// <summary>
        /// Level up時のイベント
        /// </summary>
        protected virtual void LevelUpEvent(long time)
        {
        }

        /// <summary>
        /// Upgrade時のイベント
        /// </summary>
        protected virtual void UpgradeEvent(long time)
        {
            // Overrides that skip the base call also skip OnConstructionStart for upgrades.
            StartConstruction();
        }

        /// <summary>
        /// Construct start時のイベント
        /// </summary>
        protected virtual void StartConstruction()
        {
            if (OnConstructionStart != null)
                OnConstructionStart();
        }
        /// <summary>
        /// Construct finish時のイベント
        /// </summary>
        protected virtual void FinishConstruction()
        {
            if (OnConstructionFinished != null)
                OnConstructionFinished();
        }

		/// <summary>
		/// オブジェクト移動系のコマンド取得
		/// </summary>
		/// <returns>受け取った時のみ実行する</returns>
		public virtual int[] GetObjectEditModeActiveMenu()
		{
			List<int> commands = new List<int>();

			// The base edit menu holds the single command 5.
			commands.Add(5);

			return commands.ToArray();
		}

		/// <summary>
		/// 劣化前処理
		/// </summary>
		/// <returns></returns>
		public virtual CommandResult UpgradePreProcess()
		{
			// The base always reports success.
			return CommandResult.Success;
		}
		#endregion
	}








}
