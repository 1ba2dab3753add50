/*
 * Runs an enemy's behaviour state machine in step across networked clients. Each Update refreshes
 * the shared clock, samples the local player's stats into a score vector and advances one
 * hand-driven coroutine by a single step. That coroutine first agrees on a time origin: the
 * earliest reported server time and the largest ping. It then walks states from a
 * SyncroStateTable, running enter, action and leave lists, and picks the next state through
 * weighted branches drawn from an RNG seeded the same way on every client. Before each state
 * change every client broadcasts a binary packet over Photon RPC; once every human player's packet
 * for the same execute count is in (or speculative mode accepts a partial set), the packet with
 * the highest target score sets the next start time, the enemy's position and the unit changes
 * that become navigation obstacles.
 */
using Apex.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Expects ActorCtrl, CharacterStatus, Arm and Animator on the same GameObject, since Awake and
/// later calls use them without null checks; Setup must supply a table before the state coroutine
/// leaves its first wait.
/// </summary>
public class SyncroState : Photon.MonoBehaviour {
	private static ConditionCompareOp<int> compareInt;
	private static ConditionCompareOp<uint> compareUint;
	private static ConditionCompareOp<float> compareFloat;
	internal Trigger triggerDied = new Trigger();
	internal Trigger triggerWithdraw = new Trigger();
	internal Trigger triggerCondition = new Trigger();
	/// <summary>
	/// Fixed-point scales. Scores use 256 steps per unit and are capped at 32767 when sent, so
	/// scores above about 128 saturate. Positions use 32 steps per unit, so a short covers roughly
	/// ±1024 units at 1/32 precision. Rotations use 64 steps per degree, so 0 to 360 degrees fits a
	/// short.
	/// </summary>
	internal FixedInt fixedScoreCalc = new FixedInt (256);
	internal FixedInt fixedPosCalc = new FixedInt (32);
	internal FixedInt fixedRotCalc = new FixedInt (64);
	internal SyncroStateTable table;
	internal SyncroStateSetting setting;
	/// <summary>
	/// Name-to-enum lookups filled once by StaticInitalize; they stay null until it runs.
	/// </summary>
	internal static Dictionary<string, SyncroStateDefine.DamageStage> damageStageDictionary;
	public static Dictionary<string, SyncroStateDefine.MotionKind> motionKindDictionary;
	internal static Dictionary<string, SyncroStateDefine.EffectPosition> effectPositionDictionary;
	internal static Dictionary<string, SyncroStateDefine.AnimationEventName> animationEventDictionary;
	public static Dictionary<string, SyncroStateDefine.TargetParam> valuesDictionary;
	public static Dictionary<string, CommonDefine.Condition> conditionDictionary;
	public static Dictionary<string, CharacterStatus.Status> statusDictionary;
	/// <summary>
	/// Maps each condition to the status flags whose name matches it ignoring case; UpdateParameter
	/// turns matches into bits of conditionMask.
	/// </summary>
	public static Dictionary<CommonDefine.Condition, CharacterStatus.Status> StatusConditionDictionary;
	public static Dictionary<string, TimerID> timerDictionoary;
	protected MotionSet[] motionSets;
	protected AttackAreaActivator attackAreaActivator;
	/// <summary>
	/// Units spawned or removed since the last SyncParam; SyncParam packs both into the outgoing
	/// common block and clears them.
	/// </summary>
	private List<Unit> spawnUnit = new List<Unit>();
	private List<int> removeUnit = new List<int>();
	// 遅延が大きいとアクションがキャンセルされてしまうため、遅延したら少しフェードさせる
	public float interruptFadeTime = 0.25f;
	public float animationFadeTime = 0.25f;

	internal Context context;
	/// <summary>
	/// Inputs for CalcScore, indexed like TargetParam; UpdateParameter writes slots 0 to 6, so that
	/// enum needs at least seven members.
	/// </summary>
	float[] values;
	internal int floorID;
	internal Vector3 floorCenter;
	internal int HP {
		get;
		set;
	}
	internal int MaxHP {
		get;
		set;
	}
	/// <summary>
	/// Derived from status only when not withdrawn, so a withdrawn character never counts as died.
	/// </summary>
	internal bool died {
		get;
		set;
	}
	internal bool withdraw {
		get;
		set;
	}
	/// <summary>
	/// Bit n is set when the condition with value n (modulo 32) has all its mapped status flags
	/// active.
	/// </summary>
	internal uint conditionMask {
		get;
		set;
	}
	/// <summary>
	/// Damage accumulated by OnDamage. stateDamage is cleared by CheckNeedSync when the last action
	/// of a state sends a sync; nothing in this class resets floorDamage.
	/// </summary>
	protected int stateDamage {
		get;
		set;
	}
	protected int floorDamage {
		get;
		set;
	}
	internal SyncroStateDefine.DamageStage damageStage;
	internal int attackNo;
	internal int skillNo;
	internal SyncroStateDefine.Direction direction;
	internal int navigate;
	internal int walkSpeed;
	/// <summary>
	/// One client's reported server timestamp and ping, collected by RequestSyncServerTime.
	/// </summary>
	protected class ServerTime {
		public int time;
		public int rtt;
		public ServerTime() {
		}
	}
	/// <summary>
	/// Latest raw server timestamp in milliseconds, refreshed each Update.
	/// </summary>
	protected int serverTime;
	/// <summary>
	/// Earliest server timestamp reported by any player; subtracting it gives the shared clock
	/// updateTime.
	/// </summary>
	protected int syncServerTime;
	/// <summary>
	/// Largest reported ping in milliseconds; it feeds syncHesitateTime.
	/// </summary>
	protected int maxRtt;
	/// <summary>
	/// False until InitSyncServerTime runs; while false, ExecState starts ExecSyncTime instead of
	/// the state coroutine.
	/// </summary>
	protected bool isSyncTime;
	/// <summary>
	/// Shared clock in milliseconds: serverTime minus syncServerTime, or replay time converted to
	/// milliseconds.
	/// </summary>
	internal int updateTime;
	/// <summary>
	/// Minimum delay in milliseconds before a non-start, non-interrupt state begins, and the wait
	/// before asking for a speculative response. It starts at 1000, and ExecSyncTime raises it to
	/// 1.25 times the largest ping when that is bigger.
	/// </summary>
	protected int syncHesitateTime;
	/// <summary>
	/// Converts seconds to milliseconds at 1000 steps per unit.
	/// </summary>
	protected static FixedInt convertTime = new FixedInt (1000);
	internal NavigationPathFinder pathFinder;
	internal ActorCtrl actor;
	internal CharacterStatus status;
	protected Arm arm;
	protected ClipChanger clipChanger;
	/// <summary>
	/// Ping-pong override slots. clipName holds the two Animator state names and clipIndex the slot
	/// with the current clip. presClip is that clip, and animatorTime is the normalized time the
	/// old clip had reached when it was replaced.
	/// </summary>
	protected double animatorTime;
	protected AnimationClip presClip;
	protected string[] clipName;
	protected int clipIndex;

	internal Animator animator;
	internal AnimatorOverrideController aoc;

	internal float animSpeed;

	internal SkillBase skillBase;
	internal EffectEventReciver effectReceiver;

	protected int playerCount;
	/// <summary>
	/// Server time reports keyed by player viewID; the first report per viewID wins.
	/// </summary>
	protected Dictionary<int, ServerTime> clientServerTime;
	// 自己情報
	internal SyncParameter mineParameter;
	// 突き合わせ情報
	internal CalcParameter calcParameter;
	// 対象者情報
	internal SyncIndividualParameter targetParameter;
	internal int targetPlayerID;
	internal ActorCtrl targetPlayer;
	// 受信情報
	// 受信情報は受信契機で処理。
	private Dictionary<int, SyncParameterData> syncParameter;
	/// <summary>
	/// Highest execute count seen from any sender, compared by subtraction.
	/// </summary>
	private int latestExecuteCount;

	/// <summary>
	/// Factories keyed by the attribute name on nested types of SyncroStateAction, built by
	/// StaticInitalize.
	/// </summary>
	private static Dictionary<string, IFactory<Condition>> conditionFactory;
	private static Dictionary<string, IFactory<Action>> actionFactory;
	private static Dictionary<string, IFactory<MotionCondition>> motionConditionFactory;

	/// <summary>
	/// Filled by ExecSyncTime from the player list at that moment.
	/// </summary>
	internal CharacterController[] playerCharacterController;
	internal CharacterController myCharacterController;
	internal PlayerCtrl[] players;

	/// <summary>
	/// Seconds to milliseconds, rounded to nearest: 0.25f gives (int)(250 + 0.5) = 250.
	/// </summary>
	public static int FloatToTime(float t) {
		return convertTime.ToFixed (t);
	}
	/// <summary>
	/// Rounds up instead: 1.6001 seconds gives 1601.
	/// </summary>
	public static int FloatToTimeRoundUp(float t) {
		return convertTime.ToFixedRoundup (t);
	}
	public static float TimeToFloat(int t) {
		return convertTime.ToFloat (t);
	}
	/// <summary>
	/// Formats milliseconds as seconds with three decimals: 1234 gives "1.234".
	/// </summary>
	public static string TimeToString(int t) {
		return convertTime.ToString (t);
	}
	/// <summary>
	/// Refreshes per-frame inputs: the live players on this enemy's floor, this enemy's HP and
	/// flags, the local player's stats and distance, and the condition bitmask. Runs every Update
	/// before ExecState, so conditions and CalcScore see current data.
	/// </summary>
	private void UpdateParameter() {
		var p = BattleSceneCtrl.instance.myPlayerStatus;
		var players = new List<PlayerCtrl> (PlayerCtrl.GetPlayerList ().ToArray ());
		this.players = players.FindAll (x => !x.status.died && x.GetFloorID () == floorID).ToArray ();
		var c = transform.position;
		HP = status._np_HP;
		MaxHP = status._np_MaxHP;
		withdraw = status.withdraw;
		died = !withdraw && status.died;
		// Slot order follows the target parameter enum; slot 6 is the straight-line distance from
		// this enemy to the local player's actor.
		values [0] = p._np_HP;
		values [1] = p._np_mp;
		values [2] = p._np_Power;
		values [3] = p._np_defence;
		values [6] = (p.actor.transform.position - c).magnitude;
		values [5] = (float)p.weaponCategory;
		values [4] = p.hate;
		conditionMask = 0;
		var s = status.status;
		foreach( var item in StatusConditionDictionary )
		{
			// Example: a condition with value 3 whose status flags are all set ORs in 1u<<3 = 8;
			// the & 0x1f keeps the shift within a uint.
			conditionMask |= ((s & item.Value) == item.Value)? 1u<<((int)item.Key & 0x1f ) : 0;
		}
	}
	/// <summary>
	/// Decodes a packet from ParamToBinary(SyncParameter), reading execute count, execute time,
	/// common block and individual block in the order they were written.
	/// </summary>
	private SyncParameter BinaryToParam(byte[] param) {
		var p = new SyncParameter ()
		{
			common = new SyncCommonParameter(),
			individual = new SyncIndividualParameter()
		};
		using (MemoryStream ms = new MemoryStream (param)) {
			using (BinaryReader br = new BinaryReader (ms)) {
				p.executeCount = br.ReadInt32 ();
				p.executeTime = br.ReadInt32 ();
				BinaryToParam (br, p.common);
				BinaryToParam (br, p.individual);
			}
		}
		return p;
	}
	/// <summary>
	/// Decodes a CalcParamToBinary packet: header, common block, then a one-byte entry count
	/// followed by that many id-tagged individual blocks.
	/// </summary>
	private CalcParameter BinaryToCalcParam(byte[] param) {
		var p = new CalcParameter ()
		{
			common = new SyncCommonParameter(),
			individual = null
		};
		using (MemoryStream ms = new MemoryStream (param)) {
			using (BinaryReader br = new BinaryReader (ms)) {
				p.executeCount = br.ReadInt32 ();
				p.executeTime = br.ReadInt32 ();
				BinaryToParam (br, p.common);
				// Entries are allocated first and filled in a second pass; a count of 0 yields an
				// empty array, not null.
				var arraySize = (int)br.ReadByte ();
				p.individual = new SyncIndividualParameterAndID[ arraySize ];
				for (int i = 0; i < arraySize; i++) {
					p.individual [i] = new SyncIndividualParameterAndID ()
					{
						data = new SyncIndividualParameter()
					};
				}
				Array.ForEach (p.individual, v => {
					BinaryToParam (br, v);
				});
			}
		}
		return p;
	}
	/// <summary>
	/// Counterpart of BinaryToCalcParam. A null individual array is written as count 0, and the
	/// count shares one byte, so only the low eight bits of the length survive.
	/// </summary>
	private byte[] CalcParamToBinary(CalcParameter cp) {
		using (MemoryStream ms = new MemoryStream ()) {
			using (BinaryWriter bw = new BinaryWriter (ms)) {
				bw.Write (cp.executeCount);
				bw.Write (cp.executeTime);
				ParamToBinary (bw, cp.common);
				if (cp.individual == null) {
					bw.Write ((sbyte)0);
				} else {
					bw.Write ((sbyte)cp.individual.Length);
					Array.ForEach (cp.individual, v => {
						ParamToBinary (bw, v);
					});
				}
				return ms.ToArray ();
			}
		}
	}
	/// <summary>
	/// Layout: int32 executeCount, int32 executeTime, the common block, then the 10-byte individual
	/// block; the speculativeExecute flag is not sent.
	/// </summary>
	private byte[] ParamToBinary(SyncParameter param) {
		using (MemoryStream ms = new MemoryStream ()) {
			using (BinaryWriter bw = new BinaryWriter (ms)) {
				bw.Write (param.executeCount);
				bw.Write (param.executeTime);
				ParamToBinary (bw, param.common);
				ParamToBinary (bw, param.individual);
				return ms.ToArray ();
			}
		}
	}
	/// <summary>
	/// Common block: three int32 values, two uint32 flag words and three int16 fixed-point
	/// coordinates, then a count byte (27 bytes so far). Each unit adds a status byte and an int32
	/// viewID, plus an int32 floor and two floats only when status is 1, so 5 or 17 bytes per unit.
	/// </summary>
	private void BinaryToParam(BinaryReader br, SyncCommonParameter param) {
		param.hp = br.ReadInt32 ();
		param.damage_in_floor = br.ReadInt32 ();
		param.damage_in_state = br.ReadInt32 ();
		param.break_flags = br.ReadUInt32 ();
		param.condition = br.ReadUInt32 ();
		param.x_pos = br.ReadInt16 ();
		param.z_pos = br.ReadInt16 ();
		param.y_rot = br.ReadInt16 ();
		// The array is created from the count byte, so it is never null here, and a count of 0
		// reads no units.
		param.units = new UnitInfo[(int)br.ReadByte ()];
		if (param.units != null) {
			for (var i = 0; i < param.units.Length; ++i) {
				param.units [i] = new UnitInfo () { 
                    status = br.ReadByte(),
                    viewID = br.ReadInt32()
                };
                // Status 1 marks a spawn carrying a position; any other status marks a removal
                // that carries only the viewID.
                if ( param.units[i].status == 1 )
                {
                    param.units [i].floorID = br.ReadInt32();
                    param.units [i].x = br.ReadSingle();
                    param.units [i].z = br.ReadSingle();
                }
            }
		}
	}
	/// <summary>
	/// Individual block, 10 bytes: int16 HP, sbyte player count, sbyte floor, int16 score, then
	/// int16 x and int16 z.
	/// </summary>
	private void BinaryToParam(BinaryReader br, SyncIndividualParameter param) {
		param.player_hp = br.ReadInt16 ();
		param.player_count = br.ReadSByte ();
		param.floorID = br.ReadSByte ();
		param.target_score = br.ReadInt16 ();
		param.x_pos = br.ReadInt16 ();
		param.z_pos = br.ReadInt16 ();
	}
	/// <summary>
	/// Prefixes the individual block with the sender's id and that sender's own execute count.
	/// </summary>
	private void BinaryToParam(BinaryReader br, SyncIndividualParameterAndID param) {
		param.id = br.ReadInt32 ();		// playerID
		param.executeCount = br.ReadInt32 ();
		BinaryToParam (br, param.data);
	}
	private void ParamToBinary(BinaryWriter bw, SyncCommonParameter param) {
		bw.Write (param.hp);
		bw.Write (param.damage_in_floor);
		bw.Write (param.damage_in_state);
		bw.Write (param.break_flags);
		bw.Write (param.condition);
		bw.Write (param.x_pos);
		bw.Write (param.z_pos);
		bw.Write (param.y_rot);
        // A null units array is sent as count 0; as with the reader, only the low eight bits of
        // the length are kept.
        bw.Write( param.units != null? (byte)param.units.Length : (byte)0 );
        if (param.units != null) {
			Array.ForEach (param.units, u => {
				bw.Write (u.status);
				bw.Write (u.viewID);
                // Must match the reader: the extra fields are written only for status 1.
                if ( u.status == 1 )
                {
                    bw.Write (u.floorID);
                    bw.Write (u.x);
                    bw.Write (u.z);
                }
            });
		}
	}
	private void ParamToBinary(BinaryWriter bw, SyncIndividualParameter param) {
		bw.Write (param.player_hp);
		bw.Write (param.player_count);
		bw.Write (param.floorID);
		bw.Write (param.target_score);
		bw.Write (param.x_pos);
		bw.Write (param.z_pos);
	}
	private void ParamToBinary(BinaryWriter bw, SyncIndividualParameterAndID param) {
		bw.Write (param.id);
		bw.Write (param.executeCount);
		ParamToBinary (bw, param.data);
	}
	/// <summary>
	/// RPC entry for packets broadcast by SyncParam; the local client also calls it directly with
	/// its own packet.
	/// </summary>
	[PunRPC]
	public void RequestStateConditionClientSide(int viewID, byte[] param) {
		RequestStateCondition (viewID, BinaryToParam (param));
	}
	/// <summary>
	/// Stores a packet under its execute count unless it is older than this client's current count.
	/// The first packet from each viewID for a count is kept, and later duplicates are dropped.
	/// </summary>
	private void RequestStateCondition(int viewID, SyncParameter param) {
		// Compared by subtraction: with latest 10 and incoming 12 the result is -2, so latest
		// becomes 12.
		if (latestExecuteCount - param.executeCount < 0) {
			latestExecuteCount = param.executeCount;
		}
		if (mineParameter.executeCount <= param.executeCount) {
			SyncParameterData sp;
			if (!syncParameter.TryGetValue (param.executeCount, out sp)) {
				sp = new SyncParameterData () {
					dict = new Dictionary<int, SyncParameter> ()
				};
				syncParameter.Add (param.executeCount, sp);
			}
			if (!sp.dict.ContainsKey (viewID)) {
				sp.dict.Add (viewID, param);
			}
		}
	}
	/// <summary>
	/// Returns the packets for executeCount when every non-bot player's viewID has one, which also
	/// ends speculative mode. While speculative mode is on, it returns whatever has arrived.
	/// Otherwise it returns null, including when nothing has arrived for that count. Also refreshes
	/// playerCount.
	/// </summary>
	protected Dictionary<int, SyncParameter> allParameterIsReady(int executeCount) {
		SyncParameterData sp;
		if (syncParameter.TryGetValue (executeCount, out sp)) {
			var players = PlayerCtrl.GetPlayerList ().FindAll (c => !c.isBot);
			this.playerCount = players.Count;
			if ( !players.Exists(p => !sp.dict.ContainsKey(p.photonView.viewID)) ) {
				if (context.speculativeExecute) {
					context.speculativeExecute = false;
				}
				return sp.dict;
			} else if (context.speculativeExecute) {
				return sp.dict;
			}
		}
		return null;
	}

	/// <summary>
	/// RPC entry for the broadcasts sent by StartSyncServerTime.
	/// </summary>
	[PunRPC]
	private void RequestSyncServerTimeClientSide(int viewID, int serverTime, int rtt) {
		RequestSyncServerTime (viewID, serverTime, rtt);
	}
	/// <summary>
	/// Records a player's server timestamp and ping once; later reports from the same viewID are
	/// ignored.
	/// </summary>
	private void RequestSyncServerTime(int viewID, int serverTime, int rtt) {
		ServerTime dst;
		if (!clientServerTime.TryGetValue (viewID, out dst)) {
			clientServerTime.Add (viewID, new ServerTime () { 
                time = serverTime,
                rtt = rtt
            });
		}
	}
	/// <summary>
	/// Broadcasts this client's timestamp and current Photon ping to the others and records its own
	/// entry locally, so CheckSyncServerTime counts it too.
	/// </summary>
	private void StartSyncServerTime() {
		var viewID = BattleSceneCtrl.instance.myPlayerCtrl.photonView.viewID;
		var rtt = PhotonNetwork.GetPing ();
		RPCManager.RPC (photonView, "RequestSyncServerTimeClientSide", PhotonTargets.Others, new object[]{viewID, serverTime, rtt});
		RequestSyncServerTime (viewID, serverTime, rtt);
	}
	/// <summary>
	/// True once every non-bot player in the list has reported a server time; bots never report.
	/// </summary>
	private bool CheckSyncServerTime() {
		var players = PlayerCtrl.GetPlayerList ().FindAll (c => !c.isBot);
		this.playerCount = players.Count;
		if ( players.Exists(p => !clientServerTime.ContainsKey(p.photonView.viewID)) ) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// Takes the earliest timestamp as the shared origin and the largest ping as maxRtt: reports
	/// (5000, 80) and (4900, 120) give syncServerTime 4900 and maxRtt 120. Needs at least one
	/// entry. Setting isSyncTime lets ExecState move on to the state coroutine.
	/// </summary>
	private void InitSyncServerTime() {
		var serverTimes = new List<ServerTime> (clientServerTime.Values).ToArray ();
		var timeList = Array.ConvertAll (serverTimes, d => d.time);
		var rttList = Array.ConvertAll (serverTimes, d => d.rtt);
		Array.Sort (timeList);
		Array.Sort (rttList);
		this.syncServerTime = timeList [0];
		this.maxRtt = rttList [rttList.Length - 1];
		isSyncTime = true;
		if (GameInfoBrisanix.instance.IsReplay()) {
			replayStartTime = ReplayLogReader.instance.elapsedTime;
			replayTime = 0.0f;
		}
	}

	/// <summary>
	/// Switches to the idle motion in loop mode and cross-fades into the Wait animation state.
	/// </summary>
	public void SetIdleMotion() {
		SetMotion (context.idleMotion, true);
		SetAnimState ("Wait", animationFadeTime);
	}

	/// <summary>
	/// Enters speculative mode, so allParameterIsReady accepts an incomplete packet set; the enemy
	/// idles meanwhile.
	/// </summary>
	protected void StartSyncResponse() {
		SetIdleMotion ();
		context.speculativeExecute = true;
	}
	/// <summary>
	/// Builds a CalcParameter by merging this client's latest packet into calcParameter.individual,
	/// replacing the local player's entry if present or appending it. Sends the result to the
	/// master client under this client's execute count.
	/// </summary>
	protected void SyncResponse() {
		mineParameter.speculativeExecute = true;
		var playerID = BattleSceneCtrl.instance.myPlayerCtrl.photonView.viewID;
		SyncIndividualParameterAndID[] arr;
		var p = new SyncIndividualParameterAndID () {
			id = playerID,
			executeCount = mineParameter.executeCount,
			data = mineParameter.individual
		};
		int index = 0;
		// Example: with entries for ids 1001 and 1002 and local id 1003, the array grows to three
		// and the local entry goes at index 2; with local id 1002 it stays at two and index 1 is
		// overwritten.
		if (calcParameter.individual == null || calcParameter.individual.Length == 0) {
			arr = new SyncIndividualParameterAndID[1];
		} else {
			index = Array.FindIndex (calcParameter.individual, ci => ci != null && ci.id == playerID);
			if (index != -1) {
				arr = new SyncIndividualParameterAndID[calcParameter.individual.Length];
			} else {
				arr = new SyncIndividualParameterAndID[calcParameter.individual.Length + 1];
				index = calcParameter.individual.Length;
			}
			Array.Copy (calcParameter.individual, arr, calcParameter.individual.Length);
		}
		arr [index] = p;
		var requestParameter = new CalcParameter () {
			common = mineParameter.common,
			executeCount = mineParameter.executeCount,
			executeTime = mineParameter.executeTime,
			individual = arr
		};
		var param = CalcParamToBinary (requestParameter);
		RPCManager.RPC (photonView, "SyncRequestMasterSide", PhotonTargets.MasterClient, new object[]{mineParameter.executeCount, param});
	}
	/// <summary>
	/// RPC receiving a merged CalcParameter. It fills the packet set for that execute count with
	/// one SyncParameter per listed id, all sharing the sender's common block and execute time. A
	/// set already filled this way is left alone, so only the first such response counts.
	/// </summary>
	[PunRPC]
	protected void SyncResponseClientSide(int id, byte[] data) {
		var cp = BinaryToCalcParam (data);
		SyncParameterData sp;
		if (!syncParameter.TryGetValue (cp.executeCount, out sp)) {
			sp = new SyncParameterData () {
				dict = new Dictionary<int, SyncParameter> ()
			};
			syncParameter.Add (cp.executeCount, sp);
		} else if (sp.speculativeExecute) {
			return;
		}

		sp.speculativeExecute = true;
		Array.ForEach (cp.individual, ci => {
			SyncParameter dst;
			if (!sp.dict.TryGetValue (ci.id, out dst)) {
				dst = new SyncParameter ();
				sp.dict.Add (ci.id, dst);
			}
			dst.executeCount = ci.executeCount;
			dst.executeTime = cp.executeTime;
			dst.common = cp.common;
			dst.individual = ci.data;
		});
	}

	/// <summary>
	/// Starts a sync round: bumps the execute count, flags the sync as started, snapshots this
	/// enemy's state and the local player's data into mineParameter, and broadcasts it while also
	/// storing it locally. In replay it only advances the count and drops the pending unit changes.
	/// </summary>
	public void SyncParam() {
		mineParameter.executeCount += 1;
		context.isSyncStart = true;
		context.isSyncDone = false;
		if (GameInfoBrisanix.instance.IsReplay ()) {
			spawnUnit.Clear ();
			removeUnit.Clear ();
			return;
		}
		mineParameter.speculativeExecute = false;
		var p = BattleSceneCtrl.instance.myPlayerStatus;
		var players = new List<PlayerCtrl> (PlayerCtrl.GetPlayerList ().ToArray ());
		this.players = players.FindAll (x => !x.status.died && x.GetFloorID () == floorID).ToArray ();
		var c = transform.position;
		var r = transform.rotation;
		// 共通情報
		mineParameter.common.hp = HP;
		mineParameter.common.condition = conditionMask;
		mineParameter.common.x_pos = (short)fixedPosCalc.ToFixed (c.x);
		mineParameter.common.z_pos = (short)fixedPosCalc.ToFixed (c.z);
		mineParameter.common.y_rot = (short)fixedRotCalc.ToFixed (r.eulerAngles.y);
		mineParameter.common.damage_in_floor = floorDamage;
		mineParameter.common.damage_in_state = stateDamage;
        // 個別情報
        mineParameter.individual.player_hp = (short)p._np_HP;
		mineParameter.individual.player_count = (sbyte)playerCount;
		mineParameter.individual.floorID = (sbyte)BattleSceneCtrl.instance.myPlayerCtrl.GetFloorID();
		// A dead local player scores 0. Otherwise the score is fixed-point at 256 per unit and
		// capped at 32767 before narrowing: a score of 2.5 becomes 640.
		mineParameter.individual.target_score = (short)(p.died? 0 : Math.Min(32767, this.fixedScoreCalc.ToFixed (CalcScore (values))));
        var tp = BattleSceneCtrl.instance.myPlayer.transform.position;
		mineParameter.individual.x_pos = (short)fixedPosCalc.ToFixed (tp.x);
		mineParameter.individual.z_pos = (short)fixedPosCalc.ToFixed (tp.z);
        // Spawns go first with status 1 and their position, then removals with status 0; both
        // lambdas share index, so entries fill the array in order.
        mineParameter.common.units = new UnitInfo[spawnUnit.Count + removeUnit.Count];
		int index = 0;
		spawnUnit.ForEach (u => mineParameter.common.units[index++] = new UnitInfo () { status = 1, viewID = u.viewID, floorID = u.floorID, x = u.position.x, z = u.position.z });
		removeUnit.ForEach (u => mineParameter.common.units[index++] = new UnitInfo () { status = 0, viewID = u });
		spawnUnit.Clear (); removeUnit.Clear ();
		// If a state is current or pending, the execute time is the logical end of its actions so
		// far (state start plus estimated duration); otherwise it is the present clock.
		var state = (context.presState != null)? context.presState : context.nextState;
		if (state != null) {
			mineParameter.executeTime = context.stateStartTime + context.stateEstimateTime;
		}
		else {
			mineParameter.executeTime = updateTime;
		}
		// Sending to the others and applying locally through the same RPC method keeps this
		// client's own packet in the set that allParameterIsReady checks.
		if (!GameInfoBrisanix.instance.IsReplay ()) {
    		int viewID = BattleSceneCtrl.instance.myPlayerCtrl.photonView.viewID;
    		var param = ParamToBinary (mineParameter);
        	    RPCManager.RPC (photonView, "RequestStateConditionClientSide", PhotonTargets.Others, new object[]{viewID, param});
    		RequestStateConditionClientSide (viewID, param);
		}
	}

	/// <summary>
	/// Reflects over the public instance fields of CLASS. It calls func for each non-null field of
	/// type FIELD and for each non-null element of a FIELD[] field, named like name[2]. Destroyed
	/// Unity objects compare equal to null and are skipped.
	/// </summary>
	public static void EnumFieldValue<CLASS, FIELD>(CLASS c, Action<string, FIELD> func) {
		var fields = typeof(CLASS).GetFields (System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
		foreach (var item in fields) {
			var v = item.GetValue (c);
			if (v is UnityEngine.Object) {
				if (((UnityEngine.Object)v) == null) {
					continue;
				}
			} else if (v == null) {
				continue;
			}
			var t = item.FieldType;
			if (t == typeof(FIELD[])) {
				int index = 0;
				foreach (var i in (FIELD[])v) {
					if (i != null) {
						func (item.Name + "[" + index + "]", i);
					}
					index++;
				}
			} 
			if (t == typeof(FIELD)) {
				var f = (FIELD)v;
				if (f != null) {
					func (item.Name, f);
				}
			}
		}
	}
	/// <summary>
	/// Enables or disables component C if this object has one; a missing component is ignored.
	/// </summary>
	private void SwitchComponent<C>(bool e) where C : MonoBehaviour {
		var component = GetComponent<C> ();
		if (component != null) {
			component.enabled = e;
		}
	}
	/// <summary>
	/// Caches sibling components, prepares the outgoing packet buffers, turns off CharaAnimation
	/// and CompanionCtrl, and routes EnemyCtrl damage into OnDamage.
	/// </summary>
	private void Awake() {
		actor = GetComponent<ActorCtrl> ();
		status = GetComponent<CharacterStatus> ();
		arm = GetComponent<Arm> ();
		clipChanger = GetComponent<ClipChanger> ();
		animator = GetComponent<Animator> ();
		skillBase = GetComponent<SkillBase> ();
		effectReceiver = GetComponent<EffectEventReciver> ();
		clientServerTime = new Dictionary<int, ServerTime> ();
		motionSets = arm.motionSets;
		attackAreaActivator = GetComponent<AttackAreaActivator> ();
		mineParameter = new SyncParameter () {
			individual = new SyncIndividualParameter (),
			common = new SyncCommonParameter ()
		};
		SwitchComponent<CharaAnimation> (false);
		SwitchComponent<CompanionCtrl> (false);
		var e = GetComponent<EnemyCtrl> ();
		if (!!e) {
			e.SetIdle (true);
			e.onDamage += OnDamage;
		}
		playerCount = GameInfoBrisanix.instance.numberOfPlayerInStart;
		// Int overload: 1 * 1000 = 1000 ms, the hesitation floor before ExecSyncTime adjusts it.
		syncHesitateTime = convertTime.ToFixed (1);
		pathFinder = new NavigationPathFinder ();
		// Paths are computed with player and unit attributes left out of the mask.
		pathFinder.attributes = ~(AttributeMask.Player | AttributeMask.Unit);
		// The two animator state names used alternately by OverrideClip, so the outgoing clip
		// keeps one slot while the new clip loads into the other.
		clipName = new string[]{"prev", "pres"};
		clipIndex = 0;
	}
	/// <summary>
	/// Each damage event adds to both counters.
	/// </summary>
	private void OnDamage(int damage, int etc) {
		stateDamage += damage;
		floorDamage += damage;
	}
	/// <summary>
	/// Assigns the setting and table and binds motion set 0 with the override controller; the state
	/// coroutine waits until table is non-null.
	/// </summary>
	public void Setup(SyncroStateSetting stateSetting, SyncroStateTable stateTable) {
		setting = stateSetting;
		table = stateTable;
		setting.SetMotionSet (motionSets [0], aoc);
		setting.Resolution ();
	}
	/// <summary>
	/// Re-enabling resets the state machine: clocks are refreshed, the current floor and its centre
	/// are cached, and states are cleared. coroutine is dropped, so the next Update starts a new
	/// coroutine from the top.
	/// </summary>
	private void OnEnable() {
		serverTime = GetServerTime ();
		updateTime = GetClientTime ();
		if ( !initialize ) {
			Initalize ();
		}
		floorID = actor.GetFloorID ();
		var floorMap = BattleSceneCtrl.instance.floorMap;
		var floorInfo = floorMap.battleFloorInfo[floorID];
		floorCenter = floorInfo.obj.transform.position;

		context.presState = null;
		context.nextState = null;
		context.nextStateTime = updateTime;
		context.stateStartTime = updateTime;
		coroutine = null;
		context.nextStateTime = updateTime;
		context.stateStartTime = updateTime;
	}
    /// <summary>
    /// Finds the first nested type of type that is assignable to T and invokes its public
    /// parameterless constructor. Returns default(T) if no nested type matches, or if that first
    /// match lacks such a constructor.
    /// </summary>
    private static T ConstructFactory<T>(Type type) {
		var checkType = typeof(T);
		var nested = type.GetNestedTypes ();
		var t = Array.Find (nested, c => checkType.IsAssignableFrom (c));
		if (t == null) {
			return default(T);
		}
		var nestedType = t;
		var constructor = nestedType.GetConstructor (Type.EmptyTypes);
		if (constructor == null) {
			return default(T);
		}
		return (T)constructor.Invoke (null);
	}
	/// <summary>
	/// Maps each type that carries ATTR directly (inherit is false) to the factory nested inside
	/// it, keyed by the attribute's name. Types without the attribute or a factory are skipped; two
	/// types with the same name make Dictionary.Add throw.
	/// </summary>
	private static Dictionary<string, IFactory<A>> ConvertFactory<ATTR, A>(Type[] tarray)
		where ATTR : NamedAttribute
		where A : class
	{
		var factory = new Dictionary<string, IFactory<A>>();
		foreach (var type in tarray) {
			var attr = type.GetCustomAttributes(typeof(ATTR), false) as ATTR[];
			if (attr == null || attr.Length == 0) {
				continue;
			}
			var f = ConstructFactory<IFactory<A>> (type);
			if (f == null) {
				continue;
			}
			factory.Add (attr [0].name, f);
		}
		return factory;
	}
	/// <summary>
	/// Maps each enum member's name to its value.
	/// </summary>
	private static Dictionary<string, E> ConvertEnum<E>() {
		var dic = new Dictionary<string, E>();
		foreach (var value in Enum.GetValues(typeof(E))) {
			dic.Add(value.ToString(), (E)value);
		}
		return dic;

	}
	private static bool staticInitalize = false;
	/// <summary>
	/// Builds every static lookup table once; later calls return at once. Must run before the
	/// factory getters or dictionaries are used, which Initalize ensures.
	/// </summary>
	public static void StaticInitalize() {
		if (!staticInitalize) {
			staticInitalize = true;
			var nested = typeof (SyncroStateAction).GetNestedTypes ();
			actionFactory = ConvertFactory<ActionAttribute, Action>(nested);
			conditionFactory = ConvertFactory<ConditionAttribute, Condition>(nested);
			motionConditionFactory = ConvertFactory<MotionConditionAttribute, MotionCondition>(nested);

			valuesDictionary = ConvertEnum<SyncroStateDefine.TargetParam> ();
			damageStageDictionary = ConvertEnum<SyncroStateDefine.DamageStage> ();
			motionKindDictionary = ConvertEnum<SyncroStateDefine.MotionKind> ();
			effectPositionDictionary = ConvertEnum<SyncroStateDefine.EffectPosition> ();
			animationEventDictionary = ConvertEnum<SyncroStateDefine.AnimationEventName> ();
			conditionDictionary = ConvertEnum<CommonDefine.Condition>();
			statusDictionary = ConvertEnum<CharacterStatus.Status>();
			StatusConditionDictionary = new Dictionary<CommonDefine.Condition, CharacterStatus.Status>();
			timerDictionoary = ConvertEnum<TimerID>();

			// Pairs conditions and statuses whose names match ignoring case; a condition without a
			// same-named status gets no entry and never sets a bit in conditionMask.
			foreach( var csi in conditionDictionary )
			{
				foreach( var statusi in statusDictionary )
				{
					if ( statusi.Key.Equals( csi.Key, StringComparison.CurrentCultureIgnoreCase ) )
					{
						StatusConditionDictionary.Add( csi.Value, statusi.Value );
					}
				}
			}
		}
	}
	/// <summary>
	/// Set by Initalize, so whichever of OnEnable and Start runs first builds the per-instance
	/// data, and only once.
	/// </summary>
	bool initialize;
	/// <summary>
	/// Creates the per-instance sync buffers and a fresh Context, with both state times set to the
	/// current clock.
	/// </summary>
	private void Initalize() {
		StaticInitalize ();
		values = new float[valuesDictionary.Count];
		calcParameter = new CalcParameter ();
		syncParameter = new Dictionary<int, SyncParameterData> ();
		initialize = true;
		context = new Context ();
		context.presState = null;
		context.nextState = null;
		coroutine = null;
		context.nextStateTime = updateTime;
		context.stateStartTime = updateTime;
	}
	/// <summary>
	/// Snapshot of a targetable unit queued for the next SyncParam.
	/// </summary>
	private class Unit {
		public int viewID;
		public int floorID;
		public Vector3 position;
	}
	/// <summary>
	/// Navigation obstacles created for units, keyed by unit viewID.
	/// </summary>
	Dictionary<int, NavigationObstacle> unitDictionary = new Dictionary<int, NavigationObstacle> ();
	/// <summary>
	/// Clones the unit's keep_out_area child under the Navigation object at the same pose and
	/// registers it as a dynamic obstacle on the unit's floor, with units exempt. Does nothing
	/// without that child or that object. The caller checks unitDictionary first, since a repeated
	/// viewID would make Add throw.
	/// </summary>
	private void AddObstalce(EnemyUnitCtrl e) {
		var koa = e.transform.Find ("keep_out_area");
		var nav = GameObject.Find ("Navigation");
		if (koa != null && nav != null) {
			var cols = koa.gameObject.GetComponentsInChildren<Collider> ();
			var koaLayer = LayerMask.GetMask ("KeepOutArea");
			if (cols != null)
			{
				var list = Array.FindAll (cols, c => c.gameObject.layer == koaLayer);
				if (list != null)
				{
					var o = UnityEngine.Object.Instantiate (koa.gameObject);
					if (o != null)
					{
						o.transform.parent = nav.transform;
						o.transform.position = koa.position;
						o.transform.rotation = koa.rotation;
						o.name = e.name+"_obstacle";
						var obstacle = NavigationManager.instance.AddDynamicObstacle (e.GetFloorID (), o, true);
						obstacle.exceptionsMask = AttributeMask.Unit;
						unitDictionary.Add (e.photonView.viewID, obstacle);
					}
				}
			}
		}
	}
	/// <summary>
	/// Queues the unit's removal for the next SyncParam and at once makes every player's colliders
	/// ignore the obstacle's colliders. The obstacle object itself is destroyed when a removal
	/// arrives in CheckSyncParameter.
	/// </summary>
	private void RemoveObstacle(EnemyUnitCtrl e) {
		removeUnit.Add (e.photonView.viewID);
		NavigationObstacle obstacle;
		if (unitDictionary.TryGetValue (e.photonView.viewID, out obstacle)) {
			var cols = obstacle.gameObject.GetComponentsInChildren<Collider> ();
			if (cols != null) {
				var players = PlayerCtrl.GetPlayerList ();
				var playerCols = players.ConvertAll (p => p.gameObject.GetComponentsInChildren<Collider> ());
				playerCols.ForEach (p => {
					Array.ForEach (p, pcols => {
						Array.ForEach (cols, c => {
							Physics.IgnoreCollision (c, pcols);
						});
					});
				});
			}
		}
	}
	/// <summary>
	/// Last synchronized floor and ground-plane position of a unit, with y fixed at 0.
	/// </summary>
	public class TargetableUnit {
		public int floorID;
		public Vector3 position;
	}
	Unit Convert(EnemyUnitCtrl e) {
		return new Unit () {
			viewID = e.photonView.viewID,
			floorID = e.GetFloorID (),
			position = e.transform.position
		};
	}
	/// <summary>
	/// Seeds the spawn queue with units that already exist, so the first packet announces them,
	/// then follows later additions and removals.
	/// </summary>
	private void Start() {
		replayTime = 0.0f;
		serverTime = GetServerTime ();
		updateTime = GetClientTime ();
		if ( !initialize ) {
			Initalize ();
		}
		spawnUnit = BattleSceneCtrl.instance.targetableUnits.ConvertAll (u => Convert (u));
		BattleSceneCtrl.instance.onAddTargetableUnit += (EnemyUnitCtrl e) => {
			spawnUnit.Add (Convert (e));
		};
		BattleSceneCtrl.instance.onRemoveTargetableUnit += RemoveObstacle;
	}
	/// <summary>
	/// Destroys every obstacle clone this component created; keys are copied first because the loop
	/// removes entries from the dictionary.
	/// </summary>
	private void OnDestroy() {
		var keys = new int[unitDictionary.Count];
		unitDictionary.Keys.CopyTo (keys, 0);
		Array.ForEach (keys, i => {
			NavigationObstacle t;
			if (unitDictionary.TryGetValue (i, out t)) {
				if (t != null && t.gameObject != null) {
					UnityEngine.Object.Destroy (t.gameObject);
				}
				unitDictionary.Remove (i);
			}
		});
	}
	/// <summary>
	/// Units from winning packets keyed by viewID, added for spawns and dropped for removals.
	/// </summary>
	internal SortedList<int, TargetableUnit> syncedTargetableUnit = new SortedList<int, TargetableUnit>();
	private float replayStartTime;
	private float replayTime;
	/// <summary>
	/// Offline mode uses Time.time converted to milliseconds; online it uses the Photon server
	/// timestamp.
	/// </summary>
	int GetServerTime() {
		if (PhotonNetwork.offlineMode) {
			return (int)(Time.time * 1000.0f);
		}
		return PhotonNetwork.ServerTimestamp;
	}
	/// <summary>
	/// In replay the clock is replay log time elapsed since replayStartTime, so it restarts at 0
	/// when the time sync completes.
	/// </summary>
	int GetClientTime() {
	    if (!GameInfoBrisanix.instance.IsReplay ()) {
	        return serverTime - syncServerTime;
	    }
		return convertTime.ToFixed( replayTime );
	}
	/// <summary>
	/// Once the packet set for the current execute count is ready, seeds the shared RNG with
	/// syncServerTime + executeCount, so every client draws the same numbers. It then picks the
	/// winning packet and applies its units. Position correction runs on every call once a common
	/// block is known.
	/// </summary>
	private void CheckSyncParameter() {
		var sp = allParameterIsReady (mineParameter.executeCount);
		if (sp != null) {
			context.rng.init(syncServerTime + mineParameter.executeCount);
			context.nowParameterIsCollect = true;
			context.isSyncStart = false;
			context.isSyncDone = true;

			// target scoreの集計
			short maxTargetScore = -1;
			int maxTargetPlayerID = -1;
			int stateStartTime = context.stateStartTime;
			calcParameter.executeCount = mineParameter.executeCount;
			calcParameter.executeTime = stateStartTime;
			List<SyncIndividualParameterAndID> ilist = new List<SyncIndividualParameterAndID> (sp.Count);
			SyncParameter common = null;
			int myPlayerID = BattleSceneCtrl.instance.myPlayerCtrl.photonView.viewID;
			foreach (var item in sp) {
				var indivParam = item.Value.individual;
				// Outside replay, this client's own packet is left out when others have already
				// reached a later execute count.
				var isMyOldSync_replay = !GameInfoBrisanix.instance.IsReplay () && item.Key == myPlayerID
											   && calcParameter.executeCount < latestExecuteCount;

				// Only packets of the current count compete. The highest target score wins and
				// ties go to the lower viewID: two scores of 300 from 2001 and 1001 choose 1001.
				// Starting from -1 lets a score of 0 win.
				if (item.Value.executeCount == calcParameter.executeCount && !isMyOldSync_replay) {
					if (maxTargetScore < indivParam.target_score || (maxTargetScore == indivParam.target_score && maxTargetPlayerID > item.Key) ) {
						maxTargetPlayerID = item.Key;
						maxTargetScore = indivParam.target_score;
						stateStartTime = item.Value.executeTime;
						common = item.Value;
					}
					ilist.Add (new SyncIndividualParameterAndID () {
						id = item.Key,
						executeCount = item.Value.executeCount,
						data = indivParam
					});
				}
			}
			// Every matching packet is kept for SyncResponse, not just the winner.
			calcParameter.individual = ilist.ToArray();
			// ユニット情報の集計
			if (common != null) {
						// The winner's common block sets the enemy's agreed position and the unit
						// changes.
						calcParameter.common = common.common;
						if (calcParameter.common.units != null) {
							Array.ForEach (calcParameter.common.units, u => {
								if (u.status == 1) {
									var enemyUnit = BattleSceneCtrl.instance.targetableUnits.Find (t => t.photonView.viewID == u.viewID);
									// An obstacle is created only once per viewID, and only for
									// units this client knows.
									if (enemyUnit != null && !unitDictionary.ContainsKey (u.viewID)) {
										AddObstalce (enemyUnit);
									}
									syncedTargetableUnit [u.viewID] = new TargetableUnit () {
										floorID = u.floorID,
										position = new Vector3 (u.x, 0.0f, u.z)
									};
								} else {
									NavigationObstacle t;
									if (unitDictionary.TryGetValue (u.viewID, out t)) {
										UnityEngine.Object.Destroy(t.gameObject);
										unitDictionary.Remove (u.viewID);
									}
									syncedTargetableUnit.Remove (u.viewID);
								}
							});
						}
			}
			// The next state starts at the winner's execute time, or at the current state's start
			// time when no packet matched.
			context.nextStateTime = stateStartTime;
			syncParameter.Remove (mineParameter.executeCount);
		}
		if (calcParameter.common != null && !GameInfoBrisanix.instance.IsReplay()) {
            AdjustPosition ();
		}
	}
	private bool adjust;
	/// <summary>
	/// Pulls the enemy toward the chosen packet's position, but only when this client is on the
	/// same count and both its reported position and its live position are at least 1 unit away.
	/// Each call closes one eighth of the gap: 8 units becomes 7, then 6.125, stopping once the
	/// live gap is under 1.
	/// </summary>
	private void AdjustPosition() {
		// 補正開始条件：自分の通信回数と計算特機通信回数が等しい場合
		// 補正する距離をどれだけにするか
		var myPos = GetPosition(mineParameter.common.x_pos, mineParameter.common.z_pos);
		var calcPos = GetPosition (calcParameter.common.x_pos, calcParameter.common.z_pos);
		var calcRot = GetRotation (calcParameter.common.y_rot);
		var dist = calcPos - myPos;
		var diff = calcPos - context.actorPosition;
		var limit = 1.0f;
		var sqrLimit = limit * limit;
		if (mineParameter.executeCount == calcParameter.executeCount && dist.sqrMagnitude >= sqrLimit && diff.sqrMagnitude >= sqrLimit) {
			if (!adjust) {
				adjust = true;
			}
			context.actorPosition = Vector3.Lerp (context.actorPosition, calcPos, 0.125f);
			context.actorRotation = Quaternion.Slerp (context.actorRotation, calcRot, 0.125f);
			transform.position = context.actorPosition;
			transform.rotation = context.actorRotation;
		} else {
			adjust = false;
		}
	}
	/// <summary>
	/// Decodes fixed-point shorts to a ground-plane point: 330 at 32 per unit is 10.3125.
	/// </summary>
	private Vector3 GetPosition(short x, short z) {
		return new Vector3 (fixedPosCalc.ToFloat (x), 0, fixedPosCalc.ToFloat (z));
	}
	/// <summary>
	/// Yaw around the up axis: 5760 at 64 per degree is 90 degrees.
	/// </summary>
	private Quaternion GetRotation(short r) {
		return Quaternion.AngleAxis (fixedRotCalc.ToFloat (r), Vector3.up);
	}

	private void CheckAnimation() {
	}
	/// <summary>
	/// Order matters: clocks first, then inputs from UpdateParameter, then one step of the state
	/// coroutine.
	/// </summary>
	private void Update() {
		if (GameInfoBrisanix.instance.IsReplay ()) {
			replayTime = ReplayLogReader.instance.elapsedTime-replayStartTime;
		}
		serverTime = GetServerTime();
		updateTime = GetClientTime ();
		UpdateParameter ();
		ExecState ();
		CheckAnimation ();
	}
	/// <summary>
	/// Returns the first interrupt state, other than the current one, whose trigger fires, and
	/// marks it to start at once with no added delay. Returns null while an interrupt is pending or
	/// its state is running, so interrupts do not chain.
	/// </summary>
	protected State InterruptState() {
		if (context.isInterrupt) {
			return null;
		}
		if (context.isInterruptState) {
			return null;
		}

		State next = null;
		foreach (var item in table.interrupt) {
			if (context.presState != item) {
				if (item.isTrigger (this)) {
					// お手付き防止
					context.nextStateTime = updateTime;
					context.isInterrupt = true;
					context.isInterruptState = true;
					context.additionalTime = 0;
					next = item;
					break;
				}
			}
		}
		return next;
	}

	/// <summary>
	/// Agrees on the shared clock. It broadcasts this client's timestamp if no packet has been
	/// seen, then waits up to 5000 ms for every player's report; both steps are skipped once a
	/// packet has arrived. It then fixes the origin, raises syncHesitateTime from the largest ping
	/// and seeds the RNG. maxRtt 1000 gives (125000 + 50) / 100 = 1250 ms.
	/// </summary>
	private IEnumerator ExecSyncTime() {
		context.additionalTime = convertTime.ToFixed (1);
		isSyncTime = false;
		if (!GameInfoBrisanix.instance.IsReplay ()) {
			if (latestExecuteCount == 0) {
				StartSyncServerTime ();
			}
		}
		int timeOut = updateTime + 5000;
		// The subtraction form keeps the timeout check working across int wraparound.
		while (latestExecuteCount == 0 && timeOut - updateTime > 0 && !CheckSyncServerTime ()) {
			yield return null;
		}
		InitSyncServerTime ();
		syncHesitateTime = System.Math.Max (syncHesitateTime, (maxRtt*125 + 50)/100);
		var players = new List<PlayerCtrl> (PlayerCtrl.GetPlayerList ().ToArray ());
		playerCharacterController = Array.ConvertAll (players.ToArray(), p => p.GetComponent<CharacterController> ());
		myCharacterController = GetComponent<CharacterController> ();
		context.rng = new EnemyCtrl.RNG(syncServerTime);
		if (GameInfoBrisanix.instance.IsReplay ()) {
			replayStartTime = ReplayLogReader.instance.elapsedTime;
			replayTime = 0.0f;
		}
	}

	/// <summary>
	/// Runs the state machine until it must restart. With no pending state, it waits for Setup,
	/// syncs once (falling back to speculative mode if packets are slow), places the enemy at the
	/// agreed position, initialises every branch and action, and enters the start state. It then
	/// loops: wait for the start time, run the enter and action lists, sync and choose a branch,
	/// run the leave list. Ending with nextState set lets the next coroutine resume at that state.
	/// </summary>
	private IEnumerator ExecStateIterator() {
		if ( context.nextState == null ) {
			while(table == null) {
				yield return null;
			}
			SyncParam ();
			CheckSyncParameter ();
			int timeOut = updateTime + syncHesitateTime;
			while(!context.nowParameterIsCollect && timeOut - updateTime > 0) {
				yield return null;
				CheckSyncParameter ();
			}
			while(!context.nowParameterIsCollect) {
				if (!GameInfoBrisanix.instance.IsReplay()
					&& !context.speculativeExecute) {
					mineParameter.executeTime = updateTime;
					StartSyncResponse ();
				}
				yield return null;
				CheckSyncParameter ();
			}
			// 初期状態セット
			context.actorPosition.x = fixedPosCalc.ToFloat (calcParameter.common.x_pos);
			context.actorPosition.z = fixedPosCalc.ToFloat (calcParameter.common.z_pos);
			context.actorRotation = Quaternion.AngleAxis (fixedRotCalc.ToFloat (calcParameter.common.y_rot), Vector3.up);
			context.targetPosition = context.actorPosition;
			floorID = actor.GetFloorID ();
			if (table.state != null) {
				Array.ForEach (table.state, s => {
					if (s.branch != null) {
						Array.ForEach (s.branch, b => {
							b.Initialize (this);
						});
					}
					if (s.action != null) {
						Array.ForEach (s.action, a => {
							a.Initialize (this);
						});
					}
					if (s.leave != null) {
						Array.ForEach (s.leave, a => {
							a.Initialize (this);
						});
					}
					if (s.enter != null) {
						Array.ForEach (s.enter, a => {
							a.Initialize (this);
						});
					}
				});
			}
			context.idleMotion = setting.GetMotionIndex ("mIDLE");
			if (context.idleMotion < 0) {
				context.idleMotion = 0;
			}
			table.BeginState (setting);
			setting.SetAttackArea (attackAreaActivator);
			if (onSyncStart != null) {
				onSyncStart ();
			}
			context.nextState = table.startState;
		}
		while(context.nextState != null) {
			context.nowParameterIsCollect = false;
			// The start state and interrupts begin without delay; other states wait at least
			// syncHesitateTime, or longer if more time was accumulated: 1000 and 1500 give 1500.
			var additionalTime = (context.nextState == table.startState || context.isInterrupt)? 0 : System.Math.Max(syncHesitateTime, context.additionalTime);
			context.nextStateTime += additionalTime;
			context.presState = context.nextState;
			context.nextState = null;
			// idle設定
			if (updateTime + FloatToTime (0.25f) < context.nextStateTime) {
				SetIdleMotion ();
			}
			State next;
			// Waits for the agreed start time. An interrupt ends this coroutine with nextState
			// set, without entering or leaving the state just selected.
			while(updateTime < context.nextStateTime) {
				context.nextState = next = InterruptState ();
				if (next != null) {
					yield break;
				}
				yield return null;
			}
			foreach (var item in context.presState.Enter(this)) {
				yield return item;
			}
			if (context.nextState == null) {
				foreach (var item in context.presState.doAction(this)) {
					if (context.nextState != null) {
						break;
					}
					yield return item;
				}
			}
			if (context.nextState == null) {
				// If no sync round was started or finished during this state, the coroutine ends
				// with nextState null, so the next coroutine repeats the initial synchronization.
				if ((!context.isSyncStart)&&(!context.isSyncDone)) {
					yield break;
				}
				// A long state has given packets time to arrive, so readiness is checked at once;
				// short states check only after syncHesitateTime has passed since the state
				// started.
				if (context.stateEstimateTime >= syncHesitateTime) {
					CheckSyncParameter ();
				}
				bool idleStart = false;
				// While waiting for packets, interrupts still win, the enemy idles if the state
				// was short, and after syncHesitateTime the client switches to speculative mode.
				// None of this happens in replay or in the terminate state.
				while(!context.nowParameterIsCollect) {
					context.nextState = next = InterruptState ();
					if (next != null) {
						break;
					}
					if (!GameInfoBrisanix.instance.IsReplay()) {
						if (context.presState != table.terminateState) {
							if ((!idleStart) && (context.stateEstimateTime < syncHesitateTime - FloatToTime(0.25f))) {
								idleStart = true;
								SetIdleMotion ();
							}
							if (updateTime - context.stateStartTime >= syncHesitateTime &&
								!context.speculativeExecute) {
								StartSyncResponse ();
							}
						}
					}
					yield return null;
					if (updateTime - context.stateStartTime >= syncHesitateTime) {
						CheckSyncParameter ();	
					}
				}
				// Branch conditions are re-evaluated every frame until one matches or an interrupt
				// fires.
				while(context.nextState == null) {
					context.nextState = next = InterruptState ();
					if (next != null) {
						break;
					}
					context.nextState = next = context.presState.doBranch (this);
					if (next != null) {
						break;
					}
					yield return null;
				}
			}
			foreach (var item in context.presState.Leave(this)) {
				yield return item;
			}
		}
	}	
	IEnumerator coroutine;
	/// <summary>
	/// Drives the coroutine by hand, one step per Update. A finished coroutine is replaced on the
	/// next frame: by ExecSyncTime until the clock is agreed, then by ExecStateIterator.
	/// </summary>
	private void ExecState() {
		if (coroutine == null) {
			if (!isSyncTime) {
				coroutine = ExecSyncTime ();
			} else {
				coroutine = ExecStateIterator ();
			}
		}
		if (coroutine != null) {
			// The loop body returns at once, so this is a single MoveNext per frame.
			while(coroutine.MoveNext()) {
				return;
			}
			coroutine = null;
		}
	}
	/// <summary>
	/// Stores the speed and passes it to the Animator's Speed parameter.
	/// </summary>
	public void SetSpeed(float speed) {
		animSpeed = speed;
		animator.SetFloat ("Speed", speed);
	}
	public void SetComboStage(int stage) {
	}
	/// <summary>
	/// Null when no motion setting is active or the index is negative; indices past the end are not
	/// checked.
	/// </summary>
	public SyncroStateDefine.MotionData GetMotionData(int motion) {
		if (context.currentMotionSetting == null || motion < 0) {
			return null;
		}
		return context.currentMotionSetting.motion [motion];
	}

	/// <summary>
	/// Chooses a clip variant by the motion's condition index (0 without a condition) and returns
	/// null when that index has no clip.
	/// </summary>
	public SyncroStateDefine.AnimationEventData GetClip(SyncroStateDefine.MotionData m) {
		var index = (m.condition != null)? m.condition.index (this) : 0;
		return (index < m.clip.Length) ?  m.clip[index] : null;
	}

	/// <summary>
	/// Returns the clip length scaled by rspeed and outputs the skipped time: skipStart plus
	/// whatever follows skipEnd. Length 2.0, skipStart 0.2, skipEnd 1.8 and rspeed 1 return 2.0
	/// with skipTime 0.4.
	/// </summary>
	public float GetMotionTime(SyncroStateDefine.AnimationEventData ae, float rspeed, out float skipTime) {
		skipTime = 0.0f;
		var clipLen = ae.clip.length * rspeed;
			skipTime = ae.skipStart + (ae.clip.length - ae.skipEnd);
			return clipLen;
	}

	/// <summary>
	/// Motion duration in seconds, 0 when the motion or clip is missing; with skip the skipped time
	/// is subtracted, giving 2.0 - 0.4 = 1.6 in the example above.
	/// </summary>
	public float GetMotionTime(int motion, bool skip = false) {
		var time = 0.0f;
		var m = GetMotionData (motion);
		if (m != null) {
			var ae = GetClip (m);
			if (ae != null) {
				float skipTime;
				time = GetMotionTime (ae, m.rspeed, out skipTime);
				if (skip) {
					time -= skipTime;
				}
			}
		}
		return time;
	}

	/// <summary>
	/// Loads clip into the unused override slot when it differs from the current one, first saving
	/// how far the old clip got so CrossFadeAnim can resume it there. A finished non-looping clip
	/// is held at 1.0; others keep only the fractional part of their normalized time. Returns
	/// whether a swap happened.
	/// </summary>
	public bool OverrideClip(AnimationClip clip, bool loop) {
		var isChanged = presClip != clip;
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo (0);
		if (presClip != null && presClip.wrapMode == WrapMode.Once && state.normalizedTime >= 1.0f) {
			animatorTime = 1.0;
		} else {
			animatorTime = state.normalizedTime - Mathf.Floor( state.normalizedTime );
		}
		// hack
		if (isChanged) {
			clip.wrapMode = (loop ? WrapMode.Loop : WrapMode.Once);
			// Flips slots: clipIndex now names the new clip's slot, and the other name still holds
			// the previous clip.
			clipIndex = clipIndex==0? 1:0;
			clipChanger.OverrideClip (clipName[clipIndex], clip);
			// Clearing the state name makes the next SetAnimState play again.
			context.currentAnimState = null;
			presClip = clip;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Acts only when overwrite is set, the state name differs, or a positive fixedTime is given. A
	/// positive fadeTime cross-fades from the saved point of the previous clip; otherwise it plays
	/// directly.
	/// </summary>
	public void SetAnimState(string state, float fadeTime = 0.0f, bool overwrite = false, float fixedTime = float.NegativeInfinity) {
		if ( presClip == null ) return;	// hack
		if (overwrite || context.currentAnimState != state || fixedTime > 0.0f) {
			var time = animatorTime;
			if (fadeTime > 0.0f) {
				CrossFadeAnim ((float)time, fadeTime, fixedTime);
			} else {
				PlayAnim (fixedTime);
			}
			context.currentAnimState = state;
		}
	}
	/// <summary>
	/// Restarts the previous slot at the saved normalized time, applies that pose with a zero-time
	/// update, then cross-fades into the current slot over fadeTime seconds.
	/// </summary>
	public void CrossFadeAnim(float time, float fadeTime, float fixedTime = float.NegativeInfinity) {
		animator.Play (clipName [clipIndex==0? 1:0], 0, time);
		animator.Update (0.0f);
		animator.CrossFadeInFixedTime (clipName[clipIndex], fadeTime, 0, fixedTime);
	}
	public void PlayAnim(float fixedTime = float.NegativeInfinity) {
		animator.Update (0.0f);
		animator.PlayInFixedTime (clipName[clipIndex], 0, fixedTime);
	}
	/// <summary>
	/// Sets the motion's clip and playback speed and stores in context.clipTime the trimmed
	/// duration in milliseconds, rounded up: 1.6 s becomes 1600. Returns false, with clipTime and
	/// skipStart reset to 0, when the motion or clip is missing.
	/// </summary>
	public bool SetMotion(int motion, bool loop = true) {
		context.clipTime = 0;
		context.skipStart = 0.0f;
		var m = GetMotionData (motion);
		if (m != null) {
			var ae = GetClip (m);
			if (ae != null) {
				var clipTime = 0.0f;
				float skipTime = 0.0f;
                var skipSec = GetMotionTime (ae, m.rspeed, out skipTime);  // スキップ時間補正後の時間
				context.skipStart = ae.skipStart;
				OverrideClip (ae.clip, loop);
				skipSec -= skipTime;
				clipTime = skipSec;
				animator.speed = m.speed;
				context.clipTime = FloatToTimeRoundUp (clipTime);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starts the state's sync early when the running action is the last one, or only a yield
	/// follows it. Once the remaining command time is within syncHesitateTime, packets go out while
	/// the action finishes: commandTime 3000 and syncHesitateTime 1000 trigger after 2000 ms. When
	/// no action follows, the per-state damage counter restarts.
	/// </summary>
	public void CheckNeedSync(Action nextAction) {
		bool noNextAction = (nextAction == null || nextAction.GetType () == typeof(SyncroStateAction.Action_YIELD));
		if (!context.isSyncStart && !context.isSyncDone && noNextAction) {
			int currentTime = updateTime - context.actionStartTime;
			if (context.commandTime > 0 && context.commandTime - syncHesitateTime <= currentTime) {
			    if (context.commandTime <= 0 && !context.isInterrupt) {
			   	    context.additionalTime += syncHesitateTime;
			    }
				SyncParam ();
				if (nextAction == null) {
					stateDamage = 0;
				}
			}
		}
	}
	/// <summary>
	/// Sums the per-parameter scores of the current target score setting over values. Returns 0
	/// when none is set and skips parameters without a scorer.
	/// </summary>
	public float CalcScore(float[] values) {
		float score = 0.0f;
		if (context.currentTargetScore != null) {
			for (int i = 0; i < valuesDictionary.Count; i++) {
				var ts = context.currentTargetScore.score[i];
				if (ts != null) {
					score += ts.CalcScore (values [i]);
				}
			}
		}
		return score;
	}
	/// <summary>
	/// Looks up a factory by its attribute name; null when unknown. Requires StaticInitalize to
	/// have run.
	/// </summary>
	public static IFactory<Action> GetActionFactory(string action) {
		IFactory<Action> ret = null;
		actionFactory.TryGetValue (action, out ret);
		return ret;
	}
	public static IFactory<Condition> GetConditionFactory(string condition) {
		IFactory<Condition> ret = null;
		conditionFactory.TryGetValue (condition, out ret);
		return ret;
	}
	public static IFactory<MotionCondition> GetMotionConditionFactory(string motionCondition) {
		IFactory<MotionCondition> ret = null;
		motionConditionFactory.TryGetValue (motionCondition, out ret);
		return ret;
	}
	/// <summary>
	/// Pushes the local player aside when this enemy's controller walks into it. Only objects on
	/// the PMove layer that are the local player move, horizontally along the hit direction at 8
	/// units per second.
	/// </summary>
	private void OnControllerColliderHit(ControllerColliderHit hit) {
		if (hit.gameObject.layer != LayerMask.NameToLayer ("PMove")) {
			return;
		}
		if (hit.gameObject != BattleSceneCtrl.instance.myPlayer.gameObject) {
			return;
		}
		var cc = hit.gameObject.GetComponent<CharacterController> ();
		if (cc == null) {
			return;
		}
		var push = new Vector3 (hit.moveDirection.x, 0.0f, hit.moveDirection.z);
		cc.Move (push * 8.0f * Time.deltaTime);
	}
	/// <summary>
	/// Returns the status-change record for a name, creating one with a fresh timer on first use.
	/// </summary>
	internal StatusChangeInfo StatusChange(string status) {
		StatusChangeInfo info = null;
		if (!context.statusTimer.TryGetValue (status, out info)) {
			info = new StatusChangeInfo () {
				timer = new Timer ()
			};
			context.statusTimer.Add (status, info);
		}
		return info;
	}
	/// <summary>
	/// Adds a handler, creating the record if needed; registering the same handler twice adds it
	/// twice, like any delegate.
	/// </summary>
	public void RegisterStatusChange(string status, OnStatusChange func) {
		StatusChangeInfo info;
		if (context.statusTimer.TryGetValue (status, out info)) {
			info.onStatusChange += func;
		} else {
			context.statusTimer.Add (status, new StatusChangeInfo () {
				onStatusChange = func,
				timer = new Timer ()
			});
		}
	}
	public void UnregisterStatusChange(string status, OnStatusChange func) {
		StatusChangeInfo info;
		if (context.statusTimer.TryGetValue (status, out info)) {
			info.onStatusChange -= func;
		}
	}
	/// <summary>
	/// Expires running status timers at time now: each one past its count is reset, its status is
	/// cleared and its handlers are told false. doActionSet calls this with each action's logical
	/// start time.
	/// </summary>
	public void CheckStatusTimer(int now) {
		foreach (var item in context.statusTimer) {
			var info = item.Value;
			if (info.timer.start && info.timer.isTimeout (now)) {
				info.timer.Reset ();
				info.status = false;
				if (info.onStatusChange != null) {
					info.onStatusChange (false);
				}
			}
		}
	}
	/// <summary>
	/// Comma-joined formatting helpers for arrays and dictionaries.
	/// </summary>
	public static string ArrayToString<V>(V[] array, Converter<V, string> func) {
		return string.Join (",", Array.ConvertAll (array, func));
	}
	public static string KeysToString<K, V>(Dictionary<K, V> dict) {
		return string.Join (",", Array.ConvertAll (new List<K> (dict.Keys).ToArray (), k => k.ToString ()));
	}
	public static string ValuesToString<K, V>(Dictionary<K, V> dict, Converter<V, string> func) {
		return string.Join (",", Array.ConvertAll (new List<V> (dict.Values).ToArray (), v => func (v)));
	}
	public static string KeyValuesToString<K, V>(Dictionary<K, V> dict, Converter<KeyValuePair<K, V>, string> func) {
		var list = new List<string> ();
		foreach (var item in dict) {
			list.Add (func (item));
		}
		return string.Join (",", list.ToArray ());
	}
	/// <summary>
	/// Builds an instance from string parameters; ParameterCount reports how many it expects.
	/// </summary>
	public interface IFactory<T> {
		T Create(string[] parameter);
		int ParameterCount ();
	}
	/// <summary>
	/// Comparison operators looked up by name for conditions.
	/// </summary>
	public class ConditionCompareOp<T> where T : IComparable {
		public delegate bool Op(T a, T b);
		/// <summary>
		/// Returns the static method with that name, such as GE, as a delegate, or null when no
		/// such method exists.
		/// </summary>
		public static Op GetMethod(string name) {
			var t = typeof(ConditionCompareOp<T>);
			var m = t.GetMethod(name);
			if (m != null) {
				return (Op)Delegate.CreateDelegate(typeof(Op), m);
			}
			return null;
		}
		public static bool EQ(T a, T b) { return (a.CompareTo(b) == 0); }
		public static bool NE(T a, T b) { return !(a.CompareTo(b) == 0); }
		public static bool LT(T a, T b) { return (a.CompareTo(b) < 0); }
		public static bool GT(T a, T b) { return (a.CompareTo(b) > 0); }
		public static bool LE(T a, T b) { return (a.CompareTo(b) <= 0); }
		public static bool GE(T a, T b) { return (a.CompareTo(b) >= 0); }
	}
	/// <summary>
	/// Base condition: true unless overridden, and its FactoryBase creates nothing.
	/// </summary>
	public class Condition {
		public class FactoryBase : IFactory<Condition> {
			int IFactory<Condition>.ParameterCount() { return 0; }
			Condition IFactory<Condition>.Create(string[] parameter) { return null; }
		}
		public virtual void Initialize(SyncroState ss) { }
		public virtual bool isTrue(SyncroState ss) {
			return true;
		}
		/// <summary>
		/// Resolves a comparison operator by name, falling back to the class's ConditionAttribute
		/// defaultCompare when compare is null.
		/// </summary>
		public ConditionCompareOp<T>.Op GetMethod<T>(string compare) where T : IComparable {
			var t = this.GetType();
			var cp = t.GetCustomAttributes(typeof(ConditionAttribute), false) as ConditionAttribute[];
			if (cp == null) {
				return null;
			}
			if (compare == null) {
				compare = cp[0].defaultCompare;				
			}
			ConditionCompareOp<T>.Op m = null;
			m = ConditionCompareOp<T>.GetMethod (compare);
			return m;
		}
		public virtual void SetCompare(string compare) { }
	}
	/// <summary>
	/// Gives a class the name used as its key in the factory tables.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class NamedAttribute : Attribute {
		public NamedAttribute(string name) {
			this.name = name;
		}
		public string name {
			get;
			private set;
		}
	}

	/// <summary>
	/// Adds the comparison used when a condition is configured without one.
	/// </summary>
	public class ConditionAttribute : NamedAttribute {
		public ConditionAttribute(string name, string defaultCompare = null) : base(name) {
			this.defaultCompare = defaultCompare;
		}
		public string defaultCompare {
			get;
			private set;
		}
	}
	/// <summary>
	/// Chooses which clip variant of a motion plays; the base always picks 0.
	/// </summary>
	public class MotionCondition {
		public class FactoryBase : IFactory<MotionCondition> {
			int IFactory<MotionCondition>.ParameterCount() { return 0; }
			MotionCondition IFactory<MotionCondition>.Create(string[] parameter) { return null; }
		}
		public virtual int index(SyncroState ss) {
			return 0;
		}
	}
	public class MotionConditionAttribute : NamedAttribute {
		public MotionConditionAttribute(string name) : base(name) {}
	}

	/// <summary>
	/// Transition to target, guarded by groups of conditions; select is its weight in random
	/// selection, and 0 means it is taken directly once it matches.
	/// </summary>
	public class Branch {
		public Condition[][] condition;
		public State target;
		public float select;
		public virtual void Initialize(SyncroState ss) {
			if (condition != null) {
				Array.ForEach (condition, cc => {
					Array.ForEach (cc, c => {
						c.Initialize (ss);
					});
				});
			}
		}
		/// <summary>
		/// A null condition matches once the state's actions are done. Otherwise the branch is
		/// taken when every condition in at least one group is true; an empty group counts as true.
		/// </summary>
		public bool isBranch(SyncroState ss) {
			if (condition == null) {
				return ss.context.isActionDone;
			}
			foreach (var cc in condition) {
				if (Array.TrueForAll (cc, c=>c.isTrue(ss))) {
					return true;
				}
			}
			return false;
		}
	}
	/// <summary>
	/// One step of a state's action list; the base does nothing and finishes at once. settingFunc
	/// and beginFunc hook into Setting and BeginState.
	/// </summary>
	public class Action {
		public class FactoryBase : IFactory<Action> {
			int IFactory<Action>.ParameterCount() { return 0; }
			Action IFactory<Action>.Create(string[] parameter) { return null; }
		}
		public SyncroStateDefine.Command command;
		public Action<SyncroStateSetting> settingFunc;
		public Action<SyncroStateSetting> beginFunc;
		public virtual void Setting(SyncroStateSetting setting) {
			if (settingFunc != null) {
				settingFunc (setting);
			}
		}
		public virtual void BeginState(SyncroStateSetting setting) {
			if (beginFunc != null) {
				beginFunc (setting);
			}
		}
		public virtual void Initialize(SyncroState ss) { }
		public virtual void Enter(SyncroState ss) { }
		public virtual void Leave(SyncroState ss) { }
		public virtual void Execute(SyncroState ss) { }
		public virtual bool isDone(SyncroState ss) { return true; }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class ActionAttribute : NamedAttribute {
		public ActionAttribute(string name) : base(name) {}
	}
	/// <summary>
	/// Node of the state table, holding its action lists, its outgoing branches and the interrupt
	/// branches that can pull the enemy into it.
	/// </summary>
	public class State {
		public int index;
		public Branch[] branch;
		public Branch[] interrupt;
		public Action[] action;
		public Action[] enter;
		public Action[] leave;
		public Action presAction;
		/// <summary>
		/// Runs the actions in order, one frame per yield. Each action starts at stateStartTime +
		/// stateEstimateTime, and its commandTime is added to the estimate afterwards, so start
		/// times follow command times rather than frame timing. With checkInterrput, interrupts are
		/// polled each frame and early syncing is checked. An interrupt replaces commandTime with
		/// the real elapsed time and stops the list after Leave.
		/// </summary>
		public IEnumerable doActionSet(SyncroState ss, Action[] actionSet, bool checkInterrput = false) {
			int len = actionSet.Length;
			for (int i = 0; i < len; ++i) {
				presAction = actionSet [i];
				var nextAction = (i < (len-1)? actionSet [i+1] : null);
				ss.context.actionStartTime = ss.context.stateStartTime + ss.context.stateEstimateTime;
				ss.CheckStatusTimer (ss.context.actionStartTime);
				presAction.Enter (ss);
				while(true) {
					if (checkInterrput) {
						ss.context.nextState = ss.InterruptState ();
						if (ss.context.nextState != null) {
							break;
						}
					}
					presAction.Execute (ss);
					if (checkInterrput) {
						ss.CheckNeedSync (nextAction);
					}
					if (presAction.isDone (ss)) {
						break;
					}
					yield return null;
				}
				if (ss.context.nextState != null) {
					ss.context.commandTime = ss.updateTime - ss.context.actionStartTime;
				}
				ss.context.stateEstimateTime += ss.context.commandTime;
				if (ss.context.isSyncStart || ss.context.isSyncDone) {
					ss.context.additionalTime += ss.context.commandTime;
				}
				presAction.Leave (ss);
				if (ss.context.nextState != null) {
					yield break;
				}
			}
		}
		/// <summary>
		/// Starts the state at the agreed time and zeroes the estimate and the added delay. It
		/// turns a pending interrupt into a running interrupt state and clears the sync flags
		/// before running the enter list.
		/// </summary>
		public IEnumerable Enter (SyncroState ss) {
			ss.context.stateStartTime = ss.context.nextStateTime;

			ss.context.stateEstimateTime = 0;
			ss.context.additionalTime = 0;
			if (ss.context.isInterrupt) {
				ss.context.isInterruptState = true;
				ss.context.isInterrupt = false;
			}
			ss.context.isSyncStart = false;
			ss.context.isSyncDone = false;
			ss.context.isActionDone = false;
			presAction = null;
			if (enter != null) {
				foreach (var item in doActionSet(ss, enter)) {
					yield return item;
				}
			}
		}
		/// <summary>
		/// Runs the leave list, then allows interrupts again.
		/// </summary>
		public IEnumerable Leave (SyncroState ss) {
			if (leave != null) {
				foreach (var item in doActionSet(ss, leave)) {
					yield return item;
				}
			}
			ss.context.isInterruptState = false;
		}
		/// <summary>
		/// Runs the main action list with interrupt polling, then marks the actions done. Unless a
		/// sync already began or an interrupt is pending, it starts one and adds syncHesitateTime
		/// to the next state's delay.
		/// </summary>
		public IEnumerable doAction (SyncroState ss) {
			if (action != null) {
				foreach (var item in doActionSet(ss, action, true)) {
					yield return item;
				}
			}
			ss.context.isActionDone = true;
			if (!ss.context.isSyncStart && !ss.context.isSyncDone && !ss.context.isInterrupt) {
				ss.context.additionalTime += ss.syncHesitateTime;
				ss.SyncParam ();
			}
		}
		/// <summary>
		/// True when any interrupt branch matches.
		/// </summary>
		public bool isTrigger(SyncroState ss) {
			if (interrupt == null) {
				return false;
			}
			foreach (var item in interrupt) {
				if (item.isBranch (ss)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Evaluates branches in order and collects the matching weighted ones. The first matching
		/// unweighted branch ends the scan and returns either a random pick among the weighted ones
		/// seen so far or its own target. One random draw is taken per call on a state with
		/// branches, even when unused.
		/// </summary>
		public State doBranch(SyncroState ss) {
			if (branch == null) {
				return null;
			}
			var selBranch = new List<Branch> ();
			var selRate = ss.context.rng.getFloat2();
			var selIndex = 0.0f;
			foreach (var item in branch) {
				if (item.isBranch (ss)) {
					if (item.select == 0.0f) {
						if (selBranch.Count > 0) {
							return doSelect (selBranch, selRate * selIndex);
						}
						return item.target;
					} else {
						selIndex += item.select;
						selBranch.Add (item);
					}
				}
			}
			if (selBranch.Count > 0) {
				return doSelect (selBranch, selRate * selIndex);
			}
			return null;
		}
		/// <summary>
		/// Walks the cumulative weights until they reach r. With weights 1 and 3 and r = 2.5, the
		/// first is skipped (1 &lt; 2.5) and the second returned (4 &gt;= 2.5); an r beyond the
		/// total returns the last target.
		/// </summary>
		public State doSelect(List<Branch> list, float r) {
			var ret = 0.0f;
			State state = null;
			foreach (var item in list) {
				state = item.target;
				ret += item.select;
				if (r <= ret) {
					break;
				}
			}
			return state;
		}
	}
	/// <summary>
	/// Slots of Context.timer, one timer per member.
	/// </summary>
	public enum TimerID {
		SKILL0,
		SKILL1,
		SKILL2,
		SKILL3,
		TIMER0,
		TIMER1,
		TIMER2,
		TIMER3,
	}
	/// <summary>
	/// Mutable state of the state machine, shared by SyncroState, State and the actions; all times
	/// are milliseconds on the shared clock.
	/// </summary>
	public class Context {
		// 開始
		public bool isSyncStart;
		// 終了
		public bool isSyncDone;
		// SyncParamを送信していい状態か？
		public bool isActionDone;
		/// <summary>
		/// Logical start time of the running action.
		/// </summary>
		public int actionStartTime;
		/// <summary>
		/// Sum of the command times of the actions run so far in this state.
		/// </summary>
		public int stateEstimateTime;
		// 補正用
		public int commandTime;
		/// <summary>
		/// Trimmed duration of the current motion in milliseconds, set by SetMotion.
		/// </summary>
		public int clipTime;
		public float skipStart;
		public string currentAnimState;
		public SyncroStateDefine.MotionSetting currentMotionSetting;
		public SyncroStateDefine.TargetScore currentTargetScore;
		public Vector3 targetPosition;
		public Vector3 actorPosition;
		public Quaternion actorRotation;
		// parameter
		public SyncroStateDefine.DamageStage damageStage;
		public int attackNo;
		public int skillNo;
		public SyncroStateDefine.Direction direction;
		public SyncroStateDefine.Navigate navigate;
		public int walkSpeed;
		public State presState;
		public State nextState;
		public int updateTime;
		public int stateStartTime;
		public int nextStateTime;
		/// <summary>
		/// Extra delay added before the next state starts.
		/// </summary>
		public int additionalTime;
		/// <summary>
		/// isInterrupt means an interrupt was chosen but not yet entered; isInterruptState stays
		/// set while its state runs, until the leave list ends.
		/// </summary>
		public bool isInterrupt;
		public bool isInterruptState;
		public EnemyCtrl.RNG rng;
		internal float[] attackRange;
		internal float[] speedThreshold;
		/// <summary>
		/// nowParameterIsCollect means the current packet set has been processed;
		/// speculativeExecute lets incomplete packet sets through.
		/// </summary>
		public bool nowParameterIsCollect;
		public bool speculativeExecute;
		public Timer[] timer;
		public Dictionary<string, StatusChangeInfo> statusTimer;
		public int idleMotion;
		public Context() {
			attackRange = new float[1];
			speedThreshold = new float[1];
			timer = new Timer[Enum.GetValues (typeof(TimerID)).Length];
			for (int i = 0; i < timer.Length; ++i) {
				timer [i] = new Timer ();
			}
			statusTimer = new Dictionary<string, StatusChangeInfo> ();
		}
		/// <summary>
		/// Copies the values, builds a new RNG and new timers, and copies the statusTimer
		/// dictionary. The StatusChangeInfo objects and the attackRange and speedThreshold arrays
		/// are shared with the source.
		/// </summary>
		public Context Clone() {
			var i = new Context ();
			i.isSyncStart = isSyncStart;
			i.isSyncDone = isSyncDone;
			i.isActionDone = isActionDone;
			i.actionStartTime = actionStartTime;
			i.stateEstimateTime = stateEstimateTime;
			i.commandTime = commandTime;
			i.clipTime = clipTime;
			i.skipStart = skipStart;
			i.currentAnimState = currentAnimState;
			i.currentMotionSetting = currentMotionSetting;
			i.currentTargetScore = currentTargetScore;
			i.targetPosition = targetPosition;
			i.actorPosition = actorPosition;
			i.actorRotation = actorRotation;
			// parameter
			i.damageStage = damageStage;
			i.attackNo = attackNo;
			i.skillNo = skillNo;
			i.direction = direction;
			i.navigate = navigate;
			i.presState = presState;
			i.nextState = nextState;
			i.updateTime = updateTime;
			i.stateStartTime = stateStartTime;
			i.nextStateTime = nextStateTime;
			i.additionalTime = additionalTime;
			i.isInterrupt = isInterrupt;
			i.isInterruptState = isInterruptState;
			i.rng = new EnemyCtrl.RNG(rng);
			i.attackRange = attackRange;
			i.speedThreshold = speedThreshold;
			i.nowParameterIsCollect = nowParameterIsCollect;
			i.speculativeExecute = speculativeExecute;
			i.timer = Array.ConvertAll (timer, t => t.Clone());
			i.statusTimer = new Dictionary<string, StatusChangeInfo> (statusTimer.Count);
			foreach (var item in statusTimer) {
				i.statusTimer.Add (item.Key, item.Value);
			}
			return i;
		}
	}
	/// <summary>
	/// Rising-edge detector: isTrigger returns true only on the call where action turns true after
	/// being false. Results false, true, true, false, true give false, true, false, false, true.
	/// </summary>
	internal class Trigger {
		bool trigger;

		public Trigger() {
		}
		public bool isTrigger(Func<bool> action) {
			var ret = action ();
			if (!trigger && ret) {
				trigger = true;
				return true;
			}
			if (trigger && !ret) {
				trigger = false;
			}
			return false;
		}
		public void Reset() {
			trigger = false;
		}
	}
	public delegate void OnStatusChange(bool flag);
	public class StatusChangeInfo {
		public OnStatusChange onStatusChange;
		public Timer timer;
		public bool status;
	}
	/// <summary>
	/// Countdown in milliseconds on the shared clock.
	/// </summary>
	public class Timer {
		private int count;
		public Timer() {
			start = false;
			time = 0;
			count = 0;
		}
		public bool start {
			get; private set;
		}
		public int time {
			get; private set;
		}
		/// <summary>
		/// Also true when not started. After Start(1000, 500) it times out only once now exceeds
		/// 1500, that is at 1501.
		/// </summary>
		public bool isTimeout(int now) {
			 return (!start || (now - this.time) > this.count);
		}
		public void Start(int now, int count) {
			this.start = true;
			this.time = now;
			this.count = count; 
		}
		public void Reset() {
			start = false;
			count = 0;
		}
		public Timer Clone() {
			return new Timer() {
				start = start,
				time = time,
				count = count
			};
		}
	}
	/// <summary>
	/// Unit change entry: status 1 is a spawn with floor and position, status 0 a removal.
	/// </summary>
	public class UnitInfo {
		public byte status;
		public int viewID;
		public int floorID;
		public float x;
		public float z;
	}
	/// <summary>
	/// Enemy-wide part of a packet; positions and rotation are fixed-point, as set by fixedPosCalc
	/// and fixedRotCalc.
	/// </summary>
	public class SyncCommonParameter {
		public int hp;
		public int damage_in_floor;
		public int damage_in_state;
        public uint break_flags;
		public uint condition;
		public short x_pos;
		public short z_pos;
		public short y_rot;
		public SyncroState.UnitInfo[] units;
	}
	/// <summary>
	/// Per-player part of a packet; target_score is fixed-point at 256 per unit.
	/// </summary>
	public class SyncIndividualParameter {
		public short player_hp;
		public sbyte player_count;
		public sbyte floorID;
		public short target_score;
		public short x_pos;
		public short z_pos;
	}
	/// <summary>
	/// Fixed-point converter with small steps per unit.
	/// </summary>
	public class FixedInt {
		protected int ni;
		protected float nf;
		protected float tf;
		protected int _small;
		public FixedInt(int small) {
			this.small = small;
		}
		public int small {
			get {
				return _small;
			}
			set {
				_small = value;
				ni = value;
				nf = ni;
				tf = 1.0f / nf;
			}
		}
		public float ToFloat(int v) {
			return v * tf;
		}
		public int ToFixed(int v) {
			return v * ni;
		}
		/// <summary>
		/// Adds 0.5 and truncates toward zero, so positive values round to nearest: 10.3 at 32
		/// gives (int)330.1 = 330.
		/// </summary>
		public int ToFixed(float v) {
			return (int)(v * nf + 0.5f);
		}
		public int ToFixedRoundup(float v) {
			return (int)Mathf.Ceil (v * nf);
		}
		/// <summary>
		/// Splits into whole units and remainder: 1234 at 1000 gives 1 and 234.
		/// </summary>
		public int ToInt(int f, out int decimalPart) {
			return Math.DivRem (f, ni, out decimalPart);
		}
		public string ToString(int f) {
			var dp = 0;
			var ip = ToInt (f, out dp);
			var v = dp * 1000 / ni;
			return ip.ToString() + "." + Math.Abs(v).ToString("000");
		}
	}
	/// <summary>
	/// Packets received for one execute count, keyed by sender viewID; speculativeExecute marks a
	/// set already filled from a master response.
	/// </summary>
	public class SyncParameterData {
		public bool speculativeExecute;
		public Dictionary<int, SyncParameter> dict;

	}
	/// <summary>
	/// One client's packet for one execute count.
	/// </summary>
	public class SyncParameter {
		public bool speculativeExecute;
		public int executeCount;
		public int executeTime;
		public SyncCommonParameter common;
		public SyncIndividualParameter individual;
	}
	public class SyncIndividualParameterAndID {
	    public int id;
	    public int executeCount;
	    public SyncIndividualParameter data;
	}
	/// <summary>
	/// Merged packets: the shared common block plus every contributing player's individual block.
	/// </summary>
	public class CalcParameter {
		public bool speculativeExecute;
		public int executeCount;
		public int executeTime;
		public SyncCommonParameter common;
		public SyncIndividualParameterAndID[] individual;
	}

	/// <summary>
	/// Invoked once the initial sync finishes and the table has begun, just before the start state
	/// runs.
	/// </summary>
	public System.Action onSyncStart;
}
