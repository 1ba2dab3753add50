// Stand-in for Apex's GameServices: the service locator for the path service.
namespace Apex.Services
{
	public static class GameServices
	{
		private static IPathService _pathService;

		public static IPathService pathService
		{
			get
			{
				if (_pathService == null) _pathService = new PathService();
				return _pathService;
			}
		}
	}
}
