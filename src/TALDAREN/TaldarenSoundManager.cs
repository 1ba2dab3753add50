/*
 * Exposes the active sound manager's four controllers through static accessors, and gives manager
 * singletons a base that owns those controllers. The first manager to run Awake registers itself
 * as SoundManager.instance and names its master, BGM, SE and voice controllers. Its Update then
 * ticks each controller once per frame. Controllers default to DummySoundController, whose
 * inherited members play and change nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TALDAREN
{
	/// <summary>
	/// 参照用
	/// </summary>
	public class SoundManager
	{
		/// <summary>
		/// Set by the first manager's Awake; the static properties below dereference it, so they
		/// need it to be set first.
		/// </summary>
		public static ITaldarenSoundManager instance = null;
		public static ITaldarenSoundController master { get { return instance.master; } }	// マスタ操作
		public static ITaldarenSoundController bgm     { get { return instance.bgm; } }		// BGM
		public static ITaldarenSoundController se      { get { return instance.se; } }		// SE
		public static ITaldarenSoundController voice   { get { return instance.voice; } }	// 声
	}

	/// <summary>
	/// サウンドマネージャ基本定義
	/// </summary>
	public class TaldarenSoundManagerBase<T> : SingletonMonoBehaviour<T>, ITaldarenSoundManager where T : MonoBehaviour
	{
        //-----------------------------------
        // プロパティ
		//-----------------------------------
		public ITaldarenSoundController master {
			get { return m_master; }
		}
		public ITaldarenSoundController bgm {
			get { return m_bgm; }
		}
		public ITaldarenSoundController se {
			get { return m_se; }
		}
		public ITaldarenSoundController voice {
			get { return m_voice; }
		}
		//-----------------------------------
		public virtual bool isReady { get { return true; } set { } }
		//-----------------------------------
		protected ITaldarenSoundController m_master = new DummySoundController();
		protected ITaldarenSoundController m_bgm = new DummySoundController();
		protected ITaldarenSoundController m_se = new DummySoundController();
		protected ITaldarenSoundController m_voice = new DummySoundController();
		//-----------------------------------
		protected List<System.Action> aOnDestroyCallback = new List<System.Action>();

		//-----------------------------------
		public void RegisterOnDestroyCallback(System.Action action)
        {
			// The Contains check makes registering the same delegate twice a no-op.
			if (!aOnDestroyCallback.Contains(action)) aOnDestroyCallback.Add(action);
		}

        //-----------------------------------
        // Awake
        //-----------------------------------
		public virtual void Awake()
        {
			// Later managers leave the existing instance in place and do not initialize their own
			// controllers.
			if (SoundManager.instance == null)
            {
				SoundManager.instance = this;

				master.Initialize("MASTER", this);
				bgm.Initialize("BGM", this);
				se.Initialize("SE", this);
				voice.Initialize("VOICE", this);
			}
		}

		//----------------------------------------
		public virtual void Update()
		{
			// Every manager instance ticks its own controllers, whether or not it became
			// SoundManager.instance.
			master.Update();
			bgm.Update();
			se.Update();
			voice.Update();
		}

		//----------------------------------------
		GameObject ITaldarenSoundManager.gameObject { get { return gameObject; } }

		//----------------------------------------
		//----------------------------------------
		//----------------------------------------

		
		/// <summary>
		/// ダミー音球コントローラ
		/// </summary>
		public class DummySoundController : TaldarenSoundControllerReference
		{
		}
	}
}
