// Stands in for the Unity engine's Input, Touch, TouchPhase and KeyCode: nothing is pressed unless a run queues it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>
	/// Only a few of the engine's key codes exist here, each with the engine's numeric value.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	// What a run queues is seen on the next frame that reads Input; a pressed key, button or mouse button is
	// down for that frame and released (up) on the frame after; queued touches last one frame.
	public static class Input
	{
		class Pressable<T>
		{
			public readonly HashSet<T> pending = new HashSet<T>();
			public HashSet<T> down = new HashSet<T>();
			public HashSet<T> up = new HashSet<T>();
			public readonly HashSet<T> held = new HashSet<T>();

			public void NextFrame()
			{
				up = down;
				held.ExceptWith(up);
				down = new HashSet<T>(pending);
				pending.Clear();
				held.UnionWith(down);
			}
		}

		static readonly Pressable<KeyCode> keys = new Pressable<KeyCode>();
		static readonly Pressable<int> mouseButtons = new Pressable<int>();
		static readonly Pressable<string> buttons = new Pressable<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<Touch> pendingTouches = new List<Touch>();
		static Touch[] currentTouches = new Touch[0];
		static Vector3 mouse;
		static int syncedFrame = -1;

		static void Sync()
		{
			if (syncedFrame == Time.frameCount)
			{
				return;
			}
			syncedFrame = Time.frameCount;
			keys.NextFrame();
			mouseButtons.NextFrame();
			buttons.NextFrame();
			currentTouches = pendingTouches.ToArray();
			pendingTouches.Clear();
		}

		// Queueing, for the start and the tests.
		public static void PressKey(KeyCode key)
		{
			keys.pending.Add(key);
		}

		public static void PressButton(string buttonName)
		{
			buttons.pending.Add(buttonName);
		}

		public static void PressMouseButton(int button, Vector3 position)
		{
			mouse = position;
			mouseButtons.pending.Add(button);
		}

		public static void MoveMouse(Vector3 position)
		{
			mouse = position;
		}

		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		public static void QueueTouch(Touch touch)
		{
			pendingTouches.Add(touch);
		}

		// Read by the game.
		public static string compositionString { get { return ""; } }

		public static Vector3 mousePosition { get { return mouse; } }

		public static int touchCount
		{
			get
			{
				Sync();
				return currentTouches.Length;
			}
		}

		public static Touch[] touches
		{
			get
			{
				Sync();
				return (Touch[])currentTouches.Clone();
			}
		}

		public static Touch GetTouch(int index)
		{
			Sync();
			return currentTouches[index];
		}

		/// <summary>
		/// An axis returns what SetAxis gave it, with no smoothing, and an axis never set gives 0,
		/// where the engine throws an ArgumentException for an axis missing from its input
		/// settings.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetKey(KeyCode key)
		{
			Sync();
			return keys.held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			Sync();
			return keys.down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			Sync();
			return keys.up.Contains(key);
		}

		/// <summary>
		/// Any button name is accepted and gives false until pressed, where the engine throws an
		/// ArgumentException for a name missing from its input settings.
		/// </summary>
		public static bool GetButton(string buttonName)
		{
			Sync();
			return buttons.held.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			Sync();
			return buttons.down.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			Sync();
			return buttons.up.Contains(buttonName);
		}

		public static bool GetMouseButton(int button)
		{
			Sync();
			return mouseButtons.held.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			Sync();
			return mouseButtons.down.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			Sync();
			return mouseButtons.up.Contains(button);
		}
	}

	public class TouchScreenKeyboard
	{
		// No on-screen keyboard here.
		public static bool isSupported { get { return false; } }

		public bool active;
	}
}
