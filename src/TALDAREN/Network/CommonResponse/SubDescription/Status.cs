using System;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// プレイヤーのステータス
	[Serializable]
	public class Status
	{
		public int lv;					// :<int>
		public int exp;					// :<int>
		public int mp;					// :<int>
		public int mp_max;				// :<int>
		/// <summary> 名誉点 </summary>
		public int honor_point;			// :<int>
		/// <summary> リーグID </summary>
		public uint league_id;			// :<uint>
	}
}
