/*
 * Holds one asset bundle's name, version, CRC and sizes as a serializable record, and provides a
 * static helper that turns any string into a GUID-formatted MD5 digest.
 */
using System;
using UnityEngine;
using System.IO;
using TALDAREN;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;

[Serializable]
public class AssetBundleInfo
{
    public const string folder = "YQBzAHMAZQB0AGIAdQBuAGQAbABlAA==";
    public const string key = "QQBzAHMAZQB0AEwAaQBzAHQALgBBAG4AZAByAG8AaQBkAC4AcgBlAGwAZQBhAHMAZQA=";

    public string name;
    public int version;
    public uint crc;
    public long size;
    public long original;

    public AssetBundleInfo()
    {
    }

    public AssetBundleInfo(string name, int version, uint crc)
    {
        this.name = name;
        this.version = version;
        this.crc = crc;
        this.size = 0;
    }

    public AssetBundleInfo(string name, int version, uint crc, long size)
    {
        this.name = name;
        this.version = version;
        this.crc = crc;
        this.size = size;
    }
    public AssetBundleInfo(string name, int version, uint crc, long size, long original)
    {
        this.name = name;
        this.version = version;
        this.crc = crc;
        this.size = size;
        this.original = original;
    }

    /// <summary>
    /// Hashes the string's UTF-16 little-endian bytes with MD5 and wraps the 16-byte digest in a
    /// Guid, returning its hyphenated 36-character form; because Guid reorders its first eight
    /// bytes, the text is not the plain hex of the digest.
    /// </summary>
    public static string EncodeName(string src)
    {
        MD5 md5 = MD5.Create();
        md5.Initialize();
        byte[] data = Encoding.Unicode.GetBytes(src);
        byte[] hashedID = md5.ComputeHash(data);
        md5.Clear();
        var guid = new Guid(hashedID);
        return guid.ToString();
    }
}
