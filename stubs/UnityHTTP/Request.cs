// Stands in for UnityHTTP (andyburke/UnityHTTP): Request sends real HTTP on a worker thread and calls back on the main
// thread through the frame loop; hosts named in TG_HOST_REDIRECT go through HostRedirect. Called members only.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityHTTP
{
	/// <summary>
	/// Send runs the request on a background thread through one shared HttpClient and keeps either
	/// the response or the exception. It then sets isDone and posts the logging and the callback to
	/// the frame loop. A header that the request's own header collection rejects is moved onto the
	/// body's headers, or is dropped when there is no body.
	/// </summary>
	public class Response
	{
		public int status = 200;
		public string message = "OK";
		public byte[] bytes;

		public string Text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }
	}

	public class Request
	{
		public static bool LogAllRequests = false;
		public static bool VerboseLogging = false;

		static readonly HttpClient client = new HttpClient();

		public string method;
		public Uri uri;
		public byte[] bytes;
		public Response response;
		public Exception exception;
		public volatile bool isDone;

		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public Request(string method, string uri, byte[] bytes)
		{
			this.method = method;
			this.uri = new Uri(HostRedirect.Rewrite(uri));
			this.bytes = bytes;
		}

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public void Send(Action<Request> callback = null)
		{
			new Thread(() =>
			{
				try
				{
					var msg = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri);
					if (bytes != null)
						msg.Content = new ByteArrayContent(bytes);
					foreach (var h in headers)
						if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
						{
							msg.Content.Headers.Remove(h.Key);
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					using (var res = client.Send(msg))
					{
						var r = new Response { status = (int)res.StatusCode, message = res.ReasonPhrase };
						using (var ms = new System.IO.MemoryStream())
						{
							res.Content.ReadAsStream().CopyTo(ms);
							r.bytes = ms.ToArray();
						}
						response = r;
					}
				}
				catch (Exception e)
				{
					exception = e;
				}
				isDone = true;
				EngineLoop.Post(() =>
				{
					if (LogAllRequests)
						Debug.Log("NET: " + InfoString(VerboseLogging));
					if (callback != null)
						callback(this);
				});
			}) { IsBackground = true }.Start();
		}

		string InfoString(bool verbose)
		{
			string status = exception != null ? "exception " + exception.Message : response.status + " " + response.message;
			return status + " " + method.ToUpperInvariant() + " " + uri + (verbose && response != null ? "\n" + response.Text : "");
		}
	}
}
