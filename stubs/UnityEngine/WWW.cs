// Stand-in for Unity's WWW (headless): a real HTTP request on a background task; the address goes
// through Engine.Redirect (the setting GAME_SERVER). isDone turns true when the answer is in.
// Caching: LoadFromCacheOrDownload keeps each version of a file under GAME_DATA_DIR/Cache and reads it
// from there again; a CRC other than 0 that differs from the data's CRC-32 is an error and drops the
// cached copy. assetBundle reads the answer as a bundle file (see AssetBundle).
using System;
using System.Collections.Generic;
using System.IO;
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
		/// <summary>
		/// Only 0 or 1 is ever reported, whereas Unity's WWW reports the fraction downloaded so
		/// far.
		/// </summary>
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
		AssetBundle _bundle;
		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle == null && _done && _error == null)
					try { _bundle = AssetBundle.FromBytes(_bytes); } catch (InvalidDataException) { }
				return _bundle;
			}
		}

		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Engine.Redirect(url));
			if (postData != null) request.Content = new ByteArrayContent(postData);
			Task.Run(() => Send(request));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, Caching.PathOf(url, version), crc); }

		WWW(string url, string cacheFile, uint crc)
		{
			this.url = url;
			Action check = () => {
				if (_error == null && crc != 0 && System.IO.Hashing.Crc32.HashToUInt32(_bytes) != crc) {
					_error = "CRC mismatch";
					_bytes = new byte[0];
					File.Delete(cacheFile);
				}
			};
			if (File.Exists(cacheFile)) {
				_bytes = File.ReadAllBytes(cacheFile);
				check();
				_done = true;
				return;
			}
			Task.Run(() => Send(new HttpRequestMessage(HttpMethod.Get, Engine.Redirect(url)), () => {
				if (_error != null) return;
				Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
				File.WriteAllBytes(cacheFile, _bytes);
				check();
			}));
		}

		async Task Send(HttpRequestMessage request, Action after = null)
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
			if (after != null) after();
			_done = true;
		}

		public void Dispose() { _cancel.Cancel(); }
	}

	public sealed class Caching
	{
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return url != null && File.Exists(PathOf(url, version)); }

		internal static string PathOf(string url, int version)
		{
			var hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(url));
			return Path.Combine(Engine.DataDir, "Cache", Convert.ToHexString(hash) + "_" + version);
		}
	}
}
