/*
 * Shows the individual registration form in a WebView and leaves the page once the form navigates
 * to the success address. The spinner is on while each navigation loads and off when it finishes,
 * and cookies are cleared on success and on back.
 */
using System;
using quareTo.Extensions;
using quareTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quareTo.Classes.Util;


namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        
        private readonly AppViewModel _appViewModel;

        public RegistrationPage(AppViewModel appViewModel)
        {
            _appViewModel = appViewModel;
            
            InitializeComponent();
            
            spinner.On();
            
            webView.Navigating += WebView_Navigating;
            webView.Navigated += WebView_Navigated;
          
            webView.Source = Constants.INDIVIDUAL_REGISTRATION_URL;
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            spinner.On();

            var url = e.Url;

            // The prefix match ignores case, so a success address followed by a query string still
            // counts.
            if (url.StartsWith(Constants.INDIVIDUAL_REGISTRATION_SUCCESS_URL, StringComparison.CurrentCultureIgnoreCase))
            {
                // Cancelling stops the WebView loading the success page itself, so the spinner is
                // switched off here directly.
                e.Cancel = true;

                webView.ClearCookies();
                spinner.Off();

                Navigation.PopAsync();
                DisplayAlert(Constants.REGISTER_SUCCESS_TITLE, Constants.REGISTER_SUCCESS_MSG, "OK");
            }
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            spinner.Off();
        }

        protected override bool OnBackButtonPressed()
        {
            webView.ClearCookies();

            // The page pops only when another page lies beneath it; otherwise the platform's
            // default back handling applies.
            if (Navigation.NavigationStack.Count > 1)
            {
                Navigation.PopAsync();

                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
