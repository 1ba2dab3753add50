using System;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// 装備情報
	[Serializable]
	public class Equipments
	{
		/// <summary> 武器装備情報 </summary>
		public EquipInfo wpn_info;		// :<EquipInfo>
		/// <summary> 頭装備情報 </summary>
		public EquipInfo hlm_info;		// :<EquipInfo>
		/// <summary> 体装備情報 </summary>
		public EquipInfo bda_info;		// :<EquipInfo>
		/// <summary> グローブ装備情報 </summary>
		public EquipInfo glv_info;		// :<EquipInfo>
		/// <summary> ブーツ装備情報 </summary>
		public EquipInfo bts_info;		// :<EquipInfo>
		/// <summary> アクセサリ装備情報 </summary>
		public EquipInfo acs_info;		// :<EquipInfo>
		/// <summary> 魔法</summary>
		public Magics[] mgc;			// :<Magic>
		/// <summary> スキル（アクティブスキル/クリスタルスキル）</summary>
		public Skills[] askl;			// :<Skills>
		/// <summary> スキル（パッシブ）</summary>
		public Skills[] pskl;			// :<Skills>
		/// <summary> ゲスト情報</summary>
		public int ges;					// :<Guests>
	}
}
