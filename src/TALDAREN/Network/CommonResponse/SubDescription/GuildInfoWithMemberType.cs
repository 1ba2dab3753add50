using System;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// 所属ギルドの情報と自分の立場
	[Serializable]
	public class GuildInfoWithMemberType : GuildInfo
	{
		/// <summary> メンバー種別(GuildMemberType) </summary>
		public int member_type;			// :<int>
	}
}
