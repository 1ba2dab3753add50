/*
 * Holds the keyword-driven building blocks of an enemy state machine run by SyncroState:
 * conditions that answer isTrue, motion conditions that return an index, and actions with Enter,
 * Execute, isDone and Leave steps. Each class carries an attribute with its keyword and, for
 * comparable conditions, a compare keyword, plus a nested Factory that reports a parameter count
 * and builds the object from string parameters; float parameters are parsed with the invariant
 * culture. Actions share state through ss.context. Fields such as targetPosition, speedThreshold,
 * attackRange and actorPosition/actorRotation are written by one action and read by later ones, so
 * SET_TARGET or LOCATE must come before TURN_TO_TARGET, MOVE_TO_TARGET or PATHFIND, and PATHFIND
 * before NAVIGATE. Durations are integer ticks converted with FloatToTime and TimeToFloat, and
 * most actions end once updateTime minus actionStartTime reaches context.commandTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Apex.PathFinding;


public class SyncroStateAction
{
	/// <summary>
	/// Returns the angle between two directions in radians as the arccos of their dot product,
	/// which is only an angle when both inputs are unit length; for (1,0,0) and (0,0,1) the dot is
	/// 0 and the result is π/2. The clamp keeps a dot product pushed just past ±1 by float rounding
	/// from turning into NaN.
	/// </summary>
	static public float CalcArc(Vector3 dir1, Vector3 dir2)
	{
		var dot = Vector3.Dot(dir1, dir2);
		return Mathf.Acos(Mathf.Clamp(dot, -1, 1));
	}

#region Condition

	[SyncroState.Condition("DIED")]
	public class Condition_DIED : SyncroState.Condition
	{
		/// <summary>
		/// The died flag is not returned directly but is passed through the triggerDied object held
		/// on SyncroState, so the answer depends on that shared trigger as well as on the flag.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return ss.triggerDied.isTrigger(()=>{ return ss.died; }); }
		/// <summary>
		/// ParameterCount reports how many string arguments the keyword takes, and Create builds a
		/// new instance from them; this factory takes none and ignores the array.
		/// </summary>
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 0; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_DIED();
			}
		}
	}

	[SyncroState.Condition("WITHDRAW")]
	public class Condition_WITHDRAW : SyncroState.Condition
	{
		public override bool isTrue(SyncroState ss) { return ss.triggerWithdraw.isTrigger(()=>{ return ss.withdraw; }); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 0; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_WITHDRAW();
			}
		}
	}

	[SyncroState.Condition("DAMAGED", "EQ")]
	public class Condition_DAMAGED : SyncroState.Condition
	{
		/// <summary>
		/// The stage this condition compares against, looked up by name from damageStageDictionary
		/// when the factory builds it.
		/// </summary>
		SyncroStateDefine.DamageStage damageStage;
		SyncroState.ConditionCompareOp<int>.Op op;
		/// <summary>
		/// Both stages are compared as their integer values, so an ordering keyword compares by
		/// enum value. op is only assigned by SetCompare, so SetCompare has to run before the first
		/// isTrue call.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op((int)ss.damageStage, (int)damageStage); }
		/// <summary>
		/// Turns a compare keyword into the int comparison delegate through GetMethod; the other
		/// comparable conditions below use the same pattern with their own value type.
		/// </summary>
		public override void SetCompare(string compare) { op = this.GetMethod<int>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_DAMAGED() {
					damageStage = SyncroState.damageStageDictionary[parameter[0]],
				};
			}
		}
	}

	[SyncroState.Condition("DONE")]
	public class Condition_DONE : SyncroState.Condition
	{
		/// <summary>
		/// True when the present state has no action at all, or when the context reports that the
		/// running action has finished.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return ss.context.presState.action == null || ss.context.isActionDone; }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 0; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_DONE();
			}
		}
	}

	[SyncroState.Condition("HP_RATIO", "GT")]
	public class Condition_HP_RATIO : SyncroState.Condition
	{
		public float threshold;
		SyncroState.ConditionCompareOp<float>.Op op;
		/// <summary>
		/// The ratio is computed in float. For example, hp 300 with MaxHP 1000 gives 0.3, and a GT
		/// comparison against a threshold of 0.25 is then true.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op((float)ss.calcParameter.common.hp / (float)ss.MaxHP, threshold); }
		public override void SetCompare(string compare) { op = this.GetMethod<float>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				// A null parameter array leaves the threshold at 0.
				return new Condition_HP_RATIO() {
					threshold = parameter == null ? 0.0f : float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture),
				};
			}
		}
	}

	[SyncroState.Condition("BATTLE_TIMER", "GE")]
	public class Condition_BATTLE_TIMER : SyncroState.Condition
	{
		public int timer;
		SyncroState.ConditionCompareOp<int>.Op op;
		/// <summary>
		/// Compares the SyncroState update time against the configured limit. Both sides are in
		/// ticks because the factory converts the seconds given in the parameter with FloatToTime.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op(ss.updateTime, timer); }
		public override void SetCompare(string compare) { op = this.GetMethod<int>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_BATTLE_TIMER() {
					timer = SyncroState.FloatToTime(float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture)),
				};
			}
		}
	}

	[SyncroState.Condition("STATE_TIMER", "GE")]
	public class Condition_STATE_TIMER : SyncroState.Condition
	{
		public int timer;
		SyncroState.ConditionCompareOp<int>.Op op;
		/// <summary>
		/// Elapsed ticks since the current state started, compared with the converted limit. It
		/// restarts for every state because stateStartTime is taken from the context.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op(ss.updateTime - ss.context.stateStartTime, timer); }
		public override void SetCompare(string compare) { op = this.GetMethod<int>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_STATE_TIMER() {
					timer = SyncroState.FloatToTime(float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture)),
				};
			}
		}
	}

	[SyncroState.Condition("BREAK")]
	public class Condition_BREAK : SyncroState.Condition
	{
		public int index;
		/// <summary>
		/// Always false, so a branch guarded by this keyword never fires. The parsed index is
		/// stored but isTrue does not read it.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return false; }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_BREAK() {
					index = int.Parse(parameter[0]),
				};
			}
		}
	}

	[SyncroState.Condition("CONDITION", "EQ")]
	public class Condition_CONDITION : SyncroState.Condition
	{
		public uint mask;
		SyncroState.ConditionCompareOp<uint>.Op op;
		/// <summary>
		/// Keeps only the masked bits of the common condition word and compares them with the mask
		/// itself. With EQ this is true only when every named bit is set; for example, mask 0b101
		/// and condition 0b100 give 0b100, which is not equal, so the result is false.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op(ss.calcParameter.common.condition & mask, mask); }
		public override void SetCompare(string compare) { op = this.GetMethod<uint>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				var condition = new Condition_CONDITION();
                if(parameter != null) {
					// Every parameter may hold several names joined by '|', and all of them are
					// ORed into one mask. Unknown names and None are skipped. A null array leaves
					// the mask at 0, and then (condition & 0) == 0 makes an EQ comparison always
					// true.
					Array.ForEach(parameter, (string param)=>{
						Array.ForEach(param.Split('|'), (string p)=>{
							var c = CommonDefine.Condition.None;
							if(SyncroState.conditionDictionary.TryGetValue(p, out c) && (c != CommonDefine.Condition.None)) {
								// The enum value is masked to five bits before shifting, so it
								// always lands in the 32-bit word; a value of 7 sets 0x80, and 33
								// wraps to 0x2.
								condition.mask |= ((uint)1 << ((int)c & 0x1f));
							}
						});
					});
			    }
				return condition;
			}
		}
	}

	[SyncroState.Condition("INTR_CONDITION", "EQ")]
	public class Condition_INTR_CONDITION : SyncroState.Condition
	{
		public uint mask;
		SyncroState.ConditionCompareOp<uint>.Op op;
		/// <summary>
		/// Each instance owns its Trigger, unlike DIED and WITHDRAW, which share triggers on
		/// SyncroState; two INTR_CONDITION entries therefore keep separate trigger state.
		/// </summary>
		SyncroState.Trigger trigger = new SyncroState.Trigger();
		/// <summary>
		/// Uses the same all-bits-set mask test as CONDITION, but reads ss.conditionMask instead of
		/// the synced condition word, and the result is passed through this instance's trigger.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return trigger.isTrigger(()=>{  return op(ss.conditionMask & mask, mask);  }); }
		public override void SetCompare(string compare) { op = this.GetMethod<uint>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				var condition = new Condition_INTR_CONDITION();
				if(parameter != null) {
					Array.ForEach(parameter, (string param)=>{
						Array.ForEach(param.Split('|'), (string p)=>{
							var c = CommonDefine.Condition.None;
							if(SyncroState.conditionDictionary.TryGetValue(p, out c) && (c != CommonDefine.Condition.None)) {
								condition.mask |= ((uint)1 << ((int)c & 0x1f));
							}
						});
					});
				}
				return condition;
			}
		}
	}

	[SyncroState.Condition("STATE_DAMAGE", "GE")]
	public class Condition_STATE_DAMAGE : SyncroState.Condition
	{
		public int damage;
		SyncroState.ConditionCompareOp<int>.Op op;
		/// <summary>
		/// Compares damage taken during the current state with a fixed integer amount; the factory
		/// parses that amount as a whole number.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op(ss.calcParameter.common.damage_in_state, damage); }
		public override void SetCompare(string compare) { op = this.GetMethod<int>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_STATE_DAMAGE() {
					damage = int.Parse(parameter[0]),
				};
			}
		}
	}

	[SyncroState.Condition("STATE_DAMAGE%", "GE")]
	public class Condition_STATE_DAMAGE_PERCENTAGE : SyncroState.Condition
	{
		/// <summary>
		/// Scales ratios to hundredths of a percent, so 10000 stands for the whole of MaxHP.
		/// </summary>
		public const int bias = 10000;
		public int damage;
		SyncroState.ConditionCompareOp<int>.Op op;
		public override bool isTrue(SyncroState ss) {
			// The division is integer division, so any remainder is dropped. For example, 250
			// damage against MaxHP 1000 gives 250 * 10000 / 1000 = 2500.
			var p = ss.calcParameter.common.damage_in_state * bias / ss.MaxHP;
			return op(p, damage); 
		}
		public override void SetCompare(string compare) { op = this.GetMethod<int>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				// A percentage parameter is scaled into the same units: "25" becomes 25 * 10000 /
				// 100 = 2500, so the 250-of-1000 case above meets GE exactly, and "12.5" becomes
				// 1250.
				return new Condition_STATE_DAMAGE_PERCENTAGE() {
					damage = (float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture) * bias / 100f).ToInt(),
				};
			}
		}
	}

	[SyncroState.Condition("FLOOR_DAMAGE", "GE")]
	public class Condition_FLOOR_DAMAGE : SyncroState.Condition
	{
		public int damage;
		SyncroState.ConditionCompareOp<int>.Op op;
		/// <summary>
		/// Same as STATE_DAMAGE, but it reads the damage accumulated on the current floor instead
		/// of in the current state.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op(ss.calcParameter.common.damage_in_floor, damage); }
		public override void SetCompare(string compare) { op = this.GetMethod<int>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_FLOOR_DAMAGE() {
					damage = int.Parse(parameter[0]),
				};
			}
		}
	}

	[SyncroState.Condition("FLOOR_DAMAGE%", "GE")]
	public class Condition_FLOOR_DAMAGE_PERCENTAGE : SyncroState.Condition
	{
		public const int bias = 10000;
		public int damage;
		SyncroState.ConditionCompareOp<int>.Op op;
		public override bool isTrue(SyncroState ss) {
			// Floor damage in hundredths of a percent of MaxHP, built with the same integer
			// scaling as the state version; the factory scales the percentage parameter by 10000 /
			// 100 in the same way.
			var p = ss.calcParameter.common.damage_in_floor * bias / ss.MaxHP;
			return op(p, damage); 
		}
		public override void SetCompare(string compare) { op = this.GetMethod<int>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_FLOOR_DAMAGE_PERCENTAGE() {
					damage = (float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture) * bias / 100f).ToInt(),
				};
			}
		}
	}

	[SyncroState.Condition("TARGET_DISTANCE", "LE")]
	public class Condition_TARGET_DISTANCE : SyncroState.Condition
	{
		float threshold;
		SyncroState.ConditionCompareOp<float>.Op op;
		/// <summary>
		/// False whenever no target id is set (-1). Otherwise it compares squared distances to
		/// avoid a square root, using the full 3D offset including height; with LE and a threshold
		/// of 3, a target 2 units away gives 4 &lt;= 9, which is true.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return ss.targetPlayerID != -1 && op((ss.context.targetPosition - ss.context.actorPosition).sqrMagnitude, threshold * threshold); }
		public override void SetCompare(string compare) { op = this.GetMethod<float>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_TARGET_DISTANCE() {
					threshold = float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture),
				};
			}
		}
	}

	[SyncroState.Condition("RANDOM", "LE")]
	public class Condition_RANDOM : SyncroState.Condition
	{
		float threshold;
		SyncroState.ConditionCompareOp<float>.Op op;
		/// <summary>
		/// Every evaluation draws one value from the shared context rng, so checking this condition
		/// advances the sequence that later draws see. The value is compared with the configured
		/// threshold.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op(ss.context.rng.getFloat2(), threshold); }
		public override void SetCompare(string compare) { op = this.GetMethod<float>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_RANDOM() {
					threshold = float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture),
				};
			}
		}
	}

	[SyncroState.Condition("ALONE")]
	public class Condition_ALONE : SyncroState.Condition
	{
		float threshold;
		public override bool isTrue(SyncroState ss) { 
			// When bit 0 of the common condition word is set, the actor counts as alone only if no
			// entry in syncedTargetableUnit is on its floor; the first unit on the same floor
			// returns false.
			if((ss.calcParameter.common.condition & 1u) != 0) {
				foreach(var pair in ss.syncedTargetableUnit) {
					if(pair.Value.floorID != ss.floorID) {
						continue;
					}
					return false;
				}
				return true;
			}
			// Otherwise it looks for any individual parameter entry that is non-null, has hp above
			// 0 and is on the same floor; the actor is alone only when no such entry exists.
			var alive = Array.Find(ss.calcParameter.individual, (SyncroState.SyncIndividualParameterAndID p)=>{ return ((p != null) && (p.data.player_hp > 0) && (p.data.floorID == ss.floorID));});
			return alive == null;
		}
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 0; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_ALONE();
			}
		}
	}

	[SyncroState.Condition("TARGET_DIED")]
	public class Condition_TARGET_DIED : SyncroState.Condition
	{
		float threshold;
		/// <summary>
		/// True only when a target parameter is held and its hp is exactly 0; with no target it is
		/// false.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return ss.targetParameter != null && ss.targetParameter.player_hp == 0; }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 0; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_TARGET_DIED();
			}
		}
	}

	[SyncroState.Condition("TIMEOUT")]
	public class Condition_TIMEOUT : SyncroState.Condition
	{
		SyncroState.TimerID timer;
		/// <summary>
		/// Looks up the context timer by its TimerID and tests it against the state's estimated
		/// time (start plus estimate) instead of the raw update time.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return ss.context.timer[(int)timer].isTimeout(ss.context.stateStartTime + ss.context.stateEstimateTime); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_TIMEOUT() {
					timer = SyncroState.timerDictionoary[parameter[0]],
				};
			}
		}
	}

	[SyncroState.Condition("TIME", "GE")]
	public class Condition_TIME : SyncroState.Condition
	{
		SyncroState.TimerID timer;
		int time;
		SyncroState.ConditionCompareOp<int>.Op op;
		/// <summary>
		/// Requires the timer to have been started. The measured span is the state's estimated time
		/// minus the timer's recorded time; for example, a timer time of 100 with state start 150
		/// and estimate 30 gives 80, which a GE comparison checks against the configured ticks.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return ss.context.timer[(int)timer].start && op(((ss.context.stateStartTime + ss.context.stateEstimateTime - ss.context.timer[(int)timer].time)), time); }
		public override void SetCompare(string compare) { op = this.GetMethod<int>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 2; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				// The first parameter names the timer and the second is seconds, converted to
				// ticks.
				return new Condition_TIME() {
					timer = SyncroState.timerDictionoary[parameter[0]],
					time = SyncroState.FloatToTime(float.Parse(parameter[1], System.Globalization.CultureInfo.InvariantCulture)),
				};
			}
		}
	}

	[SyncroState.Condition("STATUS", "EQ")]
	public class Condition_STATUS : SyncroState.Condition
	{
		string status;
		SyncroState.StatusChangeInfo info;
		SyncroState.ConditionCompareOp<bool>.Op op;
		/// <summary>
		/// Fetches the StatusChangeInfo for the status name once, when the condition is
		/// initialized; isTrue then reads it on every check, so Initialize must run before the
		/// first evaluation. SET_STATUS obtains its info through the same ss.StatusChange call.
		/// </summary>
		public override void Initialize(SyncroState ss) { info = ss.StatusChange(status); }
		/// <summary>
		/// With EQ this is true while the status flag is set; a NE comparison inverts it.
		/// </summary>
		public override bool isTrue(SyncroState ss) { return op(info.status, true); }
		public override void SetCompare(string compare) { op = this.GetMethod<bool>(compare); }
		public class Factory : SyncroState.IFactory<SyncroState.Condition>
		{
			int SyncroState.IFactory<SyncroState.Condition>.ParameterCount() { return 1; }
			SyncroState.Condition SyncroState.IFactory<SyncroState.Condition>.Create(string[] parameter)
			{
				return new Condition_STATUS() {
					status = parameter[0],
				};
			}
		}
	}

#endregion

#region MotionCondition

	[SyncroState.MotionCondition("DAMAGE")]
	public class MotionCondition_DAMAGE : SyncroState.MotionCondition
	{
		/// <summary>
		/// Motion index is one less than the integer value of the current damage stage, so a stage
		/// valued 1 selects index 0. DAMAGE actions set the stage, and their Leave resets it to
		/// None.
		/// </summary>
		public override int index(SyncroState ss) { return (int)ss.damageStage - 1; }
		public class Factory : SyncroState.IFactory<SyncroState.MotionCondition>
		{
			int SyncroState.IFactory<SyncroState.MotionCondition>.ParameterCount() { return 0; }
			SyncroState.MotionCondition SyncroState.IFactory<SyncroState.MotionCondition>.Create(string[] parameter)
			{
				return new MotionCondition_DAMAGE();
			}
		}
	}

	[SyncroState.MotionCondition("ATKNO")]
	public class MotionCondition_ATKNO : SyncroState.MotionCondition
	{
		/// <summary>
		/// Indexes motions by the current attack number, which ATK rewrites for each entry of its
		/// combo.
		/// </summary>
		public override int index(SyncroState ss) { return ss.attackNo; }
		public class Factory : SyncroState.IFactory<SyncroState.MotionCondition>
		{
			int SyncroState.IFactory<SyncroState.MotionCondition>.ParameterCount() { return 0; }
			SyncroState.MotionCondition SyncroState.IFactory<SyncroState.MotionCondition>.Create(string[] parameter)
			{
				return new MotionCondition_ATKNO();
			}
		}
	}

	[SyncroState.MotionCondition("SKLNO")]
	public class MotionCondition_SKLNO : SyncroState.MotionCondition
	{
		/// <summary>
		/// Indexes motions by the current skill number, which SKL sets on Enter.
		/// </summary>
		public override int index(SyncroState ss) { return ss.skillNo; }
		public class Factory : SyncroState.IFactory<SyncroState.MotionCondition>
		{
			int SyncroState.IFactory<SyncroState.MotionCondition>.ParameterCount() { return 0; }
			SyncroState.MotionCondition SyncroState.IFactory<SyncroState.MotionCondition>.Create(string[] parameter)
			{
				return new MotionCondition_SKLNO();
			}
		}
	}

	[SyncroState.MotionCondition("DIR")]
	public class MotionCondition_DIR : SyncroState.MotionCondition
	{
		/// <summary>
		/// Uses the turn direction's integer value as the index; TURN_TO_TARGET sets it only when
		/// an actual turn is needed.
		/// </summary>
		public override int index(SyncroState ss) { return (int)ss.direction; }
		public class Factory : SyncroState.IFactory<SyncroState.MotionCondition>
		{
			int SyncroState.IFactory<SyncroState.MotionCondition>.ParameterCount() { return 0; }
			SyncroState.MotionCondition SyncroState.IFactory<SyncroState.MotionCondition>.Create(string[] parameter)
			{
				return new MotionCondition_DIR();
			}
		}
	}

	[SyncroState.MotionCondition("SPEED")]
	public class MotionCondition_SPEED : SyncroState.MotionCondition
	{
		/// <summary>
		/// Uses the speed band that MOVE_TO_TARGET picks from context.speedThreshold.
		/// </summary>
		public override int index(SyncroState ss) { return ss.walkSpeed; }
		public class Factory : SyncroState.IFactory<SyncroState.MotionCondition>
		{
			int SyncroState.IFactory<SyncroState.MotionCondition>.ParameterCount() { return 0; }
			SyncroState.MotionCondition SyncroState.IFactory<SyncroState.MotionCondition>.Create(string[] parameter)
			{
				return new MotionCondition_SPEED();
			}
		}
	}

	[SyncroState.MotionCondition("NAVIGATE")]
	public class MotionCondition_NAVIGATE : SyncroState.MotionCondition
	{
		/// <summary>
		/// Uses the band set by NAVIGATE: a speed index while moving, or speedThreshold.Length plus
		/// the direction while turning.
		/// </summary>
		public override int index(SyncroState ss) { return ss.navigate; }
		public class Factory : SyncroState.IFactory<SyncroState.MotionCondition>
		{
			int SyncroState.IFactory<SyncroState.MotionCondition>.ParameterCount() { return 0; }
			SyncroState.MotionCondition SyncroState.IFactory<SyncroState.MotionCondition>.Create(string[] parameter)
			{
				return new MotionCondition_NAVIGATE();
			}
		}
	}
#endregion

#region Action

	[SyncroState.Action("YIELD")]
	public class Action_YIELD : SyncroState.Action
	{
		/// <summary>
		/// Keeps the configured duration and, when this state was reached without a SYNC having
		/// started the exchange, starts SyncParam itself so that isDone can eventually see
		/// isSyncDone.
		/// </summary>
		public override void Enter(SyncroState ss) {
			ss.context.commandTime = command.time;

			// SYNCでシンクロしていない場合（他アクションによるジャンプでの遷移等）は同期処理を走らせる
			if(!ss.context.isSyncStart && !ss.context.isSyncDone) {
				ss.SyncParam();
			}
		}

		/// <summary>
		/// Once syncing finishes, the state's branch is evaluated. A null result means staying in
		/// the same state, so the sync flags, the extra time and the parameter-collected flag are
		/// cleared and the next cycle syncs again from scratch.
		/// </summary>
		public override void Leave(SyncroState ss) {
			ss.context.nextState = ss.context.presState.doBranch(ss);
			if(ss.context.nextState == null) {
				// アクションを変更しない場合は次の処理に移る
				ss.context.isSyncDone = false;
				ss.context.additionalTime = 0;
				ss.context.nowParameterIsCollect = false;
			}
			else {
				// 違う場合、stateはそのまま次のstateへ移るので処理を返す
			}
		}

		public override void Execute(SyncroState ss) {
		}

		/// <summary>
		/// Finishes only when the sync has completed; nothing in Enter or Execute sets that flag.
		/// </summary>
		public override bool isDone(SyncroState ss) { return ss.context.isSyncDone; }
		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_YIELD();
			}
		}
	}

	[SyncroState.Action("STAY")]
	public class Action_STAY : SyncroState.Action
	{
		/// <summary>
		/// Plays the Wait animation and holds for the configured command time.
		/// </summary>
		public override void Enter(SyncroState ss)
		{
			ss.SetMotion(command.motion, true);
			ss.SetAnimState("Wait", ss.animationFadeTime, false, float.NegativeInfinity);

			ss.context.commandTime = command.time;
		}
		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_STAY();
			}
		}
	}

	[SyncroState.Action("SYNC")]
	public class Action_SYNC : SyncroState.Action
	{
		public override void Enter(SyncroState ss)
		{
            // Starts the parameter sync only if none is running. Unlike YIELD, it sets no wait on
            // isSyncDone here.
            if(!ss.context.isSyncStart) {
				ss.SyncParam();
			}

			ss.context.commandTime = command.time;
		}
		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_SYNC();
			}
		}
	}

	[SyncroState.Action("DESTROY")]
	public class Action_DESTROY : SyncroState.Action
	{
		public override void Enter(SyncroState ss)
		{
			// Only records the configured duration.
			ss.context.commandTime = command.time;
		}
		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_DESTROY();
			}
		}
	}

    [SyncroState.Action("SET_TARGET_SCORE")]
    public class Action_SET_TARGET_SCORE : SyncroState.Action {
		protected SyncroStateDefine.TargetScore targetScore;

		public Action_SET_TARGET_SCORE() {
		}

        public override void Enter(SyncroState ss) {
			// Copies into the context whatever score table the deferred resolution stored, so
			// later target selection reads it.
			ss.context.currentTargetScore = targetScore;
			ss.context.commandTime = command.time;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				var action = new Action_SET_TARGET_SCORE();
				// The score is resolved by name later: settingFunc registers the name with the
				// setting's targetResolution, and the callback writes the resolved table into this
				// action's field.
				action.settingFunc = (SyncroStateSetting s)=>{
					s.targetResolution.Add(parameter[0], action, (SyncroState.Action a, SyncroStateDefine.TargetScore target)=>{
						action.targetScore = target;
				});
				};
				return action;
			}
		}
	}

	[SyncroState.Action("SET_RANGE")]
	public class Action_SET_RANGE : SyncroState.Action
	{
		protected float[] attackRange;

		public Action_SET_RANGE() {
		}

		public override void Enter(SyncroState ss) {
			// Stores this action's array in the context by reference, so later readers see exactly
			// this array.
			ss.context.attackRange = attackRange;
			ss.context.commandTime = command.time;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				// Every parameter string is converted into the float array, not just the first
				// one.
				return new Action_SET_RANGE() {
					attackRange = Array.ConvertAll(parameter, (p)=>{ return float.Parse(p, System.Globalization.CultureInfo.InvariantCulture); }),
				};
			}
		}
	}

	[SyncroState.Action("SET_SPEED")]
	public class Action_SET_SPEED : SyncroState.Action
	{
		protected float[] speedThreshold;

		public Action_SET_SPEED() {
		}

		public override void Enter(SyncroState ss) {
			// The thresholds are scanned with FindLastIndex by MOVE_TO_TARGET and NAVIGATE, which
			// yields the highest band at or below the speed when the list is ascending. For
			// example, with [0.5, 2, 4] and speed 3 the band is 1.
			ss.context.speedThreshold = speedThreshold;
			ss.context.commandTime = command.time;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_SET_SPEED() {
					speedThreshold = Array.ConvertAll(parameter, (p)=>{ return float.Parse(p, System.Globalization.CultureInfo.InvariantCulture); }),
				};
			}
		}
	}

	[SyncroState.Action("PATHFIND")]
	public class Action_PATHFIND : SyncroState.Action
	{
		public Action_PATHFIND() {
		}

		public override void Enter(SyncroState ss) {
			ss.context.commandTime = command.time;

			// Each Enter replaces ss.pathFinder with a fresh finder, and NAVIGATE later polls that
			// same object for its result.
			ss.pathFinder = new NavigationPathFinder();
			// The attribute mask has bits 0 and 4 cleared and every other bit set.
			ss.pathFinder.attributes = (Apex.Common.AttributeMask)(~0x11);

			// Requests a path from the current actor position to the context target position on
			// the game object's layer; the result arrives asynchronously and is read through
			// isResult.
			ss.pathFinder.RequestPath(ss.context.actorPosition, ss.context.targetPosition, ss.gameObject.layer);
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_PATHFIND();
			}
		}
	}

	[SyncroState.Action("NAVIGATE")]
	public class Action_NAVIGATE : SyncroState.Action
	{
		/// <summary>
		/// turn_speed and move_speed are the configured rates (turn in radians per second after the
		/// factory's conversion); turnSpeed and walkSpeed are the effective rates for the current
		/// run.
		/// </summary>
		protected float turn_speed;
		protected float move_speed;
		protected float turnSpeed;
		protected float walkSpeed;
		/// <summary>
		/// navigateTime is the configured cap on the whole walk; time is first that cap and then
		/// the planned total once the path is known.
		/// </summary>
		protected int navigateTime;
		protected int time;

		/// <summary>
		/// path stays null until the pathfinder result has been consumed, and several methods use
		/// that to tell whether planning is done.
		/// </summary>
		protected Apex.PathFinding.Path path;
		/// <summary>
		/// Index of the segment being played; it only moves forward.
		/// </summary>
		protected int pathIndex;
		protected int step;
		/// <summary>
		/// Rotation at the start of the current segment's turn, used as the Slerp origin.
		/// </summary>
		protected Quaternion s;
		
		protected List<Point> pointList;

		public Action_NAVIGATE() {
		}


		/// <summary>
		/// Converts the path into timed segments, each made of a turn to face the next waypoint
		/// followed by a straight move to it, with start times accumulated in ticks. For example,
		/// heading 0°, a waypoint 3 units along the 90° bearing, a turn rate of π rad/s and walk
		/// speed 2 give a 0.5 s turn, then a 1.5 s move, with rturn 2 and rmove 1/1.5.
		/// </summary>
		protected void SetPath(SyncroState ss) {
			pointList = new List<Point> ();
			time = 0;
			// The result is consumed before path is read, so path holds the finished route.
			ss.pathFinder.ConsumeResult();
			path = ss.pathFinder.path;
			
			Vector3 l = ss.context.actorPosition;
			float d = ss.context.actorRotation.eulerAngles.y;
		
			// The first turn starts from the actor's actual transform rotation, not from the
			// context rotation used for the headings.
			s = ss.actor.transform.rotation;
			
			Apex.WorldGeometry.IPositioned nextPos;
			// A null path leaves the list empty, and then Execute returns early.
			for (int i = 0; path != null && i < path.count; ++i) {
				nextPos = path.PeekFront (i);
				Vector3 e = nextPos.position;
				Vector3 v = e - l;
				v.y = 0;
				float m = v.magnitude;
				// A waypoint at zero horizontal distance keeps the previous heading instead of
				// calling LookRotation on a zero vector.
				float y = m > float.Epsilon ? Quaternion.LookRotation (v).eulerAngles.y : d;
				Quaternion q = Quaternion.Euler (0, y, 0);
				
				// DeltaAngle gives the signed shortest turn in degrees; its sign chooses Right or
				// Left, and its size is converted to radians for the turn time.
				float delta = Mathf.DeltaAngle (d, y);
				float a = Mathf.Abs (delta);
				// Zero-length hops add no segment, but the code after this block still moves the
				// start point and heading on to them.
				if (m > float.Epsilon) {
					Vector3 p = v / m;
					float f_turnSpeed = a * Mathf.Deg2Rad;
					float r = f_turnSpeed / turnSpeed;
					
					float f_walkSpeed = m / walkSpeed;
					
					int turnDuration = SyncroState.FloatToTime (r);
					int moveDuration = SyncroState.FloatToTime (f_walkSpeed);
					pointList.Add (new Point () {
						pos = l,
						dir = v,
						q = q,
						time = time,
						moveTime = moveDuration,
						turnTime = turnDuration,
						direction = (delta >= 0) ? SyncroStateDefine.Direction.Right : SyncroStateDefine.Direction.Left,
						rturn = (f_turnSpeed > float.Epsilon) ? 1f / r : 1f,
						rmove = 1f / f_walkSpeed,
					});
					
					// The next segment starts after this one's turn and move, so time ends as the
					// planned total.
					time = time + turnDuration + moveDuration;
				}
				l = e;
				d = y;
			}

			// A plan longer than the configured limit is cut off at navigateTime, and the walk
			// stops part way along the path.
			ss.context.commandTime = Math.Min(time, navigateTime);
			pathIndex = 0;
		}

		public override void Enter(SyncroState ss) {
			// Until a path arrives, time is the cap and path is reset so Execute keeps polling the
			// finder freshly requested by PATHFIND.
			time = navigateTime;
			path = null;
			walkSpeed = move_speed;
			turnSpeed = turn_speed;
			// When bit 7 of the common condition word is set, both rates are scaled down by
			// ConditionEffect; an effect of 0.3 leaves 70 % of each speed.
			if((ss.calcParameter.common.condition & 128u) != 0) {
				walkSpeed = move_speed * (1.0f - BattleParams.instance.ConditionEffect);
				turnSpeed = turn_speed * (1.0f - BattleParams.instance.ConditionEffect);
			}
			// This provisional duration is replaced by the planned time once SetPath runs.
			ss.context.commandTime = navigateTime;

			float dt = (ss.context.actorPosition - ss.context.targetPosition).sqrMagnitude;
			// When the actor already stands on the target, it switches to the idle motion instead
			// of waiting for a route.
			if (dt <= float.Epsilon) {
				ss.SetIdleMotion();
			}
		}

		public override void Leave(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			// Stops the speed parameter only if the walk ran its full planned time.
			if(t >= time) {
				ss.SetSpeed(0.0f);
			}
			// On leave, once the path is known, the pose is set to where it should be at
			// commandTime, so every client ends on the same position and rotation whatever its
			// frame timing.
			if (path != null) {
				SetTime(ss, ss.context.commandTime);
			}
		}

		/// <summary>
		/// Polls the pathfinder until it has a result, builds the segment plan once, and then poses
		/// the actor for the elapsed ticks on each call.
		/// </summary>
		public override void Execute(SyncroState ss) {
			if (path == null) {
				if (!ss.pathFinder.isResult) {
					return;
				}
				SetPath(ss);
			}

			if (pointList.Count == 0) {
				return;
			}
				
			SetTime (ss, ss.updateTime - ss.context.actionStartTime);
		}
		
		/// <summary>
		/// Skips forward past every segment that ends before the estimate, storing each skipped
		/// segment's end rotation as the next turn's start. It returns null once the estimate is
		/// beyond the last segment. Because pathIndex never goes back, the estimates passed in must
		/// not decrease.
		/// </summary>
		protected Point GetPoint(int estimate) {
			Point p = null;
			while (pathIndex < pointList.Count) {
				Point p2 = pointList [pathIndex];
				// A segment covers the span from time to time plus turnTime plus moveTime, ends
				// included.
				if ((p2.time + p2.turnTime + p2.moveTime) >= estimate) {
					p = p2;
					break;
				}
				s = p2.q;
				pathIndex++;
			}
			return p;
		}
		/// <summary>
		/// Clamps the estimate to the planned total and finds the segment containing it; e is then
		/// the tick offset inside that segment.
		/// </summary>
		protected void SetTime(SyncroState ss, int estimate) {
			int a = Math.Min(estimate,time);
			Point p = GetPoint (a);
			if (p == null) {
				return;
			}
			int e = a - p.time;
			// During the turn phase the rotation is slerped from s toward the segment facing by
			// elapsed seconds times rturn, clamped to 0–1; a zero turnTime snaps straight to the
			// facing.
			if (e < p.turnTime) {
				float f_turnTime = SyncroState.TimeToFloat(e);
				float q = (p.turnTime == 0) ? 1f : Mathf.Clamp01 (f_turnTime * p.rturn);
				Quaternion r = Quaternion.Slerp (s, p.q, q);
				ss.actor.transform.rotation = r;
				ss.context.actorRotation = r;
				// Turning bands are placed after the speed bands: with three thresholds and a
				// direction value of 1, navigate becomes 4.
				ss.navigate = ss.context.speedThreshold.Length + (int)p.direction;
				ss.SetMotion(command.motion, true);
				ss.SetSpeed(turnSpeed);
				ss.SetAnimState("Run", ss.animationFadeTime, false, float.NegativeInfinity);
			} else {
				// During the move phase, o is the fraction of the segment covered; because dir is
				// the whole horizontal vector to the waypoint, o = 1 lands exactly on it.
				float f_walkTime = SyncroState.TimeToFloat(e - p.turnTime);
				float o = (p.moveTime == 0) ? 1f : Mathf.Clamp01 (f_walkTime * p.rmove);
				
				Vector3 i = p.pos + p.dir * o;
				// The move is given as the delta from the actual transform so the
				// CharacterController handles it, while the context keeps the planned point i.
				ss.myCharacterController.Move (i - ss.actor.transform.position);
				ss.context.actorPosition = i;
				ss.actor.transform.rotation = p.q;
				ss.context.actorRotation = p.q;
				// Picks the speed band for walkSpeed; a speed below every threshold gives -1,
				// which is stored as band 0 and leaves the motion and animation unchanged.
				ss.navigate = Array.FindLastIndex (ss.context.speedThreshold, (float s) => {
					return walkSpeed >= s;
				});
				if (ss.navigate < 0) {
					ss.navigate = 0;
				} else {
					ss.SetMotion (command.motion, true);
					ss.SetSpeed (walkSpeed);
					ss.SetAnimState ("Run", ss.animationFadeTime, false, float.NegativeInfinity);
				}
			}
		}

		/// <summary>
		/// Not done until a path has been planned, and then done once the elapsed ticks reach the
		/// planned or capped time.
		/// </summary>
		public override bool isDone(SyncroState ss) {
			int t = ss.updateTime - ss.context.actionStartTime;
			return path != null && (t >= ss.context.commandTime);
		}

		/// <summary>
		/// One planned segment: pos is the start point, dir is the horizontal vector to the
		/// waypoint, q is the facing, time is the start tick, and rturn and rmove are the
		/// reciprocals of the turn and move durations in seconds.
		/// </summary>
		protected class Point {
			public Vector3 pos;
			public Vector3 dir;
			public Quaternion q;
			public int time;
			public int turnTime;
			public int moveTime;
			public SyncroStateDefine.Direction direction;
			public float rturn;
			public float rmove;
		}
		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 3; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter) {
				// The parameters are the turn rate in degrees (converted to radians), the move
				// speed, and the time cap in seconds (converted to ticks).
				return new Action_NAVIGATE() {
					turn_speed = Mathf.Deg2Rad * float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture),
					move_speed = float.Parse(parameter[1], System.Globalization.CultureInfo.InvariantCulture),
					navigateTime = SyncroState.FloatToTime(float.Parse(parameter[2], System.Globalization.CultureInfo.InvariantCulture)),
				};
			}
		}
	}

	[SyncroState.Action("SET_MOTION")]
	public class Action_SET_MOTION : SyncroState.Action
	{
		protected SyncroStateDefine.MotionSetting motionSetting;

		public Action_SET_MOTION() {
		}

        public override void Enter(SyncroState ss) {
            // Copies the resolved motion setting into the context for later motion selection.
            ss.context.currentMotionSetting = motionSetting;

			ss.context.commandTime = command.time;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
                var action = new Action_SET_MOTION();
				// Like SET_TARGET_SCORE, the setting name is resolved later through the setting's
				// motiionSettingResolution, and the callback fills motionSetting.
				action.settingFunc = (SyncroStateSetting s)=>{
					s.motiionSettingResolution.Add(parameter[0], action, (SyncroState.Action a, SyncroStateDefine.MotionSetting m)=>{
						action.motionSetting = m;
					});
				};
				return action;
			}
		}
	}

	[SyncroState.Action("DAMAGE")]
	public class Action_DAMAGE : SyncroState.Action
	{
		SyncroStateDefine.DamageStage damageStage;
		/// <summary>
		/// Records the damage stage for DAMAGE motion lookups and DAMAGED conditions, then plays
		/// Damage with the interrupt fade.
		/// </summary>
		public override void Enter(SyncroState ss) {
			ss.damageStage = damageStage;
			ss.SetMotion(command.motion, false);
			ss.SetAnimState("Damage", ss.interruptFadeTime, true, float.NegativeInfinity);
			// Lasts at least as long as the clip; for example, a configured 0.5 s with a 0.8 s
			// clip holds for the clip's length.
			ss.context.commandTime = Math.Max(command.time, ss.context.clipTime);
		}

		/// <summary>
		/// Clearing the stage means DAMAGED conditions and the DAMAGE motion index see None after
		/// this action.
		/// </summary>
		public override void Leave(SyncroState ss) {
			ss.damageStage = SyncroStateDefine.DamageStage.None;
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}
		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				// A null parameter array gives the None stage.
				return new Action_DAMAGE() {
					damageStage = (parameter != null) ? SyncroState.damageStageDictionary[parameter[0]] :SyncroStateDefine.DamageStage.None,
				};
			}
		}
	}

	[SyncroState.Action("DOWN")]
	public class Action_DOWN : SyncroState.Action
	{
		public override void Enter(SyncroState ss) {
			ss.SetSpeed(0.0f);
			ss.SetMotion(command.motion, false);
			ss.SetAnimState("Down", ss.interruptFadeTime, true, float.NegativeInfinity);
			ss.context.commandTime = Math.Max(command.time, ss.context.clipTime);
			// Marks the actor as changing to died, which WITHDRAW does not do even though it plays
			// the same Down animation.
			ss.actor.changeToDied = true;
			// かなり強引に、抜けてたIdle影響を取り除く
			var e = ss.GetComponent<EnemyCtrl>();
			// Only an actor that also has an EnemyCtrl component gets its idle state switched off
			// here.
			if(e != null) {
				e.SetIdle(false);
			}
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}
		public override void Leave(SyncroState ss) {
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_DOWN();
			}
		}
	}

	[SyncroState.Action("WITHDRAW")]
	public class Action_WITHDRAW : SyncroState.Action
	{
		/// <summary>
		/// Same as DOWN apart from the died flag: it stops the actor, plays Down and lasts at least
		/// the clip length.
		/// </summary>
		public override void Enter(SyncroState ss) {
			ss.SetSpeed(0.0f);
			ss.SetMotion(command.motion, false);
			ss.SetAnimState("Down", ss.interruptFadeTime, true, float.NegativeInfinity);
			ss.context.commandTime = Math.Max(command.time, ss.context.clipTime);
			// かなり強引に、抜けてたIdle影響を取り除く
			var e = ss.GetComponent<EnemyCtrl>();
			if(e != null) {
				e.SetIdle(false);
			}
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}
		public override void Leave(SyncroState ss) {
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_WITHDRAW();
			}
		}
	}

	[SyncroState.Action("WAKEUP")]
	public class Action_WAKEUP : SyncroState.Action
	{
		public override void Enter(SyncroState ss) {
			ss.SetSpeed(0.0f);
			ss.SetMotion(command.motion, false);
			// Plays WakeUp with the normal fade and, like the other interrupt motions, lasts at
			// least the clip length.
			ss.SetAnimState("WakeUp", ss.animationFadeTime, true, float.NegativeInfinity);
			ss.context.commandTime = Math.Max(command.time, ss.context.clipTime);
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_WAKEUP();
			}
		}
	}

	[SyncroState.Action("LOCATE")]
	public class Action_LOCATE : SyncroState.Action
	{
		public float x;
		public float z;

		public Action_LOCATE() {}

		/// <summary>
		/// Sets the target as an offset from the floor center on the x and z axes.
		/// </summary>
		public override void Enter(SyncroState ss) {
			var f = ss.floorCenter;
			ss.context.targetPosition.x = f.x + x;
			// The actor's own height is kept so that later turn and move actions, which ignore the
			// vertical axis, aim only horizontally.
			ss.context.targetPosition.y = ss.context.actorPosition.y;
			ss.context.targetPosition.z = f.z + z;
			ss.context.commandTime = command.time;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 2; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_LOCATE() {
					x = float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture),
					z = float.Parse(parameter[1], System.Globalization.CultureInfo.InvariantCulture),
				};
			}
		}
	}

	[SyncroState.Action("SET_TARGET")]
	public class Action_SET_TARGET : SyncroState.Action
	{
		public int index;

		public Action_SET_TARGET() {}

		/// <summary>
		/// Chooses the target by one of two rules and writes targetPosition, targetPlayerID and,
		/// where it applies, the target parameter and PlayerCtrl for later actions and conditions.
		/// </summary>
		public override void Enter(SyncroState ss) {
			var target = (SyncroState.SyncIndividualParameter)null;
			// The search starts from the lowest short value, so any higher scored entry replaces
			// it.
			var score = (short)-0x8000;
            var targetPlayer = -1;
			// When bit 0 of the common condition word is set, the target is the nearest same-floor
			// entry of syncedTargetableUnit by squared distance. If there is none, the position
			// stays the actor's own, the id is -1 and the PlayerCtrl is null.
			if((ss.calcParameter.common.condition & 1u) != 0) {
				var t = float.MaxValue;
				var p = ss.context.actorPosition;
				var pID = -1;
				foreach(var pair in ss.syncedTargetableUnit) {
					if(pair.Value.floorID != ss.floorID) {
						continue;
					}
					var d = (pair.Value.position - ss.context.actorPosition).sqrMagnitude;
					if(t > d) {
						t = d;
						p = pair.Value.position;
						pID = pair.Key;
					}
				}
				ss.context.targetPosition = p;
				ss.context.commandTime = command.time;
				ss.targetPlayer = null;
				ss.targetPlayerID = pID;
				return;
			}
			Array.ForEach (ss.calcParameter.individual, (SyncroState.SyncIndividualParameterAndID p)=>{
				// Entries are skipped when null, dead (hp 0) or on another floor.
				if(p == null || p.data.player_hp == 0 || p.data.floorID != ss.floorID) { return; }
				// Entries whose executeCount is behind the common parameter's count, a negative
				// difference, are skipped.
				if((p.executeCount - ss.calcParameter.executeCount) < 0) { return; }

				// The highest target_score wins, and a tie goes to the lower id; scores of 50 for
				// ids 3 and 7 select id 3.
				if((score < p.data.target_score) ||
					((score == p.data.target_score) && (targetPlayer > p.id))) {
					score = p.data.target_score;
					targetPlayer = p.id;
					target = p.data;
				}
			});
			ss.targetParameter = target;
			ss.targetPlayerID = targetPlayer;
			// The PlayerCtrl is matched by its photon view id, so it is null when no player
			// carries the chosen id.
			ss.targetPlayer = Array.Find(ss.players, (PlayerCtrl p)=>{ return (p.photonView.viewID == targetPlayer); });
			if(target != null) {
				// The position is converted from fixed point with fixedPosCalc and keeps the
				// actor's height. With no target, the actor's own position is used, which makes
				// later moves zero length.
				ss.context.targetPosition =
					new Vector3(ss.fixedPosCalc.ToFloat(target.x_pos), ss.context.actorPosition.y, ss.fixedPosCalc.ToFloat(target.z_pos));
			}
			else {
				ss.context.targetPosition = ss.context.actorPosition;
			}

			ss.context.commandTime = command.time;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_SET_TARGET() {
					index = int.Parse(parameter[0]),
				};
			}
		}
	}

	[SyncroState.Action("TURN_TO_TARGET")]
	public class Action_TURN_TO_TARGET : SyncroState.Action
	{
    	/// <summary>
    	/// The rate in radians per second, converted from degrees by the factory.
    	/// </summary>
    	public float speed;

		protected float walkSpeed;
		protected float arc;
		protected int time;
		protected float smul;
		protected float ts;
		protected Quaternion s;
		protected Quaternion q;

		public Action_TURN_TO_TARGET() {}

		/// <summary>
		/// Plans a yaw-only turn to face the target, with a duration of angle divided by rate. For
		/// example, a 90° turn at 180°/s has arc π/2, lasts 0.5 s and has smul 2.
		/// </summary>
		public override void Enter(SyncroState ss) {
			walkSpeed = speed;
			// Bit 7 of the condition word slows the turn by ConditionEffect, as it does in
			// MOVE_TO_TARGET and NAVIGATE.
			if((ss.calcParameter.common.condition & 128u) != 0) {
				walkSpeed = speed * (1.0f - BattleParams.instance.ConditionEffect);
			}

			var dir = ss.context.targetPosition - ss.context.actorPosition;
			dir.y = 0f;
			s = ss.actor.transform.rotation;
			var now = ss.context.actorRotation.eulerAngles.y;
			// A target directly above or on the actor has no horizontal direction, so the current
			// heading is kept.
			var angle = (dir.magnitude > float.Epsilon) ? Quaternion.LookRotation(dir).eulerAngles.y : now;
			q = Quaternion.Euler(0f, angle, 0f);
			var deltaAngle = Mathf.DeltaAngle(now, angle);
			var deltaAngle_abs = Mathf.Abs(deltaAngle);
			// With no turn needed, q is set to the current transform rotation and all timings are
			// zero; ss.direction then keeps whatever it held before.
			if(deltaAngle_abs > float.Epsilon) {
				arc = deltaAngle_abs * Mathf.Deg2Rad;
				ss.direction = (deltaAngle >= 0.0f) ? SyncroStateDefine.Direction.Right : SyncroStateDefine.Direction.Left;
				var f_turnspeed = arc / walkSpeed;		// 回転角度 / 速度 = 回転時間
				time = SyncroState.FloatToTime(f_turnspeed);
				smul = 1f / f_turnspeed;
			}
			else {
				arc = 0f;
				time = 0;
				smul = 0f;
				q = ss.actor.transform.rotation;
			}
			// The action lasts whichever is longer, the configured time or the computed turn time.
			ss.context.commandTime = System.Math.Max(command.time, time);
			// The Run motion is started only when the action lasts longer than half the animation
			// fade, so very short turns keep the current animation.
			if(ss.context.commandTime > SyncroState.FloatToTime(ss.animationFadeTime / 2.0f)) {
				ss.SetMotion(command.motion, true);
				ss.SetSpeed(walkSpeed);
				ss.SetAnimState("Run", ss.animationFadeTime, false, float.NegativeInfinity);
			}
		}

		/// <summary>
		/// Snaps to the pose at the end time, whatever frame the action ends on, so the final
		/// rotation does not depend on frame timing; with zero length it returns to the start
		/// rotation.
		/// </summary>
		public override void Leave(SyncroState ss) {
			var t = ss.context.commandTime;
			var f_time = SyncroState.TimeToFloat(t);
			Quaternion qa;
			if(ss.context.commandTime == 0) {
				qa = s;
			}
			else {
				ts = Mathf.Clamp01(f_time * smul);
				qa = Quaternion.Slerp(s, q, ts);
			}
			ss.actor.transform.rotation = qa;
			ss.context.actorRotation = qa;
		}

		public override void Execute(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			var f_time = SyncroState.TimeToFloat(t);
			// With no arc, the fraction is 1, and q already equals the starting transform
			// rotation.
			if(arc <= float.Epsilon) {
				ts = 1f;
			}
			else {
				ts = Mathf.Clamp01(f_time * smul);
			}
			var qa = Quaternion.Slerp(s, q, ts);
			ss.actor.transform.rotation = qa;
			ss.context.actorRotation = qa;
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_TURN_TO_TARGET() {
					speed = Mathf.Deg2Rad * float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture),
				};
			}
		}
	}

	[SyncroState.Action("MOVE_TO_TARGET")]
	public class Action_MOVE_TO_TARGET : SyncroState.Action
	{
		public float speed;

		protected float walkSpeed;
		protected int time;
		protected float smul;
		protected float ts;
		protected float distance;
		protected Vector3 start;
		protected Vector3 dir;

		public Action_MOVE_TO_TARGET() {}

		/// <summary>
		/// Plans a straight horizontal move to the target at the effective speed, lasting distance
		/// divided by speed; for example, 6 units at 3 per second takes 2 s, and smul becomes 0.5.
		/// </summary>
		public override void Enter(SyncroState ss) {
			walkSpeed = speed;
			if((ss.calcParameter.common.condition & 128u) != 0) {
				walkSpeed = speed * (1.0f - BattleParams.instance.ConditionEffect);
			}

			start = ss.context.actorPosition;
			var target = ss.context.targetPosition;
			dir = target - start;
			dir.y = 0;
			var sqr = dir.sqrMagnitude;
			distance = 0f;
			// A distance of zero or close to it stays 0. Execute and Leave then take their ts = 1
			// branch and never read smul.
			if(sqr > float.Epsilon) {
				distance = Mathf.Sqrt(sqr);
			}
			time = SyncroState.FloatToTime(distance / walkSpeed);
			smul = 1f / SyncroState.TimeToFloat(time);
			ss.context.commandTime = Math.Max(command.time, time);
			if(ss.context.commandTime > 0) {
				// Picks the speed band from the context thresholds; a speed below all of them
				// gives band 0 and no Run motion.
				ss.walkSpeed = Array.FindLastIndex(ss.context.speedThreshold, (float s)=>{ return walkSpeed >= s; });
				if(ss.walkSpeed < 0) {
					ss.walkSpeed = 0;
				}
				else {
					ss.SetMotion(command.motion, true);
					ss.SetSpeed(walkSpeed);
					ss.SetAnimState("Run", ss.animationFadeTime, false, float.NegativeInfinity);
				}
			}
		}

		public override void Execute(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			var f_time = SyncroState.TimeToFloat(t);
			var f_walktime = f_time;
			if(distance <= float.Epsilon) {
				ts = 1f;
			}
			else {
				ts = Mathf.Clamp01(f_walktime * smul);
			}
			// dir is the full offset, so ts = 1 lands on the target. The move goes through the
			// CharacterController as a delta from the real transform, while the context stores the
			// planned point.
			var position = start + dir * ts;
			ss.myCharacterController.Move(position - ss.actor.transform.position);
			ss.context.actorPosition = position;
		}

		/// <summary>
		/// Repeats the placement for the end time so every run finishes at the same planned point;
		/// a configured time longer than the move clamps ts to 1.
		/// </summary>
		public override void Leave(SyncroState ss) {
			var t = ss.context.commandTime;
			var f_time = SyncroState.TimeToFloat(t);
			var f_walktime = f_time;
			if(distance <= float.Epsilon) {
				ts = 1f;
			}
			else {
				ts = Mathf.Clamp01(f_walktime * smul);
			}
			var position = start + dir * ts;
			ss.myCharacterController.Move(position - ss.actor.transform.position);
			ss.context.actorPosition = position;
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_MOVE_TO_TARGET() {
					speed = float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture),
				};
			}
		}
	}

	[SyncroState.Action("WARP_TO_TARGET")]
	public class Action_WARP_TO_TARGET : SyncroState.Action
	{
		protected int time;
		protected float smul;
		protected float ts;
		protected Vector3 start;
		protected Vector3 dir;

		public Action_WARP_TO_TARGET() {}

		/// <summary>
		/// Plays Wait for at least the clip length. The actor does not move until Leave.
		/// </summary>
		public override void Enter(SyncroState ss) {
			start = ss.context.actorPosition;
			ss.SetMotion(command.motion, true);
			ss.SetAnimState("Wait", ss.animationFadeTime, false, float.NegativeInfinity);
			ss.context.commandTime = Math.Max(command.time, ss.context.clipTime);
		}

		public override void Execute(SyncroState ss) {
		}

		/// <summary>
		/// Places the transform directly at the target, without going through the
		/// CharacterController, and updates the context to match.
		/// </summary>
		public override void Leave(SyncroState ss) {
			ss.actor.transform.position = ss.context.targetPosition;
			ss.context.actorPosition = ss.context.targetPosition;
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_WARP_TO_TARGET();
			}
		}
	}

	[SyncroState.Action("ATK")]
	public class Action_ATK : SyncroState.Action
	{
		public int[] kind;
		protected int actionTime;
		protected int index;

		public Action_ATK() {}

		/// <summary>
		/// Adds up the motion durations of every attack number in kind by setting attackNo in turn,
		/// with the skip flag on whenever more than one attack is chained. It then restores
		/// attackNo to the first entry.
		/// </summary>
		public override void Enter(SyncroState ss) {
			var time = 0f;
			var skip = kind.Length > 1;
			Array.ForEach(kind, (k)=>{
				ss.attackNo = k;
				time += ss.GetMotionTime(command.motion, skip);
			});
			ss.context.commandTime = Math.Max(command.time, SyncroState.FloatToTime(time));
			actionTime = ss.updateTime;
			index = 0;
			ss.attackNo = kind[0];
			// If the action is already past its end, no combo animation is started.
			if(isDone(ss)) {
				return;
			}
			ss.SetComboStage(0);
			ss.SetSpeed(0.0f);
			ss.SetMotion(command.motion, false);
			ss.SetAnimState("ComboA", ss.animationFadeTime, true, float.NegativeInfinity);
		}

		/// <summary>
		/// Clears the combo stage and copies the transform back into the context, so the next
		/// action starts where the animation left the actor.
		/// </summary>
		public override void Leave(SyncroState ss) {
			ss.SetComboStage(-1);
			ss.context.actorPosition = ss.actor.transform.position;
			ss.context.actorRotation = ss.actor.transform.rotation;
		}

		/// <summary>
		/// Moves to the next attack each time a clip length has passed. actionTime advances by
		/// clipTime rather than jumping to now, so leftover ticks carry into the next clip; after
		/// the last entry, index runs past the array and no new attack is started.
		/// </summary>
		public override void Execute(SyncroState ss) {
			var t = ss.updateTime - actionTime;
			if(t >= ss.context.clipTime) {
				actionTime += ss.context.clipTime;
				++index;
				if(index < kind.Length) {
					ss.attackNo = kind[index];
					ss.SetMotion(command.motion, false);
					ss.SetAnimState("ComboA", ss.animationFadeTime, true, ss.context.skipStart);
				}
			}
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 9; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				// Each parameter is one attack number; a null array leaves kind null.
				return new Action_ATK() {
					kind = (parameter == null) ? null : System.Array.ConvertAll(parameter, (p)=>{ return int.Parse(p); }),
				};
			}
		}
	}

	[SyncroState.Action("SKL")]
	public class Action_SKL : SyncroState.Action
	{
		public int kind;
		public int id;
		public int lv;
		bool skip;
		public Action_SKL() {}

		/// <summary>
		/// Sets the skill number before reading the motion time, because that time depends on the
		/// selected motion.
		/// </summary>
		public override void Enter(SyncroState ss) {
			ss.skillNo = kind;
			var time = ss.GetMotionTime(command.motion, false);
			ss.context.commandTime = Math.Max(command.time, SyncroState.FloatToTime(time));
			skip = false;
			// When the action is already over, the animation and UseSkill are skipped, and skip
			// records this for Leave.
			if(isDone(ss)) {
				skip = true;
				return;
			}
			ss.SetSpeed(0.0f);
			ss.SetMotion(command.motion, false);
			ss.SetAnimState("Skill", ss.animationFadeTime, true, ss.context.skipStart);
			ss.skillBase.UseSkill (id, lv);
		}

		/// <summary>
		/// Syncs the context with the transform, and reports the skill animation as finished only
		/// when the skill actually started and the action was not interrupted.
		/// </summary>
		public override void Leave(SyncroState ss) {
			ss.context.actorPosition = ss.actor.transform.position;
			ss.context.actorRotation = ss.actor.transform.rotation;
			if(!ss.context.isInterrupt && !skip) {
				ss.skillBase.OnSkillAnimationFinished();
			}
		}

		public override void Execute(SyncroState ss) {
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 3; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				// The parameters are the skill motion number, then the id and level passed to
				// UseSkill.
				return new Action_SKL() {
					kind = (parameter == null) ? 0 : int.Parse(parameter[0]),
					id = int.Parse(parameter[1]),
					lv = int.Parse(parameter[2]),
				};
			}
		}
	}

	[SyncroState.Action("WAIT")]
	public class Action_WAIT : SyncroState.Action
	{
		public int timer;
		public int nextTime;

		public Action_WAIT() {}

		public override void Enter(SyncroState ss) {
			nextTime = timer + ss.context.stateStartTime + ss.context.stateEstimateTime;
			// This reads the previous action's commandTime, because it is overwritten only at the
			// end of Enter; speed is zeroed only when that earlier action lasted more than zero
			// ticks.
			if(ss.context.commandTime > 0) {
				ss.SetSpeed(0.0f);
			}
			ss.SetMotion(command.motion, true);
			ss.SetAnimState("Wait", ss.animationFadeTime, false, float.NegativeInfinity);

			// Waits for the longer of the configured command time and the WAIT parameter converted
			// to ticks; with a null parameter the WAIT value is 0.
			ss.context.commandTime = Math.Max(command.time, timer);
		}

		public override void Execute(SyncroState ss) {
		}

		public override bool isDone(SyncroState ss) {
			var t = ss.updateTime - ss.context.actionStartTime;
			return t >= ss.context.commandTime;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_WAIT() {
					timer = (parameter == null) ? 0 : SyncroState.FloatToTime(float.Parse(parameter[0], System.Globalization.CultureInfo.InvariantCulture)),
				};
			}
		}
	}

	[SyncroState.Action("SE")]
	public class Action_SE : SyncroState.Action
	{
		public Action_SE() {}

		public override void Enter(SyncroState ss) {
		}

		public override void Execute(SyncroState ss) {
		}

		/// <summary>
		/// Ends at once without doing anything.
		/// </summary>
		public override bool isDone(SyncroState ss) {
			return true;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 0; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_SE();
			}
		}
	}

	[SyncroState.Action("EFFECT_EVENT")]
	public class Action_EFFECT_EVENT : SyncroState.Action
	{
		protected string effect;
		public Action_EFFECT_EVENT() {}

		public override void Enter(SyncroState ss) {
		}

		/// <summary>
		/// Plays the named effect through the effect receiver and ends immediately.
		/// </summary>
		public override void Execute(SyncroState ss) {
			ss.effectReceiver.EffectPlay (effect);
		}

		public override bool isDone(SyncroState ss) {
			return true;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter)
			{
				return new Action_EFFECT_EVENT() {
					effect = parameter == null ? null : parameter[0],
				};
			}
		}
	}

	[SyncroState.Action("SET_ATK_EFFECT")]
	public class Action_SET_ATK_EFFECT : SyncroState.Action
	{
		/// <summary>
		/// The attack areas resolved from the setting, each paired with its squared capsule radius
		/// for the range check.
		/// </summary>
		protected AttackAreaData[] attackArea;
		protected SyncroStateDefine.EffectPosition position;
		protected string effect;

		protected Vector3[] effectPosition;
		protected ActorCtrl[] effectActor;
		public Action_SET_ATK_EFFECT() {}

		/// <summary>
		/// Hooks the resolved attack areas: onAttack records where effects should appear, and
		/// onAttackTermination spawns them and forces damage. With position None, both hooks are
		/// cleared instead.
		/// </summary>
		public override void Enter(SyncroState ss) {
			if(attackArea != null) {
				Array.ForEach(attackArea, (AttackAreaData aa)=>{
					if(position == SyncroStateDefine.EffectPosition.None) {
						aa.aa.onAttack = null;
						aa.aa.onAttackTermination = null;
						return;
					}
					aa.aa.onAttack = (AttackArea a)=> { SetEffectPosition(ss);  return true; };
					aa.aa.onAttackTermination = (AttackArea a)=> { EffectOn(aa, ss);  return true; };
				});
			}
			ss.context.commandTime = command.time;
		}

		/// <summary>
		/// Spawns the effect once per position; a null result from EffectPlay is skipped.
		/// </summary>
		protected void EffectOn(SyncroState ss, params Vector3[] pos)
		{
			Array.ForEach (pos, (Vector3 p) => {
				GameObject obj = ss.effectReceiver.EffectPlay (effect);
				if (obj != null) {
					obj.transform.position = p;
				}
			});
		}
		/// <summary>
		/// Captures effect positions and candidate receivers at the moment the attack fires. The
		/// only candidate ever listed is the local player, so forced damage can only reach this
		/// client's own character.
		/// </summary>
		protected void SetEffectPosition(SyncroState ss) {
			effectPosition = null;
			effectActor = null;
			switch(position) {
			case SyncroStateDefine.EffectPosition.Mine:		// 自分
					effectPosition = new Vector3[] { ss.context.actorPosition };
					effectActor = new ActorCtrl[] {  BattleSceneCtrl.instance.myPlayerCtrl };
					break;
			case SyncroStateDefine.EffectPosition.AllPlayers:			// 全ヤツラ
					effectPosition = Array.ConvertAll(ss.players, (PlayerCtrl p)=>{ return p.transform.position;	});
						effectActor = new ActorCtrl[] { BattleSceneCtrl.instance.myPlayerCtrl };
					break;
			case SyncroStateDefine.EffectPosition.FloorCenter:			// 部屋の中心
					effectPosition = new Vector3[] { ss.floorCenter };
							effectActor = new ActorCtrl[] { BattleSceneCtrl.instance.myPlayerCtrl };
					break;
                case SyncroStateDefine.EffectPosition.TargetPlayer: // ターゲット
                    // For a target player, the effect goes to that player's position, but a
                    // receiver is listed only when the target is the local player; otherwise only
                    // the effect is shown.
                    if (ss.targetPlayer != null)
                    {
                        effectPosition = new Vector3[] { ss.targetPlayer.transform.position };
                        if(BattleSceneCtrl.instance.myPlayerCtrl == ss.targetPlayer) {
							effectActor = new ActorCtrl[] { ss.targetPlayer };
						}
                    }
					break;
			}
		}

		// UNITなどは攻撃に当たったら、2人で1回しかダメージはくらわないので、クライアントではまずアワードが反映されないが、攻撃判定が当たるようになってるので、エフェクトを出す
		// アワードをよこさないヤツはサーバーが渡してくれないので、処理側で呼ぶようにする
		protected void EffectOn(AttackAreaData aa, SyncroState ss)
		{
			// Nothing happens when no positions were captured. In a replay the effects still play
			// but no damage is forced.
			if(effectPosition == null) { return; }
			EffectOn(ss, effectPosition);
			if(GameInfoBrisanix.instance.IsReplay()) { return; }
			if(effectActor == null) { return; }
			ForceDamage(aa, effectActor);
		}

		/// <summary>
		/// Keeps the receivers standing within the area's radius of any effect position. For
		/// example, radius 1.5 gives sqrRadius 2.25, so a receiver 1.2 away (1.44) is included.
		/// </summary>
		protected void ForceDamage(AttackAreaData aa, ActorCtrl[] target) {
			var receiver = Array.FindAll(target, (ActorCtrl t)=>{ return Array.FindIndex(effectPosition, (Vector3 e)=>{ return (e - t.transform.position).sqrMagnitude <= aa.sqrRadius; } ) >= 0; });
			if(receiver != null) {
				aa.aa.ForceDamage(receiver);
			}
		}

		public override bool isDone(SyncroState ss) {
			return true;
		}

		protected class AttackAreaData
		{
			public AttackArea aa;
			public float sqrRadius;
		}
		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 2; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter) {
				var action = new Action_SET_ATK_EFFECT();
				// The attack area index is resolved when the setting begins, and the callback
				// wraps each area with its capsule radius squared.
				action.beginFunc = (SyncroStateSetting s)=>{
					s.attackAreaResolution.Add(int.Parse(parameter[0]), action, (SyncroState.Action a, AttackArea[] target)=>{
						action.attackArea = Array.ConvertAll(target, (AttackArea t)=>{ var r = t.GetComponent<CapsuleCollider>().radius; return new AttackAreaData(){ aa = t, sqrRadius = r * r }; });
					});
				};
				// The second parameter chooses where effects appear (None when it is missing), and
				// the third names the effect.
				action.position = (parameter.Length < 2) ? SyncroStateDefine.EffectPosition.None : SyncroState.effectPositionDictionary[parameter [1]];
				action.effect = (parameter.Length < 3) ? null : parameter [2];
				return action;
			}
		}
	}

	[SyncroState.Action("EFFECT")]
	public class Action_EFFECT : SyncroState.Action
	{
		protected SyncroStateDefine.EffectPosition position;
		protected GameObject prefab;
		protected string effect;

		public Action_EFFECT() {}

		/// <summary>
		/// Spawns the named effect and moves it to pos. The configured command time is set on each
		/// spawn.
		/// </summary>
		protected void EffectOn(SyncroState ss, Vector3 pos) {
			var effect = ss.effectReceiver.EffectPlay (this.effect);
			effect.transform.position = pos;
			ss.context.commandTime = command.time;
		}
		public override void Enter(SyncroState ss) {
		}

		/// <summary>
		/// Spawns at the actor, at every player, at the floor center, or at the target player when
		/// one is held.
		/// </summary>
		public override void Execute(SyncroState ss) {
			switch(position) {
			case SyncroStateDefine.EffectPosition.Mine:		// 自分
				EffectOn(ss, ss.context.actorPosition);
				break;
			case SyncroStateDefine.EffectPosition.AllPlayers:			// 全ヤツラ
				Array.ForEach(ss.players, (PlayerCtrl p)=>{
					EffectOn(ss, p.transform.position);
				});
				break;
			case SyncroStateDefine.EffectPosition.FloorCenter:			// 部屋の中心
				EffectOn(ss, ss.floorCenter);
				break;
			case SyncroStateDefine.EffectPosition.TargetPlayer:			// ターゲット
                if (ss.targetPlayer != null)
                {
                    EffectOn(ss, ss.targetPlayer.transform.position);
                }
				break;
			}
		}

		public override bool isDone(SyncroState ss) {
			return true;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 2; }
			/// <summary>
			/// A null parameter array selects FloorCenter; the second parameter is the effect name.
			/// </summary>
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter) {
				return new Action_EFFECT() {
					position = (parameter == null) ? SyncroStateDefine.EffectPosition.FloorCenter : SyncroState.effectPositionDictionary[parameter [0]],
					effect = parameter [1],
				};
			}
		}
	}

	[SyncroState.Action("FORCE_DAMAGE")]
	public class Action_FORCE_DAMAGE : SyncroState.Action
	{
		protected AttackArea[] attackArea;
		protected SyncroStateDefine.EffectPosition position;
		protected string effect;

		public Action_FORCE_DAMAGE() {}

		public override void Enter(SyncroState ss) {
			ss.context.commandTime = command.time;
		}

		public void ForceDamage(SyncroState ss, params ActorCtrl[] ac) {
		}

		public override void Execute(SyncroState ss) {
			switch(position) {
			case SyncroStateDefine.EffectPosition.AllPlayers:			// 全ヤツラ
				ForceDamage(ss, ss.players);
				break;
			case SyncroStateDefine.EffectPosition.TargetPlayer:			// ターゲット
                if (ss.targetPlayer != null)
                {
                    ForceDamage(ss, ss.targetPlayer);
                }
				break;
			}
		}

		public override bool isDone(SyncroState ss) {
			return true;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter) {
				var action = new Action_FORCE_DAMAGE();
				// The attack area index is resolved when the setting begins, and the callback
				// stores the areas unchanged.
				action.beginFunc = (SyncroStateSetting s)=>{
				s.attackAreaResolution.Add(int.Parse(parameter[0]), action, (SyncroState.Action a, AttackArea[] target)=>{ action.attackArea = target; });
				};
				action.position = (parameter.Length < 2) ? SyncroStateDefine.EffectPosition.None : SyncroState.effectPositionDictionary[parameter [1]];
				action.effect = (parameter.Length < 3) ? null : parameter[2];
				return action;
			}
		}
	}

	[SyncroState.Action("START_TIMER")]
	public class Action_START_TIMER : SyncroState.Action
	{
		SyncroState.TimerID timer;
		int time;

		public Action_START_TIMER() {}

		public override void Enter(SyncroState ss) {
		}

		public override void Execute(SyncroState ss) {
			// Starts the named context timer at the current update time for the configured ticks;
			// TIMEOUT and TIME read that timer.
			ss.context.timer[(int)timer].Start(ss.updateTime, time);
		}

		public override bool isDone(SyncroState ss) {
			return true;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 2; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter) {
				return new Action_START_TIMER() {
					timer = SyncroState.timerDictionoary[parameter[0]],
					time = SyncroState.FloatToTime(float.Parse(parameter[1], System.Globalization.CultureInfo.InvariantCulture)),
				};
			}
		}
	}
	
	[SyncroState.Action("RESET_TIMER")]
	public class Action_RESET_TIMER : SyncroState.Action
	{
		SyncroState.TimerID timer;

		public Action_RESET_TIMER() {}

		public override void Enter(SyncroState ss) {
		}

		public override void Execute(SyncroState ss) {
			// Resets the named context timer and finishes at once.
			ss.context.timer[(int)timer].Reset();
		}

		public override bool isDone(SyncroState ss) {
			return true;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter) {
				return new Action_RESET_TIMER() {
					timer = SyncroState.timerDictionoary[parameter[0]],
				};
			}
		}
	}

	[SyncroState.Action("SET_STATUS")]
	public class Action_SET_STATUS : SyncroState.Action
	{
		string status;
		SyncroState.StatusChangeInfo info;
		bool flag;
		int time;

		public Action_SET_STATUS() {}
		
		/// <summary>
		/// Fetches the StatusChangeInfo once at initialization, which STATUS conditions read
		/// through the same ss.StatusChange call.
		/// </summary>
		public override void Initialize(SyncroState ss) {
			info = ss.StatusChange(status);
		}

		public override void Enter(SyncroState ss) {
			ss.context.commandTime = command.time;
		}

		/// <summary>
		/// Writes the flag, then either starts the status timer from the action's start time or
		/// resets it, and finally notifies onStatusChange if one is set.
		/// </summary>
		public override void Execute(SyncroState ss) {
			info.status = flag;
			if(info.timer != null) {
				// A timer only runs when the status is set and a positive duration was given;
				// clearing the status, or a duration of -1, resets it.
				if(flag && (time > 0)) {
					info.timer.Start(ss.context.actionStartTime, time);
				}
				else {
					info.timer.Reset();
				}
			}
			if(info.onStatusChange != null) {
				info.onStatusChange(flag);
			}
			
		}

		public override bool isDone(SyncroState ss) {
			return true;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 2; }
			/// <summary>
			/// The status name comes first; the flag is true only for "1"; a missing duration
			/// becomes -1.
			/// </summary>
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter) {
				return new Action_SET_STATUS() {
					status = parameter[0],
					flag = (parameter.Length > 1) ? int.Parse(parameter[1]) == 1 : false,
					time = (parameter.Length > 2) ? SyncroState.FloatToTime(float.Parse(parameter[2], System.Globalization.CultureInfo.InvariantCulture)) : -1,
				};
			}
		}
	}
	
	[SyncroState.Action("SET_IDLE_MOTION")]
	public class Action_SET_IDLE_MOTION : SyncroState.Action
	{
		string motion;
		int motionIndex;

		public Action_SET_IDLE_MOTION() {}

        /// <summary>
        /// Resolves the motion name to an index once, through the setting, so Enter only copies a
        /// number.
        /// </summary>
        public override void Initialize(SyncroState ss)
        {
            motionIndex = ss.setting.GetMotionIndex(motion);
        }

		/// <summary>
		/// Stores the index as the context's idle motion and holds for the configured time.
		/// </summary>
		public override void Enter(SyncroState ss) {
			ss.context.idleMotion = motionIndex;
			ss.context.commandTime = command.time;
		}

		public override bool isDone(SyncroState ss) {
			return true;
		}

		public class Factory : SyncroState.IFactory<SyncroState.Action>
		{
			int SyncroState.IFactory<SyncroState.Action>.ParameterCount() { return 1; }
			SyncroState.Action SyncroState.IFactory<SyncroState.Action>.Create(string[] parameter) {
				return new Action_SET_IDLE_MOTION() {
					motion = parameter[0]
				};
			}
		}
	}

#endregion

}
