// Stand-in for Unity's WWW: real HTTP(S) through HttpClient in the background (POST when bytes are given, headers from
// the Hashtable), file:// reads; a coroutine that yields it resumes when isDone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IHostWait
	{
		static readonly HttpClient s_client = new HttpClient();
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		Texture2D m_texture;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { ReadFile(url); return; }
			var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (postData != null && (headers == null || !headers.ContainsKey("Content-Type")))
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			if (headers != null)
				foreach (DictionaryEntry h in headers) {
					string k = h.Key.ToString(), v = h.Value?.ToString() ?? "";
					if (!req.Headers.TryAddWithoutValidation(k, v) && req.Content != null) {
						req.Content.Headers.Remove(k);
						req.Content.Headers.TryAddWithoutValidation(k, v);
					}
				}
			Task.Run(() => Send(req));
		}

		async Task Send(HttpRequestMessage req)
		{
			try {
				using (HttpResponseMessage res = await s_client.SendAsync(req, m_cancel.Token)) {
					var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					hs["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (var h in res.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in res.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_bytes = await res.Content.ReadAsByteArrayAsync();
					m_headers = hs;
					if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			} catch (Exception e) {
				m_error = e is OperationCanceledException && m_cancel.IsCancellationRequested ? "aborted" : e.InnerException?.Message ?? e.Message;
			}
			m_done = true;
		}

		void ReadFile(string fileUrl)
		{
			string path = Uri.UnescapeDataString(fileUrl.Substring("file://".Length));
			if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1); // file:///C:/...
			try { m_bytes = File.ReadAllBytes(path); }
			catch (Exception e) { m_error = "Couldn't open file " + path + ": " + e.Message; }
			m_done = true;
		}

		public bool isDone { get { return m_done; } }
		bool IHostWait.HostDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_done ? m_headers : new Dictionary<string, string>(); } }
		// Images are not decoded: a blank 2x2 texture stands in for the downloaded picture.
		public Texture2D texture { get { return m_texture ?? (m_texture = new Texture2D(2, 2)); } }

		public void Dispose() { if (!m_done) m_cancel.Cancel(); }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return HttpUtility.UrlEncode(s, e); }
	}

	public sealed class AssetBundle : Object
	{
	}
}
