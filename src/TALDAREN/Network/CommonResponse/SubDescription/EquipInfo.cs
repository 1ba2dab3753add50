using System;
using System.IO;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
	// 装備中の装備の情報
	[Serializable]
	public class EquipInfo
	{
		/// <summary> 装備マスタID </summary>
		public int id;					// :<int>
		/// <summary> レベル </summary>
		public int lv;					// :<int>
		/// <summary> ボーナスパラメータ </summary>
		public BonusParam[] bonus_params;	// :<BonusParam[]>

		public EquipInfo()
		{
		}

		public EquipInfo(int id)
		{
			this.id = id;
		}

		/// <summary>
		/// Bytes of the battle setup data (ActorCtrl.SetupPlayerEncodedClientSide): id, lv, the number
		/// of bonus params, then type and value of each. Create reads them back.
		/// </summary>
		public byte[] ToSetupInfo()
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(ms))
			{
				w.Write(id);
				w.Write(lv);
				int count = bonus_params == null ? 0 : bonus_params.Length;
				w.Write(count);
				for (int i = 0; i < count; i++)
				{
					BonusParam param = bonus_params[i] ?? new BonusParam();
					w.Write(param.type);
					w.Write(param.value);
				}
				w.Flush();
				return ms.ToArray();
			}
		}

		public static EquipInfo Create(BinaryReader r)
		{
			EquipInfo info = new EquipInfo(r.ReadInt32());
			info.lv = r.ReadInt32();
			info.bonus_params = new BonusParam[r.ReadInt32()];
			for (int i = 0; i < info.bonus_params.Length; i++)
			{
				info.bonus_params[i] = new BonusParam();
				info.bonus_params[i].type = r.ReadInt32();
				info.bonus_params[i].value = r.ReadSingle();
			}
			return info;
		}
	}
}
