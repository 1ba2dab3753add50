// Stand-in for Apex Path's INeedPath: who receives a path result; its attributes decide which obstacles and portals it may pass.
using Apex.Common;

namespace Apex.PathFinding
{
	public interface INeedPath : IHaveAttributes
	{
		void ConsumePathResult(PathResult result);
	}
}
