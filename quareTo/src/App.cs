using System;
using quareTo.Authentication;
using quareTo.Services;
using quareTo.ViewModels;
using quareTo.Views;
using Xamarin.Forms;

namespace quareTo
{
    public class App : Application
    {
        /// <summary>
        /// "light" or "dark": the theme dictionary in Resources.
        /// </summary>
        public static string AppTheme { get; set; }

        public AppViewModel AppViewModel { get; }

        public AuthenticationService AuthenticationService => AppViewModel.AuthenticationService;

        public App()
        {
            Resources = new Styles.LightTheme();
            AppTheme = "light";
            AppViewModel = new AppViewModel();
            Start();
        }

        /// <summary>
        /// Shows the loading page while the settings and the catalogue load, signs in again when
        /// the login is remembered, then opens the intro slides until they have all been seen, the
        /// main page after that. Without a connection the no-internet page offers a retry.
        /// </summary>
        public async void Start()
        {
            MainPage = new LoadingPage();
            if (!await AppViewModel.LoadAsync())
            {
                MainPage = new NoInternetPage(AppViewModel);
                return;
            }

            var credentials = CredentialsManager.Get();
            if (TokenManager.RememberLogin && !string.IsNullOrEmpty(credentials.Username))
            {
                try
                {
                    await AuthenticationService.AuthenticateAsync(credentials);
                }
                catch (Exception)
                {
                    // The remembered login no longer works: the app starts signed out.
                }
            }

            if (LocalCache.Get("allSlidesShown") is bool allSlidesShown && allSlidesShown)
            {
                EnterAppMainPage();
            }
            else
            {
                MainPage = new NavigationPage(new IntroPage());
            }
        }

        /// <summary>
        /// The sliding-menu main page on Android, the tabbed one in a navigation page on iOS.
        /// </summary>
        public void EnterAppMainPage()
        {
            MainPage = Device.RuntimePlatform == Device.iOS
                ? (Page)new NavigationPage(new TabbedMainPage(AppViewModel))
                : new MainPage(AppViewModel);
        }
    }
}
