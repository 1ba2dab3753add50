/*
 * Compresses and decompresses gzip data with SharpZipLib, from streams, byte arrays, files and
 * UTF-8 strings. The byte-array, file and string overloads wrap their input in a stream and pass
 * it to the Stream-based Decompress or Compress. Those two copy through a 1024-byte buffer into a
 * MemoryStream. A failure shows up as null from those methods and as an empty string from
 * DecompressString. The methods that write to a caller's stream drop any failure without a sign. A
 * coroutine variant decompresses in 51200-byte chunks and yields now and then, so a caller
 * stepping the enumerator can show progress.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using System.Collections;

public class GZipManager
{
	public static byte[] Decompress(Stream input)
	{
		byte[] decmpData = new byte[1024];
		int offset = 0;
		try
		{
			MemoryStream stream = null;
			using (stream = new MemoryStream())
			{
				using (GZipInputStream gzipInput = new GZipInputStream(input))
				{
					while ((offset = gzipInput.Read(decmpData, 0, 1024)) > 0)
					{
						stream.Write(decmpData, 0, offset);
					}
				}
			}

			// ToArray still works after the MemoryStream is disposed, and the gzip reader has
			// already been drained into it.
			return stream.ToArray();
		}
		catch (Exception e)
		{
			// Any read error or bad gzip data ends here, so callers must check for null.
			return null;
		}

	}

	public static void DecompressOuputStream(Stream input, Stream output)
	{
		byte[] decmpData = new byte[1024];
		int offset = 0;
		try
		{
			using (GZipInputStream gzipInput = new GZipInputStream(input))
			{
				while ((offset = gzipInput.Read(decmpData, 0, 1024)) > 0)
				{
					output.Write(decmpData, 0, offset);
				}
			}
		}
		catch (Exception e)
		{

		}
	}

	/// <summary>
	/// Before each yield of null, reports the running count of decompressed bytes. It yields once
	/// more than 50 ms have passed since the last yield. result gets false if a write throws and
	/// true otherwise, and input is disposed at the end.
	/// </summary>
	public static IEnumerator DecompressOuputStreamCorotuine(Stream input, Stream output, System.Action<bool> result, System.Action<int> progress)
	{
		byte[] buff = new byte[51200];
		int readSize = 0;
		int readProgress = 0;
		bool process = true;
		using (GZipInputStream gzip = new GZipInputStream(input))
		{
			DateTime dt = DateTime.Now;
			//file read
			while ((readSize = gzip.Read(buff, 0, buff.Length)) > 0)
			{
				try
				{
					//target file write
					output.Write(buff, 0, readSize);
					output.Flush();
					readProgress += readSize;
				}
				catch (Exception e)
				{
					process = false;
					break;
				}

				if ((DateTime.Now - dt).TotalMilliseconds > 50)
				{
					if (progress != null)
						progress(readProgress);
					yield return null;
					dt = DateTime.Now;
				}
			}
		}
		buff = null;
		input.Dispose();
		if (result != null)
			result(process);
	}


	public static byte[] Decompress(byte[] input)
	{
		byte[] returnBytes = null;
		using (MemoryStream ms = new MemoryStream(input))
		{
			returnBytes = GZipManager.Decompress(ms);
		}
		return returnBytes;
	}

	public static byte[] Decompress(string filePath)
	{
		// A missing file gives null, just as corrupt data does.
		if (!File.Exists(filePath))
			return null;
		byte[] returnBytes = null;
		using (FileStream fs = File.OpenRead(filePath))
		{
			returnBytes = GZipManager.Decompress(fs);

		}
		return returnBytes;
	}

	public static string DecompressString(Stream input)
	{
		// An empty string stands for both a failure and empty decompressed data.
		string returnString = string.Empty;

		byte[] decompressBytes = Decompress(input);

		if (decompressBytes != null)
		{
			returnString = System.Text.Encoding.UTF8.GetString(decompressBytes);
		}

		return returnString;
	}

	public static string DecompressString(byte[] input)
	{
		string returnString = string.Empty;

		byte[] decompressBytes = Decompress(input);

		if (decompressBytes != null)
		{
			returnString = System.Text.Encoding.UTF8.GetString(decompressBytes);
		}

		return returnString;
	}


	public static string DecompressString(string filePath)
	{

		string returnString = string.Empty;

		byte[] decompressBytes = Decompress(filePath);

		if (decompressBytes != null)
		{
			returnString = System.Text.Encoding.UTF8.GetString(decompressBytes);
		}

		return returnString;
	}

	public static byte[] Compress(Stream input)
	{
		byte[] cmpData = new byte[1024];
		int offset = 0;
		try
		{
			MemoryStream stream = null;
			using (stream = new MemoryStream())
			{
				using (GZipOutputStream outputstream = new GZipOutputStream(stream))
				{
					while ((offset = input.Read(cmpData, 0, 1024)) > 0)
					{
						outputstream.Write(cmpData, 0, offset);
					}
				}
			}
			// Closing the gzip stream's using block finishes the compressed output before it is
			// copied out.
			return stream.ToArray();
		}
		catch (Exception e)
		{
			return null;
		}
	}

	public static void CompressOutputStream(Stream input, Stream output)
	{
		byte[] cmpData = new byte[1024];
		int offset = 0;
		try
		{
			using (GZipOutputStream outputstream = new GZipOutputStream(output))
			{
				while ((offset = input.Read(cmpData, 0, 1024)) > 0)
				{
					outputstream.Write(cmpData, 0, offset);
				}
			}
		}
		catch (Exception e)
		{

		}
	}


	public static byte[] Compress(byte[] input)
	{
		byte[] compressed = null;
		using (MemoryStream stream = new MemoryStream(input))
		{
			compressed = Compress(stream);
		}
		return compressed;
	}


	public static byte[] CompressString(string input)
	{
		// Uses UTF-8, the same encoding that DecompressString uses to read the data back.
		byte[] data = System.Text.Encoding.UTF8.GetBytes(input);
		return Compress(data);
	}
}
