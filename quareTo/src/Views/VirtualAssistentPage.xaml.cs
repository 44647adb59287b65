/*
 * Shows the support assistant as a web page whose URL the view model builds from the checked app
 * version, and rebuilds the WebView whenever the authentication service reports a login or logout.
 * While the user is not authenticated, navigations are cancelled and a native login page is shown:
 * sent as a "Navigation" message on Android, pushed on iOS. Download URLs are cancelled and handed
 * to the platform IDownloadHandler, with the filename and MIME type taken from the query string.
 * The MessagingCenter handlers for login-required and backend errors exist only between
 * OnAppearing and OnDisappearing, and Cleanup detaches the other subscriptions.
 */
using quareTo.Classes.Util;
using quareTo.Extensions;
using quareTo.ViewModels;
using System;
using System.Collections.Specialized;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VirtualAssistentPage : ContentPage, ICleanup {
        AppViewModel _appViewModel;
        private WebView webView;

        public VirtualAssistentPage(AppViewModel appViewModel) {

            InitializeComponent();
            Title = Constants.SUPPORT_ASSISTANT_TITLE;
            // On init spinner animation will be activated
            spinner.On();

            _appViewModel = appViewModel;

            // Both events share one handler, so any change in login state reloads ServiceUrl in a
            // fresh WebView; only Cleanup removes these subscriptions.
            _appViewModel.AuthenticationService.LoggedIn += AuthenticationService_LoginStatusChange;
            _appViewModel.AuthenticationService.LoggedOut += AuthenticationService_LoginStatusChange;

            CreateNewWebViewInstance();
        }

        private void CreateNewWebViewInstance() {
            // The old view's handlers and its "OnPageStarted" subscription are removed before it
            // leaves the layout, so a replaced WebView no longer reaches this page.
            if (webView != null) {
                webView.Navigated -= WebView_Navigated;
                webView.Navigating -= WebView_Navigating;

                webView.Unsubscribe<string>("OnPageStarted");

                if (stackLayout.Children.Contains(webView)) {
                    stackLayout.Children.Remove(webView);
                }
            }

            webView = new WebView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            webView.Navigating += WebView_Navigating;
            webView.Navigated += WebView_Navigated;

            webView.Subscribe<string>("OnPageStarted", (wv, url) => {
            });

            // ServiceUrl is evaluated again on each rebuild, so a URL that changes after login or
            // logout takes effect here.
            webView.Source = ServiceUrl;
            stackLayout.Children.Add(webView);
        }

        void AuthenticationService_LoginStatusChange(object sender, EventArgs e) {
            CreateNewWebViewInstance();
        }
         
        /// <summary>
        /// Undoes the subscriptions made in the constructor and in CreateNewWebViewInstance; the
        /// MessagingCenter ones are removed in OnDisappearing instead.
        /// </summary>
        public void Cleanup() {
            webView.Navigated -= WebView_Navigated;
            webView.Navigating -= WebView_Navigating;

            webView.Unsubscribe<string>("OnPageStarted");

            _appViewModel.AuthenticationService.LoggedIn -= AuthenticationService_LoginStatusChange;
            _appViewModel.AuthenticationService.LoggedOut -= AuthenticationService_LoginStatusChange;
        }

        /// <summary>
        /// register messaging when main content page is shown
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();

            MessagingCenter.Subscribe<WebView>(this, "LoginRequired", LoginRequiredHandler);
            MessagingCenter.Subscribe<WebView, string>(this, "BackendError", BackendErrorHandler);
        }

        /// <summary>
        /// unregister messaging when content page is disappearing
        /// </summary>
        protected override void OnDisappearing() {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<WebView>(this, "LoginRequired");
            MessagingCenter.Unsubscribe<WebView, string>(this, "BackendError");
        }

        void WebView_Navigated(object sender, WebNavigatedEventArgs e) {
            var result = e.Result;

            // Checked after every completed load, so each finished navigation while
            // unauthenticated brings up a login page.
            if (!_appViewModel.AuthenticationService.IsAuthenticated) {
                spinner.Off();
                // We have to push to login page if necessary!
                NativeLoginPage _pageLogin = new NativeLoginPage();
                if (Device.RuntimePlatform == "Android")
                    this.SendMessage<Page>("Navigation", _pageLogin);
                else if (Device.RuntimePlatform == "iOS")
                    Navigation.PushAsync(_pageLogin);
            }
            // Any result other than Success hides the view, pops this page and shows an alert to
            // the user.
            if (result != WebNavigationResult.Success) {
                webView.IsVisible = false;
                Navigation.PopAsync();
                DisplayAlert("Ju kërkojmë ndjesë!", "Shërbimi nuk mund të ofrohet për momentin! Ju lutem provoni më vonë!", "OK");
            }

            spinner.Off();
        }

        protected override bool OnBackButtonPressed() {
            // Web history is used up first, then the navigation stack, and only then the default
            // behaviour; returning true marks the press as handled.
            if (webView.CanGoBack) {
                webView.GoBack();
                return true;
            }
            if (Navigation.NavigationStack.Count > 1) {
                Navigation.PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Handle login required
        /// </summary>
        void LoginRequiredHandler(WebView w) {
            spinner.Off();
            Navigation.PushAsync(new NativeLoginPage());
        }

        public string AppVersion() {
            // The result of VersionCheck on APP_VERSION_NUMBER is passed to the view model, which
            // returns the assistant URL.
            return _appViewModel.GetAssistentPageUrl(VersionCheckUtils.VersionCheck(Constants.APP_VERSION_NUMBER));
        }

        /// <summary>
        /// Handle backend error
        /// </summary>
        void BackendErrorHandler(WebView w, string errorMessage) {
            spinner.Off();
            Navigation.PopAsync();
            DisplayAlert("Info!", errorMessage, "OK");
        }
        string ServiceUrl => AppVersion();

        void WebView_Navigating(object sender, WebNavigatingEventArgs e) {
            var url = e.Url;

            // This runs before the download check. Setting e.Cancel here keeps the final branch
            // from turning the spinner on, but a download URL is still handed off.
            if (!_appViewModel.AuthenticationService.IsAuthenticated) {
                spinner.Off();
                e.Cancel = true;
                // We have to push to login page if necessary!
                NativeLoginPage _pageLogin = new NativeLoginPage();
                if (Device.RuntimePlatform == "Android")
                    this.SendMessage<Page>("Navigation", _pageLogin);
                else if (Device.RuntimePlatform == "iOS")
                    Navigation.PushAsync(_pageLogin);
            }

            if (Services.SpecialUrlHandler.IsDownloadUrl(url)) {
                e.Cancel = true;
                var uri = new Uri(url);
                NameValueCollection nameValueCollection = uri.DecodeQueryString();

                // A missing filename gives null, which falls through to "dokument.pdf". A value
                // like "a%20b.pdf%20" decodes to "a b.pdf " and trims to "a b.pdf". A missing
                // mimetype defaults to "application/pdf".
                string filename = (WebUtility.UrlDecode(nameValueCollection?.Get("filename"))?.Trim() ?? "dokument.pdf");
                string mimeType = nameValueCollection?.Get("mimetype") ?? "application/pdf";
                DependencyService.Get<quareTo.Extensions.IDownloadHandler>().Download(url, filename, mimeType);
            } else if (!e.Cancel) {
                // When everything is ok activate spinner animation
                spinner.On();
            }
        }
    }
}
