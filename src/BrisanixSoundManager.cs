/*
 * Sets up the ADX2 sound manager. Awake publishes the serialized category controllers through
 * static accessors before the base class initialises; the first instance to run wins. Start caches
 * the cue list of the "BUILDIN" cue sheet for lookups such as IsLoopSound. SetupAssetBundle copies
 * an external cue-sheet file out of an asset bundle into persistent storage when its recorded
 * version changes, then binds it and adds the cue sheet in a coroutine; isReady reports when every
 * entry has a bind ID. A group of static coroutines fetches a list of files and reduces each to 16
 * bytes. BindCue packs those bytes with random bytes and a file length, and sends the buffer by
 * SendMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using TALDAREN;

public partial class BrisanixSoundManager : TaldarenSoundManagerBase<BrisanixSoundManager> {

	#region cue id

	/// <summary>
	/// Toggles every CriWareErrorHandler under the GameObject named "CRIWARE", inactive ones
	/// included. Does nothing if that object is absent.
	/// </summary>
	public static void	SetEnabledCriWareErrorHandler( bool b )
	{
		GameObject go_CRIWARE = GameObject.Find( "CRIWARE" );
		if ( go_CRIWARE != null ) {
			var aCriWareErrorHandler = go_CRIWARE.transform.GetComponentsInChildren<CriWareErrorHandler>(true);
			foreach ( var handler in aCriWareErrorHandler ) {
				handler.enabled = b;
			}
		}
	}

	#endregion

	#region instance

	/*
	 * Atom
	 */

	#region prefab serialized field

	[SerializeField]
	private SoundControllerMasterAdx2			masterAdx2 = new SoundControllerMasterAdx2();
	[SerializeField]
	private SoundControllerBgmAdx2				bgmAdx2 = new SoundControllerBgmAdx2();
	[SerializeField]
	private SoundControllerSeAdx2				seAdx2 = new SoundControllerSeAdx2();
	[SerializeField]
	private SoundControllerVoiceAdx2			voiceAdx2 = new SoundControllerVoiceAdx2();

	#endregion

	#region instance

	private static SoundControllerMasterAdx2	s_masterAdx2 = null;
	private static SoundControllerBgmAdx2		s_bgmAdx2 = null;
	private static SoundControllerSeAdx2		s_seAdx2 = null;
	private static SoundControllerVoiceAdx2		s_voiceAdx2 = null;

	#endregion

	#region properties

	public static SoundControllerMasterAdx2		master { get { return s_masterAdx2; } }
	public static SoundControllerBgmAdx2		bgm { get { return s_bgmAdx2; } }
	public static SoundControllerSeAdx2			se	{ get { return s_seAdx2; } }
	public static SoundControllerVoiceAdx2		voice { get { return s_voiceAdx2; } }

	#endregion

	#region method of getting properties

	// ループかどうかを得る。
	public static bool	IsLoopSound<T>( T label ) where T : IConvertible
	{

		// Unknown IDs give false. A negative cue length marks a looping cue.
		bool ret = false;
		int id = label.ToInt32(null);

		foreach( var item in aCueInfos )
		{

			foreach( var info in item.Value )
			{
				if( info.id == id ) {
					ret = info.length < 0;
					// Leaves only the inner loop, so a later cue sheet that holds the same ID
					// decides the result.
					break;
				}
			}

		}

		return ret;
	}

	#endregion

	#endregion

	#region MonoBehaviourメソッド

	// 最大音量減衰角度.
	[SerializeField]
	float					maxPanAngle = 90;

	/// <summary>
	/// One entry per external cue sheet that SetupAssetBundle manages.
	/// </summary>
	private CriBindDesc[]	aCriBindDesc = new CriBindDesc[] {
		new CriBindDesc("EXTSND00")
	};

	/// <summary>
	/// Removes the old entry first so that registering again replaces it. If the ACB is not loaded,
	/// the old entry is dropped and nothing is added.
	/// </summary>
	private	void	RegisterCueInfo( string name )
	{
		CriAtomEx.CueInfo[] cueInfos = null;

		CriAtomExAcb	acb = CriAtom.GetAcb(name);

		if ( acb != null ) {
			cueInfos = acb.GetCueInfoList();
		}

		aCueInfos.Remove(name);

		if ( cueInfos != null ) {
			aCueInfos.Add( name, cueInfos );
		}
	}


	public override void		Awake()
	{


		// Error handlers are switched off before any controller or base setup runs.
		SetEnabledCriWareErrorHandler( false );

		m_master = masterAdx2;
		m_bgm = bgmAdx2;
		m_se = seAdx2;
		m_voice = voiceAdx2;

		// The static accessors keep the first manager's controllers; later instances do not
		// overwrite them.
		if ( s_masterAdx2 == null ) { s_masterAdx2 = masterAdx2; }
		if ( s_bgmAdx2 == null ) { s_bgmAdx2 = bgmAdx2; }
		if ( s_seAdx2 == null ) { s_seAdx2 = seAdx2; }
		if ( s_voiceAdx2 == null ) { s_voiceAdx2 = voiceAdx2; }

		base.Awake();
	}

	void	Start()
	{
		// aCueInfos is static, so clearing drops entries registered by any earlier manager.
		aCueInfos.Clear();
		RegisterCueInfo( "BUILDIN" );

		// Pushes the manager-level pan limit into each category controller once at start.
		bgmAdx2.maxPanAngle = maxPanAngle;
		seAdx2.maxPanAngle = maxPanAngle;
		voiceAdx2.maxPanAngle = maxPanAngle;	
	}

	void	OnLevelWasLoaded(int level)
	{
	}

	/// <summary>
	/// Runs the registered callbacks, DisposeCriBinder among them once criBinder has been used.
	/// </summary>
	void OnDestroy () {
		foreach( var v in aOnDestroyCallback ) {
			v();
		}
	}

	#endregion

	#region setup asset bundle

	public bool		isReady
	{
		get
		{
			// True only when every entry has a nonzero bind ID.
			bool ret = true;
			foreach( var it in aCriBindDesc ) {
				if ( it.bindID == 0 ) {
					ret = false;
					break;
				}
			}
			return ret;
		}
	}

	public void		SetupAssetBundle()
	{
		foreach ( var it in aCriBindDesc ) {
			// Skips entries whose cue sheet is already added.
			if ( CriAtom.GetCueSheet(it.cueSheetName) != null ) continue;

			// If the local file is missing, the stored version is reset to -1 and bindID cleared
			// so that the check below extracts the file again.
			if ( !ExistsFile(it.localName) ) {
				PlayerPrefs.SetInt( it.prefsKey, -1 );
				it.bindID = 0;
			}

			bool isExtraction = false;

			// Extraction happens only when the bundle has the file, nothing is bound yet, and the
			// stored version (default -1) differs from the bundle's. Stored 3 against bundle 4
			// extracts; 4 against 4 does not.
			if ( AssetBundleManager.instance.ExistsEXTSND(it.cueSheetName) && it.bindID == 0 ) {
				var nVersion = AssetBundleManager.instance.GetVersion(it.cueSheetName);
				if ( nVersion != null ) {
					var lastVersion = PlayerPrefs.GetInt(it.prefsKey,-1);
					if ( lastVersion != nVersion ) {
						// A negative bundle version is recorded without writing any file.
						if ( nVersion.Value >= 0 ) {
							// StoragePath::GetDataPath() は同じパスが返ってくる = ExistsEXTSND() はできない
							var fileImage = AssetBundleManager.instance.LoadEXTSND( it.cueSheetName );
							SaveFile( fileImage, it.localName );
							fileImage = null;
						}

						PlayerPrefs.SetInt( it.prefsKey, nVersion.Value );
						PlayerPrefs.Save();

						isExtraction = true;
					}
				}
			}

			if( ExistsFile( it.localName ) )
			{
				// A load starts only if the file is on disk and the cue sheet is still absent.
				// isDone goes false first so that callers can wait on it.
				if( isExtraction || CriAtom.GetCueSheet( it.cueSheetName ) == null )
				{

					it.isDone = false;
					it.isError = false;

					if( CriAtom.GetCueSheet( it.cueSheetName ) == null ) {
						StartCoroutine(AddCueSheetCoroutine(it));
					}

				}
			}
		}
	}

	/// <summary>
	/// Binds the CPK only if the entry is not already bound, then adds the acb and awb named after
	/// the cue sheet through the binder. A failure in either step sets isError. isDone becomes true
	/// on every path.
	/// </summary>
	IEnumerator	AddCueSheetCoroutine( CriBindDesc criBindDesc )
	{
		string filePath = Path.Combine(Application.persistentDataPath, criBindDesc.localName );

		bool	isError = false;

		if ( criBindDesc.bindID == 0 ) {
			var request = CriFsUtility.BindCpk( criBinder, filePath );
			yield return request.WaitForDone(this);
			isError = request.error != null;
			criBindDesc.bindID = (isError) ? 0 : request.bindId;
		}
		if ( isError == false ) {
			var retCueSheet = CriAtom.AddCueSheet( criBindDesc.cueSheetName, criBindDesc.cueSheetName + ".acb", criBindDesc.cueSheetName + ".awb", criBinder );
			if ( retCueSheet == null ) {
				criBindDesc.isError = true;
			}
		}
		else {
			criBindDesc.isError = true;
		}
		criBindDesc.isDone = true;
	}

	CriFsBinder		criBinder
	{
		get
		{
			// Created lazily, with disposal registered once on first use so that OnDestroy
			// releases it.
			if (m_criBinder == null) {
				m_criBinder = new CriFsBinder();

				RegisterOnDestroyCallback( DisposeCriBinder );
			}
			return m_criBinder;
		}
	}

	void		DisposeCriBinder()
	{
		if (m_criBinder != null) {
			m_criBinder.Dispose();
			m_criBinder = null;
		}
	}

	private CriFsBinder			m_criBinder = null;

	#endregion

	#region load sound file

	// Logでも出ているが、WriteAllBytesはスレッドセーフではない
	bool	SaveFile( byte[] fileImage, string name )
	{
		// Returns false instead of throwing when the write fails.
		bool err = false;

		var path = Path.Combine( Application.persistentDataPath, ConvertFileName(name) );

		try {
			File.WriteAllBytes( path, fileImage );
		}
		catch( Exception ) {
			err = true;
		}

		return (err == false);
	}
	bool	ExistsFile( string fileName )
	{
		var path = Path.Combine( Application.persistentDataPath, ConvertFileName(fileName) );
		return File.Exists(path);
	}
	/// <summary>
	/// Returns the name unchanged. SaveFile and ExistsFile both go through it.
	/// </summary>
	string	ConvertFileName( string param )
	{
		return param;
	}

	/// <summary>
	/// One 16-byte result per listed file, or null where fetching failed.
	/// </summary>
	private static byte[][]		fileType = null;
	private static int			loaderCount = 0;
	private static int			loaderNum = 0;

	/// <summary>
	/// True once every slot has been processed. It reads fileType, so InitSound must have allocated
	/// it first.
	/// </summary>
	public static bool	isDone	{ get  { return fileType.Length == loaderCount; }}

	public static IEnumerator	InitSound( MonoBehaviour go )
	{
		// A null host or a missing loader resource ends the coroutine early.
		if ( go == null ) {
			yield return null;
			yield break;
		}

		var loaderParam = Resources.Load<BrisanixSoundLoaderParam>( "Sound/BrisanixSoundLoaderParam" );
		if ( null == loaderParam ) {
			yield return null;
			yield break;
		}

		loaderNum = loaderParam.sounds.Length;

		// 必要最低限
		if ( string.IsNullOrEmpty(loaderParam.soundLocation) ||
		     null == loaderParam.sounds ) {
			yield return null;
			yield break;
		}

		loaderCount = 0;
		fileType = new byte[loaderParam.sounds.Length][];
		for ( int i = 0; i < loaderParam.sounds.Length; i ++ ) {
			// Files are processed strictly in order, because each LoadFile is awaited before the
			// next starts.
			yield return go.StartCoroutine( LoadFile(go, loaderParam.soundLocation, loaderParam.sounds[i], loaderParam)) ;
		}
		yield return null;
	}

	private static IEnumerator	LoadFile( MonoBehaviour go, string s0, string s1, BrisanixSoundLoaderParam loaderParam )
	{
		// loaderCount is both the number of files processed and the index of the slot being
		// filled.
		if ( loaderCount >= fileType.Length ) yield break;

		var w = new WWW( s0 + Application.dataPath + s1);
		yield return w;

		fileType[loaderCount] = null;
		// On success the slot first holds 16 zero bytes and is then replaced by the LoadCueCo
		// result. On error it stays null. loaderCount advances in both cases.
		if ( string.IsNullOrEmpty(w.error) ) {
			fileType[loaderCount] = new byte[16];
			yield return go.StartCoroutine( LoadCueCo(w.bytes, loaderParam, delegate (byte[] r) {
				fileType[loaderCount] = r;
			}) );
		}
		loaderCount ++;
		yield return null;
	}

	public static string	GetFile(int n)
	{
		var sb = new StringBuilder();
		// Writes two uppercase hex digits per byte, so 16 bytes give 32 characters. An unprocessed
		// or failed slot gives an empty string.
		if (n < loaderCount && fileType[n] != null) {
			var l = fileType[n].Length;
			for (int k = 0; k <l; k ++) {
				sb.AppendFormat("{0:X2}", fileType[n][k]);
			}
		}
		return sb.ToString();
	}

	public static IEnumerator BindCue()
	{
		// Layout: 16 random bytes, then 16 bytes per file, then 16 final bytes. For loaderNum 3
		// the buffer is 80 bytes.
		byte[] seed = new byte[16 * (loaderNum+1+1)];
		int idx = 0;

		var w = System.DateTime.Now;

		// Seeds Unity's random generator from the current clock ticks.
		UnityEngine.Random.seed = (int)(w).Ticks;
		while (idx < 16) {
			seed[idx] = (byte)UnityEngine.Random.Range(0, 256);
			idx += 1;
		}

		for (int i = 0; i < loaderNum; i ++) {
			bool mode = fileType[i] != null && fileType[i].Length == 16;
			for (int j = 0; j < 16; j ++) {
				// Each file's bytes are XORed with the matching byte of the random first block.
				// For a failed file, idx is used instead; because idx++ on the left runs first,
				// the value is the write position plus one.
				seed[idx++] = (byte)((mode ? fileType[i][j] : idx) ^ seed[j]);
			}
		}

		var fi = new FileInfo( UnityEngine.Application.dataPath );
		int sl = -1;
		if ( fi.Exists ) {
			sl = (int)fi.Length;
		}
		int szi = 0;
		while(szi < 16) {
			byte bc = (byte)UnityEngine.Random.Range(0, 256);
			// Of the final 16 bytes, the first 12 are random. The last 4 are the big-endian bytes
			// of sl, for example 0x01020304 gives 01 02 03 04, or idx when sl is not positive.
			// Each is XORed with the matching byte of the first block.
			if(szi >= 12) {
				if (sl > 0) {
					bc = (byte)(sl >> ((16 - szi - 1) << 3));
				}
				else {
					bc = (byte)idx;
				}
			}
			seed[idx++] = (byte)(bc ^ seed[szi]);
			szi ++;
		}

		// Sent only when GameSystemManagers exists. The message name is built at runtime by XORing
		// each byte of bb with a constant. DontRequireReceiver means no error is raised if nothing
		// handles it.
		if (TALDAREN.SingletonMonoBehaviour<TALDAREN.GameSystemManagers>.isInstanciated) {
			byte[]	bb = new byte[] {
				240,  77,  35,  54, 202,  53, 160, 197
			};
			TALDAREN.GameSystemManagers.instance.gameObject.SendMessage(
				string.Empty +
				(char)(bb[0] ^ 149) +
				(char)(bb[1] ^  53) +
				(char)(bb[2] ^  87) +
				(char)(bb[3] ^  98) +
				(char)(bb[4] ^ 165) +
				(char)(bb[5] ^  94) +
				(char)(bb[6] ^ 197) +
				(char)(bb[7] ^ 171), seed, SendMessageOptions.DontRequireReceiver
				);
		}

		yield return null;
	}

	/// <summary>
	/// Works in 64-byte blocks. After the data come a 0x80 byte, zeros, and the bit length as 8
	/// little-endian bytes at the block end. Four 32-bit words start from initable, and each block
	/// runs 64 steps that use tonetable additives and sfttable rotations.
	/// </summary>
	public static IEnumerator	LoadCueCo( byte[] src, BrisanixSoundLoaderParam loaderParam, System.Action<byte[]> a )
	{
		if( loaderParam == null ) yield break;

		uint[] tm = new uint[loaderParam.initable.Length];
		loaderParam.initable.CopyTo(tm, 0);

		uint[] tt = loaderParam.tonetable;
		int[] sf = loaderParam.sfttable;

		// For a 100-byte input: wln = 128 and wbn = 2, sbn = 2 and tbl = 64, tbsn = 1. Block 0 is
		// read from src, and block 1 from tb, which holds bytes 64..99, then 0x80, then the length
		// 800. For a 60-byte input the padding does not fit, so tbl becomes 128 and both blocks
		// come from tb.
		int wln = (src.Length + 1 + 8 + 63) >> 6 << 6;
		int wbn = (wln + 63) >> 6;
		int sbn = (src.Length + 63) >> 6;
		int tbl = (sbn == wbn) ? 64 : 128;
		byte[] tb = new byte[tbl];

		for (int k = 0; k < tb.Length; k ++) tb[k] = 0;
		Array.Copy(src, ((sbn - 1) << 6),tb, 0, (src.Length - ((sbn - 1) << 6)));
		tb[src.Length - ((sbn - 1) << 6)] |= 0x80;
		ulong sbil = (ulong)(src.Length) << 3;
		for (int k = 8; k > 0; k --) {
			tb[tbl - k] = (byte)((sbil >> ((8 - k) << 3)) & 0xff);
		}

		int tbsn = (sbn == wbn) ? wbn - 1 : wbn - 2;


		for (int bno = 0; bno < wbn; bno ++) {
			uint a0 = tm[0];
			uint a1 = tm[1];
			uint a2 = tm[2];
			uint a3 = tm[3];
			int bst = bno << 6;
			uint tf = 0;
			int gt = 0;
			var b = src;

			if ( bno >= tbsn ) {
				b = tb;
				bst = (bno - tbsn) << 6;
			}
			// Four groups of 16 steps, each with its own bit function and its own word order: i,
			// 5i+1, 3i+5 and 7i, all modulo 16.
			for ( int i = 0; i < 64; i ++ ) {
				if ( i < 16 ) {
					tf = (a1 & a2) | ((~a1) & a3);
					gt = i;
				}
				else if (i < 32) {
					tf = (a1 & a3) | (a2 & (~a3));
					gt = 5 * i + 1 & 0x0f;
				}
				else if (i < 48) {
					tf = a1 ^ a2 ^ a3;
					gt = 3 * i + 5 & 0x0f;
				}
				else {
					tf = a2 ^ (a1 | ~a3);
					gt = 7 * i & 0x0f;
				}
				uint swp = a3; a3 = a2; a2 = a1;
				int bin = gt << 2;
				// Reads four bytes as a little-endian word.
				uint tmp_uint = b[bst + bin + 0] | ((uint)b[bst + bin + 1] << 8) | ((uint)b[bst + bin + 2] << 16) | ((uint)b[bst + bin + 3] << 24);
				uint tmp1  = a0 + tf + tt[i] + tmp_uint;
				a1 += tmp1 << (sf[i] & 0x1f) | tmp1 >> (32 - sf[i] & 0x1f);
				a0 = swp;
			}

			// The block's result is added into the running words that the next block starts from.
			tm[0] += a0; tm[1] += a1; tm[2] += a2; tm[3] += a3;
		}

		byte[] ret = new byte[16];
		for ( int m = 0; m < 4; m ++ ) {
			// BitConverter writes each word in the platform's byte order.
			Array.Copy(System.BitConverter.GetBytes(tm[m]), 0, ret, (m << 2), 4);
		}
		if (a != null) {
			a(ret);
		}
		yield return null;
	}
	#endregion
	#region developer features

	/// <summary>
	/// Static and keyed by cue sheet name, so it is shared by every manager instance.
	/// </summary>
	private static Dictionary<string,CriAtomEx.CueInfo[]>	aCueInfos = new Dictionary<string, CriAtomEx.CueInfo[]>();

	/// <summary>
	/// 開発用機能・サウンドファイル上書きアップデートをするときに利用.
	/// </summary>
	/// <returns>The local sound file.</returns>
	public bool	Develop_IsExistLocalSoundFile()
	{
		// True only if the local file of every entry exists.
		bool ret = true;
		
		foreach( var it in aCriBindDesc ) {
			if( !ExistsFile( it.localName ) ) {
				ret = false;
				break;
			}
		}
		
		return ret;
	}
	
	public IEnumerator	Develop_ReleaseSound()
	{
		// Stops all categories and waits briefly before the cue sheets are removed.
		master.Stop();

		yield return new WaitForSeconds(0.3f);
		
		foreach( var it in aCriBindDesc ) {
			
			if( CriAtom.GetCueSheet( it.cueSheetName ) != null ) {
				CriAtom.RemoveCueSheet( it.cueSheetName );
			}
			
			if( it.bindID > 0 )
			{
				CriFsBinder.Unbind(it.bindID);
				
				// Yields each frame while GetStatus reports Unbind for this bind ID, then resets
				// the entry.
				while(true)
				{
					if( CriFsBinder.GetStatus( it.bindID ) != CriFsBinder.Status.Unbind ) break;
					yield return null;
				}
			}

			it.ResetState();
		}
		
		yield return new WaitForSeconds(1);
	}

	public void		Develop_ResetSoundFileVersion()
	{
		foreach( var it in aCriBindDesc ) {
			// Makes the next SetupAssetBundle treat every bundle version as new and extract again.
			PlayerPrefs.SetInt( it.prefsKey, -1 );
			it.bindID = 0;
		}
	}

	#endregion
}
