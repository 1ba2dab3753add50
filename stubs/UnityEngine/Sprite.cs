// Stands in for the Unity engine's Sprite and Font (art that keeps its name only).
namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Font : Object
	{
	}
}
