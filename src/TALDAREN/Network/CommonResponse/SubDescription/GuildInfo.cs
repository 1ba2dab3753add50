using System;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// 所属ギルドの情報
	[Serializable]
	public class GuildInfo
	{
		/// <summary> ギルドID </summary>
		public string id;				// :<string>
		/// <summary> ギルド名 </summary>
		public string name;				// :<string>
		/// <summary> ギルドシンボル </summary>
		public uint symbol_id;			// :<uint>
	}
}
