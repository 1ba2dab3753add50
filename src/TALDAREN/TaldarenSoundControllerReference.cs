using UnityEngine;

namespace TALDAREN
{
  /// <summary>
  /// サウンドを管理する
  /// </summary>
  public class TaldarenSoundControllerReference : ITaldarenSoundController
	{
		//------------------------------------
		public ITaldarenSoundManager parent { get; set; }

		//------------------------------------
		/// <summary>
		/// 音量 0.0 - 1.0
		/// </summary>
		public float volume { get { return 0f; } set { } }

		/// <summary>
		/// baseとなる音量 0.0 - 1.0
		/// </summary>
		public float baseVolume { get { return 0f; } set { } }

		/// <summary>
		/// ミュートを取得、設定する
		/// </summary>
		public virtual bool mute { get { return false; } set { } }

		public string name { get; set; }


		//------------------------------------
		private static int uniqueID = 0;

		//------------------------------------
		/// <summary>
		/// サウンドを再生する
		/// </summary>
		/// <param name="id">サウンドID</param>
		public int PlayNo(int id) { return PlayNo(id, 1f); }

		/// <summary>
		/// サウンドを再生する
		/// </summary>
		/// <param name="id">サウンドID</param>
		/// <param name="volume">音量</param>
		public virtual int PlayNo(int id, float volume) { return ++uniqueID; }

		/// <summary>
		/// Defaults to full volume, like PlayNo(id).
		/// </summary>
		public int PlayNo_Loop(int id) { return PlayNo_Loop(id, 1f); }
		/// <summary>
		/// サウンドをループ再生する
		/// </summary>
		public virtual int PlayNo_Loop(int id, float volume) { return ++uniqueID; }

		/// <summary>
		/// サウンドをフェードインさせながら再生する
		/// </summary>
		/// <param name="id">サウンドID</param>
		public int PlayNo_Fadein(int id)
        {
			// Starts silent so the fade-in ramps up from zero. The base PlayNo returns handles
			// that count up from 1 across all controllers, because the counter is static. A handle
			// of 0 or below skips the fade.
			int handle = PlayNo(id, 0);
			if (handle > 0)
            {
				// Fades up to full volume over one second.
				Fadein(handle, 1f, 1f);
			}
			return handle;
		}

		/// <summary>
		/// 指定したサウンドをフェードアウトしながら停止する
		/// </summary>
		/// <param name="handle">サウンド操作ハンドル</param>
		/// <param name="time">フェードアウトする時間(秒)</param>
		public void Fadeout(int handle) { Fadeout(handle, 1f, 1f); }
		/// <summary>
		/// The shorter overloads default time and volume to 1. The base versions do nothing;
		/// subclasses supply real playback.
		/// </summary>
		public void Fadeout(int handle, float time) { Fadeout(handle, time, 1f); }
		public virtual void Fadeout(int handle, float time, float volume) { }

		/// <summary>
		/// 指定したサウンドをフェードインしながら再生する
		/// </summary>
		/// <param name="handle">サウンド操作ハンドル</param>
		/// <param name="time">フェードインする時間(秒)</param>
		/// <param name="volume">フェードインする上限音量</param>
		public virtual void Fadein(int handle, float time, float volume) { }

		/// <summary>
		/// 指定したサウンドを停止する
		/// </summary>
		public virtual void Stop(int handle) { }

		/// <summary>
		/// 指定したサウンドの音量を変化させる
		/// </summary>
		public virtual void Volume(int handle, float volume) { }

		/// <summary>
		/// 指定したサウンドの音量を検索する
		/// </summary>
		public virtual float? Volume(int handle) { return null; }

		/// <summary>
		/// クロスフェードで2つの曲を再生する
		/// </summary>
		public void CrossFade(int fromHandle, int toHandle, float volume, float time)
        {

        }

		/// <summary>
		/// 指定したサウンドを一時停止する
		/// </summary>
		public virtual void Pause(int handle, bool isPaused) { }

		/// <summary>
		/// 指定したサウンドが再生しているかを検出する
		/// </summary>
		public virtual bool IsPlaying(int handle) { return false; }

		/// <summary>
		/// 指定したサウンドが一時停止しているかを検出する
		/// </summary>
		public virtual bool IsPaused(int handle) { return false; }

		/// <summary>
		/// 指定したサウンドのコントローラに対する処理
		/// </summary>
		public virtual void Stop() { }
		/// <summary>
		/// These act on the whole channel without a handle and are empty here.
		/// </summary>
		public virtual void Fadein(float time) { }
		public virtual void Fadeout(float time) { }

        //-----------------------------------
        public virtual void Initialize(string name, ITaldarenSoundManager parent)
        {
			// Called by the manager's Awake with a channel label such as "BGM".
			this.parent = parent;
			this.name = name;
		}

        //-----------------------------------
        public virtual void Update()
        {

		}
	}
}
