/*
 * Shows a web page in a web view, by default the privacy policy address. Once the first load
 * finishes, each navigation to another address is cancelled, then either handed to
 * SpecialUrlHandler or opened in a new instance of this page pushed on the stack.
 */
using quareTo.Classes.Util;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quareTo.Services;

namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicies : ContentPage
    {
        /// <summary>
        /// Stays true until the first Navigated event, so redirects during the initial load run in
        /// this view.
        /// </summary>
        private bool firstLoad;
        private string _url;
        public PrivacyPolicies(string url = null)
        {
            InitializeComponent();

            spinner.On();

            firstLoad = true;

            _url = url == null ? Constants.getPrivacyPoliciesUrl : url;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Load the URL domain
            if (firstLoad) webView.Source = _url;

        }

        async void Handle_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            String url = e.Url;

            // Navigation to the page's own address, compared exactly, is let through.
            if (firstLoad || _url.Equals(url, StringComparison.Ordinal)) return;
            e.Cancel = true;

            if (SpecialUrlHandler.HandleWebMobileLink(url)) return;

            await Navigation.PushAsync(new PrivacyPolicies(url));
        }

        void Handle_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            firstLoad = false;
            spinner.Off();
             
        }

        protected override bool OnBackButtonPressed()
        {
            
            // Back steps through web history first, then pops this page.
            if (webView.CanGoBack)
            {
                webView.GoBack();
                return true;
            }
            else if (Navigation.NavigationStack.Count > 1)
            {
                Navigation.PopAsync();
                return true; 
            }

            return base.OnBackButtonPressed();
        }

    }
}
