/*
 * Keeps player values in an XML tree under one player_info element. It persists them as an
 * encrypted file with a backup copy, falling back to PlayerPrefs. Clear or Load must run before
 * any Set or Get call, since those work on xmlElmPlayerInfo. Save encrypts the whole XML, writes
 * it under AppPath and then refreshes the backup. Load first restores a missing file from the
 * backup and, on a failed check, retries once from the backup. The cipher helpers use AES in CBC
 * mode with PKCS7 padding and put the ciphertext's MD5 in front of it, taking a default IV and key
 * from BrisanixBankService when none is passed.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The class is the save data utility for player save data.
/// </summary>
public class DataSaveUtil {

	//----------------------------------
	//			Constant Value
	//----------------------------------
	private const int	AesBlockSize	= 128;
	/// <summary>
	/// With the 128-bit block set alongside this, every IV must be 16 bytes. A key that is passed
	/// in replaces this size with its own length, which AES allows as 16, 24 or 32 bytes.
	/// </summary>
	private const int	AesKeySize		= 128;

	//----------------------------------
	//			Public Value
	//----------------------------------
	public const string 	saveDataDir		= "savedata";

	//----------------------------------
	//			Result
	//----------------------------------
	public enum Result {
		/// <summary>
		/// SaveDataNotFound means neither a save file nor the PlayerPrefs entry exists. Broken
		/// means the hash or AES check failed and no backup rescued the data.
		/// </summary>
		Success				= 0,
		SaveDataNotFound	= 1,
		Broken				= 2,
	}

	//----------------------------------
	//			Member Value
	//----------------------------------
	private static string 	internalAppPath 			= string.Empty;
	/// <summary>
	/// Both paths start empty and are filled lazily by SetupAppPath on the first AppPath or
	/// AppExtPath read; an empty value triggers setup again.
	/// </summary>
	private static string 	externalAppPath 			= string.Empty;

	/// <summary>
	/// These names key the PlayerPrefs entries and, after AssetBundleInfo.EncodeName, the main and
	/// backup save files.
	/// </summary>
	public static string saveDataKey 	= "SaveData";
	public static string backUpSaveDataKey 	= "SaveDataBack";

	private XmlDocument xmlDoc;
	/// <summary>
	/// Null until Clear or Load assigns it; every Set and Get method dereferences it, so one of
	/// those must run first.
	/// </summary>
	private XmlElement	xmlElmPlayerInfo;
	public bool autoLoad = false;
	/// <summary>
	/// Set to true at the start of Load whatever the outcome, and back to false by Clear.
	/// </summary>
	private bool	dataIsLoaded = false;
	
	//--------------------------------------------------------------------
	//				Public methods
	//--------------------------------------------------------------------
	public static string AppPath {
		get {
			// The first read runs SetupAppPath, which fills both paths at once, so AppExtPath is
			// ready afterwards too.
			if (string.IsNullOrEmpty(internalAppPath)) {
				SetupAppPath();
			}
			return internalAppPath;
		}
	}

	public static string AppExtPath {
		get {
			if (string.IsNullOrEmpty(externalAppPath)) {
				SetupAppPath();
			}
			return externalAppPath;
		}
	}

	public static string AppTmpPath {
		get {
			return Application.temporaryCachePath;
		}
	}

	/// <summary>
	/// Replaces any loaded data with an empty doc/player_info tree; nothing on disk changes until
	/// Save.
	/// </summary>
	public void Clear(){
		xmlDoc = new XmlDocument();
		xmlDoc.LoadXml("<?xml version='1.0' encoding='UTF-8'?><doc/>");
		XmlElement elmRoot = xmlDoc.DocumentElement;
		xmlElmPlayerInfo = xmlDoc.CreateElement("player_info");
		elmRoot.AppendChild(xmlElmPlayerInfo);
		dataIsLoaded = false;
	}
	
	/// <summary>
	/// Stores the value as the text of a child element named by XmlConvert.EncodeName, so keys that
	/// are not XML names still work: "1st" becomes the tag _x0031_st. The first match from
	/// GetElementsByTagName, which searches all descendants, is overwritten; otherwise a new child
	/// is appended.
	/// </summary>
	public void SetInt(string key, int v){
		XmlNodeList nl2 = xmlElmPlayerInfo.GetElementsByTagName(System.Xml.XmlConvert.EncodeName(key));
		XmlElement e2;
		if (nl2.Count<=0){
			e2 = xmlDoc.CreateElement(System.Xml.XmlConvert.EncodeName(key));
			xmlElmPlayerInfo.AppendChild(e2);
		}else{
			e2 = nl2[0] as XmlElement;
		}
		e2.InnerText = v.ToString();
	}

	/// <summary>
	/// Floats and strings live as attributes on player_info rather than child elements, so a float
	/// and a string under the same key overwrite each other. ToString uses the current culture, as
	/// does the parse in GetFloat.
	/// </summary>
	public void SetFloat(string key, float v){
		xmlElmPlayerInfo.SetAttribute(key, v.ToString());
	}
	
	public void SetString(string key, string v){
		xmlElmPlayerInfo.SetAttribute(key,v);
	}
	
	/// <summary>
	/// Unlike SetInt, the raw key is the tag name with no EncodeName step; where encoding leaves a
	/// key unchanged, SetInt and SetText share one element.
	/// </summary>
	public void SetText(string key, string v){
		XmlNodeList nl2 = xmlElmPlayerInfo.GetElementsByTagName(key);
		XmlElement e2;
		if (nl2.Count<=0){
			e2 = xmlDoc.CreateElement(key);
			xmlElmPlayerInfo.AppendChild(e2);
		}else{
			e2 = nl2[0] as XmlElement;
		}
		if (e2 != null){
			e2.InnerText = v;
		}
	}

	//--------------------------------------------------------------------

	public int GetInt(string key, int def){
		// Returns def when no element exists or its text does not parse as an int, for example
		// after SetText stored "abc" under the same key.
		XmlNodeList nl2 = xmlElmPlayerInfo.GetElementsByTagName(System.Xml.XmlConvert.EncodeName(key));
		if (nl2.Count>0){
			string str = nl2[0].InnerText;
			int v;
			if (int.TryParse(str, out v)){
				return v;
			}
		}
		return def;
	}
	
	/// <summary>
	/// A missing attribute reads as an empty string, which fails to parse and yields def.
	/// </summary>
	public float GetFloat(string key, float def){
		string str = xmlElmPlayerInfo.GetAttribute(key);
		float v;
		if (float.TryParse(str, out v)){
			return v;
		}
		return def;
	}
	
	/// <summary>
	/// GetAttribute gives an empty string for a missing attribute, so a value saved as "" also
	/// reads back as def.
	/// </summary>
	public string GetString(string key, string def){
		string str = xmlElmPlayerInfo.GetAttribute(key);
		if (str==string.Empty){
			return def;
		}else{
			return str;
		}
	}
	
	/// <summary>
	/// Only a missing element yields def; an element present with empty text returns "".
	/// </summary>
	public string GetText(string key, string def){
		XmlNodeList nl2 = xmlElmPlayerInfo.GetElementsByTagName(key);
		if (nl2.Count<=0){
			return def;
		}else{
			XmlElement e2 = nl2[0] as XmlElement;
			return e2.InnerText;
		}
	}

	/// <summary>
	/// DeleteAll wipes every PlayerPrefs key, including the fallback save and any SaveString
	/// entries. Each file is then removed only from the first directory where GetValidPath finds
	/// it.
	/// </summary>
	public void DeleteSaveData(){
		PlayerPrefs.DeleteAll ();
		DeletePathComplete(GetValidPath(AssetBundleInfo.EncodeName(saveDataKey)));
		DeletePathComplete(GetValidPath(AssetBundleInfo.EncodeName(backUpSaveDataKey)));
	}

	//--------------------------------------------------------------------
	//				Load/Save methods
	//--------------------------------------------------------------------

	public Result Load(){
		// The flag is set before reading, so IsDataLoaded is true even when this returns
		// SaveDataNotFound or Broken.
		dataIsLoaded = true;

		string strEncrypted = string.Empty;
		Result result = LoadSaveDataStr(out strEncrypted);
		if(result != Result.Success) {
			return result;
		}
		
		string str;
		// A hash or AES failure overwrites the main file with the backup and tries once more;
		// RestoreSaveData does not call back into Load.
		if(!DecryptString(strEncrypted, out str)) {
			// broken error 
			return RestoreSaveData();
		}
		xmlDoc = new XmlDocument();
		// The decrypted text must be XML containing a player_info element, as Clear and Save
		// produce it.
		xmlDoc.LoadXml(str);

		XmlNodeList nl = xmlDoc.GetElementsByTagName("player_info");
		xmlElmPlayerInfo = nl[0] as XmlElement;
		
		return Result.Success;
	}

	/// <summary>
	/// Yields the still-encrypted Base64 text. A file found by GetValidPath wins; only when none
	/// can be read does the PlayerPrefs value under saveDataKey, as written by RecoverSaveData,
	/// become the source.
	/// </summary>
	private Result LoadSaveDataStr(out string output)
	{
		output = string.Empty;

		// If only the backup file exists it is copied into place first, so the read below finds
		// it.
		CheckAndRestore();

		byte[] read_result = Load(AssetBundleInfo.EncodeName(saveDataKey));
		if (read_result == null)
		{
			if (!PlayerPrefs.HasKey(saveDataKey))
			{
				return Result.SaveDataNotFound;
			}

			output = PlayerPrefs.GetString(saveDataKey);
		}
		else
		{
			output = System.Text.Encoding.UTF8.GetString(read_result);
		}
		
		return Result.Success;
	}

	/// <summary>
	/// Reads and decrypts a PlayerPrefs entry written by SaveString with the same IV and key; any
	/// exception, including one while deriving the defaults, becomes Broken.
	/// </summary>
	public Result LoadString ( string key, out string text, byte[] iv = null, byte[] cryptKey = null )
	{
		text = string.Empty;
		try {
			BrisanixBankService svc = BrisanixBankService.instance;
			if ( iv == null){
				iv = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteBalance ) );
			}
			if ( cryptKey == null){
				cryptKey = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteAccount ) );
			}

			text = string.Empty;
			if (!PlayerPrefs.HasKey(key))
			{
				return Result.SaveDataNotFound;
			}

			string str = PlayerPrefs.GetString(key);
			
			if(!DecryptString(str, out text, iv, cryptKey))
			{
				return Result.Broken;
			}
			
			return Result.Success;

		} catch {
		}
		return Result.Broken;
	}

	public bool IsDataLoaded(){
		return dataIsLoaded;
	}

	/// <summary>
	/// Writes the encrypted XML under AppPath and only then copies that file over the backup, so
	/// after a successful write the backup matches it. The write's bool is not checked, and Success
	/// is returned in every case.
	/// </summary>
	public Result Save(){
		String str = EncryptString(xmlDoc.InnerXml);
		DataSaveUtil.Save(AssetBundleInfo.EncodeName(saveDataKey), System.Text.Encoding.UTF8.GetBytes(str));
		BackupUserData();
		return Result.Success;
	}
	
	/// <summary>
	/// PlayerPrefs.Save is skipped in the Windows and macOS editors and called on every other
	/// platform to flush the value.
	/// </summary>
	public Result SaveString ( string key, string text, byte[] iv = null, byte[] cryptKey = null )
	{
		BrisanixBankService svc = BrisanixBankService.instance;
		if ( iv == null){
			iv = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteBalance ) );
		}
		if ( cryptKey == null){
			cryptKey = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteAccount ) );
		}

		String str = EncryptString(text, iv, cryptKey);
		PlayerPrefs.SetString(key, str);
		
		if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			PlayerPrefs.Save();
		}
		
		return Result.Success;
	}

	/// <summary>
	/// Copies the PlayerPrefs backup text into the saveDataKey entry; a missing backup reads as an
	/// empty string and is written as is. LoadSaveDataStr consults this entry only when no save
	/// file is found.
	/// </summary>
	public void RecoverSaveData()
	{		
		string str = PlayerPrefs.GetString(backUpSaveDataKey);

		PlayerPrefs.SetString (saveDataKey, str);

		if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// The source entry is key plus an underscore, so key "Save" reads "Save_", and the result is
	/// written to saveDataKey.
	/// </summary>
	public void RecoverSaveData(string key)
	{		
		string str = PlayerPrefs.GetString(key + "_");
		
		PlayerPrefs.SetString (saveDataKey, str);
		
		if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// Output layout shared by every encrypt and decrypt helper here is the 16-byte MD5 of the
	/// ciphertext, then the ciphertext. A 20-byte UTF-8 input pads to 32 bytes, giving 48 bytes and
	/// 64 Base64 characters; a 16-byte input gains a whole pad block.
	/// </summary>
	public string EncryptString(string text,byte[] iv = null, byte[] key = null) {
		BrisanixBankService oblbankSvc = BrisanixBankService.instance;
		// The default IV and key are the UTF-8 bytes of BalanceCheck results on the service's
		// vault fields; the IV must come to 16 bytes for the 128-bit block.
		if ( iv == null){
			iv = System.Text.Encoding.UTF8.GetBytes( oblbankSvc.BalanceCheck( oblbankSvc.vault.bluteBalance ) );
		}
		if ( key == null){
			key = System.Text.Encoding.UTF8.GetBytes( oblbankSvc.BalanceCheck( oblbankSvc.vault.bluteAccount ) );
		}

		AesManaged aes = new AesManaged();
		aes.BlockSize	= AesBlockSize;	// 128
		aes.KeySize		= AesKeySize;	// 128
		aes.IV			= iv;
		aes.Key			= key;
		aes.Mode		= CipherMode.CBC;
		aes.Padding		= PaddingMode.PKCS7;

		byte[] src = System.Text.Encoding.UTF8.GetBytes(text);
		
		ICryptoTransform encrypt = aes.CreateEncryptor();
		byte[] dest = encrypt.TransformFinalBlock(src, 0, src.Length);
		encrypt.Dispose();
		
		MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
		// The hash covers the ciphertext, not the plaintext, so the decrypt side can reject
		// altered or truncated data before running AES.
		byte[] buff = hash.ComputeHash(dest);
		
		hash.Clear();

		byte[] encByte = new byte[buff.Length + dest.Length];
		buff.CopyTo(encByte, 0);
		dest.CopyTo(encByte, buff.Length);

		return Convert.ToBase64String(encByte);
	}
	
	/// <summary>
	/// Same transform as EncryptString but returns the raw hash-plus-ciphertext bytes without
	/// Base64; the static DecryptString taking a byte array reverses it.
	/// </summary>
	public static byte[] StringToEncryptByte(string text,byte[] iv = null, byte[] key = null) {
		BrisanixBankService svc = BrisanixBankService.instance;
		if ( iv == null){
			iv = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteBalance ) );
		}
		if ( key == null){
			key = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteAccount ) );
		}
		
		AesManaged aes = new AesManaged();
		aes.BlockSize	= AesBlockSize;	// 128
		aes.KeySize		= AesKeySize;	// 128
		aes.IV			= iv;
		aes.Key			= key;
		aes.Mode		= CipherMode.CBC;
		aes.Padding		= PaddingMode.PKCS7;

		byte[] src = System.Text.Encoding.UTF8.GetBytes(text);
		
		ICryptoTransform encrypt = aes.CreateEncryptor();
		byte[] dest = encrypt.TransformFinalBlock(src, 0, src.Length);
		encrypt.Dispose();
		
		MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
		byte[] buff = hash.ComputeHash(dest);
		
		hash.Clear();
		
		byte[] encByte = new byte[buff.Length + dest.Length];
		buff.CopyTo(encByte, 0);
		dest.CopyTo(encByte, buff.Length);
		
		return encByte;
	}

	/// <summary>
	/// Returns false, with dest left as "Error", on bad Base64, fewer than 16 bytes, a hash
	/// mismatch or an AES failure. The IV and key defaults are derived before the try, so an
	/// exception there reaches the caller.
	/// </summary>
	public bool DecryptString(string text, out string dest,byte[] iv = null, byte[] key = null) {
		BrisanixBankService oblbankSvc = BrisanixBankService.instance;
		if ( iv == null){
			iv = System.Text.Encoding.UTF8.GetBytes( oblbankSvc.BalanceCheck( oblbankSvc.vault.bluteBalance ) );
		}
		if ( key == null){
			key = System.Text.Encoding.UTF8.GetBytes( oblbankSvc.BalanceCheck( oblbankSvc.vault.bluteAccount ) );
		}
		
		dest = "Error";
		AesManaged aes = new AesManaged();
		aes.BlockSize	= AesBlockSize;	// 128
		aes.KeySize		= AesKeySize;	// 128
		aes.IV			= iv;
		aes.Key			= key;
		aes.Mode		= CipherMode.CBC;
		aes.Padding		= PaddingMode.PKCS7;

		try {
			byte[] data	= Convert.FromBase64String(text);
			
			// ハッシュ(128bit)分の長さがあるか？
			if(data.Length < 16) {
				return false;
			}
			
			// ハッシュ値　＋　残りを分離(AESで暗号化されたデータ)
			byte[] buffHash = new byte[16];
			byte[] buffData = new byte[data.Length - buffHash.Length];
			// The first 16 bytes are the stored MD5 and the rest the ciphertext; 48 decoded bytes
			// leave 32 to hash and decrypt.
			Array.Copy(data, buffHash, buffHash.Length);
			Array.Copy(data, buffHash.Length, buffData, 0, data.Length - buffHash.Length);
			
			//--------------------------
			// ハッシュをチェック
			//--------------------------
			MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
			
			byte[] hashvalue = hash.ComputeHash(buffData);
			
			hash.Clear();
			
			// Any differing byte ends the method, so AES never runs on data whose hash does not
			// match.
			for(int i=0; i<buffHash.Length; ++i) {
				if(buffHash[i] != hashvalue[i]) {
					return false;
				}
			}
			
			try {
				ICryptoTransform aesDec = aes.CreateDecryptor();
				byte[] byteDest = aesDec.TransformFinalBlock(buffData, 0, buffData.Length);
				aesDec.Dispose();
				
				// hashチェック済なのでそのまま返す
				dest = System.Text.Encoding.UTF8.GetString(byteDest);
				return true;
			}catch{
				// 復号エラーの場合
				return false;
			}
		}catch{
		}
		return false;
	}

	/// <summary>
	/// Same checks as the string overload minus Base64 decoding; only the AES step sits inside a
	/// try, so a null array throws instead of returning false.
	/// </summary>
	public static bool DecryptString(byte[] encryptSrc, out string dest,byte[] iv = null, byte[] key = null) {
		BrisanixBankService svc = BrisanixBankService.instance;
		if ( iv == null){
			iv = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteBalance ) );
		}
		if ( key == null){
			key = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteAccount ) );
		}
		
		dest = "Error";
		AesManaged aes = new AesManaged();
		aes.BlockSize	= AesBlockSize;	// 128
		aes.KeySize		= AesKeySize;	// 128
		aes.IV			= iv;
		aes.Key			= key;
		aes.Mode		= CipherMode.CBC;
		aes.Padding		= PaddingMode.PKCS7;
		
		byte[] data	= encryptSrc;
		
		// ハッシュ(128bit)分の長さがあるか？
		if(data.Length < 16) {
			return false;
		}
		
		// ハッシュ値　＋　残りを分離(AESで暗号化されたデータ)
		byte[] buffHash = new byte[16];
		byte[] buffData = new byte[data.Length - buffHash.Length];
		Array.Copy(data, buffHash, buffHash.Length);
		Array.Copy(data, buffHash.Length, buffData, 0, data.Length - buffHash.Length);
		
		//--------------------------
		// ハッシュをチェック
		//--------------------------
		MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
		
		byte[] hashvalue = hash.ComputeHash(buffData);
		
		hash.Clear();
		
		for(int i=0; i<buffHash.Length; ++i) {
			if(buffHash[i] != hashvalue[i]) {
				return false;
			}
		}
		
		try {
			ICryptoTransform aesDec = aes.CreateDecryptor();
			byte[] byteDest = aesDec.TransformFinalBlock(buffData, 0, buffData.Length);
			aesDec.Dispose();
			
			// hashチェック済なのでそのまま返す
			dest = System.Text.Encoding.UTF8.GetString(byteDest);
			return true;
		}catch{
			// 復号エラーの場合
			return false;
		}
	}

	/// <summary>
	/// Reads from whichever directory GetValidPath picks and returns null when the file is absent
	/// or unreadable.
	/// </summary>
	public static string LoadText(string fileName){
		var path = GetValidPath(fileName);
		if(File.Exists(path)){
			try{
				var text = File.ReadAllText(path);
				return text;
			}catch{}
		}
		return null;
	}
	/// <summary>
	/// Writes under AppPath, not AppExtPath, and reports any failure as false rather than throwing.
	/// </summary>
	public static bool Save(string fileName, string data, bool isDoNotBuckup = true) {
		try{
			var path = Path.Combine(AppPath, fileName);
			File.WriteAllText(path, data);
			return true;
		}catch{}
		return false;
	}

	/// <summary>
	/// A null result for a missing or unreadable file is what makes LoadSaveDataStr fall back to
	/// PlayerPrefs.
	/// </summary>
	public static byte[] Load(string fileName) {
		var path = GetValidPath(fileName);
		if(File.Exists(path)){
			try{
				var text = File.ReadAllBytes(path);
				return text;
			}catch(System.Exception) {
			}
		}
		return null;
	}
	public static bool Save(string fileName, byte[] encryptData, bool isDoNotBuckup = true) {
		try{
			var path = Path.Combine(AppPath, fileName);
			File.WriteAllBytes (path, encryptData);
			return true;
		}catch(System.Exception){}
		return false;
	}

	/// <summary>
	/// Only the AppPath copy is removed; exceptions from File.Delete propagate to the caller.
	/// </summary>
	public static void Delete(string filename) {	
		var path = Path.Combine(AppPath, filename);
		if(File.Exists(path)){
			File.Delete(path);
		}
	}


	/// <summary>
	/// Overwrites any existing backup; nothing is copied when the main file is absent.
	/// </summary>
	void BackupUserData() {	
		string strSavePath = System.IO.Path.Combine(AppPath, AssetBundleInfo.EncodeName (saveDataKey) );
		string strBackUpSavePath = System.IO.Path.Combine(AppPath, AssetBundleInfo.EncodeName (backUpSaveDataKey) );
		
		if (System.IO.File.Exists (strSavePath) )
		{
			System.IO.File.Copy (strSavePath, strBackUpSavePath, true);
		} 
	}

	/// <summary>
	/// Acts only when the main file is missing, leaving an existing file alone even if it fails to
	/// decrypt; that case is left to RestoreSaveData.
	/// </summary>
	void CheckAndRestore() {	
		string strSavePath = System.IO.Path.Combine(AppPath, AssetBundleInfo.EncodeName (saveDataKey) );
		string strBackUpSavePath = System.IO.Path.Combine(AppPath, AssetBundleInfo.EncodeName (backUpSaveDataKey) );
		
		if (System.IO.File.Exists(strBackUpSavePath) && !System.IO.File.Exists(strSavePath))
		{
			System.IO.File.Copy(strBackUpSavePath, strSavePath);
		} 
	}
	
	/// <summary>
	/// Returns Broken at once without a backup file. Otherwise it overwrites the main file, rereads
	/// through LoadSaveDataStr and, if this copy also fails its check, returns Broken with xmlDoc
	/// unchanged.
	/// </summary>
	private Result RestoreSaveData() {	
		string strSavePath = System.IO.Path.Combine(AppPath, AssetBundleInfo.EncodeName (saveDataKey) );
		string strBackUpSavePath = System.IO.Path.Combine(AppPath, AssetBundleInfo.EncodeName (backUpSaveDataKey) );

		if (!System.IO.File.Exists(strBackUpSavePath)) {
			return Result.Broken;
		}
		System.IO.File.Copy(strBackUpSavePath, strSavePath, true);

		string strEncrypted = string.Empty;
		Result result = LoadSaveDataStr(out strEncrypted);
		if(result != Result.Success) {
			return result;
		}
		
		string str;
		if(!DecryptString(strEncrypted, out str)) {
			// broken error 
			return Result.Broken;
		}
		xmlDoc = new XmlDocument();
		xmlDoc.LoadXml (str);
		
		XmlNodeList nl = xmlDoc.GetElementsByTagName ("player_info");
		xmlElmPlayerInfo = nl[0] as XmlElement;
		
		return Result.Success;
	}

	/// <summary>
	/// Sets up the data paths.(Add android)
	/// </summary>
	private static void SetupAppPath ()
	{
		SetupAndroidAppPath ();
	}

	/// <summary>
	/// True only when getExternalStorageState equals the MEDIA_MOUNTED constant read from
	/// android.os.Environment.
	/// </summary>
	private static bool IsExternalReady()
	{
		bool ready = false;

		using (AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment"))
		{
			using (AndroidJavaObject path = jc.CallStatic<AndroidJavaObject> ("getExternalStorageDirectory"))
			{
				string state = jc.CallStatic<string> ("getExternalStorageState");
				string mounted = jc.GetStatic<string>("MEDIA_MOUNTED");
				if (state == mounted)
				{
					ready = true;
				}
			}
		}

		return ready;
	}

	private static void SetupAndroidAppPath()
	{
		// persistentDataPath is kept for either path when the matching Java call returns null.
		internalAppPath = Application.persistentDataPath;
		externalAppPath = Application.persistentDataPath;

		using (
			AndroidJavaClass jc =
				new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				using (AndroidJavaObject jfi = jo.Call<AndroidJavaObject> ("getFilesDir")) {
					if (jfi != null) {
						internalAppPath = jfi.Call<string>("getCanonicalPath");
					}
				}

				// check if external media is mounted
				if (IsExternalReady())
				{
					// The cast passes null as a single String argument rather than a null argument
					// array; a null type asks Android for the app's top-level external files
					// directory.
					using (AndroidJavaObject jfi = jo.Call<AndroidJavaObject> ("getExternalFilesDir", (string)null)) {
						if (jfi != null) {
							externalAppPath = jfi.Call<string>("getCanonicalPath");
						}
					}
				}
				else
				{
					// Without mounted external storage, both paths resolve to the internal
					// directory.
					externalAppPath = internalAppPath;
				}
			}
		}
	}

	/// <summary>
	/// Encrypts the data.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="src">Source.</param>
	public static byte[] EncrypteData(byte[] src,byte[] iv = null, byte[] key = null)
	{
		// Byte form of the same layout, the MD5 of the ciphertext followed by the ciphertext, with
		// no text encoding on either side; DecryptByte reverses it.
		BrisanixBankService svc = BrisanixBankService.instance;
		if ( iv == null){
			iv = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteBalance ) );
		}
		if ( key == null){
			key = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteAccount ) );
		}
		
		AesManaged aes = new AesManaged();
		aes.BlockSize	= AesBlockSize;	// 128
		aes.KeySize		= AesKeySize;	// 128
		aes.IV			= iv;
		aes.Key			= key;
		aes.Mode		= CipherMode.CBC;
		aes.Padding		= PaddingMode.PKCS7;
		
		ICryptoTransform encrypt = aes.CreateEncryptor();
		byte[] dest = encrypt.TransformFinalBlock(src, 0, src.Length);
		encrypt.Dispose();
		
		MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
		byte[] buff = hash.ComputeHash(dest);
		
		hash.Clear();
		
		byte[] encByte = new byte[buff.Length + dest.Length];
		buff.CopyTo(encByte, 0);
		dest.CopyTo(encByte, buff.Length);

		return encByte;
	}
	
	/// <summary>
	/// Decrypts the byte.
	/// </summary>
	/// <returns>The byte.</returns>
	/// <param name="src">Source.</param>
	public static MemoryStream DecryptByte(byte[] src,byte[] iv = null, byte[] key = null)
	{
		// Every failure returns this same empty stream, so Length 0 marks failure, though an empty
		// plaintext looks the same. On success the position is left at the end after Write, so
		// callers must rewind before reading.
		MemoryStream memoryStream = new MemoryStream ();

		BrisanixBankService svc = BrisanixBankService.instance;
		if ( iv == null){
			iv = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteBalance ) );
		}
		if ( key == null){
			key = System.Text.Encoding.UTF8.GetBytes( svc.BalanceCheck( svc.vault.bluteAccount ) );
		}
		
		AesManaged aes = new AesManaged();
		aes.BlockSize	= AesBlockSize;	// 128
		aes.KeySize		= AesKeySize;	// 128
		aes.IV			= iv;
		aes.Key			= key;
		aes.Mode		= CipherMode.CBC;
		aes.Padding		= PaddingMode.PKCS7;
		
		try {
			// ハッシュ値　＋　残りを分離(AESで暗号化されたデータ)
			byte[] buffHash = new byte[16];
			// A source shorter than 16 bytes makes this size negative; the exception lands in the
			// outer catch and the empty stream is returned.
			byte[] buffData = new byte[src.Length - buffHash.Length];
			Array.Copy(src, buffHash, buffHash.Length);
			Array.Copy(src, buffHash.Length, buffData, 0, src.Length - buffHash.Length);
			
			//--------------------------
			// ハッシュをチェック
			//--------------------------
			MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
			
			byte[] hashvalue = hash.ComputeHash(buffData);
			
			hash.Clear();
			
			for(int i=0; i<buffHash.Length; ++i) {
				if(buffHash[i] != hashvalue[i]) {
					return memoryStream;
				}
			}
			
			try {
				ICryptoTransform aesDec = aes.CreateDecryptor();
				byte[] byteDest = aesDec.TransformFinalBlock(buffData, 0, buffData.Length);
				aesDec.Dispose();
				
				// hashチェック済なのでそのまま返す
				memoryStream.Write(byteDest, 0, byteDest.Length);
				return memoryStream;
			}catch{
				// 復号エラーの場合
				return memoryStream;
			}
		}catch{
		}
		return memoryStream;
	}

	/// <summary>
	/// The PathComplete variants take a full path and skip the AppPath/AppExtPath lookup, otherwise
	/// matching LoadText, Load and Save.
	/// </summary>
	public static string LoadTextPathComplete(string path){
		if(File.Exists(path)){
			try{
				var text = File.ReadAllText(path);
				return text;
			}catch{}
		}
		return null;
	}

	public static byte[] LoadPathComplete(string path) {
		if(File.Exists(path)){
			try{
				var text = File.ReadAllBytes(path);
				return text;
			}catch(System.Exception) {
			}
		}
		return null;
	}

	public static bool SavePathComplete(string path, string data, bool isDoNotBuckup = true) {
		try{
			File.WriteAllText(path, data);
			return true;
		}catch{}
		return false;
	}

	public static bool SavePathComplete(string path, byte[] encryptData, bool isDoNotBuckup = true) {
		try{
			File.WriteAllBytes (path, encryptData);
			return true;
		}catch(System.Exception){}
		return false;
	}

	/// <summary> 
	/// GZipで解凍して保存する
	/// </summary>
	/// <param name="path">保存先</param>
	/// <param name="isDoNotBuckup">バックアップの有無</param>
	public static bool SaveWithDecompress(string path, byte[] compressData, bool isDoNotBuckup = true) {
		// FileMode.Create truncates any existing file at path; the compressed bytes are read from
		// memory and GZipManager writes its output straight into the file. Any exception yields
		// false.
		try{
			using (MemoryStream compressMemoryStream = new MemoryStream(compressData)) {
				using( var saveFileStream = new FileStream(path, FileMode.Create) ) {
					GZipManager.DecompressOuputStream(compressMemoryStream, saveFileStream);
				}
			}
			return true;
		}catch(System.Exception){}
		return false;
	}

	public static void DeletePathComplete(string path){
		if(File.Exists(path)){
			File.Delete(path);
		}
	}

	/// <summary>
	/// Prefers an existing file under AppPath, then one under AppExtPath, and otherwise returns the
	/// AppPath location. A file present only externally resolves there, while a new one points to
	/// AppPath.
	/// </summary>
	private static string GetValidPath(string filename)
	{
		var path = Path.Combine(AppPath, filename);
		if (File.Exists(path))
		{
			return path;
		}

		path = Path.Combine (AppExtPath, filename);
		if (File.Exists(path))
		{
			return path;
		}

		return Path.Combine (AppPath, filename);
	}
}
