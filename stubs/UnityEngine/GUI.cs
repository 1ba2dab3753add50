// Stands in for the Unity engine's immediate-mode debug GUI (GUI, GUILayout, GUILayoutOption): nothing is drawn and nothing is pressed.
namespace UnityEngine
{
	public class GUILayoutOption
	{
		internal readonly float value;

		internal GUILayoutOption(float value)
		{
			this.value = value;
		}
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin = new GUISkin();
		public static Color contentColor = Color.white;
		public static Color backgroundColor = Color.white;

		public static void Label(Rect position, string text)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}

		public static void Label(Rect position, Texture image)
		{
		}

		/// <summary>
		/// This always returns false here; Unity returns true in the frame the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			return false;
		}

		/// <summary>
		/// The window function is never called here and the rectangle comes back unchanged; Unity
		/// calls the function to draw the window's contents.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			return clientRect;
		}

		public static void DragWindow()
		{
		}

		public static void FocusWindow(int windowID)
		{
		}
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(minWidth); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(minHeight); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(maxWidth); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(maxHeight); }

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		/// <summary>
		/// No layout button is ever pressed here either.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return false;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return value;
		}

		public static void Space(float pixels)
		{
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void BeginArea(Rect screenRect, GUIStyle style)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}
	}
}
