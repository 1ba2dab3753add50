// Stand-in for Apex Path's IGrid: a grid of cells on one layer, with the portals that lead off it.
using System.Collections.Generic;
using Apex.DataStructures;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public interface IGrid
	{
		CellMatrix cellMatrix { get; }

		int layerMask { get; }

		Bounds bounds { get; }

		bool Contains(Vector3 position);

		Cell GetCell(Vector3 position, bool adjustToBounds);

		IEnumerable<GridPortal> GetPortal();

		void TouchSections(MatrixBounds bounds);
	}
}
