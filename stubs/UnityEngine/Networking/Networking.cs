// Stand-in for UnityEngine (not the engine): UnityWebRequest, WWW and WWWForm sending real HTTP through
// System.Net.Http. Hosts named in TG_HOST_REDIRECT ("host=127.0.0.1:port,...") are sent to the given address
// (HostRedirect.Rewrite, also used by the UnityHTTP stand-in). The request runs on a worker; its result is
// complete before isDone turns true, which a coroutine sees on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public static class HostRedirect
	{
		// "host=127.0.0.1:8080" keeps the URL's scheme; a value may give its own ("host=https://127.0.0.1:8443").
		public static string Rewrite(string url)
		{
			string map = Environment.GetEnvironmentVariable("TG_HOST_REDIRECT");
			Uri u;
			if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out u) || u.IsFile) return url;
			foreach (string pair in map.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int i = pair.IndexOf('=');
				if (i <= 0 || !string.Equals(pair.Substring(0, i).Trim(), u.Host, StringComparison.OrdinalIgnoreCase)) continue;
				string to = pair.Substring(i + 1).Trim();
				Uri target;
				if (!Uri.TryCreate(to.Contains("://") ? to : u.Scheme + "://" + to, UriKind.Absolute, out target)) return url;
				return new UriBuilder(u) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri.AbsoluteUri;
			}
			return url;
		}
	}

	// One exchange, shared by UnityWebRequest and WWW.
	internal class HttpExchange
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
		public byte[] data = new byte[0];
		public string error;
		public long status;
		public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public bool networkError;
		volatile bool m_Done;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		public bool done { get { return m_Done; } }

		public void Start(string url, string method, byte[] body, string contentType, IDictionary<string, string> requestHeaders, int timeoutSeconds)
		{
			// Unlike Unity, the URL first goes through HostRedirect, so a host listed in
			// TG_HOST_REDIRECT is contacted at the mapped address while url still reports the URL
			// as given.
			string target = HostRedirect.Rewrite(url);
			Task.Run(async () =>
			{
				try
				{
					Uri u = new Uri(target);
					if (u.IsFile) { data = File.ReadAllBytes(u.LocalPath); status = 0; return; }
					var msg = new HttpRequestMessage(new HttpMethod(method), u);
					if (body != null)
					{
						msg.Content = new ByteArrayContent(body);
						if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					foreach (var h in requestHeaders)
						if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
						{
							msg.Content.Headers.Remove(h.Key);
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					if (timeoutSeconds > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
					using (var resp = await s_Client.SendAsync(msg, m_Cancel.Token))
					{
						status = (long)resp.StatusCode;
						foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
						data = await resp.Content.ReadAsByteArrayAsync(m_Cancel.Token);
						if (status >= 400) error = "HTTP/1.1 " + status + " " + resp.ReasonPhrase;
					}
				}
				catch (OperationCanceledException) { networkError = true; error = m_Cancel.IsCancellationRequested ? "Request timeout" : "Request aborted"; }
				catch (Exception e) { networkError = true; error = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message; }
				finally { m_Done = true; }
			});
		}
		public void Abort() { m_Cancel.Cancel(); }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		public override bool isDone { get { return webRequest.isDone; } }
		/// <summary>
		/// Progress is 0.5 until the exchange ends and 1 after, with nothing between; Unity reports
		/// the share of bytes moved so far.
		/// </summary>
		public override float progress { get { return isDone ? 1 : 0.5f; } }
	}

	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data = new byte[0];
		public byte[] data { get { return m_Data; } }
		public string text { get { return Encoding.UTF8.GetString(m_Data); } }
		public bool isDone { get; internal set; }
		public void Dispose() { }
	}
	public class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; }
		public void Dispose() { }
	}
	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		HttpExchange m_Exchange;
		UnityWebRequestAsyncOperation m_Op;

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		/// <summary>
		/// chunkedTransfer is stored but never passed to the exchange, so it has no effect here; in
		/// Unity it chooses chunked upload.
		/// </summary>
		public bool chunkedTransfer { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public UnityWebRequest() : this(null, kHttpVerbGET) { }
		public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
		public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }
		// the string is sent URL-encoded as a form body, as Unity does
		public static UnityWebRequest Post(string uri, string postData)
		{
			return Form(uri, Encoding.UTF8.GetBytes(WWW.EscapeURL(postData)), "application/x-www-form-urlencoded");
		}
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var r = Form(uri, formData.data, null);
			foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
			r.uploadHandler.contentType = formData.headers["Content-Type"];
			return r;
		}
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			return Form(uri, Encoding.UTF8.GetBytes(WWWForm.Encode(formFields)), "application/x-www-form-urlencoded");
		}
		static UnityWebRequest Form(string uri, byte[] body, string contentType)
		{
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = contentType });
		}

		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
		public string GetRequestHeader(string name) { string v; return m_Headers.TryGetValue(name, out v) ? v : null; }
		public string GetResponseHeader(string name) { string v; return m_Exchange != null && m_Exchange.done && m_Exchange.headers.TryGetValue(name, out v) ? v : null; }
		public Dictionary<string, string> GetResponseHeaders() { return m_Exchange != null && m_Exchange.done ? new Dictionary<string, string>(m_Exchange.headers) : null; }

		public AsyncOperation Send() { return SendWebRequest(); }
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
			m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
			m_Exchange = new HttpExchange();
			byte[] body = uploadHandler != null ? uploadHandler.data : null;
			string ct = uploadHandler != null ? uploadHandler.contentType ?? "application/octet-stream" : null;
			m_Exchange.Start(url, method, body, ct, m_Headers, timeout);
			return m_Op;
		}
		public void Abort() { if (m_Exchange != null) m_Exchange.Abort(); }

		bool m_Collected;
		// the download handler is filled when the main thread first sees the request done
		public bool isDone
		{
			get
			{
				if (m_Exchange == null || !m_Exchange.done) return false;
				if (!m_Collected)
				{
					m_Collected = true;
					if (downloadHandler != null) { downloadHandler.m_Data = m_Exchange.data; downloadHandler.isDone = true; }
					EngineLoop.Post(() => m_Op.Complete());
				}
				return true;
			}
		}
		public bool isNetworkError { get { return isDone && m_Exchange.networkError; } }
		public bool isHttpError { get { return isDone && m_Exchange.status >= 400; } }
		public bool isError { get { return isNetworkError; } }
		public string error { get { return isDone ? m_Exchange.error : null; } }
		public long responseCode { get { return isDone ? m_Exchange.status : -1; } }
		/// <summary>
		/// Like the operation's progress, these jump from 0 to 1 only at the end; Unity reports
		/// partial progress while the body is moving.
		/// </summary>
		public float downloadProgress { get { return isDone ? 1 : 0; } }
		public float uploadProgress { get { return isDone ? 1 : 0; } }
		public ulong downloadedBytes { get { return isDone ? (ulong)m_Exchange.data.Length : 0; } }

		public void Dispose()
		{
			Abort();
			if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
			if (uploadHandler != null) uploadHandler.Dispose();
		}
	}

	public static class UnityWebRequestTexture
	{
		/// <summary>
		/// This returns a plain GET with a byte buffer, not Unity's texture download handler, so
		/// the request holds the raw image bytes and no decoded texture.
		/// </summary>
		public static UnityWebRequest GetTexture(string uri) { return UnityWebRequest.Get(uri); }
	}
}

namespace UnityEngine
{
	using UnityEngine.Networking;

	public class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<string[]> m_Files = new List<string[]>(); // per field: fileName, mimeType (null for plain fields)
		readonly string m_Boundary = "----UnityForm" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e) { m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? ""))); m_Files.Add(null); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
			m_Files.Add(new[] { fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream" });
		}
		bool Multipart { get { return m_Files.Any(f => f != null); } }

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded" } };
			}
		}

		// URL-encoded fields, or multipart once binary data has been added (as Unity)
		public byte[] data
		{
			get
			{
				if (!Multipart) return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.Value)))));
				var ms = new MemoryStream();
				Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				for (int i = 0; i < m_Fields.Count; i++)
				{
					string[] file = m_Files[i];
					w("--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Fields[i].Key + "\"");
					w(file != null ? "; filename=\"" + file[0] + "\"\r\nContent-Type: " + file[1] + "\r\n\r\n" : "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
					ms.Write(m_Fields[i].Value, 0, m_Fields[i].Value.Length);
					w("\r\n");
				}
				w("--" + m_Boundary + "--\r\n");
				return ms.ToArray();
			}
		}

		internal static string Encode(Dictionary<string, string> fields)
		{
			return string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)));
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly HttpExchange m_Exchange = new HttpExchange();
		Texture2D m_Texture;

		public WWW(string url) { this.url = url; m_Exchange.Start(url, "GET", null, null, new Dictionary<string, string>(), 0); }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string>()) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var h = new Dictionary<string, string>(headers ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
			string ct;
			if (!h.TryGetValue("Content-Type", out ct)) ct = "application/x-www-form-urlencoded";
			h.Remove("Content-Type");
			m_Exchange.Start(url, postData != null ? "POST" : "GET", postData, postData != null ? ct : null, h, 0);
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Exchange.done; } }
		public override bool keepWaiting { get { return !isDone; } }
		public float progress { get { return isDone ? 1 : 0; } }
		public float uploadProgress { get { return isDone ? 1 : 0; } }
		// as Unity's WWW: "404 Not Found" for an HTTP failure, the system message for a network one
		public string error { get { return !isDone ? null : m_Exchange.networkError || m_Exchange.error == null ? m_Exchange.error : m_Exchange.error.Substring("HTTP/1.1 ".Length); } }
		public byte[] bytes { get { return isDone ? m_Exchange.data : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_Exchange.data) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? new Dictionary<string, string>(m_Exchange.headers) : new Dictionary<string, string>(); } }
		public Texture2D texture { get { if (m_Texture == null) { m_Texture = new Texture2D(2, 2); LoadImageIntoTexture(m_Texture); } return m_Texture; } }
		/// <summary>
		/// This is the same readable texture that texture returns; Unity returns one whose pixels
		/// cannot be read back.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }
		/// <summary>
		/// Nothing is decoded: the clip carries only the URL as its name, with zero length, whereas
		/// Unity builds the clip from the downloaded audio.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD = false) { return new AudioClip { name = url }; }

		// a failed decode leaves Unity's 8x8 error texture
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (!isDone || !tex.LoadImage(m_Exchange.data))
			{
				tex.Resize(8, 8);
				Color[] px = new Color[64];
				for (int i = 0; i < 64; i++) px[i] = new Color(1, 0, 1);
				tex.SetPixels(px);
			}
		}
		public void Dispose() { m_Exchange.Abort(); }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s ?? ""); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s ?? ""); }
	}
}
