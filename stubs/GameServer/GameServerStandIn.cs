// Stands in for the game's JSON-over-HTTP game server: answers every path with a signed response packet, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

/// <summary>
/// A plain server for the client's NetworkConnector. A POST to a path answers the packet
/// {"error_id":0,"is_same_request":false,"error_message":"","message":body}, where body is the file
/// dataDir/server/&lt;path&gt;.json if there is one, else {}. In a body file, {base_url} becomes this server's
/// address and {sha256:file} the SHA-256 of dataDir/file. The nonce header of the request is echoed and the
/// packet signed as NetworkConnector checks it: md5(nonce + packet + key), key being responseKey (base64) decoded;
/// gzip when the client accepts it. A GET serves the file dataDir/&lt;path&gt;. It keeps the request last posted on each
/// path (LastPosted) and no game rules.
/// </summary>
public static class GameServerStandIn
{
	const string NonceHeader = "X-iNu-Application-Nonce";
	const string SignatureHeader = "X-iNu-Application-Signature";

	/// <summary>The response key setting the client is given (NetworkConnector.base64_response_key), base64.</summary>
	public static string responseKey = string.Empty;

	static HttpListener listener;
	static Thread thread;
	static string dataDir;
	static string baseUrl;
	static readonly Dictionary<string, KeyValuePair<int, string>> errors = new Dictionary<string, KeyValuePair<int, string>>();
	static readonly Dictionary<string, string> posted = new Dictionary<string, string>();

	public static string BaseUrl { get { return baseUrl; } }

	/// <summary>Starts the server on a free port of 127.0.0.1 and returns its base URL (no slash at the end).</summary>
	public static string Start(string dataDirectory)
	{
		Stop();
		dataDir = Path.GetFullPath(dataDirectory);
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		baseUrl = "http://127.0.0.1:" + port;
		listener = new HttpListener();
		listener.Prefixes.Add(baseUrl + "/");
		listener.Start();
		var running = listener;
		thread = new Thread(() => Serve(running));
		thread.IsBackground = true;
		thread.Start();
		return baseUrl;
	}

	/// <summary>
	/// The server the client is to use: the address in the environment variable GAME_SERVER_URL when it is
	/// set, else this stand-in started on dataDirectory.
	/// </summary>
	public static string UrlFromEnvironmentOrStart(string dataDirectory)
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (!string.IsNullOrEmpty(url))
		{
			return url.TrimEnd('/');
		}
		return Start(dataDirectory);
	}

	public static void Stop()
	{
		if (listener != null)
		{
			listener.Close();
			listener = null;
		}
		thread = null;
		baseUrl = null;
		lock (errors)
		{
			errors.Clear();
			posted.Clear();
		}
	}

	/// <summary>The request packet last posted on path, or null when none was.</summary>
	public static string LastPosted(string path)
	{
		lock (errors)
		{
			string packet;
			return posted.TryGetValue(path, out packet) ? packet : null;
		}
	}

	/// <summary>Later answers on path carry this error id and message in the header, until ClearErrors.</summary>
	public static void SetError(string path, int errorId, string message)
	{
		lock (errors)
		{
			errors[path] = new KeyValuePair<int, string>(errorId, message);
		}
	}

	static void Serve(HttpListener running)
	{
		while (running.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = running.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			ThreadPool.QueueUserWorkItem(_ => Answer(context));
		}
	}

	static void Answer(HttpListenerContext context)
	{
		try
		{
			if (context.Request.HttpMethod == "POST")
			{
				AnswerPacket(context);
			}
			else
			{
				AnswerFile(context);
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("GameServerStandIn: " + e.Message);
			try
			{
				context.Response.StatusCode = 500;
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}
	}

	static void AnswerPacket(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
		{
			string request = reader.ReadToEnd();
			lock (errors)
			{
				posted[path] = request;
			}
		}

		string body = Body(path);
		int errorId = 0;
		string errorMessage = string.Empty;
		lock (errors)
		{
			KeyValuePair<int, string> error;
			if (errors.TryGetValue(path, out error))
			{
				errorId = error.Key;
				errorMessage = error.Value;
			}
		}
		string packet = "{\"error_id\":" + errorId + ",\"is_same_request\":false,\"error_message\":"
			+ Newtonsoft.Json.JsonConvert.ToString(errorMessage) + ",\"message\":" + body + "}";

		string nonce = context.Request.Headers[NonceHeader] ?? string.Empty;
		string key = Encoding.UTF8.GetString(Convert.FromBase64String(responseKey ?? string.Empty));
		context.Response.Headers[NonceHeader] = nonce;
		context.Response.Headers[SignatureHeader] = Md5(nonce + packet + key);
		context.Response.ContentType = "application/json; charset=utf-8";

		byte[] bytes = Encoding.UTF8.GetBytes(packet);
		string accept = context.Request.Headers["Accept-Encoding"];
		if (accept != null && accept.Contains("gzip"))
		{
			bytes = Gzip(bytes);
			context.Response.Headers["Content-Encoding"] = "gzip";
		}
		Send(context, 200, bytes);
	}

	static string Body(string path)
	{
		if (path == "/servertime")
		{
			return "{\"server_unixtime\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}";
		}
		string file = DataFile(Path.Combine("server", path.Trim('/') + ".json"));
		if (file == null)
		{
			return "{}";
		}
		string text = File.ReadAllText(file, Encoding.UTF8).Replace("{base_url}", baseUrl);
		int at;
		while ((at = text.IndexOf("{sha256:", StringComparison.Ordinal)) >= 0)
		{
			int end = text.IndexOf('}', at);
			string hashed = DataFile(text.Substring(at + 8, end - at - 8));
			text = text.Substring(0, at) + (hashed == null ? string.Empty : Sha256(hashed)) + text.Substring(end + 1);
		}
		return text;
	}

	static void AnswerFile(HttpListenerContext context)
	{
		string file = DataFile(Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
		if (file == null)
		{
			Send(context, 404, new byte[0]);
			return;
		}
		context.Response.ContentType = "application/octet-stream";
		Send(context, 200, File.ReadAllBytes(file));
	}

	// A file under dataDir, or null when there is none (or the path leaves dataDir).
	static string DataFile(string relative)
	{
		if (string.IsNullOrEmpty(relative))
		{
			return null;
		}
		string full = Path.GetFullPath(Path.Combine(dataDir, relative));
		if (!full.StartsWith(dataDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full))
		{
			return null;
		}
		return full;
	}

	static void Send(HttpListenerContext context, int status, byte[] bytes)
	{
		context.Response.StatusCode = status;
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static byte[] Gzip(byte[] bytes)
	{
		using (var output = new MemoryStream())
		{
			using (var gzip = new GZipStream(output, CompressionMode.Compress))
			{
				gzip.Write(bytes, 0, bytes.Length);
			}
			return output.ToArray();
		}
	}

	static string Md5(string text)
	{
		return Hex(MD5.HashData(Encoding.UTF8.GetBytes(text)));
	}

	static string Sha256(string file)
	{
		return Hex(SHA256.HashData(File.ReadAllBytes(file)));
	}

	static string Hex(byte[] bytes)
	{
		var result = new StringBuilder();
		foreach (byte b in bytes)
		{
			result.Append(b.ToString("x2"));
		}
		return result.ToString();
	}
}
