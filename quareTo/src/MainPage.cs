/*
 * Builds the app shell: a sliding menu as master and a navigation page rooted at a home page as
 * detail. Pages arrive through "Menu" and "Navigation" messages and are pushed onto the detail
 * stack. A "DisableGesture" message toggles the menu swipe, and "CloseMenu" hides the menu. Pages
 * implementing ICleanup are cleaned up when popped and, on logout, across the whole stack before a
 * fresh home page replaces the root. On appearing, the page checks for an update until one check
 * succeeds and offers biometric setup once, recording that offer in the local cache.
 */
using System;
using quareTo.Classes.Util;
using quareTo.Extensions;
using quareTo.Services;
using quareTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace quareTo
{
    public class MainPage : MasterDetailPage
    {
        readonly AppViewModel _appViewModel;
        readonly NavigationPage _outerNavPage;
        readonly Views.AndroidSlidingMenuPage _slidingMenuPage;
        /// <summary>
        /// Read once in the constructor from the platform service and reused in the setup prompt
        /// and both result alerts.
        /// </summary>
        private string BiometricTypeName;
        

        public MainPage(AppViewModel appViewModel)
        {
            BiometricTypeName =
                DependencyService.Get<IBiometricAuthentication>().GetBiometricType();
            _appViewModel = appViewModel;
            _appViewModel.AuthenticationService.LoggedOut += OnLoggedOut;
            _outerNavPage = new NavigationPage (new Views.HomePage (_appViewModel));
            if (Device.RuntimePlatform == Device.Android)
            {
                NavigationPage.SetHasNavigationBar(_outerNavPage, false);
            }
            _outerNavPage.Popped += _outerNavPage_Popped;
            Master = _slidingMenuPage = new Views.AndroidSlidingMenuPage(_appViewModel);
            Detail = _outerNavPage;
            MasterBehavior = MasterBehavior.Popover;

            // Only the exact value "0" disables the swipe gesture; any other value, including
            // null, enables it.
            MessagingCenter.Subscribe<string>(this, "DisableGesture", (sender) =>
            {

                if (sender == "0")
                {
                    IsGestureEnabled = false;
                }
                else
                {
                    IsGestureEnabled = true;
                }

            });
            // Both message channels share one handler, so a page sent from either one goes through
            // the same duplicate check.
            this.Subscribe<Page>("Menu", HandleNavigation);
            this.Subscribe<Page>("Navigation", HandleNavigation);
            this.Subscribe("CloseMenu", (obj) =>
            {
                CloseMenu();
            });
        }

        public string GetTwoFAPage(string accessToken, string expires)
        {
            // The values are joined without URL encoding, e.g. expires "3600" and token "abc" give
            // the page constant followed by "?expires=3600&access_token=abc".
            return Constants.TWO_FACTOR_AUTH_VALIDATION_PAGE + "?expires=" + expires + "&access_token=" + accessToken;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // check for new version
            if (!UpdateManager.CheckedForUpdate)
            {
                try
                {
                    if (UpdateManager.HasUpdate)
                    {
                        await UpdateManager.NotifyUpdateAsync(this);
                    }

                    // The flag is set only after the check finishes without throwing. Exceptions
                    // are swallowed, so a failed check is tried again the next time the page
                    // appears.
                    UpdateManager.CheckedForUpdate = true;
                }
                catch (Exception)
                {
                }
            }

            // show biometric prompt only once
            if (LocalCache.Get("promptEnableBiometric") == null &&
                _appViewModel.AuthenticationService.IsAuthenticated)
            {
                var biometricAuthentication = DependencyService.Get<IBiometricAuthentication>();
                if (biometricAuthentication.IsBiometricAuthenticationAvailable())
                {
                    var response = await DisplayAlert("Njoftim",
                        "Dëshironi të aktivizoni " + BiometricTypeName + " për të hyrë në e-Albania?", "Po", "Anulo");
                    if (response)
                    {
                        await biometricAuthentication.SetUpBiometricAuthentication(OnBiometricSuccess,
                            OnBiometricError);
                    }
                }

                // The key is stored whether the device lacks biometrics, the user declines or
                // setup runs, so the prompt is not offered again. Only a null lookup is tested, so
                // the stored false value itself is not read.
                await LocalCache.AddAsync("promptEnableBiometric", false);
            }
        }

        private void OnBiometricSuccess ()
        {
            DisplayAlert("Info", BiometricTypeName + " u konfigurua me sukses!", "OK");
        }

        private void OnBiometricError(string errorMessage = null)
        {
            // With no message from the platform service, a generic failure text built from the
            // biometric type name is shown.
            DisplayAlert("Error", errorMessage ?? BiometricTypeName + " dështoi!", "OK");
        }

        void _outerNavPage_Popped(object sender, NavigationEventArgs e)
        {
            if (e.Page is ICleanup cleanupable)
            {
                // Only pages popped from the detail stack reach here; the menu page is not cleaned
                // up this way.
                cleanupable.Cleanup();
            }
        }

        async void OnLoggedOut(object sender, EventArgs e)
        {
            // cleanup resources in the nav stack
            var pages = _outerNavPage.Navigation.NavigationStack;
            foreach (var page in pages)
            {
                if (page is ICleanup cleanupable)
                {
                    cleanupable.Cleanup();
                }
            }

            // insert a new home page at the root of the nav stack
            var homePage = new Views.HomePage(_appViewModel);
            // The stack was enumerated before this insert, so the new home page is not cleaned up.
            // Inserting it before pages[0] makes it the root, and PopToRootAsync then removes
            // every other page, the old home page included.
            _outerNavPage.Navigation.InsertPageBefore(homePage, pages[0]);

            await _outerNavPage.PopToRootAsync();
            CloseMenu();
        }

        async void HandleNavigation(Page sender, Page newPage)
        {
            // protect against duplicate nav events
            if (newPage != null && newPage.GetType() != _outerNavPage.CurrentPage.GetType())
            {
                // Only the type is compared, so a request for another instance of the page already
                // on top is ignored. A null request only closes the menu.
                await _outerNavPage.PushAsync(newPage);
            }
            CloseMenu();
        }

        private void CloseMenu()
        {
            IsPresented = false;
            // Clearing the selection lets the same menu item be chosen again and raise a new
            // selection.
            _slidingMenuPage.MenuListView.SelectedItem = null;
        }
    }
}
