// Stand-in for Apex Path's Cell: one square of a grid, walkable unless blocked or covered by a dynamic obstacle.
using System.Collections.Generic;
using Apex.Common;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class Cell : IPositioned
	{
		private readonly List<IDynamicObstacle> _dynamicObstacles = new List<IDynamicObstacle>();

		public Cell(IGrid parent, Vector3 position, int matrixPosX, int matrixPosZ)
		{
			this.parent = parent;
			this.position = position;
			this.matrixPosX = matrixPosX;
			this.matrixPosZ = matrixPosZ;
		}

		public IGrid parent { get; private set; }

		public Vector3 position { get; private set; }

		public int matrixPosX { get; private set; }

		public int matrixPosZ { get; private set; }

		public bool isPermanentlyBlocked { get; set; }

		public void AddDynamicObstacle(IDynamicObstacle obstacle)
		{
			_dynamicObstacles.Add(obstacle);
		}

		public void RemoveDynamicObstacle(IDynamicObstacle obstacle)
		{
			_dynamicObstacles.Remove(obstacle);
		}

		/// <summary>
		/// A dynamic obstacle lets a unit through when the unit has one of the obstacle's exception attributes.
		/// </summary>
		public bool IsWalkable(AttributeMask unitAttributes)
		{
			if (isPermanentlyBlocked) return false;
			foreach (var obstacle in _dynamicObstacles) {
				if ((obstacle.exceptionsMask & unitAttributes) == 0) return false;
			}
			return true;
		}
	}
}
