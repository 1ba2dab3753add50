using System;
using System.IO;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// 外見
	[Serializable]
	public class Figure
	{
		public int face_type;			// :<int>
		public int hair_color;			// :<int>
		public int hair_type;			// :<int>
		/// <summary> 性別(0:男 1:女) </summary>
		public int sex;					// :<int>
		public int skin_color;			// :<int>

		/// <summary>
		/// Bytes of the battle setup data: face_type, hair_color, hair_type, sex, skin_color. Create reads them back.
		/// </summary>
		public byte[] ToSetupInfo()
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(ms))
			{
				w.Write(face_type);
				w.Write(hair_color);
				w.Write(hair_type);
				w.Write(sex);
				w.Write(skin_color);
				w.Flush();
				return ms.ToArray();
			}
		}

		public static Figure Create(BinaryReader r)
		{
			Figure figure = new Figure();
			figure.face_type = r.ReadInt32();
			figure.hair_color = r.ReadInt32();
			figure.hair_type = r.ReadInt32();
			figure.sex = r.ReadInt32();
			figure.skin_color = r.ReadInt32();
			return figure;
		}
	}
}
