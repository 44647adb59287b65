/*
 * Holds the state behind a services catalogue screen: the loaded categories and catalogue, the
 * user's search text and filter selections, and the resulting list of visible services.
 * RefreshServicesListAsync loads categories and services from DataStore, indexes the catalogue and
 * then recomputes the visible list. The constructor routes PropertyChanged to
 * Handle_PropertyChanged, so a change to a filter property starts another recomputation in the
 * background. Recomputations can overlap, and a counter plus a lock let only the newest one
 * publish its result to VisibleServices.
 */
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Classes.Util;
using quareTo.Classes.Util.i18n.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace quareTo.ViewModels
{
    public class ServicesCatalogueViewModel : BaseViewModel
    {
        /// <summary>
        /// Only changes to these properties start a search refresh. Changes to VisibleServices,
        /// Categories and other properties do not, so publishing results never starts another
        /// refresh.
        /// </summary>
        private static readonly string[] refreshSearchForProperties = new string[]
        {
            nameof(SearchText)
            , nameof(SelectedServiceCategory)
            , nameof(SelectedInstitution)
            , nameof(SelectedEServiceTypeServices)
        };

        private IEnumerable<Category> _categories;

        /// <summary>
        /// This is a public field, so assigning it raises no property change.
        /// RefreshServicesListAsync therefore calls RefreshSearchResultsAsync itself after setting
        /// it.
        /// </summary>
        public ServicesCatalogue ServicesCatalogue;

        private IEnumerable<Service> _visibleServices;
        private Category _selectedServiceCategory;
        private Institution _selectedInstitution;
        private string _selectedEServiceTypeServices = null;
        // Numbers the search refreshes; only the latest one started may set VisibleServices.
        private int _refreshCount;
        /// <summary>
        /// Makes the number check and the write of VisibleServices one step, so concurrent passes
        /// write one at a time.
        /// </summary>
        private readonly object _refreshLock = new object();

        public IEnumerable<Category> Categories
        {
            get => _categories;
            private set => SetProperty(ref _categories, value);
        }
        public IEnumerable<Service> VisibleServices
        {
            get => _visibleServices;
            private set => SetProperty(ref _visibleServices, value);
        }
        private string _searchText = string.Empty; public string SearchText { get => _searchText; set => SetProperty(ref _searchText, value); }
        public Category SelectedServiceCategory
        {
            get => _selectedServiceCategory;
            set
            {
                // IsServicesListSearchEnabled depends on the category, so it is announced again
                // only when the category actually changed.
                if (SetProperty(ref _selectedServiceCategory, value))
                    OnPropertyChanged(nameof(IsServicesListSearchEnabled));
            }
        }
        public Institution SelectedInstitution
        {
            get => _selectedInstitution;
            set => SetProperty(ref _selectedInstitution, value);
        }
        public string SelectedEServiceTypeServices
        {
            get => _selectedEServiceTypeServices;
            set => SetProperty(ref _selectedEServiceTypeServices, value);
        }

        /// <summary>
        /// This is false while the most-used pseudo-category is selected. In that mode
        /// RefreshSearchResultsAsync ignores the search text, institution and e-service type.
        /// </summary>
        public bool IsServicesListSearchEnabled => !(SelectedServiceCategory is MostUsedServicesCategory);

        public ServicesCatalogueViewModel() : base()
        {
            Categories = Enumerable.Empty<Category>();
            VisibleServices = Enumerable.Empty<Service>();

            // This ensures that whenever any properties that are relevant to filtering change, they are refreshed.
            PropertyChanged += new PropertyChangedEventHandler(Handle_PropertyChanged);
        }

        private void Handle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The refresh runs on a background task so that the property change handler
            // does not block the thread that raised it.

            Task.Run(async () =>
            {
                // This handler sees every property change of this view model, so the name is
                // checked against the trigger list before any refresh starts.
                if (refreshSearchForProperties.Contains(e.PropertyName))
                {
                    await RefreshSearchResultsAsync().ConfigureAwait(false);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false at once if a load is already running, and true once a load has finished.
        /// Exceptions from DataStore reach the caller, and IsBusy is cleared in either case.
        /// </summary>
        public async Task<bool> RefreshServicesListAsync()
        {
            if (IsBusy) return false;

            IsBusy = true;

            try
            {
                ServiceCategories categoriesResult = await DataStore.GetCategoriesAsync().ConfigureAwait(false);
                // The most-used pseudo-category is put first, ahead of the categories that
                // DataStore returned.
                Categories = categoriesResult?.Categories?.Prepend(new MostUsedServicesCategory());
                ServicesCatalogue servicesResult = await DataStore.GetServicesAsync().ConfigureAwait(false);
                // The index is built before the catalogue is assigned, so a search pass started by
                // a concurrent property change never reads an unindexed catalogue.
                servicesResult?.BuildIndex();
                ServicesCatalogue = servicesResult;
                await RefreshSearchResultsAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }

            return true;
        }

        public async Task RefreshSearchResultsAsync()
        {
            // The values are copied before the background task starts, so one pass filters with a
            // consistent set even if the user changes a property while it runs. They are copied
            // after the refresh takes its number, so the latest refresh reads the latest values.
            int refresh = Interlocked.Increment(ref _refreshCount);
            ServicesCatalogue servicesCatalogue = ServicesCatalogue;
            Category selectedCategory = _selectedServiceCategory;
            string searchText = _searchText;
            Institution selectedInstitution = _selectedInstitution;
            string selectedEServiceType = _selectedEServiceTypeServices;

            await Task.Run(() =>
            {
                // Keeps services with a positive usage score and takes the highest-scoring ones up
                // to the configured limit. That subset is then re-sorted by lowercased name, so it
                // shows alphabetically rather than by score.
                if (selectedCategory is MostUsedServicesCategory)
                {
                    lock (_refreshLock) if (refresh == _refreshCount) VisibleServices = (servicesCatalogue?.Services)
                        .DistinctServices()
                        ?.Where(s => s.ServiceUsageScore > 0)
                        ?.OrderByDescending(s => s.ServiceUsageScore)
                        ?.Take(Constants.NUM_OF_MOST_USED_SERVICES_TO_SHOW)
                        ?.OrderBy(s => s.ServiceName.ToLower());

                    return;
                }

                // The search text narrows the catalogue first. Each non-null selection below
                // narrows it further, so a null category, institution or e-service type applies no
                // filter on that dimension.
                IEnumerable<Service> filteredServices = servicesCatalogue?.Find(searchText);

                if (selectedCategory != null)
                {
                    filteredServices = filteredServices.FilterByCategory(selectedCategory);
                }

                if (selectedInstitution != null)
                {
                    filteredServices = filteredServices.FilterByInstitution(selectedInstitution);
                }

                if (selectedEServiceType != null)
                {
                    filteredServices = filteredServices.FilterByEServiceType(selectedEServiceType);
                }

                // Falls back to an empty sequence so bound views never receive null here. A refresh
                // that a later one has overtaken leaves the list to it.
                lock (_refreshLock) if (refresh == _refreshCount) VisibleServices = filteredServices.DistinctServices() ?? Enumerable.Empty<Service>();
            }).ConfigureAwait(false);
        }
    }
}
