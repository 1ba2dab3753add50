// Stand-in for Prime31's Twitter plug-in event hub (TwitterManager).
using System;

namespace Prime31
{
	public static class TwitterManager
	{
		/// <summary>
		/// Only the two failure events are ever raised here; the success events never fire.
		/// </summary>
		public static event Action<string> loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;
		public static event Action<bool> tweetSheetCompletedEvent;

		internal static void RaiseLoginFailed(string error)
		{
			if (loginFailedEvent != null) loginFailedEvent(error);
		}

		internal static void RaiseRequestDidFail(string error)
		{
			if (requestDidFailEvent != null) requestDidFailEvent(error);
		}
	}
}
