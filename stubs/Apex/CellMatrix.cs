// Stand-in for Apex Path's CellMatrix: the cells of a grid by column (x) and row (z).
using Apex.DataStructures;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class CellMatrix
	{
		private readonly Vector3 _start;

		public CellMatrix(IGrid parent, GridConfig config)
		{
			columns = config.sizeX;
			rows = config.sizeZ;
			cellSize = config.cellSize;
			obstacleSensitivityRange = config.obstacleSensitivityRange;
			_start = config.origin - new Vector3(columns * cellSize * 0.5f, 0f, rows * cellSize * 0.5f);
			rawMatrix = new Cell[columns, rows];
			// Cells are made with no physics check, so each starts walkable at the origin's
			// height, whereas Apex Path blocks cells near static-obstacle colliders within
			// obstacleSensitivityRange and can sample terrain heights.
			for (int c = 0; c < columns; ++c) {
				for (int r = 0; r < rows; ++r) {
					var pos = _start + new Vector3((c + 0.5f) * cellSize, 0f, (r + 0.5f) * cellSize);
					rawMatrix[c, r] = new Cell(parent, pos, c, r);
				}
			}
		}

		public Cell[,] rawMatrix { get; private set; }

		public int columns { get; private set; }

		public int rows { get; private set; }

		public float cellSize { get; private set; }

		public float obstacleSensitivityRange { get; private set; }

		public Cell GetCell(Vector3 position, bool adjustToBounds)
		{
			int c = Mathf.FloorToInt((position.x - _start.x) / cellSize);
			int r = Mathf.FloorToInt((position.z - _start.z) / cellSize);
			if (adjustToBounds) {
				c = Mathf.Clamp(c, 0, columns - 1);
				r = Mathf.Clamp(r, 0, rows - 1);
			} else if (c < 0 || r < 0 || c >= columns || r >= rows) {
				return null;
			}
			return rawMatrix[c, r];
		}

		/// <summary>
		/// The columns and rows that the bounds, grown on each side by adjustment (negative shrinks), overlap.
		/// </summary>
		public MatrixBounds GetMatrixBounds(Bounds bounds, float adjustment, bool adjustToBounds)
		{
			int minC = Mathf.FloorToInt((bounds.min.x - adjustment - _start.x) / cellSize);
			int minR = Mathf.FloorToInt((bounds.min.z - adjustment - _start.z) / cellSize);
			int maxC = Mathf.FloorToInt((bounds.max.x + adjustment - _start.x) / cellSize);
			int maxR = Mathf.FloorToInt((bounds.max.z + adjustment - _start.z) / cellSize);
			if (maxC < 0 || maxR < 0 || minC >= columns || minR >= rows || maxC < minC || maxR < minR) {
				return MatrixBounds.nullBounds;
			}
			if (adjustToBounds) {
				minC = Mathf.Max(minC, 0);
				minR = Mathf.Max(minR, 0);
				maxC = Mathf.Min(maxC, columns - 1);
				maxR = Mathf.Min(maxR, rows - 1);
			}
			return new MatrixBounds(minC, minR, maxC, maxR);
		}
	}
}
