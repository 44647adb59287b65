/*
 * Shows one service's web page inside a WebView, and rebuilds that WebView whenever the
 * authentication service reports a login or logout so the page reloads with the current session.
 * Navigation events drive the spinner: it starts on each ordinary navigation and stops once
 * navigation completes. A failed load closes the page with an alert. Download links are cancelled
 * inside the WebView and passed to the platform download handler. The "LoginRequired" and
 * "BackendError" messages are handled only while the page is on screen, and callers must invoke
 * Cleanup to detach the authentication and WebView handlers.
 */
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.ViewModels;
using System;
using System.Linq;
using quareTo.Extensions;
using quareTo.Services;
using System.Net;
using System.IO;
using System.Net.Http;
using Xamarin.Forms;

namespace quareTo.Views
{
    public partial class ServicesCatalogWebView : ContentPage, ICleanup
    {
        AppViewModel _appViewModel;
        string _serviceCode;
        /// <summary>
        /// Replaced on each login status change, so the "OnPageStarted" callback compares its
        /// sender against this field rather than keeping a reference of its own.
        /// </summary>
        WebView webView;
        /// <summary>
        /// Recomputed on every read, so each rebuilt WebView loads whatever URL the view model
        /// returns at that moment.
        /// </summary>
        string ServiceUrl => _appViewModel.GetServicePageUrl(_serviceCode);

        public ServicesCatalogWebView(AppViewModel appViewModel, string serviceCode)
        {
            InitializeComponent();
            spinner.On();
            _appViewModel = appViewModel;

            // Login and logout share one handler, because either change needs a freshly loaded
            // page.
            _appViewModel.AuthenticationService.LoggedIn += AuthenticationService_LoginStatusChange;
            _appViewModel.AuthenticationService.LoggedOut += AuthenticationService_LoginStatusChange;

            this._serviceCode = serviceCode;

            // Only an empty title falls back to the catalogue lookup, and a null anywhere along
            // the chain leaves the title null.
            if (string.IsNullOrEmpty(Title))
            {
                Title = _appViewModel
                    ?.ServicesCatalogue
                    ?.Services
                    ?.FirstOrDefault(s => s.ServiceCode == serviceCode)
                    ?.ServiceName;
            }

            CreateNewWebViewInstance();
        }

        private void CreateNewWebViewInstance()
        {
            // The previous instance is detached from its handlers and removed from the layout
            // first, so it no longer drives the spinner or the page's navigation.
            if (webView != null)
            {
                webView.Navigated -= WebView_Navigated;
                webView.Navigating -= WebView_Navigating;
                webView.Unsubscribe<String>("OnPageStarted");
                if (stackLayout.Children.Contains(webView))
                {
                    stackLayout.Children.Remove(webView);
                }
            }

            webView = new WebView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            webView.Navigating += WebView_Navigating;
            webView.Navigated += WebView_Navigated;

            webView.Subscribe<String>("OnPageStarted", (WebView wv, String url) =>
            {
                // Ignores callbacks from an instance that has already been replaced.
                if (wv == webView)
                {
                    spinner.On();
                }

            });

            // The source is assigned before the view is added to the layout, so the view loads the
            // current service URL as soon as it is shown.
            webView.Source = ServiceUrl;

            stackLayout.Children.Add(webView);
        }


        private void AuthenticationService_LoginStatusChange(object sender, EventArgs e)
        {
            CreateNewWebViewInstance();
        }


        /// <summary>
        /// Does not touch the MessagingCenter subscriptions, which OnDisappearing already removes.
        /// </summary>
        public void Cleanup()
        {
            webView.Navigated -= WebView_Navigated;
            webView.Navigating -= WebView_Navigating;
            webView.Unsubscribe<String>("OnPageStarted");
            _appViewModel.AuthenticationService.LoggedIn -= AuthenticationService_LoginStatusChange;
            _appViewModel.AuthenticationService.LoggedOut -= AuthenticationService_LoginStatusChange;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing limits both handlers to the
            // time the page is visible.
            MessagingCenter.Subscribe<WebView>(this, "LoginRequired", LoginRequiredHandler);
            MessagingCenter.Subscribe<WebView, string>(this, "BackendError", BackendErrorHandler);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<WebView>(this, "LoginRequired");
            MessagingCenter.Unsubscribe<WebView, string>(this, "BackendError");
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            var loadStatus = e.Result;

            // Any result other than Success hides the view, pops this page and shows an alert. The
            // spinner is stopped in every case.
            if (loadStatus != WebNavigationResult.Success)
            {
                webView.IsVisible = false;
                Navigation.PopAsync();
                DisplayAlert("Ju kërkojmë ndjesë!", "Shërbimi nuk mund të ofrohet për momentin! Ju lutem provoni më vonë!", "OK");
            }

            spinner.Off();
        }

        protected override bool OnBackButtonPressed()
        {
            // Back goes through the web history first, then pops this page, and only after that
            // falls back to the default behaviour.
            if (webView.CanGoBack)
            {
                webView.GoBack();
                return true;
            }

            if (Navigation.NavigationStack.Count > 1)
            {
                Navigation.PopAsync();
                return true;
            }

            return base.OnBackButtonPressed();
        }

        void LoginRequiredHandler(WebView w)
        {
            spinner.Off();

            Navigation.PushAsync(new NativeLoginPage());
        }

        void BackendErrorHandler(WebView w, string errorMessage)
        {
            spinner.Off();

            Navigation.PopAsync();
            DisplayAlert("Info!", errorMessage, "OK");
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var url = e.Url;

            if (url.IsDownloadUrl())
            {
                // Cancelling keeps the WebView on its current page while the file is fetched
                // elsewhere.
                e.Cancel = true;

                var query = new Uri(url).DecodeQueryString();

                // For example, filename=..%2Fa.pdf decodes to "../a.pdf", and GetFileName reduces
                // it to "a.pdf". A missing parameter yields null all the way through.
                var requestedName = Path.GetFileName(WebUtility.UrlDecode(query?.Get("filename"))?.Trim());

                // GetFileName leaves a bare "." or ".." unchanged, so these and null are replaced
                // with "dokument.pdf".
                var fileName = (requestedName == "." || requestedName == "..") ? "dokument.pdf" : requestedName ?? "dokument.pdf";

                var mimeType = query?.Get("mimetype") ?? "application/pdf";

                DependencyService.Get<IDownloadHandler>().Download(url, fileName, mimeType);
                return;
            }
            
            // Reached only for non-download navigations, and WebView_Navigated turns the spinner
            // off again.
            spinner.On();
        }

    }
}
