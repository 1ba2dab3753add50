using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Types that SyncroStateSetting builds from SyncroStateSettingData and SyncroState reads while it runs:
/// commands, motion sets, target scores and the name tables (enums) that the data refers to by name.
/// </summary>
public class SyncroStateDefine
{
	/// <summary>Damage motion stage; the DAMAGE motion condition picks clip (stage - 1), so S, L, LL follow None.</summary>
	public enum DamageStage
	{
		None,
		S,
		L,
		LL,
	}

	/// <summary>Motion kinds named by SyncroStateSettingData.Motion.kind.</summary>
	public enum MotionKind
	{
		Wait,
		Run,
		ComboA,
		Skill,
		Damage,
		Down,
		WakeUp,
	}

	/// <summary>Where an effect appears.</summary>
	public enum EffectPosition
	{
		None,
		Mine,			// 自分
		AllPlayers,		// 全ヤツラ
		FloorCenter,	// 部屋の中心
		TargetPlayer,	// ターゲット
	}

	/// <summary>Animation event function names that SyncroState groups a clip's events by.</summary>
	public enum AnimationEventName
	{
		SKIP_START,
		SKIP_END,
	}

	/// <summary>Target score parameters, in the order SyncroState fills its values.</summary>
	public enum TargetParam
	{
		HP,
		MP,
		ATK,
		DEF,
		HATE,
		WEAPON,
		DISTANCE,
	}

	/// <summary>Turn direction; the DIR motion condition picks turn clip 0 for Left and 1 for Right.</summary>
	public enum Direction
	{
		Left,
		Right,
	}

	/// <summary>What a navigating actor is doing.</summary>
	public enum Navigate
	{
		Move,
		Turn,
	}

	/// <summary>A command: the action factory, the motion index and the time the command takes.</summary>
	public class Command
	{
		public SyncroState.IFactory<SyncroState.Action> factory;
		public int motion;
		public int time;
	}

	/// <summary>A clip with its animation events grouped by AnimationEventName, and its skippable span.</summary>
	public class AnimationEventData
	{
		public AnimationClip clip;
		public List<AnimationEvent>[] events;
		public float skipStart;
		public float skipEnd;
	}

	/// <summary>One motion of a motion set: the clips a condition chooses from and the play speed.</summary>
	public class MotionData
	{
		public int index;
		public AnimationEventData[] clip;
		public SyncroState.MotionCondition condition;
		public float speed;
		public float rspeed;
	}

	/// <summary>A motion set, its motions sorted by index.</summary>
	public class MotionSetting
	{
		public MotionData[] motion;
	}

	/// <summary>One parameter of a target score: the value range mapped onto 0..1 and its weight.</summary>
	public class TargetScoreParameter
	{
		public TargetParam param;
		public float min;
		public float max;
		public float weight;

		/// <summary>Where value sits between min and max (min above max runs the other way), times weight.</summary>
		public float CalcScore(float value)
		{
			return Mathf.InverseLerp(min, max, value) * weight;
		}
	}

	/// <summary>A target score: one parameter slot for each TargetParam, null where the data leaves it out.</summary>
	public class TargetScore
	{
		public TargetScoreParameter[] score;
	}
}
