// Stands in for the Unity engine's AnimationCurve and Keyframe: a curve of keys evaluated by cubic Hermite interpolation.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		readonly List<Keyframe> keyList = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			foreach (Keyframe key in keys)
			{
				AddKey(key);
			}
		}

		public int length { get { return keyList.Count; } }

		public Keyframe this[int index] { get { return keyList[index]; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		// Keys stay in time order; a key at a time already held is refused (-1).
		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < keyList.Count && keyList[index].time < key.time)
			{
				index++;
			}
			if (index < keyList.Count && keyList[index].time == key.time)
			{
				return -1;
			}
			keyList.Insert(index, key);
			return index;
		}

		public void RemoveKey(int index)
		{
			keyList.RemoveAt(index);
		}

		// Before the first and after the last key the curve holds the end values.
		public float Evaluate(float time)
		{
			if (keyList.Count == 0)
			{
				return 0f;
			}
			if (time <= keyList[0].time)
			{
				return keyList[0].value;
			}
			Keyframe last = keyList[keyList.Count - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 1;
			while (keyList[i].time < time)
			{
				i++;
			}
			Keyframe a = keyList[i - 1];
			Keyframe b = keyList[i];
			float dt = b.time - a.time;
			float t = (time - a.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}
	}
}
