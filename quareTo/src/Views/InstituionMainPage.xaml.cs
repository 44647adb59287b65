/*
 * Shows a searchable list of institutions that have no category ID, loaded once and opened into a
 * detail page on tap. OnAppearing fetches and sorts the list off the UI thread and caches it in
 * _allInstitutions. The search handler filters and re-sorts that cached set, and the tap handler
 * passes the same set to the detail page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using quareTo.Classes.Cells;
using quareTo.Classes.Rest;
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstituionMainPage : ContentPage
    {
        /// <summary>
        /// Stays null until a load succeeds; while it is set, later appearances reuse it without
        /// fetching again.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Institution> _allInstitutions;
        
        public InstituionMainPage()
        {
            InitializeComponent();
            spinner.On();

            listView.ItemTemplate = new DataTemplate(typeof(InstitutionCell));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A failed fetch is swallowed and leaves this null, so the next appearance tries
            // again.
            if (_allInstitutions == null)
            {
                try
                {
                    var institutions = await InstitutionsService.GetInstitutions();
                    _allInstitutions = await Task.Run(() =>
                        InstitutionsService.SortByOrderSeq(
                            institutions.Where(i => !i.InstitutionCategoryId.HasValue)
                        )
                    );
                    listView.ItemsSource = _allInstitutions;
                }
                catch (Exception)
                {
                }
            }

            // Runs after success or a swallowed failure, ending the spinner started in the
            // constructor.
            spinner.Off();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }

        private async void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            var results = await Task.Run(() =>
                InstitutionsService.SortByOrderSeq(
                    InstitutionsService.Filter(_allInstitutions, e.NewTextValue.FormatSearch())
                )
            );
            // A filter for text the user has since changed leaves the list to the later one.
            if (e.NewTextValue == ((SearchBar)sender).Text)
                listView.ItemsSource = results;
        }

        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The spinner stays on until the push completes or throws.
            spinner.On();
            try
            {
                var institution = (Institution)e.Item;
                var page = new SingleInstitution(institution, _allInstitutions);
                await Navigation.PushAsync(page);
            }
            catch (Exception)
            {
            }

            spinner.Off();
        }
    }
}
