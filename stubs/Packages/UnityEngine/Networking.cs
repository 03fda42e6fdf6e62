// Stand-in for UnityEngine.Networking: UnityWebRequest and its handlers, handed on to System.Net.Http
// (file:// addresses read the file). The answer is taken on the main thread, as the player does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";

        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(new HttpClientHandler { AllowAutoRedirect = true });
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation operation;
        CancellationTokenSource abort;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) : this(uri.ToString(), method) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// chunkedTransfer, useHttpContinue and redirectLimit are stored but never read by the
        /// transfer, so setting them changes nothing, unlike in Unity; redirects follow the
        /// HttpClientHandler's own limit.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public bool isModifiable => operation == null;
        /// <summary>
        /// Stays 0 until the whole body has arrived and then becomes 1, so no partial progress is
        /// reported as it is in Unity.
        /// </summary>
        public float downloadProgress { get; private set; }
        public float uploadProgress => isDone ? 1f : 0f;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }

        /// <summary>
        /// Any name is stored, even after the request has been sent; Unity throws for headers it
        /// reserves and for changes once the request is no longer modifiable.
        /// </summary>
        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public string GetRequestHeader(string name) => headers.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;
        public void Abort() => abort?.Cancel();
        /// <summary>
        /// Only the cancellation source is disposed; the download, upload and certificate handlers
        /// are left alone whatever the disposeDownloadHandlerOnDispose,
        /// disposeUploadHandlerOnDispose and disposeCertificateHandlerOnDispose flags say, while
        /// Unity disposes them when those flags are set.
        /// </summary>
        public void Dispose() { abort?.Dispose(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call hands back the first operation, whereas Unity throws an
            // InvalidOperationException when a request is sent twice.
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation(this);
            abort = new CancellationTokenSource();
            if (timeout > 0) abort.CancelAfter(TimeSpan.FromSeconds(timeout));
            var token = abort.Token;
            Task.Run(() => Transfer(token)).ContinueWith(t =>
            {
                if (t.IsFaulted) Fail(Result.ConnectionError, t.Exception?.GetBaseException().Message);
                operation.CompleteOnMainThread();
            });
            return operation;
        }
        [Obsolete] public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        void Fail(Result r, string message)
        {
            result = r;
            error = message;
            isDone = true;
        }

        async Task Transfer(CancellationToken token)
        {
            if (url != null && url.StartsWith("file://"))
            {
                var path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (!File.Exists(path)) { Fail(Result.ConnectionError, "Cannot connect to destination host"); return; }
                responseCode = 200;
                Receive(File.ReadAllBytes(path));
                return;
            }
            if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out var address) || (address.Scheme != "http" && address.Scheme != "https"))
            {
                Fail(Result.ConnectionError, "Cannot resolve destination host");
                return;
            }
            using (var message = new HttpRequestMessage(new HttpMethod(method), address))
            {
                if (uploadHandler?.data != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    if (!string.IsNullOrEmpty(uploadHandler.contentType))
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
                        message.Content.Headers.Remove("Content-Type");
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
                    }
                    else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                uploadedBytes = (ulong)(uploadHandler?.data?.Length ?? 0);
                HttpResponseMessage response;
                try { response = await client.SendAsync(message, token); }
                catch (OperationCanceledException) { Fail(Result.ConnectionError, timeout > 0 ? "Request timeout" : "Request aborted"); return; }
                catch (HttpRequestException e) { Fail(Result.ConnectionError, e.InnerException?.Message ?? e.Message); return; }
                using (response)
                {
                    responseCode = (long)response.StatusCode;
                    responseHeaders = response.Headers.Concat(response.Content.Headers)
                        .GroupBy(h => h.Key).ToDictionary(g => g.Key, g => string.Join(",", g.First().Value), StringComparer.OrdinalIgnoreCase);
                    var body = method == kHttpVerbHEAD ? new byte[0] : await response.Content.ReadAsByteArrayAsync();
                    Receive(body);
                    if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; }
                }
            }
        }

        void Receive(byte[] body)
        {
            downloadedBytes = (ulong)body.Length;
            downloadProgress = 1f;
            result = Result.Success;
            try { downloadHandler?.Receive(body, this); }
            catch (Exception e) { result = Result.DataProcessingError; error = e.Message; }
            isDone = true;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Post(string uri, string postData) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? "")))
            { contentType = "application/x-www-form-urlencoded" });
        public static UnityWebRequest Post(string uri, WWWForm form) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data) { contentType = form.headers["Content-Type"] });
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public class CertificateHandler : IDisposable
    {
        /// <summary>
        /// Never called by the transfer, so certificates are checked only by HttpClient's default
        /// validation and an override here has no effect, unlike in Unity.
        /// </summary>
        protected virtual bool ValidateCertificate(byte[] certificateData) => true;
        public void Dispose() { }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] received;
        public bool isDone { get; private set; }
        public byte[] data => GetData();
        public string text => GetText();
        public string error { get; protected set; }
        protected virtual byte[] GetData() => received;
        protected virtual string GetText() => received == null ? null : Encoding.UTF8.GetString(received);
        internal virtual void Receive(byte[] body, UnityWebRequest request)
        {
            received = body;
            isDone = true;
        }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler.text;
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        /// <summary>
        /// Not read: an aborted transfer never reaches Receive, so no file is written that would
        /// need removing, and only responses below 400 are written at all.
        /// </summary>
        public bool removeFileOnAbort { get; set; }
        internal override void Receive(byte[] body, UnityWebRequest request)
        {
            if (request.responseCode < 400)
            {
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(path, body);
            }
            base.Receive(body, request);
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D result;
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture => result ?? (result = Make());
        Texture2D Make()
        {
            var t = new Texture2D(2, 2);
            if (data != null) t.LoadImage(data);
            return t;
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string source;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { source = url; }
        /// <summary>
        /// The downloaded bytes are ignored: each access makes a new clip named after the URL's
        /// file name with fixed values (44100 samples, 2 channels, 44100 Hz), and the audioType
        /// argument is dropped, while Unity decodes the downloaded audio.
        /// </summary>
        public AudioClip audioClip => AudioClip.Create(Path.GetFileNameWithoutExtension(source ?? "clip"), 44100, 2, 44100, false);
        public bool streamAudio { get; set; }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        /// <summary>
        /// Always 1, even before the request is sent.
        /// </summary>
        public float progress => 1f;
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => GetTexture(uri);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----program" + Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int value) => AddField(fieldName, value.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            multipart = true;
            fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)))));
                var body = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    Write("--" + boundary + "\r\n");
                    Write(f.fileName == null
                        ? $"Content-Disposition: form-data; name=\"{f.name}\"\r\n\r\n"
                        : $"Content-Disposition: form-data; name=\"{f.name}\"; filename=\"{f.fileName}\"\r\nContent-Type: {f.mime}\r\n\r\n");
                    body.Write(f.value, 0, f.value.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }

    /// <summary>The legacy WWW: a GET (or a POST with a form) whose answer the code polls or yields on.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;
        public WWW(string url)
        {
            request = Networking.UnityWebRequest.Get(url);
            request.SendWebRequest();
        }
        public WWW(string url, WWWForm form)
        {
            request = Networking.UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }
        public override bool keepWaiting => !isDone;
        public bool isDone => request.isDone;
        public string url => request.url;
        public string error => request.error;
        public string text => request.downloadHandler.text;
        public byte[] bytes => request.downloadHandler.data;
        public float progress => request.downloadProgress;
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (bytes != null) t.LoadImage(bytes); return t; } }
        public AudioClip GetAudioClip() => GetAudioClip(false);
        public AudioClip GetAudioClip(bool threeD) => AudioClip.Create(System.IO.Path.GetFileNameWithoutExtension(url), 44100, 2, 44100, false);
        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip(threeD);
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => GetAudioClip(threeD);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public void Dispose() => request.Dispose();
    }
}
