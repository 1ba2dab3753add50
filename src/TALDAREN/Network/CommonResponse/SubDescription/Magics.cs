using System;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// 魔法
	[Serializable]
	public class Magics
	{
		/// <summary> 魔法ID </summary>
		public int id;					// :<int>
	}
}
