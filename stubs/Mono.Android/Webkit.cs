// Stand-in for Android.Webkit: a web view that asks its WebViewClient before each navigation, GETs the
// address (cookies kept by CookieManager, redirects followed as new navigations through the client) and
// reports the page's start, end and errors to the client; about:blank is an empty page, as on a phone.
// No HTML is drawn or run; the page's title and links are kept so the device can show them and follow them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Webkit
{
    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8, UnsupportedScheme = -10 }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
    }

    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        bool IsRedirect { get; }
        bool HasGesture { get; }
        string Method { get; }
    }

    class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public Android.Net.Uri Url { get; set; }
        public bool IsForMainFrame => true;
        public bool IsRedirect { get; set; }
        public bool HasGesture { get; set; }
        public string Method => "GET";
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(ClientError code, string description) { ErrorCode = code; Description = description; }

        public ClientError ErrorCode { get; }
        public string Description { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        /// <summary>Android's default hands the address to the older overload, which lets the web view load it.</summary>
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            if (request.IsForMainFrame)
                OnReceivedError(view, error.ErrorCode, error.Description, request.Url.ToString());
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        /// <summary>A page asked for the microphone or camera; Android's default refuses.</summary>
        public virtual void OnPermissionRequest(PermissionRequest request) => request.Deny();
    }

    public class PermissionRequest : Java.Lang.Object
    {
        public const string ResourceAudioCapture = "android.webkit.resource.AUDIO_CAPTURE";

        readonly string[] resources;

        internal PermissionRequest(string[] resources) { this.resources = resources; }

        public string[] GetResources() => resources;
        public void Grant(string[] resources) => Phone.Record("web page granted " + string.Join(", ", resources));
        public void Deny() => Phone.Record("web page denied " + string.Join(", ", resources));
    }

    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    /// <summary>The cookies every web view of the device sends and keeps.</summary>
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        internal CookieContainer Cookies { get; private set; } = new CookieContainer();

        public void RemoveAllCookie() => Cookies = new CookieContainer();

        public void RemoveAllCookies(IValueCallback callback)
        {
            RemoveAllCookie();
            callback?.OnReceiveValue(null);
        }

        /// <summary>The cookies are kept in memory for the device's lifetime, so there is nothing to write.</summary>
        public void Flush() { }
    }

    public class WebView : Android.Views.ViewGroup
    {
        readonly List<string> history = new List<string>();
        int index = -1;
        WebViewClient client = new WebViewClient();
        CancellationTokenSource loading;

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public WebChromeClient ChromeClient { get; private set; }
        public string Url { get; private set; }
        public string Title { get; private set; }
        public IReadOnlyList<string> Links { get; private set; } = new string[0];

        public static bool WebContentsDebuggingEnabled { get; private set; }

        public static void SetWebContentsDebuggingEnabled(bool enabled) => WebContentsDebuggingEnabled = enabled;

        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void SetWebChromeClient(WebChromeClient client) => ChromeClient = client;

        public bool CanGoBack() => index > 0;

        public void GoBack()
        {
            if (CanGoBack())
                Fetch(history[--index], false);
        }

        public void Reload()
        {
            if (Url != null)
                Fetch(Url, false);
        }

        public void StopLoading() => loading?.Cancel();

        /// <summary>Loads an address as a navigation the client may take over.</summary>
        public void LoadUrl(string url) => Navigate(url, false, false);

        /// <summary>The user taps a link to url on the page.</summary>
        public void FollowLink(string url) => Navigate(url, false, true);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            StopLoading();
            var url = baseUrl ?? "about:blank";
            Started(url, false);
            Show(url, data);
        }

        void Navigate(string url, bool redirect, bool gesture)
        {
            var request = new WebResourceRequest { Url = Android.Net.Uri.Parse(url), IsRedirect = redirect, HasGesture = gesture };
            if (!client.ShouldOverrideUrlLoading(this, request))
                Fetch(url, !redirect, redirect);
        }

        void Started(string url, bool newEntry, bool redirect = false)
        {
            if (newEntry)
            {
                history.RemoveRange(index + 1, history.Count - index - 1);
                history.Add(url);
                index++;
            }
            else if (redirect && index >= 0)
                history[index] = url;
            Url = url;
            client.OnPageStarted(this, url, null);
        }

        void Show(string url, string html)
        {
            Title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            System.Uri.TryCreate(url, UriKind.Absolute, out var page);
            Links = Regex.Matches(html, "href=(?:[\"']([^\"']+)[\"']|([^\\s\"'>]+))", RegexOptions.IgnoreCase)
                .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value + m.Groups[2].Value))
                .Select(href => page != null && !Regex.IsMatch(href, "^[A-Za-z][A-Za-z0-9+.-]*:") && System.Uri.TryCreate(page, href, out var u) ? u.ToString() : href)
                .ToList();
            client.OnPageFinished(this, url);
        }

        void Fetch(string url, bool newEntry, bool redirect = false)
        {
            StopLoading();
            var cts = loading = new CancellationTokenSource();
            Started(url, newEntry, redirect);
            if (cts.IsCancellationRequested)
                return;
            if (url == "about:blank")
            {
                Phone.Post(() =>
                {
                    if (!cts.IsCancellationRequested)
                        Show(url, "");
                });
                return;
            }
            Phone.Track(async () =>
            {
                try
                {
                    var uri = new System.Uri(url);
                    if (uri.Scheme != "http" && uri.Scheme != "https")
                        throw new NotSupportedException("net::ERR_UNKNOWN_URL_SCHEME");
                    using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = CookieManager.Instance.Cookies });
                    using var response = await http.GetAsync(uri, cts.Token);
                    var html = await response.Content.ReadAsStringAsync(cts.Token);
                    var location = response.Headers.Location;
                    Phone.Post(() =>
                    {
                        if (cts.IsCancellationRequested)
                            return;
                        if ((int)response.StatusCode / 100 == 3 && location != null)
                            Navigate(new System.Uri(uri, location).ToString(), true, false);
                        else
                            Show(url, html);
                    });
                }
                catch (OperationCanceledException) when (cts.IsCancellationRequested)
                {
                }
                catch (Exception e)
                {
                    var code = e is NotSupportedException ? ClientError.UnsupportedScheme : e is TaskCanceledException ? ClientError.Timeout : ClientError.Connect;
                    Phone.Post(() =>
                    {
                        if (cts.IsCancellationRequested)
                            return;
                        Title = null;
                        Links = new string[0];
                        client.OnReceivedError(this, new WebResourceRequest { Url = Android.Net.Uri.Parse(url) }, new WebResourceError(code, e.Message));
                        client.OnPageFinished(this, url);
                    });
                }
            });
        }
    }
}
