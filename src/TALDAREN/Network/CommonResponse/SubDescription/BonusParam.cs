using System;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// 装備のボーナスパラメータ
	[Serializable]
	public class BonusParam
	{
		/// <summary> 種別(CommonDefine.BonusParam) </summary>
		public int type;				// :<int>
		/// <summary> 値 </summary>
		public float value;				// :<float>
	}
}
