// Stand-in for UnityEngine (Unity engine): WWW, WWWForm and UnityEngine.Networking (UnityWebRequest, download/upload handlers), real HTTP through one HttpClient (proxy from HTTP_PROXY).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>One HTTP exchange run by the shared HttpClient; polled by the frame loop.</summary>
	internal sealed class HttpJob
	{
		// The proxy is read from HTTP_PROXY at each request (a test may start a new server and point HTTP_PROXY at it).
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, Proxy = new EnvProxy() }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		sealed class EnvProxy : System.Net.IWebProxy
		{
			static string Current { get { return Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy"); } }
			public System.Net.ICredentials Credentials { get; set; }
			public Uri GetProxy(Uri destination) { return string.IsNullOrEmpty(Current) ? destination : new Uri(Current); }
			public bool IsBypassed(Uri host) { return string.IsNullOrEmpty(Current); }
		}
		/// <summary>Real time a poll waits for the answer, so a quick server answers within the same frame.</summary>
		const int pollWaitMs = 250;

		readonly Task task;
		public byte[] body = new byte[0];
		public long status;
		public string error;
		public bool networkError;
		public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

		public HttpJob(string method, string url, byte[] data, IEnumerable<KeyValuePair<string, string>> requestHeaders, int timeoutSeconds)
		{
			if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
			task = Run(method, url, data, requestHeaders?.ToArray() ?? new KeyValuePair<string, string>[0]);
		}

		async Task Run(string method, string url, byte[] data, KeyValuePair<string, string>[] requestHeaders)
		{
			try
			{
				var req = new HttpRequestMessage(new HttpMethod(method), url);
				if (data != null) req.Content = new ByteArrayContent(data);
				foreach (var h in requestHeaders)
				{
					if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						if (req.Content == null) req.Content = new ByteArrayContent(new byte[0]);
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (var resp = await client.SendAsync(req, cts.Token).ConfigureAwait(false))
				{
					status = (long)resp.StatusCode;
					headers["STATUS"] = "HTTP/" + resp.Version + " " + status + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
					body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					// Redirects are not followed, because the shared client has automatic
					// redirects turned off. A 3xx answer therefore ends here as an error, with its
					// own body. Unity follows redirects by default, up to the request's redirect
					// limit.
					if (status >= 300) error = status + " " + resp.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				networkError = true;
				error = cts.IsCancellationRequested ? "Request timeout" : "Request aborted";
			}
			catch (Exception e)
			{
				networkError = true;
				error = e.InnerException?.Message ?? e.Message;
			}
		}

		public bool Poll()
		{
			if (!task.IsCompleted) task.Wait(pollWaitMs);
			return task.IsCompleted;
		}

		public void Abort() { cts.Cancel(); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
		public Dictionary<string, string> headers
		{
			// The content type is always URL-encoded, and fields from AddBinaryData are decoded as
			// UTF-8 text into that body. Unity's form switches to multipart/form-data once binary
			// data is added.
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? ""))); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents)); }
		public byte[] data
		{
			get
			{
				return Encoding.ASCII.GetBytes(string.Join("&", fields.Select(f =>
					Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.Value)))));
			}
		}
	}

	/// <summary>A web request (GET, or POST with data); yield it in a coroutine until it is done.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly HttpJob job;
		bool done;
		public string url { get; private set; }

		public WWW(string url) { this.url = url; job = new HttpJob("GET", url, null, null, 0); }
		public WWW(string url, WWWForm form) { this.url = url; job = new HttpJob("POST", url, form.data, form.headers, 0); }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			job = new HttpJob(postData == null ? "GET" : "POST", url, postData, headers, 0);
		}

		string cacheKey;
		public bool isDone
		{
			get
			{
				if (done || !(done = job.Poll())) return done;
				if (cacheKey != null && job.error == null) Caching.MarkCached(url, cacheKey);
				return true;
			}
		}
		public override bool keepWaiting { get { return !isDone; } }
		/// <summary>
		/// Progress jumps from 0 to 1 only when the whole answer is in. Unity reports fractional
		/// progress while the transfer runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? job.error : null; } }
		public byte[] bytes { get { return isDone ? job.body : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? job.headers : new Dictionary<string, string>(); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2) { name = url }; t.LoadImage(bytes); return t; } }
		/// <summary>
		/// The clip only takes the URL as its name and the downloaded bytes are not read, unlike
		/// Unity, which builds the clip from the response.
		/// </summary>
		public AudioClip GetAudioClip() { return new AudioClip { name = url }; }
		public AssetBundle assetBundle { get { return isDone && job.error == null ? AssetBundle.FromBytes(url, bytes) : null; } }
		public void Dispose() { if (!done) job.Abort(); }

		/// <summary>
		/// Each call starts a new download, since the WWW(url) constructor always sends a request.
		/// Unity returns a cached copy when one exists for that version or hash.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url) { cacheKey = version.ToString() }; }
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url) { cacheKey = hash.ToString() }; }
		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace("+", " ")); }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] bytes;
		public byte[] data { get { return bytes; } }
		public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }
		public bool isDone { get; internal set; }
		internal virtual void Received(byte[] body) { bytes = body; isDone = true; }
		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) { return www.downloadHandler?.text; }
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D tex;
		public DownloadHandlerTexture() { }
		public DownloadHandlerTexture(bool readable) { }
		public Texture2D texture { get { return tex; } }
		internal override void Received(byte[] body)
		{
			base.Received(body);
			tex = new Texture2D(2, 2);
			tex.LoadImage(body);
		}
		public static Texture2D GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerTexture)?.texture; }
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] payload;
		public byte[] data { get { return payload; } }
		public string contentType { get; set; }
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		/// <summary>
		/// contentType stays null unless set, so no Content-Type header is sent. Unity's upload
		/// handler defaults it to application/octet-stream.
		/// </summary>
		public UploadHandlerRaw(byte[] data) { payload = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";
		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		HttpJob job;
		bool finished;

		public string url { get; set; }
		public string method { get; set; } = "GET";
		public int timeout { get; set; }
		public bool chunkedTransfer { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
		public static UnityWebRequest Post(string uri, string postData)
		{
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWW.EscapeURL(postData ?? ""))));
			r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
			return r;
		}
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
			foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
			return r;
		}
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			var f = new WWWForm();
			foreach (var kv in formFields) f.AddField(kv.Key, kv.Value);
			return Post(uri, f);
		}
		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
		public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }
		public static string EscapeURL(string s) { return WWW.EscapeURL(s); }
		public static string UnEscapeURL(string s) { return WWW.UnEscapeURL(s); }

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
		public string GetRequestHeader(string name) { return requestHeaders.TryGetValue(name, out var v) ? v : null; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var headers = new Dictionary<string, string>(requestHeaders);
			if (uploadHandler?.contentType != null && !headers.ContainsKey("Content-Type")) headers["Content-Type"] = uploadHandler.contentType;
			job = new HttpJob(method, url, uploadHandler?.payload, headers, timeout);
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			op.poll = () => isDone;
			return op;
		}
		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		public bool isDone
		{
			get
			{
				if (finished) return true;
				if (job == null || !job.Poll()) return false;
				finished = true;
				if (!job.networkError) downloadHandler?.Received(job.body);
				return true;
			}
		}
		public bool isNetworkError { get { return isDone && job.networkError; } }
		public bool isHttpError { get { return isDone && !job.networkError && job.status >= 400; } }
		public bool isModifiable { get { return job == null; } }
		public string error { get { return isDone && (job.networkError || job.status >= 400) ? job.error : null; } }
		public long responseCode { get { return isDone ? job.status : -1; } }
		public float downloadProgress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public ulong downloadedBytes { get { return isDone ? (ulong)job.body.Length : 0UL; } }
		public string GetResponseHeader(string name) { return isDone && job.headers.TryGetValue(name, out var v) ? v : null; }
		public Dictionary<string, string> GetResponseHeaders() { return isDone ? new Dictionary<string, string>(job.headers) : null; }
		public void Abort() { job?.Abort(); }
		public void Dispose() { if (!finished) job?.Abort(); }
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null); }
		public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return GetTexture(uri); }
	}

	public static class UnityWebRequestAssetBundle
	{
		/// <summary>
		/// Returns a plain buffer GET and ignores version and crc. Unity attaches an asset-bundle
		/// download handler.
		/// </summary>
		public static UnityWebRequest GetAssetBundle(string uri) { return UnityWebRequest.Get(uri); }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return UnityWebRequest.Get(uri); }
	}
}
