using System;
using System.IO;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// スキル
	[Serializable]
	public class Skills
	{
		/// <summary> スキルID </summary>
		public int id;					// :<int>
		/// <summary> スキルレベル </summary>
		public int lv;					// :<int>

		/// <summary>
		/// Bytes of the battle setup data: id, then lv (as PlayerGen writes a skill slot). Create reads them back.
		/// </summary>
		public byte[] ToSetupInfo()
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(ms))
			{
				w.Write(id);
				w.Write(lv);
				w.Flush();
				return ms.ToArray();
			}
		}

		public static Skills Create(BinaryReader r)
		{
			Skills skill = new Skills();
			skill.id = r.ReadInt32();
			skill.lv = r.ReadInt32();
			return skill;
		}
	}
}
