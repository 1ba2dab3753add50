using System;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// ユーザーの所持装備
	[Serializable]
	public class USER_EQUIPMENT_INFO
	{
		/// <summary> 所持装備のユニークID </summary>
		public ulong id;					// :<ulong>
		/// <summary> 装備マスタID </summary>
		public int mst_equipment_id;		// :<int>
		/// <summary> 武器マスタID(武器の一覧) </summary>
		public uint mst_weapon_id;			// :<uint>
		/// <summary> 防具マスタID(防具の一覧) </summary>
		public uint mst_armor_id;			// :<uint>
		/// <summary> アクセサリマスタID(アクセサリの一覧) </summary>
		public uint mst_accessory_id;		// :<uint>
		/// <summary> お気に入り </summary>
		public bool is_favorite;			// :<bool>
		/// <summary> ボーナスパラメータ </summary>
		public BonusParam[] bonus_params;	// :<BonusParam[]>
		/// <summary> レベル </summary>
		public uint lv;						// :<uint>
		/// <summary> 経験値 </summary>
		public uint exp;					// :<uint>
	}
}
