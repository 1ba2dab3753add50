// Stands in for the Unity engine's WWW and WWWForm: real downloads over HTTP(S) and from file:// URLs.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly MultipartFormDataContent content = new MultipartFormDataContent();

		public void AddField(string fieldName, string value)
		{
			content.Add(new StringContent(value ?? "", Encoding.UTF8), fieldName);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			content.Add(new ByteArrayContent(contents), fieldName, fileName);
		}

		internal HttpContent Content { get { return content; } }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly Task task;
		byte[] data;
		string failure;

		public WWW(string url)
			: this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Fetch(url, form);
		}

		public string url { get; private set; }

		public bool isDone { get { return task.IsCompleted; } }

		public override bool keepWaiting { get { return !isDone; } }

		// Null while loading and after a success; the status line or the failure's message otherwise.
		public string error { get { return isDone ? failure : null; } }

		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }

		async Task Fetch(string address, WWWForm form)
		{
			try
			{
				Uri uri = new Uri(address);
				if (uri.IsFile)
				{
					data = await File.ReadAllBytesAsync(uri.LocalPath).ConfigureAwait(false);
					return;
				}
				using (HttpResponseMessage response = form == null
					? await client.GetAsync(uri).ConfigureAwait(false)
					: await client.PostAsync(uri, form.Content).ConfigureAwait(false))
				{
					data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}

		// No image decoder: the texture keeps what it holds.
		public void LoadImageIntoTexture(Texture2D texture)
		{
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}

		/// <summary>
		/// Empty: a fetch in progress keeps running, whereas Unity's Dispose aborts a download in
		/// progress.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
