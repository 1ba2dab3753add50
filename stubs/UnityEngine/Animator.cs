// Stands in for the Unity engine's Animator and its state types: keeps parameters and the played state, runs no state machine.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public class Avatar : Object
	{
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

		public RuntimeAnimatorController runtimeAnimatorController;

		public AnimationClip this[string name]
		{
			get
			{
				AnimationClip clip;
				return overrides.TryGetValue(name, out clip) ? clip : null;
			}
			set { overrides[name] = value; }
		}
	}

	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float time;

		public int fullPathHash { get { return hash; } }
		public float normalizedTime { get { return time; } }
		public float length { get { return 1f; } }
		// No clip is loaded, so no state loops.
		public bool loop { get { return false; } }

		// No state machine is loaded, so no state carries a tag.
		public bool IsTag(string tag)
		{
			return false;
		}
	}

	public struct AnimatorTransitionInfo
	{
		public int fullPathHash { get { return 0; } }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get { return null; } }
		public float weight { get { return 0f; } }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		AnimatorStateInfo current;

		public float speed = 1f;
		public Avatar avatar;
		public RuntimeAnimatorController runtimeAnimatorController;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name)
				{
					hash = (hash ^ c) * 16777619;
				}
				return hash;
			}
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public void SetInteger(string name, int value)
		{
			integers[name] = value;
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		/// <summary>
		/// Unity clears a trigger once a transition uses it, but here it stays true until
		/// ResetTrigger.
		/// </summary>
		public void SetTrigger(string name)
		{
			bools[name] = true;
		}

		public void ResetTrigger(string name)
		{
			bools[name] = false;
		}

		/// <summary>
		/// The layer is ignored, and one state stands for all layers; a bare name is hashed as a
		/// base-layer path.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			Play(StringToHash("Base Layer." + stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			current.hash = stateNameHash;
			current.time = normalizedTime;
		}

		/// <summary>
		/// fixedTime is taken as normalized time, which agrees only because every state here lasts
		/// one second.
		/// </summary>
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f)
		{
			Play(stateName, layer, fixedTime);
		}

		/// <summary>
		/// Unity blends over the duration, but here the state switches at once, so IsInTransition
		/// stays false.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName);
		}

		public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f)
		{
			Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? 0f : fixedTime);
		}

		// Moves the played state on by the given time (each state lasts one second).
		public void Update(float deltaTime)
		{
			current.time += deltaTime * speed;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return current;
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			return new AnimatorTransitionInfo();
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}
	}
}
