// Stands in for the Unity engine: UnityEngine.WWW. A real download (HttpClient; file:// URLs read the file) that starts
// when made; a coroutine that yields it goes on once isDone.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		private static readonly HttpClient _client = new HttpClient();

		private readonly Task _download;
		private byte[] _bytes = new byte[0];
		private string _error;

		public WWW(string url)
		{
			this.url = url;
			_download = Download(() => new HttpRequestMessage(HttpMethod.Get, url));
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			_download = Download(() =>
			{
				HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
				request.Content = new ByteArrayContent(postData);
				if (headers != null)
				{
					foreach (DictionaryEntry header in headers)
					{
						string name = header.Key.ToString();
						string value = header.Value == null ? string.Empty : header.Value.ToString();
						if (!request.Headers.TryAddWithoutValidation(name, value))
							request.Content.Headers.TryAddWithoutValidation(name, value);
					}
				}
				return request;
			});
		}

		public string url { get; private set; }

		public bool isDone { get { return _download.IsCompleted; } }

		// Null when the download succeeded; else what went wrong, e.g. "404 Not Found".
		public string error
		{
			get { Wait(); return _error; }
		}

		public byte[] bytes
		{
			get { Wait(); return _bytes; }
		}

		public string text
		{
			get { Wait(); return Encoding.UTF8.GetString(_bytes); }
		}

		// Sizes the texture to the downloaded PNG or JPEG (nothing is drawn, so the pixels are not kept); anything
		// else gives Unity's 8x8 "no image" texture.
		public void LoadImageIntoTexture(Texture2D tex)
		{
			byte[] data = bytes;
			int width = 8;
			int height = 8;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
			}
			else if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				// Walk the JPEG segments to the start-of-frame marker that holds the size.
				int pos = 2;
				while (pos + 9 < data.Length && data[pos] == 0xFF)
				{
					byte marker = data[pos + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = BigEndian(data, pos + 5, 2);
						width = BigEndian(data, pos + 7, 2);
						break;
					}
					pos += 2 + BigEndian(data, pos + 2, 2);
				}
			}
			tex.width = width;
			tex.height = height;
		}

		private static int BigEndian(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
				value = (value << 8) | data[offset + i];
			return value;
		}

		private void Wait()
		{
			_download.Wait();
		}

		// A bad URL shows as the error, as any other failed download.
		private async Task Download(Func<HttpRequestMessage> makeRequest)
		{
			HttpRequestMessage request = null;
			try
			{
				request = makeRequest();
				if (request.RequestUri.IsFile)
				{
					_bytes = await File.ReadAllBytesAsync(request.RequestUri.LocalPath).ConfigureAwait(false);
					return;
				}
				using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				if (request != null)
					request.Dispose();
			}
		}
	}
}
