using System;
using System.Collections.Specialized;
using System.Web;
using Xamarin.Forms;

namespace quareTo.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// The query of the address as name/value pairs, already URL-decoded; empty when there is
        /// no query.
        /// </summary>
        public static NameValueCollection DecodeQueryString(this Uri uri)
        {
            return HttpUtility.ParseQueryString(uri.Query);
        }

        /// <summary>
        /// Clears the web cookies through the platform renderer of the web view; nothing happens
        /// while the view has no renderer yet.
        /// </summary>
        public static void ClearCookies(this WebView webView)
        {
            var renderer = DependencyService.Get<IRendererGetter>()?.GetRenderer(webView) as ICustomWebViewRenderer;
            renderer?.ClearCookies();
        }

        public static void SendMessage<TArgs>(this Page sender, string message, TArgs args)
        {
            MessagingCenter.Send(sender, message, args);
        }

        public static void Subscribe(this Page subscriber, string message, Action<Page> callback)
        {
            MessagingCenter.Subscribe(subscriber, message, callback);
        }

        public static void Subscribe(this Page subscriber, string message, Action<Page, Page> callback)
        {
            MessagingCenter.Subscribe(subscriber, message, callback);
        }

        public static void Subscribe<TArgs>(this Page subscriber, string message, Action<Page, TArgs> callback)
        {
            MessagingCenter.Subscribe(subscriber, message, callback);
        }

        /// <summary>
        /// The web view subscribes itself to messages from every web view (the platform renderers
        /// send them); callbacks compare the sender with their own view.
        /// </summary>
        public static void Subscribe<TArgs>(this WebView subscriber, string message, Action<WebView, TArgs> callback)
        {
            MessagingCenter.Subscribe(subscriber, message, callback);
        }

        public static void Unsubscribe<TArgs>(this WebView subscriber, string message)
        {
            MessagingCenter.Unsubscribe<WebView, TArgs>(subscriber, message);
        }
    }
}
