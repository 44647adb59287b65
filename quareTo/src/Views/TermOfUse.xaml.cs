/*
 * Shows a web page in a web view, by default the terms of use address. After the first load, each
 * link to another address is cancelled and handed to SpecialUrlHandler or, if unhandled, opened in
 * a new instance of this page.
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
    public partial class TermOfUse : ContentPage
    {
        /// <summary>
        /// True until the first Navigated event; while set, every navigation is allowed.
        /// </summary>
        private bool firstLoad;
        private string _url;

        public TermOfUse(string url = null)
        {
            InitializeComponent();

            spinner.On();

            firstLoad = true;

            _url = url == null ? Constants.getTermOfUseUrl : url;
            
        }

        protected override void OnAppearing()
        {
            // Source is assigned only before the first load completes, so returning from a pushed
            // page does not reload.
            base.OnAppearing();

            // Load the URL domain
            if (firstLoad) webView.Source = _url;

        }

        async void Handle_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            String url = e.Url;

            if (firstLoad || _url.Equals(url, StringComparison.Ordinal)) return;
            e.Cancel = true;

            if (SpecialUrlHandler.HandleWebMobileLink(url)) return;

            await Navigation.PushAsync(new TermOfUse(url));

        }

        void Handle_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            firstLoad = false;
            spinner.Off();
             
        }

        protected override bool OnBackButtonPressed()
        {

            // Back walks web history, then the navigation stack, then the default.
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
