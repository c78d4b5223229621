// Stand-in for the game engine's web requests (UnityWebRequest, WWWForm): real HTTP through
// HttpClient. To keep virtual time deterministic, SendWebRequest performs the request at once and
// hands back an operation that is already done, so a coroutine yielding it resumes next frame. A
// failed connection or a timeout sets result/error (isNetworkError), an HTTP status of 400 or more
// sets isHttpError; nothing throws.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine {
	// Only fields: sent url-encoded; with binary data: sent as multipart/form-data.
	public class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) {
			files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}
		internal HttpContent Content() {
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			var m = new MultipartFormDataContent();
			foreach (var f in fields) m.Add(new StringContent(f.Value), f.Key);
			foreach (var f in files) {
				var b = new ByteArrayContent(f.Item2);
				b.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4);
				m.Add(b, f.Item1, f.Item3);
			}
			return m;
		}
	}
}

namespace UnityEngine.Networking {
	public class DownloadHandler {
		public byte[] data { get; internal set; }
		public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation {
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable {
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		public string url, method;
		public int timeout;
		public DownloadHandler downloadHandler = new DownloadHandler();
		HttpContent form;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError { get { return result == Result.ConnectionError; } }
		public bool isHttpError { get { return result == Result.ProtocolError; } }

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET"); }
		public static UnityWebRequest Post(string url, WWWForm form) { return new UnityWebRequest(url, "POST") { form = form.Content() }; }
		public static UnityWebRequest Post(string url, string postData) {
			var r = new UnityWebRequest(url, "POST");
			r.form = new StringContent(postData ?? "", Encoding.UTF8, "application/x-www-form-urlencoded");
			return r;
		}
		public void SetRequestHeader(string name, string value) { headers[name] = value; }

		public UnityWebRequestAsyncOperation SendWebRequest() {
			try {
				var req = new HttpRequestMessage(new HttpMethod(method), url);
				req.Content = form;
				foreach (var h in headers) {
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null) {
						req.Content.Headers.Remove("Content-Type");
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					} else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(100)))
				using (HttpResponseMessage res = client.Send(req, cts.Token)) {
					responseCode = (long)res.StatusCode;
					if (downloadHandler != null) downloadHandler.data = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (responseCode >= 400) {
						result = Result.ProtocolError;
						error = "HTTP/1.1 " + responseCode + " " + res.ReasonPhrase;
					} else result = Result.Success;
				}
			} catch (OperationCanceledException) {
				result = Result.ConnectionError;
				error = "Request timeout";
			} catch (Exception e) {
				result = Result.ConnectionError;
				error = "Cannot connect to destination host (" + e.Message + ")";
			}
			isDone = true;
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}

		public void Dispose() { }
	}
}
