/*
 * Shows a list of services, seeded with the shared app view model's catalogue and the category,
 * search text, institution and e-service filters passed in. Search results are computed on the
 * first appearance only. Pull-to-refresh reloads the list through the page's view model and copies
 * the result back to the app view model. Tapping a service opens a web view for its service code,
 * and Cleanup releases the view models.
 */
using System;
using System.Threading.Tasks;
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Extensions;
using quareTo.ViewModels;
using Xamarin.Forms;

namespace quareTo.Views
{
    public partial class ServicesCatalog : ContentPage, ICleanup
    {
        /// <summary>
        /// Shared app-wide view model: its ServicesCatalogue is both where this page's list starts
        /// and where a refreshed list is written back.
        /// </summary>
        private AppViewModel _appViewModel;
        private ServicesCatalogueViewModel _servicesCatalogueViewModel;
        /// <summary>
        /// Makes OnAppearing compute search results only once, so coming back from a pushed web
        /// view does not recompute them.
        /// </summary>
        private bool isRefreshedSearchResults;
        private System.Threading.CancellationTokenSource cts; 

        public ServicesCatalog(AppViewModel appViewModel, Category selectedCategory = null, string searchText = null,
            Institution selectedInstitution = null, bool? electronicServices = null)
        {
            InitializeComponent();
            _appViewModel = appViewModel;
            _servicesCatalogueViewModel = new ServicesCatalogueViewModel
            {
                SearchText = searchText,
                SelectedServiceCategory = selectedCategory,
                SelectedInstitution = selectedInstitution,
                SelectedEServiceTypeServices = electronicServices.HasValue
                    ? (electronicServices.Value ? "Y" : "N")
                    : null,
                ServicesCatalogue = _appViewModel.ServicesCatalogue
            };
            BindingContext = _servicesCatalogueViewModel;
            // A fixed title is used when no category is given or its name is null.
            Title = selectedCategory?.CategoryName ?? "Shërbimet";
            listView.RefreshCommand = new Command(RefreshListAsync);
        }

        /// <summary>
        /// Pushes the current shared catalogue into this page and recomputes the results, without
        /// calling RefreshServicesListAsync.
        /// </summary>
        public async Task ReloadServiceList()
        {
            _servicesCatalogueViewModel.ServicesCatalogue = _appViewModel.ServicesCatalogue;
            await _servicesCatalogueViewModel.RefreshSearchResultsAsync();
        }
        
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!isRefreshedSearchResults)
            {
                await _servicesCatalogueViewModel.RefreshSearchResultsAsync();
                isRefreshedSearchResults = true;
            }
        }

        /// <summary>
        /// This is async void because it runs from a command. Errors are shown in an alert, and
        /// finally always hides the refresh spinner, even after a failure.
        /// </summary>
        private async void RefreshListAsync()
        {
            listView.IsRefreshing = true;
            try
            {
                await _servicesCatalogueViewModel.RefreshServicesListAsync();
                // Runs only when the refresh succeeds, so later pages built from the app view
                // model start from the refreshed list.
                _appViewModel.ServicesCatalogue = _servicesCatalogueViewModel.ServicesCatalogue;
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Error", e.Message, "Cancel"); });
            }
            finally
            {
                listView.IsRefreshing = false;
            }
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Service service)
            {
                await Navigation.PushAsync(new ServicesCatalogWebView(_appViewModel, service.ServiceCode)
                {
                    Title = service.ServiceName
                });
            }
        }

        protected override bool OnBackButtonPressed()
        {
            cts?.Cancel(); 
            // When this page sits above another page, it pops itself and returns true to consume
            // the back press.
            if (Navigation.NavigationStack.Count > 1)
            {
                Navigation.PopAsync();
                return true;
            }

            return base.OnBackButtonPressed();
        }

        public void Cleanup()
        {
            cts?.Cancel(); 
            cts = null;
            // After this call, ReloadServiceList or a refresh would throw, because the view model
            // references are null.
            _appViewModel = null;
            _servicesCatalogueViewModel = null;
        }
    }
}
