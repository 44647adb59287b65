/*
 * Shows the app's home screen: a searchable, pull-to-refresh list of service categories, account
 * buttons, and optional popups. Two view models feed it. The shared AppViewModel is the page's
 * binding context and holds the authentication service, while a local ServicesCatalogueViewModel
 * drives the search bar and list. A successful refresh copies that local catalogue back into the
 * shared one. On each appearance the page refreshes an empty list and may show a popup, with
 * constants plus session and persistent flags deciding whether it does. Navigation on Android goes
 * through a "Navigation" message carrying the new page; on iOS the page is pushed directly.
 */
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Classes.Util;
using quareTo.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using quareTo.Views.Popup;
using quareTo.Authentication;
using quareTo.Views.Notification;
using quareTo.Services;
using quareTo.Extensions;

namespace quareTo.Views
{
    public partial class HomePage : ContentPage, Extensions.ICleanup
    {
        /// <summary>
        /// Held between the push and the click handler, so the handler can unsubscribe from this
        /// instance before dropping it.
        /// </summary>
        private MainNotificationPopup mainNotification;
        private HomePagePopup popup;

        private AppViewModel _appViewModel { get; }
        private ServicesCatalogueViewModel _servicesCatalogueViewModel { get; }

        /// <summary>
        /// Constant that picks the popup mode: "A" shows the popup on every session, and "O" shows
        /// it only if it has never been shown on this device.
        /// </summary>
        private string showPopup { get => Constants.SHOW_POPUP_IN_APP_HOMEPAGE; set { } }
        private string showAssistantPopup { get => Constants.SUPPORT_ASSISTANT_SHOW_POPUP; set { } }
        /// <summary>
        /// Persisted in LocalCache so it survives restarts; the setter writes "Y" whatever value is
        /// assigned, so code here can set the flag but never clear it.
        /// </summary>
        private bool popupShownBefore { get => "Y".Equals(LocalCache.Get("HomePagePopupShown")); set => LocalCache.Add("HomePagePopupShown", "Y"); }
        private bool ShowSupportAssistent { get => Constants.SUPPORT_ASSISTANT_ENABLED; }
        private string SupportAssistentLabel { get => Constants.SUPPORT_ASSISTANT_LABEL; }

        public HomePage(AppViewModel appViewModel)
        {
            InitializeComponent();

            _appViewModel = appViewModel;
            // Keeps the account buttons in step with login; Cleanup removes this subscription.
            _appViewModel.AuthenticationService.LoggedIn += AuthenticationService_LoginStatusChange;

            // Starts with no category and no search text, reusing the catalogue already loaded
            // into the shared view model.
            _servicesCatalogueViewModel = new ServicesCatalogueViewModel()
            { SelectedServiceCategory = null
            , SearchText = null
            , ServicesCatalogue = _appViewModel.ServicesCatalogue
                                            };

            BindingContext = _appViewModel;

            // The search bar and list bind to the local catalogue view model, while the rest of
            // the page binds to AppViewModel.
            search.BindingContext = _servicesCatalogueViewModel;
            listView.BindingContext = _servicesCatalogueViewModel;

            listView.RefreshCommand = new Command(RefreshListAsync);
            search.SearchCommand = new Command(SearchButtonPressedAsync);
        }

        /// <summary>
        /// Wraps the refresh so it can serve as the list's pull-to-refresh command.
        /// </summary>
        private async void RefreshListAsync()
        {
            await RefreshServicesAsync(); 
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ReloadMySpaceButtonText();
            ReloadMyAssistentButton();

            // Refreshes when either the categories or the services are null or empty, so a page
            // already holding data does not refetch each time it appears.
            if(_servicesCatalogueViewModel?.Categories?.Any() != true || _servicesCatalogueViewModel?.ServicesCatalogue?.Services?.Any() != true)
            {
                await RefreshServicesAsync();
            }

            // When the assistant popup is enabled and the user is logged out, this branch shows
            // the popup once per session and never falls through to the general popup rules.
            if (showAssistantPopup == "Y" && _appViewModel.AuthenticationService.IsAuthenticated == false)
            { 
                if (SessionCache.PopupShown == false && (showAssistantPopup == "Y" || popupShownBefore == false))
                {
                    await ShowPopup();
                }
            }

            else if (SessionCache.PopupShown == false && (showPopup == "A" || (showPopup == "O" && popupShownBefore == false)))
            {
                await ShowPopup();
            }
        }

        private async Task ShowNotificationPopup(string url)
        {
            mainNotification = new MainNotificationPopup(url);
            mainNotification.ServiceClicked += MainNotification_ServiceClickedAsync;
            await Navigation.PushPopupAsync(mainNotification);
        }

        /// <summary>
        /// Unsubscribes and pops before navigating, so a repeated click cannot open a second page
        /// and the popup no longer references this page.
        /// </summary>
        private async void MainNotification_ServiceClickedAsync(object sender, Popup.ServiceClickedEventArgs e)
        {
            mainNotification.ServiceClicked -= MainNotification_ServiceClickedAsync;
            await Navigation.PopPopupAsync();
            mainNotification = null;
            // An empty service code only closes the popup.
            if (!string.IsNullOrEmpty(e.ServiceCode))
            {
                var servicesWebView = new ServicesCatalogWebView(_appViewModel, e.ServiceCode);
                // On a platform that is neither Android nor iOS, the popup closes and no page
                // opens.
                if (Device.RuntimePlatform == Device.Android)
                {
                    this.SendMessage<Page>("Navigation", servicesWebView);
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    await Navigation.PushAsync(servicesWebView);
                }
            }
        }

        private async Task ShowPopup()
        {
            popup = new HomePagePopup();
            popup.ServiceClicked += handlePopupServiceClicked;
            await Navigation.PushPopupAsync(popup);
            // Both flags are set only after the push completes, which stops OnAppearing from
            // showing the popup again when this page reappears.
            SessionCache.PopupShown = true;
            popupShownBefore = true;
        }

        private async void handlePopupServiceClicked(object sender, Popup.ServiceClickedEventArgs e)
        {
            popup.ServiceClicked -= handlePopupServiceClicked;
            await Navigation.PopPopupAsync();
            popup = null;
            if (!string.IsNullOrEmpty(e.ServiceCode))
            {
                // The service code "0" opens the assistant avatar; any other non-empty code opens
                // that service in the catalogue web view.
                if(e.ServiceCode == "0")
                {
                        var virtualAssistentAvatar = new VirtualAssistentAvatar(_appViewModel);
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            this.SendMessage<Page>("Navigation", virtualAssistentAvatar);
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            await Navigation.PushAsync(virtualAssistentAvatar);
                        }
                }
                else
                {
                    var servicesWebView = new ServicesCatalogWebView(_appViewModel, e.ServiceCode);
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        this.SendMessage<Page>("Navigation", servicesWebView);
                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Navigation.PushAsync(servicesWebView);
                    }
                }
            }
        }
        private async Task RefreshServicesAsync()
        {
            // Shows the refresh spinner while loading; the finally block hides it again whether
            // the load succeeds or throws.
            listView.IsRefreshing = true;
            try
            {
                // The shared catalogue is replaced only when the refresh reports success, so a
                // failed load leaves the earlier data in place.
                if (await _servicesCatalogueViewModel.RefreshServicesListAsync())
                {
                    _appViewModel.ServicesCatalogue = _servicesCatalogueViewModel.ServicesCatalogue;
                }
            }
            catch (Exception)
            {
                // The exception is swallowed and the user sees an alert instead; it is marshalled
                // to the main thread because the failure may arrive off it.
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert("Kujdes!", "Komunikimi me serverin e e-Albania nuk mund të kryhej!\n Verifikoni që keni akses në internet!", "Cancel"));
            }
            finally
            {
                listView.IsRefreshing = false;
            }
        }
        private void AuthenticationService_LoginStatusChange(object sender, EventArgs e)
        {
            ReloadMySpaceButtonText();
            ReloadMyAssistentButton();
        }
        /// <summary>
        /// The assistant button appears only when the feature constant is on and a user is logged
        /// in; otherwise the whole stack is hidden.
        /// </summary>
        private void ReloadMyAssistentButton()
        {
            if (ShowSupportAssistent && _appViewModel.AuthenticationService.IsAuthenticated == true)
            {
                virtualAssistentStack.IsVisible = true;
                virtualAssistent.Text = SupportAssistentLabel;
            }
            else
            {
                virtualAssistentStack.IsVisible = false;
            }
        }
        private void ReloadMySpaceButtonText()
        {
            // With no user name, for example after logout, the button text becomes empty;
            // otherwise the upper-cased name is prefixed to a fixed label.
            var username = _appViewModel.AuthenticationService.UserName;
            if (string.IsNullOrEmpty(username))
            {
                mySpaceButton.Text = string.Empty;
            }
            else
            {
                mySpaceButton.Text = username.ToUpper() + " - HAPËSIRA IME";
            }
        }
        private async void SearchButtonPressedAsync()
        {
            // Opens the catalogue with the current search text and no category.
            ServicesCatalog servicesCatalogPage = new ServicesCatalog(_appViewModel, null, _servicesCatalogueViewModel.SearchText, null, null);
            await Navigation.PushAsync(servicesCatalogPage);
        }
        private async void Handle_LoginClicked(object sender, System.EventArgs e)
        {
            NativeLoginPage loginPage = new NativeLoginPage();
            if (Device.RuntimePlatform == Device.Android)
            {
                this.SendMessage<Page>("Navigation", loginPage);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PushAsync(loginPage);
            }
        }
        private async void Handle_VirtualAssistentClicked(object sender, System.EventArgs e)
        {
            var virtualAssistentAvatar = new VirtualAssistentAvatar(_appViewModel);
            if(Device.RuntimePlatform == Device.Android) 
            {
                this.SendMessage<Page>("Navigation", virtualAssistentAvatar);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PushAsync(virtualAssistentAvatar);
            }
        }
        private async void Handle_RegisterClicked(object sender, System.EventArgs e)
        {
            var registrationPage = new RegistrationPage(_appViewModel);
            if (Device.RuntimePlatform == Device.Android)
            {
                this.SendMessage<Page>("Navigation", registrationPage);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PushAsync(registrationPage);
            }
        }
        private async void Handle_MySpaceClicked(object sender, System.EventArgs e)
        {
            var MySpacePage = new MySpace(_appViewModel);
            if (Device.RuntimePlatform == Device.Android)
            {
                this.SendMessage<Page>("Navigation", MySpacePage);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PushAsync(MySpacePage);
            }
        }
        /// <summary>
        /// Logging out changes the authentication state; this handler does not update the buttons
        /// itself.
        /// </summary>
        private void Handle_LogoutClicked(object sender, System.EventArgs e)
        {
            _appViewModel.AuthenticationService.Logout();
        }

        /// <summary>
        /// Pops a page when one is stacked above this one and returns true to consume the press; at
        /// the root the default handling runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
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
        private async void Handle_Tapped(object sender, System.EventArgs e)
        {
            // The tapped item comes from the list's SelectedItem, so a non-Category selection
            // passes a null category to the catalogue page.
            var listView = sender as ListView;
            var category = listView.SelectedItem as Category;
            ServicesCatalog servicesCatalogPage = new ServicesCatalog(_appViewModel, category, _servicesCatalogueViewModel.SearchText, null, null);
            if (Device.RuntimePlatform == Device.Android)
            {
                this.SendMessage<Page>("Navigation", servicesCatalogPage);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PushAsync(servicesCatalogPage);
            }
        }
        /// <summary>
        /// Must be called when the page is discarded, because the authentication service would
        /// otherwise keep a reference to this page through the LoggedIn handler.
        /// </summary>
        public void Cleanup()
        {
            _appViewModel.AuthenticationService.LoggedIn -= AuthenticationService_LoginStatusChange;
        }
    }
}
