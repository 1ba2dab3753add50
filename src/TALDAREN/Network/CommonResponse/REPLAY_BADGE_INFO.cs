using System;

namespace TALDAREN.Network.CommonResponse
{
	/// <summary>
	/// Counts the server sends with the replay list (ReplaysList counts); no caller reads them.
	/// </summary>
	[Serializable]
	public class REPLAY_BADGE_INFO
	{
	}
}
