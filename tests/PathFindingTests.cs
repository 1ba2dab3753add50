/*
 * Builds a 5 by 5 grid of unit cells at the origin and blocks the cells at x = 0 for z from -2 to
 * 1. It then checks that a search from (-2, 0, 0) to (2, 0, 0) detours through the open cell at
 * (0, 2) and ends at its goal.
 */
using System.Collections.Generic;
using Apex.PathFinding;
using Apex.WorldGeometry;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PathFindingTests
	{
		public PathFindingTests()
		{
			Engine.Reset();
		}

		[Fact]
		public void PathFinderGoesAroundABlockedWall()
		{
			GridConfig config = new GridConfig();
			config.sizeX = 5;
			config.sizeZ = 5;
			config.cellSize = 1f;
			config.origin = Vector3.zero;
			config.layerMask = 1 << 8;
			GameObject host = new GameObject("grid");
			GridComponent grid = GridComponent.CreateAndInitialize(host, config, 1000, null);
			// Four cells are blocked and (0, 2) is left open as the gap the assertions expect the
			// path to use.
			for (int z = -2; z <= 1; z++)
			{
				grid.grid.GetCell(new Vector3(0f, 0f, z), false).isPermanentlyBlocked = true;
			}

			NavigationPathFinder finder = new NavigationPathFinder();
			finder.usePathSmoothing = false;
			List<Vector3> points = new List<Vector3>();
			GameObject runner = new GameObject("runner");
			runner.AddComponent<CoroutineRunner>().StartCoroutine(finder.SearchCoroutine(new Vector3(-2f, 0f, 0f), new Vector3(2f, 0f, 0f), 8));
			// The search runs as a coroutine, so the engine is stepped up to 30 times until a path
			// exists.
			Assert.True(Engine.StepUntil(() => finder.path != null, 30));

			Assert.Equal(PathingStatus.Complete, finder.pathResult.status);
			foreach (IPositioned point in finder.path)
			{
				points.Add(point.position);
			}
			Assert.Contains(points, p => Mathf.Approximately(p.x, 0f) && Mathf.Approximately(p.z, 2f));
			Assert.DoesNotContain(points, p => Mathf.Approximately(p.x, 0f) && p.z < 1.5f);
			Assert.Equal(new Vector3(2f, 0f, 0f), points[points.Count - 1]);
		}
	}
}
