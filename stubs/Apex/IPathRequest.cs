// Stand-in for Apex Path's IPathRequest: where from and to, who asks, and the search options.
using UnityEngine;

namespace Apex.PathFinding
{
	public interface IPathRequest
	{
		Vector3 from { get; set; }
		Vector3 to { get; set; }
		INeedPath requester { get; set; }
		/// <summary>The layer index whose grids are searched.</summary>
		int layer { get; set; }
		int maxEscapeCellDistanceIfOriginBlocked { get; set; }
		bool usePathSmoothing { get; set; }
		bool allowCornerCutting { get; set; }
		bool preventOffGridNavigation { get; set; }
		bool preventDiagonalMoves { get; set; }
		bool navigateToNearestIfBlocked { get; set; }
	}
}
