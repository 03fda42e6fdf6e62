// Stand-in for Vuplex 3D WebView: a web view that loads pages over HTTP (following redirects), keeps the
// page's URL, raises the load events (an error page finishes too; an unreachable host fails), and lays the
// page's form out as UI children (a Text with the title, an InputField per text input, a Button per submit)
// so that commands can fill it in and send it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Vuplex.WebView
{
    public enum ProgressChangeType { Started, Updated, Finished, Failed }

    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(ProgressChangeType type, float progress)
        {
            Type = type;
            Progress = progress;
        }
        public ProgressChangeType Type { get; }
        public float Progress { get; }
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value) { Value = value; }
        public T Value { get; }
    }

    public interface IWebView
    {
        string Url { get; }
        List<string> PageLoadScripts { get; }
        event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        event EventHandler<EventArgs<string>> MessageEmitted;
        void LoadUrl(string url);
        Task WaitForNextPageLoadToFinish();
    }

    /// <summary>The browser: one shared cookie jar, as a browser profile has.</summary>
    public static class Web
    {
        static CookieContainer cookies = new CookieContainer();
        static HttpClient client = NewClient();

        static Web() => UnityEngine.Host.Engine.Resetting += ClearAllData;

        static HttpClient NewClient() => new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, CookieContainer = cookies });

        internal static HttpClient Client => client;

        public static void ClearAllData()
        {
            cookies = new CookieContainer();
            client = NewClient();
        }
    }

    public static class StandaloneWebView
    {
        /// <summary>
        /// In this stub this does nothing and completes at once; in Vuplex it ends the browser
        /// process.
        /// </summary>
        public static Task TerminateBrowserProcess() => Task.CompletedTask;
    }

    /// <summary>The page of a CanvasWebViewPrefab.</summary>
    public class WebViewPage : IWebView
    {
        readonly CanvasWebViewPrefab owner;
        TaskCompletionSource<bool> nextLoad = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        int loads;

        internal WebViewPage(CanvasWebViewPrefab owner) { this.owner = owner; }

        public string Url { get; private set; } = "about:blank";
        /// <summary>
        /// No script runs in this stub. PageLoadScripts is only kept, and MessageEmitted is never
        /// raised. Vuplex instead runs these scripts on each page load and raises MessageEmitted
        /// when the page's JavaScript posts a message.
        /// </summary>
        public List<string> PageLoadScripts { get; } = new List<string>();
        public event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        public event EventHandler<EventArgs<string>> MessageEmitted;

        /// <summary>The page's text (HTML), as last loaded.</summary>
        public string Html { get; private set; } = "";

        public void LoadUrl(string url) => Navigate(url, null);

        internal async void Navigate(string url, HttpContent form)
        {
            try { await Load(url, form); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public Task WaitForNextPageLoadToFinish() => nextLoad.Task;

        async Task Load(string url, HttpContent form)
        {
            var load = ++loads;
            Raise(ProgressChangeType.Started, 0);
            var type = ProgressChangeType.Finished;
            string html = "", final = url;
            if (url != "about:blank")
            {
                try
                {
                    using (var response = form == null ? await Web.Client.GetAsync(url) : await Web.Client.PostAsync(url, form))
                    {
                        final = response.RequestMessage.RequestUri.OriginalString;
                        html = await response.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"WebView: {url}: {e.Message}");
                    type = ProgressChangeType.Failed;
                }
            }
            if (load != loads) return;
            Url = final;
            Html = html;
            owner.Layout(this);
            Raise(type, 1);
            var done = nextLoad;
            nextLoad = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            done.TrySetResult(true);
        }

        void Raise(ProgressChangeType type, float progress) => LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(type, progress));
    }

    public class CanvasWebViewPrefab : MonoBehaviour
    {
        readonly TaskCompletionSource<bool> initialized = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        WebViewPage page;
        GameObject view;

        public IWebView WebView => page;

        void Start()
        {
            page = new WebViewPage(this);
            initialized.TrySetResult(true);
        }

        public Task WaitUntilInitialized() => initialized.Task;

        /// <summary>Lays the page out: its title, and its first form's text fields and submit buttons.</summary>
        internal void Layout(WebViewPage loaded)
        {
            if (view != null) Destroy(view);
            view = new GameObject("Page");
            view.transform.SetParent(transform, false);
            var html = loaded.Html;
            var title = Regex.Match(html, @"<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            AddChild<Text>("Title").text = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value) : loaded.Url;

            var form = Regex.Match(html, @"<form\b([^>]*)>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!form.Success) return;
            var action = Attribute(form.Groups[1].Value, "action") ?? loaded.Url;
            var post = string.Equals(Attribute(form.Groups[1].Value, "method"), "post", StringComparison.OrdinalIgnoreCase);
            var target = new Uri(new Uri(loaded.Url), WebUtility.HtmlDecode(action)).OriginalString;
            var hidden = new List<KeyValuePair<string, string>>();
            var fields = new List<(string name, InputField input)>();
            foreach (Match input in Regex.Matches(form.Groups[2].Value, @"<(input|button)\b([^>]*)>", RegexOptions.IgnoreCase))
            {
                var attributes = input.Groups[2].Value;
                var kind = (Attribute(attributes, "type") ?? (input.Groups[1].Value.ToLowerInvariant() == "button" ? "submit" : "text")).ToLowerInvariant();
                var name = Attribute(attributes, "name");
                var value = WebUtility.HtmlDecode(Attribute(attributes, "value") ?? "");
                if (kind == "hidden" && name != null) hidden.Add(new KeyValuePair<string, string>(name, value));
                else if (kind == "submit")
                {
                    var button = AddChild<Button>(name ?? "submit");
                    button.onClick.AddListener(() =>
                    {
                        var values = hidden.Concat(fields.Select(f => new KeyValuePair<string, string>(f.name, f.input.text))).ToList();
                        if (name != null) values.Add(new KeyValuePair<string, string>(name, value));
                        Submit(loaded, target, post, values);
                    });
                }
                else if (name != null)
                {
                    var field = AddChild<InputField>(name);
                    field.text = value;
                    if (kind == "password") field.contentType = InputField.ContentType.Password;
                    fields.Add((name, field));
                }
            }
        }

        static void Submit(WebViewPage loaded, string target, bool post, List<KeyValuePair<string, string>> values)
        {
            if (post)
            {
                loaded.Navigate(target, new FormUrlEncodedContent(values));
                return;
            }
            var query = string.Join("&", values.Select(v => Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(v.Value)));
            loaded.Navigate(target.Split('?')[0] + "?" + query, null);
        }

        T AddChild<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(view.transform, false);
            return go.AddComponent<T>();
        }

        static string Attribute(string attributes, string name)
        {
            var m = Regex.Match(attributes, name + @"\s*=\s*(""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
            if (!m.Success) return null;
            return m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
        }
    }
}
