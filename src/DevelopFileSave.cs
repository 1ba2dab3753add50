/*
 * Serializes objects to JSON files under the raid map save directory and reads them back,
 * optionally passing the text through DataSaveUtil encryption with an IV and key supplied by the
 * caller. Every path is the file name joined to SavePath. Writes do nothing when that directory is
 * missing, and reads return null when the file is absent.
 */
using UnityEngine;
using System.IO;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// 開発用共通セーブ処理
/// </summary>
public static class DevelopFileSave
{
	/// <summary>
	/// Save Dir
	/// </summary>
	public static string SavePath
	{
		get
		{
			return DevelopEditMapFile.RaidMapSaveDirPath;
		}
	}

	//Json Write
	public static bool JsonWrite( string filename, object data )
	{
		// The directory is not created here, so a missing save folder makes the write report false
		// instead of throwing.
		if ( Directory.Exists(SavePath) == false ){
			return false;
		}
		string path = System.IO.Path.Combine( SavePath, filename );

		string serialData = JsonConvert.SerializeObject( data );
		File.WriteAllText( path, serialData, Encoding.UTF8 );
		return true;
	}

	//Json Read
	public static T JsonRead<T>( string filename ) where T : class
	{
		string path = System.IO.Path.Combine( SavePath, filename );
		if ( File.Exists(path) == true ){
			string serialData = File.ReadAllText( path, Encoding.UTF8 );
			return JsonConvert.DeserializeObject<T>( serialData );
		}
		return null;
	}

	//Json Encrypt Write
	public static void JsonEcryptWrite( string filename, object data, byte[] iv = null, byte[] cryptKey = null )
	{
		if ( Directory.Exists(SavePath) == false ){
			return;
		}
		string path = System.IO.Path.Combine( SavePath, filename );
		string serialData = JsonConvert.SerializeObject( data );
		DataSaveUtil cryptor = new DataSaveUtil();
		string cryptData = cryptor.EncryptString( serialData, iv, cryptKey );
		File.WriteAllText( path, cryptData, Encoding.UTF8 );
	}

	//Json Decrypt Read
	public static T JsonDecryptRead<T>( string filename, byte[] iv = null, byte[] cryptKey = null ) where T : class
	{
		string path = System.IO.Path.Combine( SavePath, filename );
		if ( File.Exists(path) == true ){
			string cryptData = File.ReadAllText( path, Encoding.UTF8 );
			DataSaveUtil cryptor = new DataSaveUtil();
			string serialData = null;
			// A failed decryption falls through to the null return, the same result as a missing
			// file, so callers cannot tell the two apart.
			bool isSuccess = cryptor.DecryptString( cryptData, out serialData, iv, cryptKey );
			if ( isSuccess == true ){
				return JsonConvert.DeserializeObject<T>( serialData );
			}
		}
		return null;
	}

}//class
