// Stand-in for Unity's WWW (headless): a real HTTP request on a background task; the address goes
// through Engine.Redirect (the setting GAME_SERVER). isDone turns true when the answer is in.
// Caching: nothing is kept between downloads, so no version is ever cached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient Http = new HttpClient();
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _headers = new Dictionary<string, string>();

		public string url { get; private set; }
		public bool isDone { get { return _done; } }
		public float progress { get { return _done ? 1f : 0f; } }
		public string error { get { return _done ? _error : null; } }
		public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
		public string text
		{
			get
			{
				if (!_done) return "";
				var s = Encoding.UTF8.GetString(_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public Dictionary<string, string> responseHeaders { get { return _done ? _headers : new Dictionary<string, string>(); } }
		public AssetBundle assetBundle { get { return null; } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Engine.Redirect(url));
			if (postData != null) request.Content = new ByteArrayContent(postData);
			Task.Run(() => Send(request));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		async Task Send(HttpRequestMessage request)
		{
			try {
				using (var response = await Http.SendAsync(request, _cancel.Token)) {
					_bytes = await response.Content.ReadAsByteArrayAsync();
					var headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					_headers = headers;
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				_error = e.GetBaseException().Message;
			}
			_done = true;
		}

		public void Dispose() { _cancel.Cancel(); }
	}

	public sealed class Caching
	{
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return false; }
	}
}
