/*
 * Shows a web page for resetting the password by loading the authentication service's login URL.
 * The spinner runs from the start of each navigation until it ends.
 */
using quareTo.Authentication;
using quareTo.Classes.Util;
using quareTo.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        public ResetPasswordPage()
        {
            InitializeComponent();
            Title = Constants.RESET_PASSWORD_PAGE_TITLE;
            webView.Source = AuthenticationService.LoginUrl;
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            spinner.On();
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            spinner.Off();
        }

        protected override bool OnBackButtonPressed()
        {
            // Clears the web view's cookies before leaving, so cookies from this web flow do not
            // remain afterwards.
            webView.ClearCookies();
            return base.OnBackButtonPressed();
        }
    }
}
