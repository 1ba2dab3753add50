// Stand-in for Prime31's Utils helper (logObject prints a plug-in result to the log).
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(obj);
		}
	}
}
