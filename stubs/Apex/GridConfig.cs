// Stand-in for Apex Path's grid setup values (the fields a grid is built from).
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class GridConfig
	{
		public int sizeX;
		public int sizeZ;
		public float cellSize = 2f;
		public bool generateHeightmap;
		public float lowerBoundary = 1f;
		public float upperBoundary = 10f;
		public Vector3 origin;
		public float obstacleSensitivityRange = 0.5f;
		public LayerMask layerMask;
	}
}
