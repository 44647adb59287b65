/*
 * Shows a web page in a web view, by default the useful info address. After the first load, any
 * navigation to another address is cancelled and passed to SpecialUrlHandler; if that returns
 * false, the address opens in a new instance of this page.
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
    public partial class UseFulInfo : ContentPage
    {
        /// <summary>
        /// Set until Handle_Navigated first runs, which also hides the spinner started in the
        /// constructor.
        /// </summary>
        private bool firstLoad;
        private string _url;
        public UseFulInfo(string url = null)
        {
            InitializeComponent();

            spinner.On();

            firstLoad = true;
            
            _url = url == null ? Constants.getUseFullInfoUrl : url;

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

            // Reloads of _url itself go through; other addresses are intercepted.
            if (firstLoad || _url.Equals(url, StringComparison.Ordinal)) return;
            e.Cancel = true;

            if (SpecialUrlHandler.HandleWebMobileLink(url)) return;

            UseFulInfo page = new UseFulInfo(url);
            NavigationPage.SetBackButtonTitle(page, "Back");
            await Navigation.PushAsync(page);

        }

        void Handle_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            firstLoad = false;
            spinner.Off();
            
        }

        protected override bool OnBackButtonPressed()
        {
            
            if (webView.CanGoBack)
            {
                webView.GoBack();
                return true;
            }
            else if (Navigation.NavigationStack.Count > 1)
            {
                // Pops this page when the web view has no history left and another page lies
                // beneath it.
                Navigation.PopAsync();
                return true;
            }

            return base.OnBackButtonPressed();
        }

    }
    
}
