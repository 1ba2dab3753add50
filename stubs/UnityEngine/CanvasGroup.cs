// Stands in for the Unity engine's CanvasGroup (keeps its values).
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}
}
