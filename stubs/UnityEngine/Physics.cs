// Stands in for the Unity engine's Physics, RaycastHit and LayerMask (no physics solver: nothing is ever hit).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public struct LayerMask
	{
		static readonly List<string> layerNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask layerMask)
		{
			return layerMask.mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask layerMask;
			layerMask.mask = intVal;
			return layerMask;
		}

		// Layers the project names get the next free index, as the project's layer settings would give them.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			int index = layerNames.IndexOf(layerName);
			if (index >= 0)
			{
				return index;
			}
			// Unity returns -1 for any name not set in the project's layer settings. This stub
			// instead adds an unknown name at the end of the list, the first at index 8, up to the
			// engine's 32 layers, so GetMask sets a bit for it too.
			if (layerNames.Count >= 32)
			{
				return -1;
			}
			layerNames.Add(layerName);
			return layerNames.Count - 1;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < layerNames.Count ? layerNames[layer] : "";
		}

		public static int GetMask(params string[] names)
		{
			int result = 0;
			foreach (string name in names)
			{
				int layer = NameToLayer(name);
				if (layer >= 0)
				{
					result |= 1 << layer;
				}
			}
			return result;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return new RaycastHit[0];
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return false;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
		}
	}
}
