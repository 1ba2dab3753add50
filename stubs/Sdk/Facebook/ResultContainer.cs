// Stand-in for the Facebook SDK's ResultContainer: a result from the native side (none comes here).
namespace Facebook.Unity
{
	internal class ResultContainer
	{
	}
}
