// Stand-in for Google Play Games' PlayGamesPlatform: the active social platform, never signed in; sign-in fails.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

		public static PlayGamesPlatform Instance { get; private set; }

		public static PlayGamesPlatform Activate()
		{
			if (Instance == null) {
				Instance = new PlayGamesPlatform();
			}
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		public bool IsAuthenticated()
		{
			return user.authenticated;
		}

		/// <summary>
		/// Play Games would try a sign-in, but here the callback gets false at once and no one is
		/// ever signed in.
		/// </summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			user.Authenticate(callback);
		}

		public void SignOut()
		{
		}

		public void ShowAchievementsUI()
		{
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}
	}
}
