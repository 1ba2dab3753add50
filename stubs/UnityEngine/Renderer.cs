// Stands in for the Unity engine's Renderer family (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer): they keep their values.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;

		// Nothing is drawn, so no camera sees it.
		public bool isVisible { get { return false; } }

		Material[] materialList;

		public Material[] materials
		{
			get
			{
				if (materialList == null)
				{
					materialList = new Material[] { new Material((Shader)null) };
				}
				return materialList;
			}
			set { materialList = value; }
		}

		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { materials = new Material[] { value }; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		public Bounds localBounds;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
}
