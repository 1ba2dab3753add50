using UnityEngine;

namespace SmartBeat
{
	/// <summary>
	/// iOS向けのSmartBeat Plugin
	/// Unityからの呼び出し用
	/// </summary>
	public class SmartBeatIOSBinding
	{
	}
}
