// Stands in for the Unity engine's RectTransform (a Transform with a layout rectangle that keeps its values).
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}
}
