// Stand-in for UnityEngine.Networking: a web request doing real HTTP with HttpClient. HostMap (or
// the environment variable STANDIN_HOST_MAP, "host=url;host2=url2") sends a named host to a local
// address, so no run calls an outside address; offline (Application.internetReachability) it fails
// at once as a network error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public partial class UploadHandlerRaw
	{
		internal readonly byte[] data;
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public partial class DownloadHandlerBuffer
	{
		public byte[] data { get; internal set; }
		public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
	}

	public partial class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequest request;
		public override bool isDone { get { return request.isDone; } }
	}

	public partial class UnityWebRequest
	{
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();
		private static readonly HttpClient client = new HttpClient();
		private static readonly List<Task> pending = new List<Task>();
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		private Dictionary<string, string> responseHeaders;
		private Task task;

		public string url, method;
		public int timeout;
		public UploadHandlerRaw uploadHandler;
		public DownloadHandlerBuffer downloadHandler;
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return responseCode >= 400; } }
		public bool isDone { get { return task != null && task.IsCompleted; } }

		static UnityWebRequest()
		{
			foreach (string pair in (Environment.GetEnvironmentVariable("STANDIN_HOST_MAP") ?? "").Split(';').Where(p => p.Contains("=")))
				HostMap[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
		}

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public void SetRequestHeader(string name, string value) { headers[name] = value; }

		public Dictionary<string, string> GetResponseHeaders() { return responseHeaders; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			task = Application.internetReachability == NetworkReachability.NotReachable
				? Task.FromResult(Fail("Cannot resolve destination host"))
				: Task.Run(Send);
			lock (pending) pending.Add(task);
			return new UnityWebRequestAsyncOperation { request = this };
		}

		private bool Fail(string message)
		{
			isNetworkError = true;
			error = message;
			return false;
		}

		private async Task Send()
		{
			var uri = new Uri(url);
			string mapped;
			if (HostMap.TryGetValue(uri.Host, out mapped)) uri = new Uri(mapped.TrimEnd('/') + uri.PathAndQuery);
			var message = new HttpRequestMessage(new HttpMethod(method), uri);
			if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
			foreach (var h in headers)
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			try
			{
				// A timeout of zero or less gives 100 seconds in this stub, unlike Unity, where a
				// timeout of zero means the request never times out.
				using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 100)))
				{
					HttpResponseMessage response = await client.SendAsync(message, cts.Token);
					responseCode = (long)response.StatusCode;
					responseHeaders = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => string.Join(",", h.Value));
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					if (downloadHandler != null) downloadHandler.data = body;
					if (isHttpError) error = "HTTP/1.1 " + responseCode;
				}
			}
			catch (Exception e) { Fail(e is TaskCanceledException ? "Request timeout" : e.Message); }
		}

		/// <summary>The frame loop waits for requests in flight, so a response lands on the next frame.</summary>
		internal static void AwaitPending()
		{
			Task[] tasks;
			lock (pending) { tasks = pending.ToArray(); pending.Clear(); }
			if (tasks.Length > 0) Task.WaitAll(tasks);
		}
	}
}
