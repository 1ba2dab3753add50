// Stand-in for Prime31's Twitter plug-in (TwitterAndroid): never signed in; sign-in and posts fail.
namespace Prime31
{
	public static class TwitterAndroid
	{
		public static string consumerKey { get; private set; }

		public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
		{
			TwitterAndroid.consumerKey = consumerKey;
		}

		public static bool isLoggedIn()
		{
			return false;
		}

		/// <summary>
		/// The plug-in would open a login, but here loginFailedEvent fires at once, during this
		/// call.
		/// </summary>
		public static void showLoginDialog(bool useExternalBrowserForAuthentication)
		{
			TwitterManager.RaiseLoginFailed("Twitter sign-in is not available");
		}

		public static void logout()
		{
		}

		public static void postStatusUpdate(string status, byte[] image)
		{
			TwitterManager.RaiseRequestDidFail("not signed in");
		}
	}
}
