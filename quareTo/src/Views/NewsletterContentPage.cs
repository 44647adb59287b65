using quareTo.Classes.Rest.DataTransferObjects;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsletterContentPage : ContentPage
    {
		/// <summary>
		/// Read only in the constructor to build the HTML, so later changes to the sequence do not
		/// re-render the page.
		/// </summary>
		private readonly IEnumerable<NewsletterContent> _contentList;

        public NewsletterContentPage(IEnumerable<NewsletterContent> contentList)
        {
            InitializeComponent();
			_contentList = contentList;
            
			// Wire up the UI
			webView.Source = new HtmlWebViewSource
			{
				Html = ContentListToHtml(_contentList)
			};
        }

		void Handle_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
		{
			var url = e.Url;
			// If the URL is not a local file, open it with the device's browser
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				// Cancelling keeps the external page out of the web view.
				e.Cancel = true;
				// A relative or malformed URL is not opened; the navigation stays cancelled.
				if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
					Device.OpenUri(uri);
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
				// Returning true marks the press as handled, so the platform does not also close
				// the page.
				return true;
			}
			// A count above one means a page lies beneath this one to return to. With only this
			// page on the stack, the base handler decides.
			if (Navigation.NavigationStack.Count > 1)
			{
				Navigation.PopAsync();
				return true;
			}

			return base.OnBackButtonPressed();
		}

        /// <summary>
        /// Each entry becomes its own div holding only its non-blank parts, in the order heading,
        /// image, description, and values are inserted as raw markup. Example: heading "Hi" with a
        /// blank image and description gives &lt;div&gt;&lt;h3&gt;Hi&lt;/h3&gt;&lt;/div&gt;. An
        /// empty list gives just the outer styled div pair.
        /// </summary>
        static string ContentListToHtml(IEnumerable<NewsletterContent> contentList)
        {
            var wholeHTML = "<div style='font-family: Helvetica, Arial, sans-serif !important;'>";

            foreach (var contentRow in contentList)
            {
                var currentRowHTML = "<div>";

                var title = contentRow.Heading;
                var image = contentRow.ImageUrl;
                var description = contentRow.ContentDescription;

                if (!String.IsNullOrWhiteSpace(title))
                {
                    currentRowHTML += $"<h3>{title}</h3>";
                }

                if (!String.IsNullOrWhiteSpace(image))
                {
                    currentRowHTML += $"<img src='{image}' style='width:100%; display: block; margin: 0; padding: 0;' />";
                }

                if (!String.IsNullOrWhiteSpace(description))
                {
                    currentRowHTML += $"{description}";
                }

                currentRowHTML += "</div>";
                wholeHTML += currentRowHTML;
            }
            wholeHTML += "</div>";
            return wholeHTML;
        }
    }
}
