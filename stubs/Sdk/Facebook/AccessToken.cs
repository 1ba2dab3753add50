// Stand-in for the Facebook SDK's AccessToken: there is none until a sign-in succeeds.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
	}
}
