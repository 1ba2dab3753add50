// Stand-in for Apex Path's IPathService: takes path requests.
using Apex.PathFinding;

namespace Apex.Services
{
	public interface IPathService
	{
		void QueueRequest(IPathRequest request, int priority);
	}
}
