// Stand-in for the Facebook SDK's IFacebookResultHandler (results of native calls; none come here).
namespace Facebook.Unity
{
	internal interface IFacebookResultHandler
	{
	}
}
