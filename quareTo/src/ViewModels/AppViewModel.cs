using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using quareTo.Authentication;
using quareTo.Classes.Rest;
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Classes.Util;
using Xamarin.Forms;

namespace quareTo.ViewModels
{
    /// <summary>
    /// State shared by the whole app: the sign-in and the service catalogue, and the addresses of
    /// the portal pages that carry the access token.
    /// </summary>
    public class AppViewModel : BaseViewModel
    {
        private ServicesCatalogue _servicesCatalogue;
        private IEnumerable<Category> _categories;

        public AuthenticationService AuthenticationService { get; } = new AuthenticationService();

        public ServicesCatalogue ServicesCatalogue
        {
            get => _servicesCatalogue;
            set => SetProperty(ref _servicesCatalogue, value);
        }

        public IEnumerable<Category> Categories
        {
            get => _categories;
            private set => SetProperty(ref _categories, value);
        }

        /// <summary>
        /// Loads the application settings into Constants, then the categories and the indexed
        /// services. False when the server cannot be reached.
        /// </summary>
        public async Task<bool> LoadAsync()
        {
            try
            {
                Constants.LoadFromApplicationSettings(await DataStore.GetAsync<ApplicationSettings>("/ApplicationSettings"));
                Categories = (await DataStore.GetCategoriesAsync())?.Categories;
                var services = await DataStore.GetServicesAsync();
                services?.BuildIndex();
                ServicesCatalogue = services;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the app again from the loading page (the retry of the no-internet page).
        /// </summary>
        public void RetryInternetConnection()
        {
            (Application.Current as App)?.Start();
        }

        /// <summary>
        /// The access token while signed in, otherwise null.
        /// </summary>
        public string GetAccessToken()
        {
            return AuthenticationService.IsAuthenticated ? AuthenticationService.AccessToken : null;
        }

        public string GetServicePageUrl(string serviceCode)
        {
            return WithAccessToken(Constants.getServiceCatalogUrl + "?service_code=" + Uri.EscapeDataString(serviceCode ?? string.Empty));
        }

        /// <summary>
        /// A My Space page given relative to the My Space address is completed with it.
        /// </summary>
        public string GetMySpacePageUrl(string mySpacePage)
        {
            var page = Uri.IsWellFormedUriString(mySpacePage, UriKind.Absolute) ? mySpacePage : Constants.getMySpaceUrl + mySpacePage;
            return WithAccessToken(page);
        }

        public string GetAssistentPageUrl(string versionCheck)
        {
            return WithAccessToken(Constants.SUPPORT_ASSISTANT_PAGE_URL + "?version=" + versionCheck);
        }

        private string WithAccessToken(string url)
        {
            var accessToken = GetAccessToken();
            if (string.IsNullOrEmpty(accessToken))
            {
                return url;
            }
            return url + (url.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(accessToken);
        }
    }
}
