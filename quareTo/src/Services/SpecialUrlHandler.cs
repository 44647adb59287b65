using System;
using System.Linq;
using System.Net;
using quareTo.Classes.Util;
using quareTo.Extensions;
using quareTo.Views;
using Xamarin.Forms;

namespace quareTo.Services
{
    /// <summary>
    /// Tells apart the addresses that web pages lead to: downloads, the two-factor outcome pages,
    /// the portal's own web-mobile pages and the custom-scheme links, all as set in Constants.
    /// </summary>
    public static class SpecialUrlHandler
    {
        public static bool IsDownloadUrl(this string url)
        {
            return Matches(url, Constants.getServiceUrlDownloadPattern) || Matches(url, Constants.getFormsServerDownloadPattern);
        }

        public static bool IsValidTwoFA(string url)
        {
            return StartsWith(url, Constants.TWO_FACTOR_AUTH_SUCCESS_PAGE);
        }

        public static bool IsRejectTwoFA(string url)
        {
            return StartsWith(url, Constants.TWO_FACTOR_AUTH_REJECT_PAGE);
        }

        /// <summary>
        /// Takes a link into the portal's web-mobile site or through the app's custom scheme, which
        /// opens no further page: a download is handed to the platform, a service link opens that
        /// service, an external or web-mobile address opens in the browser. Returns false for any
        /// other link, which the caller opens in a page of its own.
        /// </summary>
        public static bool HandleWebMobileLink(string url)
        {
            if (url.IsDownloadUrl())
            {
                var query = new Uri(url).DecodeQueryString();
                var fileName = query.Get("filename")?.Trim() ?? "dokument.pdf";
                DependencyService.Get<IDownloadHandler>().Download(url, fileName, query.Get("mimetype") ?? "application/pdf");
                return true;
            }
            if (StartsWith(url, Constants.getRedirectToService))
            {
                var app = (App)Application.Current;
                var serviceCode = WebUtility.UrlDecode(url.Substring(Constants.getRedirectToService.Length));
                app.MainPage.SendMessage<Page>("Navigation", new ServicesCatalogWebView(app.AppViewModel, serviceCode));
                return true;
            }
            if (StartsWith(url, Constants.getRedirectToExternalUrl))
            {
                Device.OpenUri(new Uri(WebUtility.UrlDecode(url.Substring(Constants.getRedirectToExternalUrl.Length))));
                return true;
            }
            var webMobileLinks = (Constants.WEB_MOBILE_BASE_LINKS ?? string.Empty)
                .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (webMobileLinks.Any(link => StartsWith(url, link)))
            {
                Device.OpenUri(new Uri(url));
                return true;
            }
            return false;
        }

        private static bool StartsWith(string url, string prefix)
        {
            return !string.IsNullOrEmpty(prefix) && url != null && url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Matches(string url, string pattern)
        {
            return !string.IsNullOrEmpty(pattern) && url != null && url.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
