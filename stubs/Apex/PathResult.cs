// Stand-in for Apex Path's PathResult: the status and path for one request.
namespace Apex.PathFinding
{
	public class PathResult
	{
		public PathResult(PathingStatus status, Path path, IPathRequest originalRequest)
		{
			this.status = status;
			this.path = path;
			this.originalRequest = originalRequest;
		}

		public PathingStatus status { get; private set; }

		public Path path { get; private set; }

		public IPathRequest originalRequest { get; private set; }
	}
}
