// Stand-in for the Facebook SDK's FB: initialises at once, never signed in; sign-in and Graph calls fail.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// The SDK opens a sign-in dialog, but here the callback gets a cancelled result with
			// an error at once.
			if (callback != null) callback(new FacebookResult("Facebook sign-in is not available", true));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
		{
			if (callback != null) callback(new FacebookResult("not signed in", false));
		}
	}
}
