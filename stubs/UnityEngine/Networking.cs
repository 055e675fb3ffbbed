// Stand-in for the engine's web requests (UnityEngine.Networking): UnityWebRequest, WWWForm, download and upload
// handlers, UnityWebRequestTexture. Requests are real HTTP through HttpClient, run on a task; the engine loop
// completes them on the frame after SendWebRequest (waiting for the answer there), so runs stay in order.
// The hosts that the code names are never called: ENGINE_WEB_HOSTS ("host1=http://127.0.0.1:PORT,host2=...") or
// ENGINE_WEB_SERVER (one base address for every host) sends them to the web stand-in (stubs/WebServer). A host
// with no such setting fails as an unreachable host would. file:// URLs and plain file paths read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        /// <summary> Only the local stand-ins are called, so no proxy. </summary>
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        /// <summary> The longest the loop waits for an answer when the request sets no timeout. </summary>
        const int defaultWaitSeconds = 30;

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        CancellationTokenSource cancel;
        UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        /// <summary> Seconds before the request is given up; 0 waits as long as the stand-in allows. </summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public float downloadProgress => isDone ? 1f : 0f;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] });

        public static UnityWebRequest Post(string uri, string postData, string contentType)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetResponseHeader(string name)
            => responseHeaders.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        /// <summary> Starts the request on a task; the loop completes it on the next frame. </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be reused");
            operation = new UnityWebRequestAsyncOperation(this);
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Task<Answer> task = Task.Run(() => get_Answer(cancel.Token));
            EngineLoop.Do_OnNextFrame(() => on_Answered(task));
            return operation;
        }

        public void Abort()
        {
            if (isDone || operation == null) return;
            cancel?.Cancel();
            do_Finish(new Answer { result = Result.ConnectionError, error = "Request aborted" });
        }

        public void Dispose()
        {
            cancel?.Cancel();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        class Answer
        {
            public Result result;
            public string error;
            public long code;
            public byte[] body;
            public Dictionary<string, string> headers = new Dictionary<string, string>();
        }

        void on_Answered(Task<Answer> task)
        {
            if (isDone) return;
            int wait = timeout > 0 ? timeout : defaultWaitSeconds;
            Answer answer = task.Wait(TimeSpan.FromSeconds(wait)) ? task.Result
                : new Answer { result = Result.ConnectionError, error = "Request timeout" };
            do_Finish(answer);
        }

        void do_Finish(Answer answer)
        {
            result = answer.result;
            error = answer.error;
            responseCode = answer.code;
            responseHeaders = answer.headers;
            if (answer.body != null) downloadHandler?.on_Received(answer.body);
            isDone = true;
            operation.Do_Complete();
        }

        async Task<Answer> get_Answer(CancellationToken token)
        {
            try
            {
                string file = Get_LocalFile(url);
                if (file != null)
                {
                    if (!File.Exists(file)) return new Answer { result = Result.ConnectionError, error = "Cannot connect to destination host" };
                    return new Answer { result = Result.Success, code = 200, body = await File.ReadAllBytesAsync(file, token) };
                }
                string target = Get_Target(url);
                if (target == null)
                    return new Answer { result = Result.ConnectionError, error = "Cannot resolve destination host" };

                using HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), target);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    if (!string.IsNullOrEmpty(uploadHandler.contentType))
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in requestHeaders)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }

                using HttpResponseMessage response = await client.SendAsync(message, token).ConfigureAwait(false);
                Answer answer = new Answer { code = (long)response.StatusCode, body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false) };
                foreach (var h in response.Headers.Concat(response.Content.Headers)) answer.headers[h.Key] = string.Join(", ", h.Value);
                if (response.IsSuccessStatusCode) answer.result = Result.Success;
                else
                {
                    answer.result = Result.ProtocolError;
                    answer.error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                }
                return answer;
            }
            catch (OperationCanceledException)
            {
                return new Answer { result = Result.ConnectionError, error = "Request timeout" };
            }
            catch (Exception e)
            {
                return new Answer { result = Result.ConnectionError, error = "Cannot connect to destination host: " + e.Message };
            }
        }

        /// <summary> The file that a file:// URL or a plain path names, or null for a web address. </summary>
        internal static string Get_LocalFile(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return new Uri(url).LocalPath;
            if (url.Contains("://")) return null;
            return Path.IsPathRooted(url) ? url : null;
        }

        /// <summary>
        /// The address actually called: a loopback URL as is, any other host sent to its ENGINE_WEB_HOSTS entry or to
        /// ENGINE_WEB_SERVER (path and query kept), or null when no setting names a stand-in for the host.
        /// </summary>
        internal static string Get_Target(string url)
        {
            Uri u = new Uri(url);
            if (u.IsLoopback) return url;
            string server = null;
            foreach (string entry in (Environment.GetEnvironmentVariable("ENGINE_WEB_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = entry.Split('=', 2);
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), u.Host, StringComparison.OrdinalIgnoreCase)) server = kv[1].Trim();
            }
            server ??= Environment.GetEnvironmentVariable("ENGINE_WEB_SERVER");
            if (string.IsNullOrEmpty(server)) return null;
            return server.TrimEnd('/') + u.PathAndQuery;
        }
    }

    /// <summary> What SendWebRequest returns: a coroutine can yield on it, and async code can await it. </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : INotifyCompletion
        {
            readonly UnityWebRequestAsyncOperation operation;
            internal Awaiter(UnityWebRequestAsyncOperation operation) { this.operation = operation; }
            public bool IsCompleted => operation.isDone;
            public UnityWebRequest GetResult() => operation.webRequest;
            public void OnCompleted(Action continuation)
            {
                if (operation.isDone) continuation();
                else operation.completed += _ => continuation();
            }
        }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] bytes;
        public bool isDone { get; private set; }
        public byte[] data => bytes;
        /// <summary> The body as UTF-8 text, without a byte order mark. </summary>
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        internal virtual void on_Received(byte[] body)
        {
            bytes = body;
            isDone = true;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;

        /// <summary> The image as a texture of its size (Texture2D.LoadImage), or null if the body is not an image. </summary>
        public Texture2D texture
        {
            get
            {
                if (tex != null || data == null) return tex;
                Texture2D loaded = new Texture2D(1, 1);
                if (loaded.LoadImage(data)) tex = loaded;
                return tex;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}

namespace UnityEngine
{
    /// <summary> Form fields for a POST, sent urlencoded. </summary>
    public class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
            fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value))));
    }
}
