// Stand-in for Apex Path's IInjectPathFinderOptions.
namespace Apex.PathFinding
{
	public interface IInjectPathFinderOptions
	{
		void InjectPathFinderOptions(IPathRequest request);
	}
}
