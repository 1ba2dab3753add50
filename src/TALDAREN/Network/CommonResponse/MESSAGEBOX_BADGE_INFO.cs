using System;

namespace TALDAREN.Network.CommonResponse
{
	/// <summary>
	/// Unread counts the server sends with the present list (MessagesPresentList new_count); no caller reads them.
	/// </summary>
	[Serializable]
	public class MESSAGEBOX_BADGE_INFO
	{
	}
}
