/*
 * Static Log, LogWarning and LogError do nothing with the message.
 */
using UnityEngine;

namespace TALDAREN.Logic
{
	public class LogicLog : MonoBehaviour
	{
		public static void Log(string message)
		{
		}
		
		public static void LogWarning(string message)
		{
		}
		
		public static void LogError(string message)
		{
		}
	}
}
