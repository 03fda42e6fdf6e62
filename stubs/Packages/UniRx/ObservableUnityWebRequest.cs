// Stand-in for UniRx's ObservableUnityWebRequest: GET requests as observables (one value, then completion), over System.Net.Http or from a local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Host;

namespace UniRx
{
    public static class ObservableUnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>The body of a GET as text (UTF-8 unless the response names its charset).</summary>
        public static IObservable<string> GetAsObservable(string url, Dictionary<string, string> requestHeaders = null, IProgress<float> progress = null) =>
            new Request<string>(url, requestHeaders, progress, (bytes, charset) => Decode(bytes, charset));

        /// <summary>The body of a GET as bytes.</summary>
        public static IObservable<byte[]> GetBytesAsObservable(string url, Dictionary<string, string> requestHeaders = null, IProgress<float> progress = null) =>
            new Request<byte[]>(url, requestHeaders, progress, (bytes, charset) => bytes);

        static string Decode(byte[] bytes, string charset)
        {
            var encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(charset))
            {
                try { encoding = Encoding.GetEncoding(charset.Trim('"')); }
                catch (ArgumentException) { }
            }
            return encoding.GetString(bytes);
        }

        /// <summary>A cold observable: every subscription sends its own request. Its notifications and progress reach the main thread between frames.</summary>
        sealed class Request<T> : IObservable<T>
        {
            readonly string url;
            readonly Dictionary<string, string> headers;
            readonly IProgress<float> progress;
            readonly Func<byte[], string, T> convert;

            public Request(string url, Dictionary<string, string> headers, IProgress<float> progress, Func<byte[], string, T> convert)
            {
                this.url = url;
                this.headers = headers;
                this.progress = progress;
                this.convert = convert;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                if (observer == null) throw new ArgumentNullException(nameof(observer));
                var subscription = new Subscription();
                Task.Run(() => Fetch(subscription)).ContinueWith(t =>
                {
                    var error = t.Exception != null ? (Exception)t.Exception.GetBaseException() : null;
                    var result = t.Exception == null ? t.Result : default;
                    OnMainThread(() =>
                    {
                        if (subscription.Disposed) return;
                        if (error != null)
                        {
                            observer.OnError(error);
                            return;
                        }
                        progress?.Report(1f);
                        observer.OnNext(result);
                        observer.OnCompleted();
                    });
                });
                return subscription;
            }

            async Task<T> Fetch(Subscription subscription)
            {
                if (TryLocalPath(url, out var path))
                    return convert(await File.ReadAllBytesAsync(path).ConfigureAwait(false), null);

                using var message = new HttpRequestMessage(HttpMethod.Get, url);
                if (headers != null)
                    foreach (var pair in headers)
                        if (!message.Headers.TryAddWithoutValidation(pair.Key, pair.Value))
                            message.Content?.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                // Disposing the subscription doesn't abort the HTTP request in this stub: the read
                // loop below stops only at its next chunk, and a local file is still read to the
                // end. UniRx's web observables stop the underlying request when the subscription
                // is disposed.
                using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                var total = response.Content.Headers.ContentLength ?? -1;
                using var body = new MemoryStream();
                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        if (subscription.Disposed) throw new OperationCanceledException();
                        body.Write(buffer, 0, read);
                        if (progress != null && total > 0)
                        {
                            var fraction = (float)body.Length / total;
                            OnMainThread(() => { if (!subscription.Disposed) progress.Report(fraction); });
                        }
                    }
                }
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: GET {url}\n{Encoding.UTF8.GetString(body.ToArray())}");
                return convert(body.ToArray(), response.Content.Headers.ContentType?.CharSet);
            }
        }

        sealed class Subscription : IDisposable
        {
            public volatile bool Disposed;
            public void Dispose() => Disposed = true;
        }

        /// <summary>A file:// address, or a plain path that names an existing file.</summary>
        static bool TryLocalPath(string url, out string path)
        {
            path = null;
            if (string.IsNullOrEmpty(url)) return false;
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile)
            {
                path = uri.LocalPath;
                return true;
            }
            if (url.Contains("://")) return false;
            path = url;
            return File.Exists(path) || Path.IsPathRooted(path);
        }

        static void OnMainThread(Action action)
        {
            if (Engine.IsRunning) Engine.Post(action);
            else action();
        }
    }
}
