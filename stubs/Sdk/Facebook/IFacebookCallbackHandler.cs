// Stand-in for the Facebook SDK's IFacebookCallbackHandler (native callbacks; none come here).
namespace Facebook.Unity
{
	internal interface IFacebookCallbackHandler
	{
	}
}
