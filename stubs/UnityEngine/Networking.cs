// Stand-in for the game engine's web requests (UnityWebRequest.Post of a WWWForm): real HTTP
// through HttpClient. To keep virtual time deterministic, SendWebRequest performs the request at
// once and hands back an operation that is already done, so a coroutine yielding it resumes next
// frame. A failed connection or a timeout sets error and isNetworkError, an HTTP status of 400 or
// more sets error and isHttpError; nothing throws.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine {
	// Fields, sent url-encoded.
	public class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
	}
}

namespace UnityEngine.Networking {
	public class DownloadHandler {
		public byte[] data { get; internal set; }
		public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class UnityWebRequest {
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		readonly string url;
		readonly HttpContent form;
		public int timeout;
		public DownloadHandler downloadHandler = new DownloadHandler();

		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }

		UnityWebRequest(string url, HttpContent form) { this.url = url; this.form = form; }
		public static UnityWebRequest Post(string url, WWWForm form) { return new UnityWebRequest(url, form.Content()); }

		public UnityWebRequestAsyncOperation SendWebRequest() {
			try {
				var req = new HttpRequestMessage(HttpMethod.Post, url) { Content = form };
				using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 100)))
				using (HttpResponseMessage res = client.Send(req, cts.Token)) {
					long code = (long)res.StatusCode;
					downloadHandler.data = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (code >= 400) {
						isHttpError = true;
						error = "HTTP/1.1 " + code + " " + res.ReasonPhrase;
					}
				}
			} catch (OperationCanceledException) {
				isNetworkError = true;
				error = "Request timeout";
			} catch (Exception e) {
				isNetworkError = true;
				error = "Cannot connect to destination host (" + e.Message + ")";
			}
			return new UnityWebRequestAsyncOperation();
		}
	}
}
