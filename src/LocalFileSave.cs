/*
 * Saves and loads objects as JSON text files under Unity's persistent data directory, either as
 * plain JSON or as a string passed through DataSaveUtil encryption. The writers create the
 * directory if needed and overwrite the whole file. The readers return null when the file is
 * absent, and the encrypted reader also returns null when DecryptString reports failure.
 */
using System.IO;
using System.Text;

using UnityEngine;

using Newtonsoft.Json;

public static class LocalFileSave
{
    public static string storagePath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    public static void JsonWrite(string filename, object data)
    {
        if (!Directory.Exists(storagePath))
        {
            Directory.CreateDirectory(storagePath);
        }

		string path = Path.Combine(storagePath, filename);

        // JsonConvertが重い
        string writeData = JsonConvert.SerializeObject(data);

        File.WriteAllText(path, writeData, Encoding.UTF8);
    }

    /// <summary>
    /// Returns null only for a missing file; a file that exists but holds invalid JSON makes
    /// DeserializeObject throw instead.
    /// </summary>
    public static T JsonRead<T>(string filename) where T : class
    {
        string path = Path.Combine(storagePath, filename);
        if (File.Exists(path))
        {
            string readData = File.ReadAllText(path, Encoding.UTF8);
            return JsonConvert.DeserializeObject<T>(readData);
        }

        return null;
    }

    public static void JsonEcryptWrite(string filename, object data, byte[] iv = null, byte[] cryptKey = null)
    {
        if (!Directory.Exists(storagePath))
        {
            Directory.CreateDirectory(storagePath);
        }

		string path = Path.Combine(storagePath, filename);

        // JsonConvertが重い
        string writeData = JsonConvert.SerializeObject(data);

        var dataSaveUtil = new DataSaveUtil();
        // Only the JSON string is encrypted; the result is stored as UTF-8 text, and
        // JsonDecryptRead reads it back with File.ReadAllText before decrypting.
        string encryptWriteData = dataSaveUtil.EncryptString(writeData, iv, cryptKey);
        File.WriteAllText(path, encryptWriteData, Encoding.UTF8);
    }

    public static T JsonDecryptRead<T>(string filename, byte[] iv = null, byte[] cryptKey = null) where T : class
    {
        string path = Path.Combine(storagePath, filename);
        if (File.Exists(path))
        {
            string readData = File.ReadAllText(path, Encoding.UTF8);
            string data;
            var dataSaveUtil = new DataSaveUtil();
            // A false return falls through to the null return, so callers cannot tell a failed
            // decryption from a missing file.
            if(dataSaveUtil.DecryptString(readData, out data, iv, cryptKey) == true)
            {
                return JsonConvert.DeserializeObject<T>(data);
            }
        }

        return null;
    }
}
