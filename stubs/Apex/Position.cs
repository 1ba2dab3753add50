// Stand-in for Apex Path's Position: a plain point that is IPositioned.
using UnityEngine;

namespace Apex.WorldGeometry
{
	public struct Position : IPositioned
	{
		public Position(Vector3 position)
		{
			this.position = position;
		}

		public Vector3 position { get; private set; }
	}
}
