/*
 * Opens a web page for editing the user's profile, passes the stored credentials in its query
 * string, and reacts when the page navigates to the app's profileUpdated URL. OnAppearing returns
 * to the previous page if the user is not authenticated. Otherwise it clears cookies, builds the
 * URL and subscribes to OnPageStarted. WebView_Navigating intercepts the callback and lets the
 * user either log out or go back one page.
 */
using quareTo.Authentication;
using quareTo.Extensions;
using quareTo.ViewModels;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateUserProfile : ContentPage
    {
        private readonly AppViewModel _appViewModel;
        private readonly string _url;

        public UpdateUserProfile(AppViewModel appViewModel, string pageUrl)
        {
            InitializeComponent();

            _appViewModel = appViewModel;
            _url = pageUrl;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_appViewModel.AuthenticationService.IsAuthenticated)
            {
                Navigation.PopAsync();
                return;
            }

            spinner.On();

            webView.ClearCookies();

            Credentials credentials = CredentialsManager.Get();
            // Each value is URL-encoded because Base64 text may hold '+', '/' and '=', which have
            // their own meanings in a query string.
            string username = WebUtility.UrlEncode(credentials.Username);
            string password = WebUtility.UrlEncode(credentials.PasswordAesEncryptedBase64);
            string key = WebUtility.UrlEncode(credentials.AesKeyRsaEncryptedBase64);
            string iv = WebUtility.UrlEncode(credentials.AesInitVectorRsaEncryptedBase64);
            webView.Source = _url + "?u=" + username + "&p=" + password + "&k=" + key + "&iv=" + iv;

            // The sender check ignores OnPageStarted messages from other web views.
            webView.Subscribe("OnPageStarted", (WebView wv, string url) =>
            {
                if (wv == webView)
                {
                    spinner.On();
                }
            });
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("al.solvavik.quareto://profileUpdated", StringComparison.InvariantCultureIgnoreCase))
            {
                // Cancelling stops the web view from trying to load the custom-scheme URL.
                e.Cancel = true;

                if (await DisplayAlert("Sukses", "Të dhënat e profilit u përditesuan me sukses! Ju lutem logohuni dhe njëherë për të rifreskuar të dhënat tuaja!", "Dil", "Vazhdo") == true)
                {
                    // The "Dil" button returns true. It pops to the root page and then logs out.
                    await Navigation.PopToRootAsync();
                    _appViewModel.AuthenticationService.Logout();
                    return;
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }

            spinner.On();
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            spinner.Off();
        }
    }
}
