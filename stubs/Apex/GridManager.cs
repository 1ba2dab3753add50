// Stand-in for Apex Path's GridManager: the registry of the grids (and so of their cells) in the scene.
using System.Collections.Generic;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class GridManager
	{
		public static readonly GridManager instance = new GridManager();

		private readonly List<IGrid> _grids = new List<IGrid>();

		public void RegisterGrid(IGrid grid)
		{
			if (!_grids.Contains(grid)) _grids.Add(grid);
		}

		public void UnregisterGrid(IGrid grid)
		{
			_grids.Remove(grid);
		}

		/// <summary>
		/// The grids on any of the layers of the mask.
		/// </summary>
		public IEnumerable<IGrid> grid(LayerMask layerMask)
		{
			foreach (var g in _grids.ToArray()) {
				if ((g.layerMask & layerMask.value) != 0) yield return g;
			}
		}

		/// <summary>
		/// Adds each grid that holds the position, with its layer mask; true when there is one.
		/// </summary>
		public bool GetGrids(Vector3 position, List<KeyValuePair<int, IGrid>> result)
		{
			bool found = false;
			foreach (var g in _grids) {
				if (g.Contains(position)) {
					result.Add(new KeyValuePair<int, IGrid>(g.layerMask, g));
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// The grid on the layer (an index) that holds the position, or with nearestIfOutside the one nearest to it.
		/// </summary>
		public IGrid GetGrid(Vector3 position, int layer, bool nearestIfOutside)
		{
			IGrid best = null;
			float bestDistance = float.MaxValue;
			foreach (var g in _grids) {
				if (layer >= 0 && layer < 32 && (g.layerMask & (1 << layer)) == 0) continue;
				bool inside = g.Contains(position);
				if (!inside && !nearestIfOutside) continue;
				float d = inside ? Mathf.Abs(position.y - g.bounds.center.y) : 1e6f + OutsideDistance(g.bounds, position);
				if (d < bestDistance) {
					bestDistance = d;
					best = g;
				}
			}
			return best;
		}

		private static float OutsideDistance(Bounds b, Vector3 p)
		{
			float dx = Mathf.Max(b.min.x - p.x, 0f, p.x - b.max.x);
			float dy = Mathf.Max(b.min.y - p.y, 0f, p.y - b.max.y);
			float dz = Mathf.Max(b.min.z - p.z, 0f, p.z - b.max.z);
			return dx * dx + dy * dy + dz * dz;
		}
	}
}
