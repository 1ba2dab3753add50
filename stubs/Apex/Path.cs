// Stand-in for Apex Path's Path: the points of a route, front first.
using System.Collections;
using System.Collections.Generic;
using Apex.WorldGeometry;

namespace Apex.PathFinding
{
	public class Path : IEnumerable<IPositioned>
	{
		private readonly List<IPositioned> _points = new List<IPositioned>();

		public int count
		{
			get { return _points.Count; }
		}

		internal void Add(IPositioned point)
		{
			_points.Add(point);
		}

		public IPositioned PeekFront(int index)
		{
			return _points[index];
		}

		/// <summary>
		/// Takes the front point off; null when the path is empty.
		/// </summary>
		public IPositioned Pop()
		{
			if (_points.Count == 0) return null;
			var p = _points[0];
			_points.RemoveAt(0);
			return p;
		}

		public IEnumerator<IPositioned> GetEnumerator()
		{
			return _points.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
