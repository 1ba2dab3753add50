// Stand-in for Apex Path's IMoveCost (the cost provider handed to portal actions; the search here uses distances).
namespace Apex.PathFinding.MoveCost
{
	public interface IMoveCost
	{
	}
}
