/*
 * Hosts the login form in a web view and watches every navigation it starts, showing a spinner
 * until the navigation completes. When a navigation targets the success redirect URL and carries
 * an access_token parameter, the page cancels it, reads the token, clears the web view's cookies
 * and passes the token to the authentication service. On success the page pops itself; on failure
 * it reloads the login URL and shows an alert.
 */
using System;
using quareTo.Authentication;
using quareTo.ViewModels;
using Xamarin.Forms;

namespace quareTo
{
    public partial class LoginPage : ContentPage
    {
        readonly AppViewModel _appViewModel;

        public LoginPage(AppViewModel appViewModel)
        {
            _appViewModel = appViewModel;
            InitializeComponent();
            // Handlers are attached before Source is set so that the first load of the login URL
            // also turns the spinner on and off.
            webView.Navigating += WebView_Navigating;
            webView.Navigated += WebView_Navigated;
            webView.Source = AuthenticationService.LoginUrl;
        }

        async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            string url = e.Url;
            spinner.On();
            // Both tests must pass: the prefix match ignores case under the current culture, and a
            // redirect without a token loads normally.
            if (url.StartsWith(AuthenticationService.LoginSuccessRedirectUrl, StringComparison.CurrentCultureIgnoreCase) &&
                url.Contains("access_token="))
            {
                // Cancelling keeps the web view from loading the redirect target itself once the
                // token has been taken from it.
                e.Cancel = true;
                var query = Extensions.Extensions.DecodeQueryString(new Uri(url));
                // If the query cannot be decoded, accessToken stays null and is passed on to the
                // service as is.
                string accessToken = query?.Get("access_token");
                Extensions.Extensions.ClearCookies(webView);
                var token = new Token(accessToken, TokenType.WebAuthJwtAccessToken);
                bool authenticated = await _appViewModel.AuthenticationService.AuthenticateByTokenAsync(token, null);
                if (authenticated)
                {
                    await Navigation.PopAsync();
                }
                else
                {
                    // The login form is reloaded before the alert is awaited, so it is ready once
                    // the alert is dismissed.
                    webView.Source = AuthenticationService.LoginUrl;
                    await DisplayAlert("Identifikimi dështoi!", "Ju lutem provoni përsëri!", "OK");
                }
            }
        }

        void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            spinner.Off();
        }

        protected override bool OnBackButtonPressed()
        {
            // Cookies are cleared on back as well. Above another page, the page pops itself and
            // returns true to consume the press; otherwise the default handling applies.
            Extensions.Extensions.ClearCookies(webView);
            if (Navigation.NavigationStack.Count > 1)
            {
                Navigation.PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
