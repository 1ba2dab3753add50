// Stands in for the Unity engine's uGUI graphics (Graphic, Text, Image, TextAnchor, FontStyle): they keep their values.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		public void SetNativeSize()
		{
		}
	}
}
