// Stand-in for Apex Path's BasicPathRequest: a plain IPathRequest.
using UnityEngine;

namespace Apex.PathFinding
{
	public class BasicPathRequest : IPathRequest
	{
		public Vector3 from { get; set; }
		public Vector3 to { get; set; }
		public INeedPath requester { get; set; }
		public int layer { get; set; }
		public int maxEscapeCellDistanceIfOriginBlocked { get; set; }
		public bool usePathSmoothing { get; set; }
		public bool allowCornerCutting { get; set; }
		public bool preventOffGridNavigation { get; set; }
		public bool preventDiagonalMoves { get; set; }
		public bool navigateToNearestIfBlocked { get; set; }
	}
}
