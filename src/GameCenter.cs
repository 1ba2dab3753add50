/*
 * Wraps Unity's Social API to sign in the local user, open the achievements screen and report
 * achievement progress.
 */
using UnityEngine;
using System;
public class GameCenter {
	private static Action<bool> bmp;
	public GameCenter ()
	{
	}

	public static void Authenticate(Action<bool> isAuthSuccess) {
		// An already signed-in user gets true at once, without a new sign-in request.
		if( !Social.localUser.authenticated ) { 
			Social.localUser.Authenticate(isAuthSuccess);
		} else {
			isAuthSuccess (true);
		}
	}

	public static void ShowAchievement() {
		Social.ShowAchievementsUI ();
	}

	public static void ReportProgress(String achievementID,double progress) {
		Social.ReportProgress (achievementID, progress, (isSuccess) => {
		});
	}

}
