// Stand-in for Apex Path's Grid: the cells built from a GridConfig, centred on its origin.
using System.Collections.Generic;
using Apex.DataStructures;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class Grid : IGrid
	{
		private readonly List<GridPortal> _portals = new List<GridPortal>();

		public Grid(GridConfig config)
		{
			layerMask = config.layerMask.value;
			cellMatrix = new CellMatrix(this, config);
			var size = new Vector3(config.sizeX * config.cellSize, config.lowerBoundary + config.upperBoundary, config.sizeZ * config.cellSize);
			var center = config.origin + new Vector3(0f, (config.upperBoundary - config.lowerBoundary) * 0.5f, 0f);
			bounds = new Bounds(center, size);
		}

		public CellMatrix cellMatrix { get; private set; }

		public int layerMask { get; private set; }

		public Bounds bounds { get; private set; }

		public bool Contains(Vector3 position)
		{
			return bounds.Contains(position);
		}

		public Cell GetCell(Vector3 position, bool adjustToBounds)
		{
			return cellMatrix.GetCell(position, adjustToBounds);
		}

		public IEnumerable<GridPortal> GetPortal()
		{
			return _portals;
		}

		internal void AddPortal(GridPortal portal)
		{
			if (!_portals.Contains(portal)) _portals.Add(portal);
		}

		internal void RemovePortal(GridPortal portal)
		{
			_portals.Remove(portal);
		}

		public void TouchSections(MatrixBounds bounds)
		{
			// Each path request searches the cells as they are now, so there is no cached section to renew.
		}
	}
}
