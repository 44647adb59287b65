/*
 * Hosts a web-based two-factor check inside a page and watches the web view's navigations for the
 * outcome. The constructor stores the validation URL and view model, turns off the master-detail
 * swipe gesture and builds a WebView pointed at that URL. WebView_Navigating cancels navigation to
 * URLs that SpecialUrlHandler classifies as accept or reject. On accept it marks the user
 * authenticated and pops to the root. On reject it goes through Logout, which logs out and pops
 * this page.
 */
using quareTo.Authentication;
using quareTo.Services;
using quareTo.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TwoFactorAuthWebView : ContentPage
    {
        /// <summary>
        /// URL loaded by every WebView this page creates; set once in the constructor.
        /// </summary>
        string _validationURL;
        AppViewModel _appViewModel;
        private WebView webView;

        public TwoFactorAuthWebView(string validationPage, AppViewModel appViewModel)
        {
            InitializeComponent();

            _validationURL = validationPage;
            _appViewModel = appViewModel;

            // The master-detail swipe gesture is turned off while this page is shown, and turned
            // back on in the accept and reject branches of WebView_Navigating, or when back leaves
            // the page.
            NavigationPage.SetHasNavigationBar(this, false);

            ((MasterDetailPage)(Application.Current.MainPage)).IsGestureEnabled = false;

            spinner.Off();
            CreateNewWebViewInstance();
        }

        private void CreateNewWebViewInstance()
        {
            // Detaching the handlers and removing the old view keeps a discarded WebView from
            // raising events into this page; on the first call webView is null, so only creation
            // runs.
            if (webView != null)
            {
                webView.Navigated -= WebView_Navigated;
                webView.Navigating -= WebView_Navigating;

                if (stackLayoutTWOFA.Children.Contains(webView))
                {
                    stackLayoutTWOFA.Children.Remove(webView);
                }
            }

            webView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            webView.Navigating += WebView_Navigating;
            webView.Navigated += WebView_Navigated;
            // Source is set after the handlers are attached, so the Navigating event for the
            // validation URL itself is seen.
            webView.Source = _validationURL;
            stackLayoutTWOFA.Children.Add(webView);
        }

        void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            spinner.Off();
        }

        async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var url = e.Url;

            spinner.Off();

            if (SpecialUrlHandler.IsValidTwoFA(url))
            {
                // Cancelling keeps the web view from loading the signal URL; the app acts on it
                // instead.
                e.Cancel = true;
                ((MasterDetailPage)(Application.Current.MainPage)).IsGestureEnabled = true;
                _appViewModel.AuthenticationService.IsAuthenticated = true;
                await Navigation.PopToRootAsync();
                return;
            }
            else if (SpecialUrlHandler.IsRejectTwoFA(url))
            {
                e.Cancel = true;
                ((MasterDetailPage)(Application.Current.MainPage)).IsGestureEnabled = true;
                // Setting IsAuthenticated to true makes the check inside Logout pass, so
                // authService.Logout is called on every rejection.
                _appViewModel.AuthenticationService.IsAuthenticated = true;
                Logout();
                return;
            }
        }

        void WebView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Source")
            {
                spinner.Off();
            }
        }

        public event EventHandler LoggedOut;
        protected void OnLoggedOut()
        {
            LoggedOut?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The gesture is re-enabled before any branch runs; returning false in the first two cases
        /// leaves the press to the default handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((MasterDetailPage)(Application.Current.MainPage)).IsGestureEnabled = true;
            if (webView.CanGoBack)
            {
                return false;
            }
            if (Navigation.NavigationStack.Count > 1)
            {
                return false;
            }

               return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Async void, so WebView_Navigating does not wait for the pop to finish.
        /// </summary>
        private async void Logout()
        {
            var authService = _appViewModel.AuthenticationService;
            if (authService.IsAuthenticated)
                authService.Logout();

            await Navigation.PopAsync();
        }

        private async void LogoutAndroid(string username, string password) {
            var authService = _appViewModel.AuthenticationService;
            if (authService.IsAuthenticated)
                authService.Logout();

            await authService.AuthenticateByUsernamePasswordAsync(username, password);
            await Navigation.PopModalAsync();
        }

    }
}
