// Stands in for the Unity engine's legacy Animation, AnimationState, AnimationClip, AnimationEvent and WrapMode: they keep their values.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationEvent
	{
		public string functionName;
		public int intParameter;
		public float time;
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class AnimationState
	{
		public float time;
		public float speed = 1f;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip;

		/// <summary>
		/// Unity gives null for a name with no clip, but here any name gets a new state that is
		/// kept.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState();
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play()
		{
			return clip != null;
		}

		public void Sample()
		{
		}
	}
}
