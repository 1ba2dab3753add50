// Stands in for the Unity engine's Sprite and Font (art that keeps its name only).
using System;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Font : Object
	{
		// No glyphs are rendered, so no font texture is ever rebuilt.
		public static event Action<Font> textureRebuilt;
	}
}
