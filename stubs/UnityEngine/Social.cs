// Stands in for the Unity engine's Social and UnityEngine.SocialPlatforms: the local platform answers "not signed in".
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	public class Local : ISocialPlatform
	{
		class NotSignedInUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public string id { get { return "0"; } }

			/// <summary>
			/// Unity's own local platform signs its user in and calls back with true. This one
			/// never authenticates.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				if (callback != null)
				{
					callback(false);
				}
			}
		}

		readonly ILocalUser user = new NotSignedInUser();

		public ILocalUser localUser { get { return user; } }

		public void ShowAchievementsUI()
		{
		}

		// Nothing is reported without a signed-in user.
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new Local();

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}
	}
}
