// Stand-in for Google Play Games' local user: not signed in, and signing in fails.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}

		public string id
		{
			get { return string.Empty; }
		}

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null) callback(false);
		}
	}
}
