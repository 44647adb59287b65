using System;
using quareTo.Classes.Rest.DataTransferObjects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleNews : ContentPage
    {
		private readonly News _news;

        public SingleNews(News news)
        {
            InitializeComponent();
			_news = news;
			// The news argument is dereferenced here, so it must not be null.
			Title = _news.NewsTitle;
			// Wire up the UI
			webView.Source = new HtmlWebViewSource
			{
				Html = NewsToHtml(_news)
			};
        }

		void Handle_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
		{
			var url = e.Url;
			// If the URL is not a local file, open it with the device's browser
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				// Cancelling keeps the external page out of the web view; the device browser shows
				// it instead.
				e.Cancel = true;
				Device.OpenUri(new Uri(url));
			}
		}
		void Handle_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
		{

		}
		protected override bool OnBackButtonPressed()
		{
			if (webView.CanGoBack)
			{
				webView.GoBack();
				return true;
			}
			// A count above one means a page lies beneath this one; otherwise the base handler
			// decides.
			if (Navigation.NavigationStack.Count > 1)
			{
				Navigation.PopAsync();
				return true;
			}

			return base.OnBackButtonPressed();
		}
		/// <summary>
		/// Uses the same layout as ContentListToHtml, but for a single item wrapped in two nested
		/// divs. The description goes in an h5, and the content follows as raw markup. Example:
		/// title "A" with content "&lt;p&gt;x&lt;/p&gt;" and nothing else gives the styled div
		/// containing &lt;div&gt;&lt;h3&gt;A&lt;/h3&gt;&lt;p&gt;x&lt;/p&gt;&lt;/div&gt;.
		/// </summary>
		static string NewsToHtml(News news)
        {
            var html = "<div style='font-family: Helvetica, Arial, sans-serif !important;'><div>";
            
            var title = news.NewsTitle;
            var image = news.ImageUrl;
            var description = news.NewsDescription;
            var content = news.ContentData;

            if (!String.IsNullOrWhiteSpace(title))
            {
                    html += $"<h3>{title}</h3>";
            }

            if (!String.IsNullOrWhiteSpace(image))
            {
                html += $"<img src='{image}' style='width:100%; display: block; margin: 0; padding: 0;' />";
            }

            if (!String.IsNullOrWhiteSpace(description))
            {
                html += $"<h5>{description}</h5>";
            }

            if (!String.IsNullOrWhiteSpace(content))
            {
                html += $"{content}";
            }

            html += "</div></div>";
            return html;
        }
    }
}
