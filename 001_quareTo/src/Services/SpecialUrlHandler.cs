using System;
using System.Linq;
using System.Net;
using quareTo.Classes.Util;
using quareTo.Extensions;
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
        /// Returns false for a page of the portal's web-mobile site, which the caller opens in the
        /// app. Anything else is dealt with here: a download is handed to the platform, an external
        /// link (direct or through the custom scheme) opens in the browser.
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
            if (StartsWith(url, Constants.getRedirectToExternalUrl))
            {
                Device.OpenUri(new Uri(WebUtility.UrlDecode(url.Substring(Constants.getRedirectToExternalUrl.Length))));
                return true;
            }
            var webMobileLinks = (Constants.WEB_MOBILE_BASE_LINKS ?? string.Empty)
                .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (webMobileLinks.Any(link => StartsWith(url, link)))
            {
                return false;
            }
            Device.OpenUri(new Uri(url));
            return true;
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
