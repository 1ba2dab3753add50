/*
 * Plays ADX2 cues through a small fixed pool of CriAtomSource components for each sound category.
 * The pool hands out the integer handles that the base controller produces, and later calls such
 * as stop, volume, pan, pause and fade find their target by searching the pool for the slot that
 * holds that handle. SoundControllerAdx2<T> converts enum cue IDs to ints and asks the base class
 * for a handle. It then passes that handle to its AtomSourcePool, which picks a free slot, starts
 * the cue and records the handle and cue ID there. Initialize must run before any play call,
 * because it creates the GameObject that hosts the pool's CriAtomSource components. CriBindDesc
 * tracks the bind and load state of one cue sheet, and the master controller passes Stop on to the
 * BGM, SE and voice controllers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TALDAREN;

/// <summary>
/// CriAtomSourceのプールで管理するクラス.
/// </summary>
public partial class BrisanixSoundManager {
	#region CueSheetInfo

	/// <summary>
	/// Per-cue-sheet load state used by SetupAssetBundle and AddCueSheetCoroutine: bindID 0 means
	/// the CPK file is not bound, and isDone false means a load coroutine is still running.
	/// </summary>
	private class CriBindDesc
	{
		/// <summary>
		/// Hidden so that every instance gets its derived keys from a cue sheet name.
		/// </summary>
		private CriBindDesc() {}

		public CriBindDesc(string cueSheetName)
		{
			this.cueSheetName = cueSheetName;
			isDone = true;			// 初期状態はtrue
			isError = false;
			bindID = 0;
		}

		public string cueSheetName
		{
			get
			{
				return m_cueSheetName;
			}
			private set
			{
				// Setting the name recomputes prefsKey and localName from the same value, so the
				// three stay in step. The setter is private, so this happens only in the
				// constructor.
				m_cueSheetName = value;
				prefsKey = value;
				localName = value;
			}
		}

		public string prefsKey
		{
			get
			{
				return m_prefsKey;
			}
			private set
			{
				// Stores the Base64 of the UTF-8 bytes of "B" plus the name, not the value as
				// given.
				m_prefsKey = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("B" + value));
			}
		}

		public string localName
		{
			get
			{
				return m_localName;
			}
			private set
			{
				// Takes the Base64 text of the name, reverses it, swaps letter case and drops '='
				// padding. For a name "AB": Base64 gives "QUI=", reversing gives "=IUQ", swapping
				// case gives "=iuq", and dropping '=' leaves "iuq".
				m_localName = string.Empty;
				var s = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)).ToCharArray();
				Array.Reverse(s);
				foreach( var v in s ) {
					var d = v;
					if (char.IsLower(v)) {
						d = char.ToUpper(v);
					} else if ( char.IsUpper(v)) {
						d = char.ToLower(v);
					}
					if (d != '=') {
						m_localName += d;
					}
				}
			}
		}

		/// <summary>
		/// Writing this public field directly skips the property setter, so prefsKey and localName
		/// would not follow the new value.
		/// </summary>
		public string 	m_cueSheetName;

		public bool		isError;
		public uint		bindID;

		/// <summary>
		/// False only while AddCueSheetCoroutine is running for this entry.
		/// </summary>
		public bool		isDone = true;

		/// <summary>
		/// Returns the entry to the unbound state and keeps the name and derived keys.
		/// Develop_ReleaseSound calls it after unbinding.
		/// </summary>
		public void		ResetState()
		{
			isDone = true;    // 初期状態はtrue
			isError = false;
			bindID = 0;
		}

		private string	m_prefsKey;
		private string	m_localName;
	}

	#endregion

	#region サウンドコントローラ

	// SoundCategory SoundControllerAdx2.category
	[Serializable]
	public class SoundControllerAdx2< T > : TaldarenSoundControllerReference where T : IConvertible {
		/// <summary>
		/// Kept so that Fadeout and Fadein can parent their fader objects under the manager.
		/// </summary>
		private	ITaldarenSoundManager	taldarenSoundManager;

		/// <summary>
		/// Creates a child GameObject named after the controller under the manager and has the pool
		/// add its CriAtomSource components to it. Slots have no atomSource until this runs, unless
		/// one was assigned in the inspector.
		/// </summary>
		public override void	Initialize(string name, ITaldarenSoundManager parent)
		{
			taldarenSoundManager = parent;

			base.Initialize(name, parent);
			GameObject go = new GameObject(name);
			go.transform.parent = parent.gameObject.transform;
			atomSourcePool.Initalize(go);
		}

		public string category
		{
			get { return m_category; }
			set { m_category = value; }
		}

		#region Normal play

		public override int	PlayNo( int id, float volume )
		{
			// The base class supplies the handle. The pool returns that same handle, or 0 when
			// every slot is busy, so a caller gets 0 for a sound that was not played.
			int retHandle = base.PlayNo(id, volume);
			retHandle = atomSourcePool.PlayNo(retHandle, id, volume,false);

			return retHandle;
		}


		public override int	PlayNo_Loop( int id, float volume )
		{
			int retHandle = base.PlayNo(id, volume);
			// Same as PlayNo except that the cue loops until stopped.
			retHandle = atomSourcePool.PlayNo(retHandle, id, volume, true);

			return retHandle;
		}

		#endregion
		#region Pan and pan3d play.

		/// <summary>
		/// Play the specified id, volume and angle.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="angle">Angle.< 0 Means left, m_panAngle > 0 means right.</param>
		public int	PlayPan( int id, float volume, float angle )
		{
			int retHandle = base.PlayNo(id, volume );
			// The pool copies this limit into the chosen slot before the pan is set, so it has to
			// be pushed on every call.
			atomSourcePool.maxPanAngle = maxPanAngle;
			retHandle = atomSourcePool.PlayPan(retHandle, id, volume, false, angle);

			return retHandle;
		}

		public int	PlayPan_Loop( int id, float volume, float angle )
		{
			int retHandle = base.PlayNo(id, volume );
			atomSourcePool.maxPanAngle = maxPanAngle;
			retHandle = atomSourcePool.PlayPan(retHandle, id, volume, true, angle);

			return retHandle;
		}

		#endregion
		#region common

		public override void		Stop()
		{
			atomSourcePool.Stop();
		}

		public override void		Volume(int handle, float volume)
		{
			atomSourcePool.Volume( handle, volume );
		}

		public override float?	Volume(int handle)
		{
			return atomSourcePool.Volume( handle );
		}

		#endregion

		#region play -> handle

		/// <summary>
		/// Each enum overload converts T to its int cue ID through IConvertible. Overloads without
		/// a volume play at 1.
		/// </summary>
		public int		Fadein( T id )			{ return PlayNo_Fadein(id.ToInt32(null)); }

		public int		Play( T id, float volume )	{ return PlayNo(id.ToInt32(null), volume); }

		public int		Play( T id )			{ return PlayNo(id.ToInt32(null), 1); }

		public int		PlayLoop( T id, float volume )	{ return PlayNo_Loop(id.ToInt32(null), volume); }

		public int		PlayLoop( T id )			{ return PlayNo_Loop(id.ToInt32(null), 1); }

		public	int		PlayPan( T id, float volume, float angle )
		{
			return PlayPan(id.ToInt32(null), volume, angle);
		}

		public	int		PlayPan( T id, float angle )
		{
			return PlayPan(id.ToInt32(null), 1, angle);
		}

		public	int		PlayPanLoop( T id, float volume, float angle )
		{
			return PlayPan_Loop(id.ToInt32(null), volume, angle);
		}

		public	int		PlayPanLoop( T id, float angle )
		{
			return PlayPan_Loop(id.ToInt32(null), 1, angle);
		}

		public int 	Play( T id, float volume, Vector3? pos )
		{
			return PlayNo(id.ToInt32(null), volume);
		}
		public int 	Play( T id, Vector3? pos )
		{
			return PlayNo(id.ToInt32(null), 1);
		}

		public int 	PlayLoop( T id, float volume, Vector3? pos )
		{
			return PlayNo_Loop(id.ToInt32(null), volume);
		}
		public int 	PlayLoop( T id, Vector3? pos )
		{
			return PlayNo_Loop(id.ToInt32(null), 1);
		}

		public override bool 	IsPlaying(int handle)
		{
			return atomSourcePool.IsPlaying( handle );
		}

		// PoolのAtomPlayer一つでも入っていれば再生中。途中でとまることもある
		public bool 	IsPlaying()
		{
			return atomSourcePool.IsPlaying();
		}

		public bool 	IsPlayingCueID(T cueID)
		{
			return atomSourcePool.IsPlayingCueID(cueID.ToInt32(null));
		}

		public bool 	IsFadeout(int handle)
		{
			return atomSourcePool.IsPlaying( handle );
		}

		public int 		GetHandle(T cueID)
		{
			return atomSourcePool.GetHandle( cueID.ToInt32(null) );
		}

		/// <summary>
		/// Mute state belongs to the ADX2 category named by category ("BGM", "SE" or "VOICE"). It
		/// therefore affects everything in that category, not only this pool.
		/// </summary>
		public override bool mute {
			get
			{
				return CriAtomExCategory.IsMuted( category );
			}
			set
			{
				CriAtomExCategory.Mute( category, value );
			}
		}

		public override void	Stop(int handle)
		{
			atomSourcePool.Stop(handle);
		}

		public void		StopCueID(T cueID)
		{
			atomSourcePool.StopCueID(cueID.ToInt32(null));
		}

		public void	PanAngle( int handle, float angle )
		{
			atomSourcePool.PanAngle( handle, angle );
		}

		public float?	PanAngle( int handle )
		{
			return atomSourcePool.PanAngle( handle );
		}

		public void		FadeoutAll()
		{
			atomSourcePool.FadeoutAll( this );
		}

		public override void Fadeout( int handle, float time, float toVolume )
		{
			// Handle 0 (the failed-play value) and handles that are no longer playing are ignored.
			// Otherwise a TaldarenSoundFader is set up on a new GameObject under the manager,
			// working through this controller and the handle.
			if ( handle > 0 && IsPlaying(handle) ) {
				// フェードアウト削除系を残す
				GameObject go = new GameObject("Fadeout-" + handle);
				TaldarenSoundFader fader = go.AddComponent<TaldarenSoundFader>();
				fader.SetupFadeout(this, handle);
				go.transform.parent = taldarenSoundManager.gameObject.transform;
			}
		}

		public override void Fadein( int handle, float time, float toVolume )
		{
			if ( handle > 0 && IsPlaying(handle) ) {
				// フェードアウト削除系を残す
				GameObject go = new GameObject("Fadein-" + handle);
				TaldarenSoundFader fader = go.AddComponent<TaldarenSoundFader>();
				fader.SetupFadein(this, handle);
				go.transform.parent = taldarenSoundManager.gameObject.transform;
			}
		}

		public override void Pause( int handle, bool b )
		{
			atomSourcePool.Pause( handle, b );
		}

		public override bool IsPaused(int handle)
		{
			return atomSourcePool.IsPaused(handle);
		}

		#endregion

		#region developer features

		public int[] GetPlayingCueIDs()
		{
			return atomSourcePool.GetPlayingCueIDs();
		}

		#endregion

		#region prefab serialized field

		/// <summary>
		/// The slot count and any preset CriAtomSource come from serialized data.
		/// </summary>
		[SerializeField]
		protected AtomSourcePool	atomSourcePool = new AtomSourcePool();

		// 最大音量減衰角度.
		public float				maxPanAngle = 90;

		#endregion

		#region instance member
		private string			m_category;

		public CriAtomSource GetCriAtomSource(int handle)
		{
			return atomSourcePool.GetCriAtomSource(handle);
		}

		#endregion
	}

	/// <summary>
	/// Each fixed-category controller binds its enum type and its ADX2 category name when
	/// constructed.
	/// </summary>
	[Serializable]
	public class SoundControllerBgmAdx2 : SoundControllerAdx2< Brisanix.BGM > {
		public SoundControllerBgmAdx2() {
			category = "BGM";
		}
	}

	[Serializable]
	public class SoundControllerSeAdx2 : SoundControllerAdx2< Brisanix.SE > {
		public SoundControllerSeAdx2() {
			category = "SE";
		}
	}

	[Serializable]
	public class SoundControllerVoiceAdx2 : SoundControllerAdx2< Brisanix.VOICE > {
		public SoundControllerVoiceAdx2() {
			category = "VOICE";
		}
	}

	//SoundCategory.MASTER
	[Serializable]
	public class SoundControllerMasterAdx2 : TaldarenSoundControllerReference
	{
		/// <summary>
		/// Has no pool of its own; it stops the parent's bgm, se and voice controllers in turn.
		/// </summary>
		public override void			Stop()
		{
			parent.bgm.Stop();
			parent.se.Stop();
			parent.voice.Stop();
		}
		public override bool mute
		{
			get
			{
				return CriAtomExCategory.IsMuted(category);
			}
			set
			{
				// Runs the base setter first, then mutes the MASTER category in ADX2.
				base.mute = value;
				CriAtomExCategory.Mute(category, value);
			}
		}
		private string				category = "MASTER";
	}

	[Serializable]
	public class AtomSourcePool
	{
		/// <summary>
		/// One pool slot: a CriAtomSource plus the handle and cue ID it last played. After Stop,
		/// handle 0 and cueID -1 mark the slot as empty.
		/// </summary>
		[Serializable]
		public class SoundSourceDesc
		{
			public CriAtomSource	atomSource;

			public int				handle;
			public int				cueID = -1;

			private GameObject		faderGo;

			// 最大音量減衰角度.
			public float			maxPanAngle = 90;

			/// <summary>
			/// Prep counts as playing, so a slot whose cue is still being prepared is not handed
			/// out again.
			/// </summary>
			public bool				isPlaying
			{
				get
				{
					return atomSource.status == CriAtomSource.Status.Playing || atomSource.status == CriAtomSource.Status.Prep;
				}
			}

			public float			volume
			{
				get { return atomSource.volume; }
				set { atomSource.volume = value; }
			}

			public bool				pause
			{
				get { return atomSource.IsPaused(); }
				set { atomSource.Pause(value); }
			}

			public float			panAngle
			{
				get
				{
					// Turns the stored angle back into the -1..1 scale. With a limit below 90 this
					// returns the scaled value rather than the value that was set: for example,
					// set 1 with maxPanAngle 45 and it reads back as 0.5.
					return atomSource.pan3dAngle * (1f / 30f);
				}
				set
				{
					// Maps -1..1 onto -30..30 degrees, scaled by maxPanAngle/90 clamped to 0..1.
					// With maxPanAngle 45 and a value of 1 the result is 1*30*0.5 = 15. With a
					// limit of 90 and a value of 3 the result is 90, which is clamped to 30.
					var rngLmt = Mathf.Clamp01( maxPanAngle * (1f / 90f) );
					atomSource.pan3dAngle = Mathf.Clamp(value * 30 * rngLmt, -30, 30);
				}
			}

			public int				PlayPan( int handle, int cueID, float volume_, bool loop, float angle )
			{
				// Turns off 3D positioning so that pan3dAngle alone sets the placement.
				atomSource.use3dPositioning = false;

				panAngle = angle;

				return PlayInner(handle, cueID, volume_, loop);
			}

			public int				Play( int handle, int cueID, float volume_, bool loop )
			{
				atomSource.use3dPositioning = false;
				// Clears any angle left on this reused slot by an earlier PlayPan.
				atomSource.pan3dAngle = 0;

				return PlayInner(handle, cueID, volume_, loop);
			}

			/// <summary>
			/// Sets loop and volume before Play so that they apply to the new voice. It then
			/// records the handle and cue ID that FindHandle and FindCue search for.
			/// </summary>
			private int				PlayInner( int handle, int cueID, float volume_, bool loop )
			{
				atomSource.loop = loop;
				atomSource.volume = volume_;
				atomSource.Play(cueID);
				this.handle = handle;
				this.cueID = cueID;
				return handle;
			}

			public void				Stop()
			{
				if (atomSource != null) {
					atomSource.Stop();
				}
				// Clears the bookkeeping even when atomSource is null, so the slot no longer
				// matches its old handle or cue.
				handle = 0;
				cueID = -1;
			}

			public void				Fadeout( ITaldarenSoundController taldarenSoundController )
			{
				// Any earlier fader of this slot is destroyed first, so each slot tracks at most
				// one. isFadeout stays true until that GameObject is destroyed.
				if (faderGo != null ) {
					GameObject.DestroyImmediate(faderGo);
				}
				faderGo = new GameObject("Fadeout-" + handle);
				TaldarenSoundFader fader = faderGo.AddComponent<TaldarenSoundFader>();
				fader.SetupFadeout(taldarenSoundController, handle);
				faderGo.transform.parent = taldarenSoundController.parent.gameObject.transform;
			}

			public bool 			isFadeout
			{
				get
				{
					return faderGo != null;
				}
			}

		}
		public delegate	void	ActionDelegate<T>(SoundSourceDesc desc, T v);
		/// <summary>
		/// Two slots by default, so each controller plays at most two cues at once unless the
		/// inspector sets more.
		/// </summary>
		[SerializeField]
		private SoundSourceDesc[]	aSoundSource = new SoundSourceDesc[] {
			new SoundSourceDesc(),
			new SoundSourceDesc(),
		};

		public float				maxPanAngle = 90;

		/// <summary>
		/// Does nothing when given null. The handle is zeroed because serialized values would
		/// otherwise carry into play and could match a live handle.
		/// </summary>
		public void	Initalize( GameObject atomSourceObj )
		{
			if ( atomSourceObj != null ) {
				for ( int i = aSoundSource.Length -1; i >= 0; i -- ) {
					aSoundSource[i].handle = 0;	// インスペクタで指定値に戻ってしまうため
					if ( aSoundSource[i].atomSource == null ) {
						aSoundSource[i].atomSource = atomSourceObj.AddComponent< CriAtomSource >();
					}
					aSoundSource[i].atomSource.pan3dDistance = 1.0f;
				}
			}
		}

		/// <summary>
		/// Scans from the last slot down and returns the first slot that is neither playing nor
		/// preparing, or null when all are busy. The next play overwrites that slot's old handle
		/// and cue.
		/// </summary>
		protected int? GetFreeAtomSourceNo()
		{
			int? ret = null;

			for ( int i = aSoundSource.Length-1; i >= 0; i -- ) {
				if ( aSoundSource[i].isPlaying == false ) {
					ret = i;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the given handle on success and 0 when no slot is free. Nothing is queued, and
		/// no playing voice is taken over.
		/// </summary>
		public int		PlayNo( int handle, int cueID, float volume, bool loop )
		{
			int ret = 0;
			int? nVoiceNo = GetFreeAtomSourceNo();
			if ( nVoiceNo != null ) {
				SoundSourceDesc desc = aSoundSource[nVoiceNo.Value];
				ret = desc.Play( handle, cueID, volume, loop );
			}
			return ret;
		}

		public int		PlayPan( int handle, int cueID, float volume, bool loop, float angle )
		{
			int ret = 0;
			int? nVoiceNo = GetFreeAtomSourceNo();
			if ( nVoiceNo != null ) {
				SoundSourceDesc desc = aSoundSource[nVoiceNo.Value];
				// Copies the limit into the slot before PlayPan, because the panAngle setter reads
				// it.
				desc.maxPanAngle = maxPanAngle;
				ret = desc.PlayPan( handle, cueID, volume, loop, angle );
			}
			return ret;
		}

		/// <summary>
		/// Returns the highest index whose recorded handle matches, whether or not that slot is
		/// still playing. Handle 0 matches any slot cleared by Stop or Initalize.
		/// </summary>
		protected int? FindHandle( int handle )
		{
			int? ret = null;
			for ( int i = aSoundSource.Length -1; i >= 0; i -- ) {
				if ( aSoundSource[i].handle == handle ) {
					ret = i;
					break;
				}
			}
			return ret;
		}
		protected int? FindCue( int cueID )
		{
			int? ret = null;
			for ( int i = aSoundSource.Length -1; i >= 0; i -- ) {
				// Prefers a slot still playing this cue; otherwise finds one that last played it,
				// even if it has stopped.
				if ( aSoundSource[i].cueID == cueID ) {
					// Example: slots 1 and 0 both hold cue 5, slot 1 has stopped and slot 0 is
					// playing. Slot 1 is remembered first, then slot 0 replaces it and the loop
					// ends.
					if ( ret == null ) {
						ret = i;
					}
					if ( aSoundSource[i].isPlaying ) {
						ret = i;
						break;
					}
				}
			}
			return ret;
		}

		public bool	IsPlayingCueID(int cueID)
		{
			int? nVoiceNo = FindCue(cueID);
			return nVoiceNo == null ? false : aSoundSource[nVoiceNo.Value].isPlaying;
		}

		/// <summary>
		/// Returns 0 when no slot holds the cue. It can return the handle of a voice that has
		/// finished but was not stopped.
		/// </summary>
		public int	GetHandle(int cueID)
		{
			int? nVoiceNo = FindCue(cueID);
			return ( nVoiceNo == null) ? 0 : aSoundSource[nVoiceNo.Value].handle;
		}

		public bool IsPlaying( int handle )
		{
			int? nVoiceNo = FindHandle( handle );
			return ( nVoiceNo == null) ? false : aSoundSource[nVoiceNo.Value].isPlaying;
		}

		/// <summary>
		/// True if any slot is playing or preparing.
		/// </summary>
		public bool IsPlaying()
		{
			foreach ( var s in aSoundSource ) {
				if ( s.isPlaying ) {
					return true;
				}
			}	
			return false;
		}

		public bool IsFadeout( int handle )
		{
			int? nVoiceNo = FindHandle( handle );
			return ( nVoiceNo == null ) ? false : aSoundSource[nVoiceNo.Value].isFadeout;
		}

		public CriAtomSource GetCriAtomSource(int handle)
		{
			CriAtomSource ret = null;
			
			int? nVoiceNo = FindHandle( handle );
			if ( nVoiceNo != null ) {
				ret = aSoundSource[nVoiceNo.Value].atomSource;
			}
			
			return ret;
		}

		public void	Stop()
		{
			foreach ( var s in aSoundSource ) {
				s.Stop();
			}
		}

		/// <summary>
		/// Lists cue IDs in slot order. The same cue can appear twice if two slots play it.
		/// </summary>
		public int[] GetPlayingCueIDs()
		{
			List<int>	aCue = new List<int>();

			foreach ( var s in aSoundSource ) {
				if ( s.isPlaying ) {
					aCue.Add( s.cueID );
				}
			}

			return aCue.ToArray();
		}

		/// <summary>
		/// Sets up a fader for every slot, playing or not, each with that slot's current handle.
		/// </summary>
		public void	FadeoutAll( ITaldarenSoundController taldarenSoundController )
		{
			foreach ( var s in aSoundSource ) {
				s.Fadeout( taldarenSoundController );
			}
		}

		public void			Stop( int handle )
		{
			// The lambda ignores its second argument. It runs only when the handle is found.
			ActionSoundSourceDesc( handle, (desc,v1) => { desc.Stop(); },0 );
		}

		public void			StopCueID(int cueID)
		{
			int? nVoiceNo = FindCue(cueID);
			if ( nVoiceNo != null ) {
				aSoundSource[nVoiceNo.Value].Stop();
			}
		}

		public void	Volume( int handle, float volume1 )
		{
			ActionSoundSourceDesc( handle, (desc,v1) => { desc.volume = v1; }, volume1 );
		}
		
		/// <summary>
		/// Returns null for a handle that no slot holds, so callers can tell a missing handle from
		/// a volume of zero.
		/// </summary>
		public float? Volume( int handle )
		{
			int? nVoiceNo = FindHandle( handle );
			return ( nVoiceNo != null ) ? aSoundSource[nVoiceNo.Value].volume : (float?)null;
		}

		public void	PanAngle( int handle, float angle )
		{
			ActionSoundSourceDesc( handle, (desc,v1) => { desc.panAngle = v1; }, angle );
		}
		
		public float? PanAngle( int handle )
		{
			int? nVoiceNo = FindHandle( handle );
			return ( nVoiceNo != null ) ? aSoundSource[nVoiceNo.Value].panAngle : (float?)null;
		}

		public void Pause( int handle, bool b )
		{
			int? nVoiceNo = FindHandle( handle );
			if ( nVoiceNo != null ) {
				aSoundSource[nVoiceNo.Value].pause = b;
			}
		}

		public bool IsPaused(int handle)
		{
			int? nVoiceNo = FindHandle( handle );
			return ( nVoiceNo == null ) ? false : aSoundSource[nVoiceNo.Value].pause;
		}

		/// <summary>
		/// Shared lookup for the setters: handles that no slot holds are ignored without error.
		/// </summary>
		private void	ActionSoundSourceDesc<T>( int handle, ActionDelegate<T> action, T v1 )
		{
			int? nVoiceNo = FindHandle( handle );
			if ( nVoiceNo != null ) {
				action( aSoundSource[nVoiceNo.Value], v1 );
			}
		}
	}
	#endregion
}
