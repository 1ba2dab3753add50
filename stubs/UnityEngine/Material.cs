// Stands in for the Unity engine's Material and Shader: they keep the values they are given.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader;
		public Vector2 mainTextureScale = Vector2.one;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}

		public Color GetColor(string propertyName)
		{
			Color value;
			return colors.TryGetValue(propertyName, out value) ? value : Color.white;
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public void SetTexture(string propertyName, Texture value)
		{
			textures[propertyName] = value;
		}

		// No shader source is loaded: a property is known once a value has been given for it.
		public bool HasProperty(string propertyName)
		{
			return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName) || textureOffsets.ContainsKey(propertyName);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			textureOffsets[propertyName] = offset;
		}
	}
}
