using System;
using System.Net;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using quareTo.Classes.Util;
using quareTo.Droid.Renderers;
using quareTo.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(CustomWebViewRenderer))]

namespace quareTo.Droid.Renderers
{
    public class CustomWebViewRenderer : WebViewRenderer, ICustomWebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override FormsWebViewClient GetWebViewClient()
        {
            return new CustomWebViewClient(this);
        }

        public void ClearCookies()
        {
            CookieManager.Instance.RemoveAllCookies(null);
            CookieManager.Instance.Flush();
        }
    }

    /// <summary>
    /// Turns the portal's custom-scheme addresses (Constants) into messages from the Forms web
    /// view: "LoginRequired", "BackendError" with the error text, "RedirectToService" with the
    /// service code; an external address opens in the browser. Other addresses load as usual.
    /// </summary>
    public class CustomWebViewClient : FormsWebViewClient
    {
        private readonly CustomWebViewRenderer _renderer;

        public CustomWebViewClient(CustomWebViewRenderer renderer) : base(renderer)
        {
            _renderer = renderer;
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            var url = request.Url.ToString();
            var element = _renderer.Element;

            if (StartsWith(url, Constants.getServiceUrlRequiresLogin))
            {
                MessagingCenter.Send(element, "LoginRequired");
            }
            else if (StartsWith(url, Constants.getServiceUrlRedirectOnError))
            {
                var query = new Uri(url).DecodeQueryString();
                MessagingCenter.Send(element, "BackendError", query.Count > 0 ? query[0] : string.Empty);
            }
            else if (StartsWith(url, Constants.getRedirectToService))
            {
                MessagingCenter.Send(element, "RedirectToService", WebUtility.UrlDecode(url.Substring(Constants.getRedirectToService.Length)));
            }
            else if (StartsWith(url, Constants.getRedirectToExternalUrl))
            {
                Device.OpenUri(new Uri(WebUtility.UrlDecode(url.Substring(Constants.getRedirectToExternalUrl.Length))));
            }
            else
            {
                return base.ShouldOverrideUrlLoading(view, request);
            }
            return true;
        }

        public override void OnPageStarted(Android.Webkit.WebView view, string url, Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
            MessagingCenter.Send(_renderer.Element, "OnPageStarted", url);
        }

        private static bool StartsWith(string url, string prefix)
        {
            return !string.IsNullOrEmpty(prefix) && url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
