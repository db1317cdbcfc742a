// Stand-in for Unity's WWW and WWWForm: real HTTP with HttpClient on a background task (GET, or POST with a body and headers);
// file:// urls and plain paths read the file. A coroutine waits on it with `yield return www` (keepWaiting until isDone).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None, UseCookies = false, AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _isDone;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		bool _disposed;

		public string url { get; }
		public bool isDone => _isDone;
		public override bool keepWaiting => !_isDone;
		public float progress => _isDone ? 1f : 0f;
		public float uploadProgress => _isDone ? 1f : 0f;
		public int bytesDownloaded => _isDone ? _bytes.Length : 0;
		/// <summary>Null on success; the message on a failed connection or an HTTP error status ("404 Not Found").</summary>
		public string error => _isDone ? _error : null;
		public byte[] bytes => _isDone ? _bytes : new byte[0];
		public string text
		{
			get
			{
				if (!_isDone) return "";
				var b = _bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}
		public Dictionary<string, string> responseHeaders => _isDone ? _responseHeaders : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public Texture2D textureNonReadable => texture;
		public AudioClip GetAudioClip() => AudioClip.Create(url, 0, 1, 44100, false);
		public AudioClip GetAudioClip(bool threeD) => GetAudioClip();
		public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip();

		public WWW(string url) { this.url = url; Start(HttpMethod.Get, null, null); }
		public WWW(string url, WWWForm form) { this.url = url; Start(HttpMethod.Post, form.data, form.headers); }
		public WWW(string url, byte[] postData) { this.url = url; Start(postData == null ? HttpMethod.Get : HttpMethod.Post, postData, null); }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { this.url = url; Start(postData == null ? HttpMethod.Get : HttpMethod.Post, postData, headers); }

		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);

		void Start(HttpMethod method, byte[] body, Dictionary<string, string> headers)
		{
			var hdrs = headers == null ? null : new Dictionary<string, string>(headers);
			Engine.AddPending(Task.Run(async () =>
			{
				try
				{
					if (IsFile(url, out string path)) ReadFile(path);
					else await Send(method, body, hdrs);
				}
				catch (OperationCanceledException) { _error = "Request aborted"; }
				catch (HttpRequestException e) { _error = e.InnerException?.Message ?? e.Message; }
				catch (Exception e) { _error = e.Message; }
				finally { _isDone = true; }
			}));
		}

		static bool IsFile(string url, out string path)
		{
			path = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { path = Uri.UnescapeDataString(url.Substring(7)); return true; }
			if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) { int i = url.IndexOf("!/"); path = i >= 0 ? Path.Combine(Application.streamingAssetsPath, url.Substring(i + 2).Replace("assets/", "")) : url; return true; }
			return !url.Contains("://");
		}

		void ReadFile(string path)
		{
			if (!File.Exists(path)) { _error = "Couldn't open file " + path; return; }
			_bytes = File.ReadAllBytes(path);
		}

		async Task Send(HttpMethod method, byte[] body, Dictionary<string, string> headers)
		{
			using var req = new HttpRequestMessage(method, url);
			if (body != null)
			{
				req.Content = new ByteArrayContent(body);
				if (headers == null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (var kv in headers)
				{
					if (kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) { req.Content.Headers.Remove(kv.Key); req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value); } }
					else req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
				}
			using var res = await _client.SendAsync(req, _cancel.Token);
			_bytes = await res.Content.ReadAsByteArrayAsync(_cancel.Token);
			var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var h in res.Headers) rh[h.Key] = string.Join(", ", h.Value);
			foreach (var h in res.Content.Headers) rh[h.Key] = string.Join(", ", h.Value);
			rh["STATUS"] = string.Format("HTTP/{0}.{1} {2} {3}", res.Version.Major, res.Version.Minor, (int)res.StatusCode, res.ReasonPhrase);
			_responseHeaders = rh;
			if ((int)res.StatusCode >= 400) _error = string.Format("{0} {1}", (int)res.StatusCode, res.ReasonPhrase);
		}

		public void Dispose()
		{
			if (_disposed) return;
			_disposed = true;
			if (!_isDone) _cancel.Cancel();
		}

		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
		public static string EscapeURL(string s, Encoding e) => s == null ? null : WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => s == null ? null : WebUtility.UrlDecode(s);
		public static string UnEscapeURL(string s, Encoding e) => UnEscapeURL(s);
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> _fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<(string field, byte[] data, string fileName, string mime)> _files = new List<(string, byte[], string, string)>();
		readonly string _boundary = "standin-" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
		public void AddField(string fieldName, string value, Encoding e) => _fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? "")));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, fieldName + ".dat", "application/octet-stream");
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => _files.Add((fieldName, contents, fileName, mimeType));

		public Dictionary<string, string> headers => new Dictionary<string, string>
		{
			{ "Content-Type", _files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + _boundary + "\"" }
		};

		public byte[] data
		{
			get
			{
				if (_files.Count == 0)
					return Encoding.ASCII.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.Value)))));
				var ms = new MemoryStream();
				void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in _fields) { W("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n"); ms.Write(f.Value, 0, f.Value.Length); W("\r\n"); }
				foreach (var f in _files) { W("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.field + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n"); ms.Write(f.data, 0, f.data.Length); W("\r\n"); }
				W("--" + _boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
