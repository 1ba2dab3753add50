// Stands in for the Unity engine's GUIStyle, GUIStyleState and GUISkin (debug GUI looks that keep their values).
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
		public bool richText;
		public float fixedHeight;

		public GUIStyle()
		{
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle horizontalSlider = new GUIStyle();
		public GUIStyle horizontalSliderThumb = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[] { new GUIStyle() };
		public Font font;
	}
}
