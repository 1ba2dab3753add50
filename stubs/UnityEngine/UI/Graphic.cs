// Stands in for the Unity engine's uGUI graphics (Graphic, Text, Image, TextAnchor, FontStyle): they keep their values.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		// Nothing is drawn, so there is no mesh to rebuild.
		public void SetVerticesDirty()
		{
		}
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;

		public void FontTextureChanged()
		{
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}
}
