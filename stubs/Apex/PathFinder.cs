// Stand-in for Apex Path's path finder: A* over the cells of the requester's layer, walkable cells only, through portals between cells.
using System.Collections.Generic;
using Apex.Common;
using Apex.WorldGeometry;
using UnityEngine;

namespace Apex.PathFinding
{
	public static class PathFinder
	{
		private static readonly int[] dx = { 1, -1, 0, 0, 1, 1, -1, -1 };
		private static readonly int[] dz = { 0, 0, 1, -1, 1, -1, 1, -1 };

		public static PathResult FindPath(IPathRequest request)
		{
			AttributeMask attributes = request.requester != null ? request.requester.attributes : AttributeMask.All;

			var fromGrid = GridManager.instance.GetGrid(request.from, request.layer, !request.preventOffGridNavigation);
			if (fromGrid == null) return Fail(PathingStatus.StartOutsideGrid, request);
			var toGrid = GridManager.instance.GetGrid(request.to, request.layer, !request.preventOffGridNavigation);
			if (toGrid == null) return Fail(PathingStatus.EndOutsideGrid, request);

			var start = fromGrid.GetCell(request.from, true);
			if (!start.IsWalkable(attributes)) {
				start = NearestWalkable(start, attributes, request.maxEscapeCellDistanceIfOriginBlocked);
				if (start == null) return Fail(PathingStatus.NoRouteExists, request);
			}

			var goal = toGrid.GetCell(request.to, true);
			bool goalMoved = false;
			if (!goal.IsWalkable(attributes)) {
				if (!request.navigateToNearestIfBlocked) return Fail(PathingStatus.DestinationBlocked, request);
				goal = NearestWalkable(goal, attributes, int.MaxValue);
				if (goal == null) return Fail(PathingStatus.DestinationBlocked, request);
				goalMoved = true;
			}

			var cells = Search(start, goal, attributes, request);
			if (cells == null) return Fail(PathingStatus.NoRouteExists, request);

			if (request.usePathSmoothing) cells = DropStraightRuns(cells);

			// The route starts where the requester stands and, when the goal cell was not moved, ends on the exact goal.
			bool exactEnd = !goalMoved && toGrid.Contains(request.to);
			var path = new Path();
			path.Add(new Position(request.from));
			int last = exactEnd ? cells.Count - 1 : cells.Count;
			for (int i = 1; i < last; ++i) {
				path.Add(cells[i]);
			}
			if (exactEnd) path.Add(new Position(request.to));
			return new PathResult(PathingStatus.Complete, path, request);
		}

		private static PathResult Fail(PathingStatus status, IPathRequest request)
		{
			return new PathResult(status, new Path(), request);
		}

		/// <summary>
		/// The walkable cell nearest to the given one (ring by ring), within maxDistance cells.
		/// </summary>
		private static Cell NearestWalkable(Cell from, AttributeMask attributes, int maxDistance)
		{
			var matrix = from.parent.cellMatrix;
			int limit = Mathf.Min(maxDistance, Mathf.Max(matrix.columns, matrix.rows));
			for (int d = 1; d <= limit; ++d) {
				Cell best = null;
				float bestDistance = float.MaxValue;
				for (int c = from.matrixPosX - d; c <= from.matrixPosX + d; ++c) {
					for (int r = from.matrixPosZ - d; r <= from.matrixPosZ + d; ++r) {
						if (c < 0 || r < 0 || c >= matrix.columns || r >= matrix.rows) continue;
						if (Mathf.Abs(c - from.matrixPosX) != d && Mathf.Abs(r - from.matrixPosZ) != d) continue;
						var cell = matrix.rawMatrix[c, r];
						if (!cell.IsWalkable(attributes)) continue;
						float dist = (cell.position - from.position).sqrMagnitude;
						if (dist < bestDistance) {
							bestDistance = dist;
							best = cell;
						}
					}
				}
				if (best != null) return best;
			}
			return null;
		}

		private static List<Cell> Search(Cell start, Cell goal, AttributeMask attributes, IPathRequest request)
		{
			var open = new SortedSet<KeyValuePair<float, int>>(Comparer<KeyValuePair<float, int>>.Create((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : a.Value.CompareTo(b.Value)));
			var ids = new Dictionary<Cell, int>();
			var cells = new List<Cell>();
			var g = new List<float>();
			var prev = new List<int>();
			var closed = new HashSet<int>();

			ids[start] = 0;
			cells.Add(start);
			g.Add(0f);
			prev.Add(-1);
			open.Add(new KeyValuePair<float, int>(Heuristic(start, goal), 0));

			while (open.Count > 0) {
				var top = open.Min;
				open.Remove(top);
				int id = top.Value;
				if (!closed.Add(id)) continue;
				var cell = cells[id];
				if (cell == goal) {
					var route = new List<Cell>();
					for (int i = id; i >= 0; i = prev[i]) route.Add(cells[i]);
					route.Reverse();
					return route;
				}
				foreach (var next in Neighbours(cell, attributes, request)) {
					float cost = g[id] + (next.position - cell.position).magnitude;
					int nid;
					if (ids.TryGetValue(next, out nid)) {
						if (closed.Contains(nid) || cost >= g[nid]) continue;
						open.Remove(new KeyValuePair<float, int>(g[nid] + Heuristic(next, goal), nid));
						g[nid] = cost;
						prev[nid] = id;
					} else {
						nid = cells.Count;
						ids[next] = nid;
						cells.Add(next);
						g.Add(cost);
						prev.Add(id);
					}
					open.Add(new KeyValuePair<float, int>(cost + Heuristic(next, goal), nid));
				}
			}
			return null;
		}

		private static float Heuristic(Cell a, Cell b)
		{
			return (a.position - b.position).magnitude;
		}

		private static IEnumerable<Cell> Neighbours(Cell cell, AttributeMask attributes, IPathRequest request)
		{
			var matrix = cell.parent.cellMatrix;
			int directions = request.preventDiagonalMoves ? 4 : 8;
			for (int i = 0; i < directions; ++i) {
				int c = cell.matrixPosX + dx[i];
				int r = cell.matrixPosZ + dz[i];
				if (c < 0 || r < 0 || c >= matrix.columns || r >= matrix.rows) continue;
				var next = matrix.rawMatrix[c, r];
				if (!next.IsWalkable(attributes)) continue;
				if (i >= 4 && !request.allowCornerCutting) {
					// A diagonal step needs both cells beside it free, so it doesn't cut a blocked corner.
					if (!matrix.rawMatrix[c, cell.matrixPosZ].IsWalkable(attributes)) continue;
					if (!matrix.rawMatrix[cell.matrixPosX, r].IsWalkable(attributes)) continue;
				}
				yield return next;
			}
			foreach (var portal in cell.parent.GetPortal()) {
				if (!portal.IsUsableBy(attributes)) continue;
				Cell other = null;
				if (portal.cellOne == cell) other = portal.cellTwo;
				else if (portal.cellTwo == cell) other = portal.cellOne;
				if (other != null && other != cell && other.IsWalkable(attributes)) yield return other;
			}
		}

		/// <summary>
		/// Keeps only the cells where the route turns (and the ends).
		/// </summary>
		private static List<Cell> DropStraightRuns(List<Cell> cells)
		{
			if (cells.Count < 3) return cells;
			var result = new List<Cell> { cells[0] };
			for (int i = 1; i < cells.Count - 1; ++i) {
				var a = cells[i - 1];
				var b = cells[i];
				var c = cells[i + 1];
				bool sameGrid = a.parent == b.parent && b.parent == c.parent;
				int dx1 = b.matrixPosX - a.matrixPosX, dz1 = b.matrixPosZ - a.matrixPosZ;
				int dx2 = c.matrixPosX - b.matrixPosX, dz2 = c.matrixPosZ - b.matrixPosZ;
				if (!sameGrid || dx1 != dx2 || dz1 != dz2) result.Add(b);
			}
			result.Add(cells[cells.Count - 1]);
			return result;
		}
	}
}
