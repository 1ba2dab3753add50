/*
 * Maps each SE label to a sound ID through a serialized table that GetSoundID indexes by the
 * label's enum value.
 */
using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// サウンド設定
	/// </summary>
	public class TaldarenSoundConfig : SingletonMonoBehaviour<TaldarenSoundConfig>
	{
		//------------------------------------------
		[System.Serializable]
		public class SoundDesc<T>
		{
			[TaldarenShowOnly]
			public T label;
			public int soundID;
			public SoundDesc(T label, int soundID)
			{
				this.label = label;
				this.soundID = soundID;
			}
		}

		//---------------------------------
		// SE設定
		//---------------------------------
		[System.Serializable]
		public class SEDesc : SoundDesc<SE>
		{
			public SEDesc(TaldarenSoundConfig.SE label, int soundID) : base(label, soundID) { }
		}
		/// <summary>
		/// Each value needs an se entry at the same position, because GetSoundID reads
		/// se[(int)label].
		/// </summary>
		public enum SE
		{
			Dialog_Open,		// ダイアログ開く
			Dialog_Close,		// ダイアログ閉じる
			Object_Select,		// オブジェクト選択
			Button_Trig,		// ボタン押下時
		}
		/// <summary>
		/// Entries must stay in enum order; several labels may share one sound ID.
		/// </summary>
		public SEDesc[] se = new SEDesc[] {
			new SEDesc(SE.Dialog_Open,	11001),
			new SEDesc(SE.Dialog_Close,	11001),
			new SEDesc(SE.Object_Select,12001),
			new SEDesc(SE.Button_Trig,	11001),
		};

		//---------------------------------
		// 参照系
		//---------------------------------
		public int GetSoundID(SE  label) { return se[(int)label].soundID; }
		//---------------------------------
	}
}
