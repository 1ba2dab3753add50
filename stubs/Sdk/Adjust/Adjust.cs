// Stand-in for the Adjust SDK's Adjust component: started and enabled state are kept, tracked events are dropped.
using UnityEngine;

namespace com.adjust.sdk
{
	public class Adjust : MonoBehaviour
	{
		public static AdjustConfig config { get; private set; }

		public static bool isEnabled { get; private set; }

		public static void start(AdjustConfig adjustConfig)
		{
			config = adjustConfig;
			isEnabled = true;
		}

		public static void setEnabled(bool enabled)
		{
			isEnabled = enabled;
		}

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			// No analytics service here: the event is dropped.
		}
	}
}
