/*
 * Hosts a web view that loads one URL. After the first page has loaded, every navigation is
 * cancelled. The link is then either taken by SpecialUrlHandler or opened in a new instance of
 * this page pushed onto the stack. The back button steps back through web history first, then pops
 * the page.
 */
namespace quareTo.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System;
    using Xamarin.Essentials;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class solvaVikMainPage : ContentPage {
        /// <summary>
        /// Stays true until the first Navigated event, so redirects during the initial load are let
        /// through.
        /// </summary>
        private bool firstLoad;
        private string _url;

        public solvaVikMainPage(string url = null) {
            InitializeComponent();

            spinner.On();
            firstLoad = true;

            // Falls back to the default page when no URL is given.
            _url = url ?? Classes.Util.Constants.getAlbaniaMainPageUrl;
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            if (firstLoad) {
                webView.Source = _url;
            }
        }

        private async void Handle_Navigating(object sender, WebNavigatingEventArgs e) {
            var url = e.Url;
            // Reloads of this page's own URL also pass through uncancelled.
            if (firstLoad || _url.Equals(url, StringComparison.CurrentCulture)) {
                return;
            }

            e.Cancel = true;
            
            // A true result means the link was consumed and no new page is pushed.
            if (Services.SpecialUrlHandler.HandleWebMobileLink(url)) {
                return;
            }
            
            await Navigation.PushAsync(new solvaVikMainPage(url));
            
        }

        private void Handle_Navigated(object sender, WebNavigatedEventArgs e) {
            firstLoad = false;
            spinner.Off();
        }

        protected override bool OnBackButtonPressed() {
            if(webView.CanGoBack) {
                webView.GoBack();
                return true;
            }
            if(Navigation.NavigationStack.Count > 1) {
                Navigation.PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();                     
        }
    }
}
