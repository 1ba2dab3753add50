// Stands in for the Unity engine's Time (a clock advanced by Engine.Step).
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static float s_time;
		static float s_deltaTime;
		static float s_frameDeltaTime;
		static float s_unscaledTime;
		static float s_unscaledDeltaTime;
		static float s_timeScale = 1f;
		static float s_fixedDeltaTime = 0.02f;
		static float s_fixedTime;
		static float s_levelLoadTime;
		static float s_steppedRealtime;
		static double s_clockOffset;
		static bool s_inFixedTimeStep;
		internal static int s_frameCount;

		public static float time { get { return s_inFixedTimeStep ? s_fixedTime : s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledTime { get { return s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float fixedTime { get { return s_fixedTime; } }
		public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
		public static int frameCount { get { return s_frameCount; } }

		// Wall-clock time since start plus every stepped frame, so it moves both inside a frame and between frames.
		public static float realtimeSinceStartup
		{
			get { return (float)(s_clock.Elapsed.TotalSeconds - s_clockOffset) + s_steppedRealtime; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		/// <summary>
		/// deltaTime takes the stepped time times the scale with no upper limit, whereas Unity caps
		/// deltaTime at Time.maximumDeltaTime.
		/// </summary>
		internal static void BeginFrame(float dt)
		{
			s_frameCount++;
			s_unscaledDeltaTime = dt;
			s_unscaledTime += dt;
			s_steppedRealtime += dt;
			s_frameDeltaTime = dt * s_timeScale;
			s_deltaTime = s_frameDeltaTime;
			s_time += s_frameDeltaTime;
		}

		internal static void BeginFixed()
		{
			s_inFixedTimeStep = true;
			s_fixedTime += s_fixedDeltaTime;
			s_deltaTime = s_fixedDeltaTime;
		}

		internal static void EndFixed()
		{
			s_inFixedTimeStep = false;
			s_deltaTime = s_frameDeltaTime;
		}

		internal static void CatchUpFixed()
		{
			if (s_fixedTime < s_time) s_fixedTime = s_time;
		}

		internal static void LevelLoaded() { s_levelLoadTime = s_time; }

		internal static void Reset()
		{
			s_time = 0f;
			s_deltaTime = 0f;
			s_frameDeltaTime = 0f;
			s_unscaledTime = 0f;
			s_unscaledDeltaTime = 0f;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
			s_fixedTime = 0f;
			s_levelLoadTime = 0f;
			s_steppedRealtime = 0f;
			s_clockOffset = s_clock.Elapsed.TotalSeconds;
			s_inFixedTimeStep = false;
			s_frameCount = 0;
		}
	}
}
