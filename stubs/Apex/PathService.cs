// Stand-in for Apex Path's path service: answers each request at once, through PathFinder, to its requester.
using Apex.PathFinding;

namespace Apex.Services
{
	public class PathService : IPathService
	{
		public void QueueRequest(IPathRequest request, int priority)
		{
			var result = PathFinder.FindPath(request);
			if (request.requester != null) request.requester.ConsumePathResult(result);
		}
	}
}
