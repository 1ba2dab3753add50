// Stand-in for Apex Path's PathingStatus: how a path request ended.
namespace Apex.PathFinding
{
	public enum PathingStatus
	{
		Running,
		Complete,
		NoRouteExists,
		StartOutsideGrid,
		EndOutsideGrid,
		DestinationBlocked,
		Failed,
	}
}
